/*
 * On Awake, puts one instance of Target under each placeholder. A null Target spawns nothing, and
 * null placeholders are skipped.
 */
using UnityEngine;

public class ObjectSpawnHelper : MonoBehaviour
{
    public GameObject Target;
    public Transform[] Placeholders;

    protected void Awake()
    {
        if(!Target)
        {
            return;
        }
        for (int i = 0; i < Placeholders.Length; i++)
        {
            var place = Placeholders[i];
            if(!place)
            {
                continue;
            }
            var spawned = GameObject.Instantiate(Target);
            // Passing false keeps the clone's local position, rotation and scale, placing it
            // relative to the placeholder.
            spawned.transform.SetParent(place, false);
        }
    }
}
