/*
 * Wraps a string-keyed dictionary behind IUIData and returns null when the dictionary is missing
 * or lacks the key, so callers cannot tell a stored null from an absent key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UIData : IUIData
{
    [SerializeField]
    private Dictionary<string, object> _dataDictionary;


    public UIData(Dictionary<string, object> dataDictionary)
    {
        _dataDictionary = dataDictionary;
    }

    public object GetDataForKey(string key)
    {
        if (_dataDictionary == null)
        {
            return null;
        }

        if (!_dataDictionary.ContainsKey(key))
        {
            return null;
        }

        return _dataDictionary[key];
    }
}
