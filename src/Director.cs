/*
 * Owns one Scheduler and advances it each frame by Time.deltaTime; Init keeps the object alive
 * across scene loads.
 */
using UnityEngine;

public class Director : MonoSingleton<Director>
{
    private readonly Scheduler _scheduler = new Scheduler();

    public Scheduler Scheduler
    {
        get { return _scheduler; }
    }

    public override void Init()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        _scheduler.Update(Time.deltaTime);
    }
}
