/*
 * Pools Unity GameObjects in two lists: SpawnedObjects holds objects handed out, FreeObjects holds
 * deactivated objects waiting for reuse. SpawnObject reuses a free object matched by name.
 * FreeObject returns an object to the free list, or destroys it when the pool is full and
 * DestroyOverhead is set. Clear and ResetToInitial destroy free objects. Counters for peak usage
 * and for growth past Capacity feed the capacity advice from GetStatistics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameObjectsPool
{
    private bool DebugEnabled;
    public Type PoolType;
    public int Capacity;
    public bool DestroyOverhead;
    /// <summary>
    /// Largest amount by which the tracked total has exceeded Capacity; it is raised only in
    /// ExtendPool and never lowered.
    /// </summary>
    private int maxPoolExtension;
    /// <summary>
    /// Highest value of Capacity minus the free count seen after a spawn; it only grows.
    /// </summary>
    private int maxObjectUsage;
    public List<GameObject> SpawnedObjects = new List<GameObject>();
    public List<GameObject> FreeObjects = new List<GameObject>();

	private Transform _parentTransform;

    public GameObjectsPool(Type objectsType, Transform parentTransform, int capacity = 0, bool destroyOverhead = false)
    {
        PoolType = objectsType;
        Capacity = capacity;
        DestroyOverhead = destroyOverhead;
		_parentTransform = parentTransform;        
    }

    public GameObject SpawnObject(string objectName)
    {
        // Returns null when no free object carries that name, because nothing is created on this
        // path.
        var spawnedObject = FindObject(objectName);

        // Measured against Capacity, not SpawnedObjects: with Capacity 10 and 3 objects still free
        // after the lookup, usage is 7.
        var checkInUseObjectsCount = Capacity - FreeObjects.Count;
        if (checkInUseObjectsCount > maxObjectUsage)
            maxObjectUsage = checkInUseObjectsCount;

        return spawnedObject;
    }

    public void FreeObject(GameObject spawnedObject)
    {
        spawnedObject.SetActive(false);
        // The object being freed is still in SpawnedObjects, so it counts toward the total. With
        // Capacity 5, 3 free and 2 spawned, 5 >= 5, so the object is destroyed instead of kept.
        if (GetObjectsCount() >= Capacity && DestroyOverhead)
        {
            if (DebugEnabled)
            {
                Logger.Info.Log(this, string.Format(
                                "Destroying used '{0}' because of overhead.",
                                spawnedObject.name));
            }

            SpawnedObjects.Remove(spawnedObject);
            UnityEngine.Object.DestroyImmediate(spawnedObject);
            return;
        }
        FreeObjects.Add(spawnedObject);
        SpawnedObjects.Remove(spawnedObject);
		// Kept objects are re-parented under the pool's transform when one was given.
		if (_parentTransform != null)
			spawnedObject.transform.parent = _parentTransform;
    }

    /// <summary>
    /// Registers an object created elsewhere as in use; it enters FreeObjects only when it is
    /// passed to FreeObject.
    /// </summary>
    public void AddToPool(GameObject gameObject)
    {
        SpawnedObjects.Add(gameObject);
        if (_parentTransform != null)
            gameObject.transform.parent = _parentTransform;
    }

    public string GetStatistics()
    {
        var recommendedCapacity = Capacity;

        // Peak usage below Capacity suggests shrinking to that peak; otherwise a larger extension
        // suggests growing. For example, Capacity 10 with a peak of 6 recommends 6.
        if (maxObjectUsage < Capacity)
            recommendedCapacity = maxObjectUsage;
        else if (maxPoolExtension > Capacity)
            recommendedCapacity = maxPoolExtension;

        return string.Format(
            "Maximum objects usage: {0}. Maximum pool extensions: {1}. Recommended pool capacity: {2}.",
            maxObjectUsage, maxPoolExtension, recommendedCapacity);
    }

    public void Clear()
    {
        if (DebugEnabled)
        {
            Logger.Info.Log(this, string.Format(
                "Clearing pool of '{0}' objects.", PoolType.ToString()));
        }

        // FreeObject removes its argument from SpawnedObjects, which is what lets this loop end.
        // Each object is then either already destroyed or waiting in FreeObjects for the next
        // loop.
        while (SpawnedObjects.Count != 0)
        {
            FreeObject(SpawnedObjects[0]);
        }

        while (FreeObjects.Count != 0)
        {
            UnityEngine.Object.DestroyImmediate(FreeObjects[0]);
            FreeObjects.RemoveAt(0);
        }
    }

    public void ResetToInitial()
    {
        if (DebugEnabled)
        {
            Logger.Info.Log(this, string.Format(
                                "Resetting pool to initial capacity of '{0}' objects.",
                                PoolType.ToString()));
        }

        // Removes surplus free objects from the front of the list. Destroy is deferred by Unity
        // until the end of the frame, unlike the DestroyImmediate used in Clear.
        while (FreeObjects.Count > Capacity)
        {
            UnityEngine.Object.Destroy(FreeObjects[0]);
            FreeObjects.RemoveAt(0);
        }
    }

    private GameObject FindObject(string objectName)
    {
        GameObject gameObjectInstance = null;
        var freeObjectsCount = FreeObjects.Count;

        var foundAtIndex = -1;
        for (var index = 0; index < freeObjectsCount; index++)
        {
            var freeGameObject = FreeObjects[index];
            // Destroyed Unity objects compare equal to null; such entries are skipped and stay in
            // the list.
            if (freeGameObject != null)
            {
                // The first free object whose name matches exactly is taken.
                if (freeGameObject.name == objectName)
                {
                    gameObjectInstance = freeGameObject;
                    foundAtIndex = index;
                    break;
                }
                continue;
            }

            if (DebugEnabled)
                Logger.Info.Log(this, "Object reference became null!");
        }

        if (gameObjectInstance == null)
        {
            return null;
        }

        if (DebugEnabled)
            Logger.Info.Log(this, "Found object in pool.");

        SpawnedObjects.Add(gameObjectInstance);
        if (foundAtIndex != -1)
            FreeObjects.RemoveAt(foundAtIndex);

		if (_parentTransform != null)
			gameObjectInstance.transform.parent = _parentTransform;

		// The chained assignment sets localPosition first and position last, so the object ends at
		// world origin with identity world rotation whatever its parent is.
		gameObjectInstance.transform.position = gameObjectInstance.transform.localPosition = Vector3.zero;
		gameObjectInstance.transform.rotation = gameObjectInstance.transform.localRotation = Quaternion.identity;
        return gameObjectInstance;
    }

    private GameObject ExtendPool(string objectName)
    {
        if (DebugEnabled)
        {
            Logger.Info.Log(this, string.Format(
                                "Extending pool of '{0}' to '{1}' object(s).",
                                PoolType.ToString(), GetObjectsCount() + 1));
        }

        var gameObjectInstance = new GameObject(objectName);
        // The new object carries one component of PoolType and starts inactive.
        gameObjectInstance.AddComponent(PoolType);
        gameObjectInstance.SetActive(false);

        var gameObjectsCount = GetObjectsCount();
        // With Capacity 4 and 6 tracked objects, an extension of 2 is recorded if it exceeds the
        // previous maximum.
        if (gameObjectsCount - Capacity > maxPoolExtension)
            maxPoolExtension = gameObjectsCount - Capacity;

        return gameObjectInstance;
    }

    private int GetObjectsCount()
    {
        return FreeObjects.Count + SpawnedObjects.Count;
    }
}
