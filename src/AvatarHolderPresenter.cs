/*
 * Singleton holder of avatar objects that looks up the singleton's child objects by name. Each hit
 * is memoized in a static dictionary, so later lookups for that name skip the transform search.
 */
using System.Collections.Generic;
using InventorySystem.Models;
using UnityEngine;

public class AvatarHolderPresenter : MonoSingleton<AvatarHolderPresenter>
{
    [Header("Avatar Gameobjects")]
    public GameObject InventoryItemAvatar;
    public GameObject BoxAvatar;
    public GameObject PlantAvatar;
    public RewardIconHolder RewardIconHolder;

    [System.Obsolete]
    public GameObject BuildingItemAvatar;
    [System.Obsolete]
    public GameObject CharacterItemAvatar;
    [System.Obsolete]
    public GameObject StrainAvatar;
    [System.Obsolete]
    public GameObject HumanAvatar;

    /// <summary>
    /// Static, so entries outlive any single instance. Only names that were found are added, so a
    /// miss is searched again on every call.
    /// </summary>
    private static readonly Dictionary<string,GameObject> _cache = new Dictionary<string, GameObject>();
 
    public static GameObject GetAvatarGameObject(string name)
    {
        if (_cache.ContainsKey(name))
        {
            return _cache[name];
        }

        var result = Instance.gameObject.transform.FindChild(name);
        if (result == null)
        {
            return null;
        }

        _cache.Add(name,result.gameObject);
        return result.gameObject;
    }



}
