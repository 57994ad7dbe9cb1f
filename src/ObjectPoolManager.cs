using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools keyed by their prefab's name. Pools without a parent keep their objects under this
/// object, which survives scene loads.
/// </summary>
public class ObjectPoolManager : MonoSingleton<ObjectPoolManager>
{
    private readonly Dictionary<string, ObjectPool> _pools = new Dictionary<string, ObjectPool>();
    private readonly Dictionary<GameObject, ObjectPool> _owners = new Dictionary<GameObject, ObjectPool>();

    public override void Init()
    {
        base.Init();
        DontDestroyOnLoad(gameObject);
    }

    public static void CreatePool(GameObject prefab, int initSize, int maxSize, Transform parent = null)
    {
        var manager = Instance;
        ObjectPool old;
        if (manager._pools.TryGetValue(prefab.name, out old))
        {
            old.Clear();
        }

        manager._pools[prefab.name] = new ObjectPool(prefab, initSize, maxSize, parent ?? manager.transform);
    }

    /// <summary>
    /// Null, with an error logged, when no pool has this name.
    /// </summary>
    public static GameObject GetObject(string prefabName)
    {
        var manager = Instance;
        ObjectPool pool;
        if (!manager._pools.TryGetValue(prefabName, out pool))
        {
            Logger.Error.Log(manager, "No object pool for " + prefabName);
            return null;
        }

        var obj = pool.GetObject();
        manager._owners[obj] = pool;
        return obj;
    }

    /// <summary>
    /// An object that came from no current pool is destroyed.
    /// </summary>
    public static void PutObject(GameObject obj)
    {
        var manager = Instance;
        ObjectPool pool;
        if (manager._owners.TryGetValue(obj, out pool))
        {
            manager._owners.Remove(obj);
            pool.PutObject(obj);
        }
        else
        {
            Destroy(obj);
        }
    }

    public static void Cleanup()
    {
        if (!Exists)
        {
            return;
        }

        foreach (var pool in Instance._pools.Values)
        {
            pool.Clear();
        }

        Instance._pools.Clear();
        Instance._owners.Clear();
    }
}
