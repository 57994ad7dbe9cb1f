using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clones of one template under a parent. An inactive clone is free; a clone taken while all are
/// busy is kept only while the pool holds fewer than maxSize clones.
/// </summary>
public class ObjectPool
{
    private readonly GameObject _template;
    private readonly int _maxSize;
    private readonly Transform _parent;
    private readonly List<GameObject> _objects = new List<GameObject>();

    public ObjectPool(GameObject template, int initSize, int maxSize, Transform parent)
    {
        _template = template;
        _maxSize = maxSize;
        _parent = parent;

        for (int i = 0; i < initSize && i < maxSize; i++)
        {
            var obj = CreateObject();
            obj.SetActive(false);
            _objects.Add(obj);
        }
    }

    public GameObject GetObject()
    {
        _objects.RemoveAll(o => !o);

        var obj = _objects.Find(o => !o.activeSelf);
        if (obj == null)
        {
            obj = CreateObject();
            if (_objects.Count < _maxSize)
            {
                _objects.Add(obj);
            }
        }

        obj.SetActive(true);
        return obj;
    }

    /// <summary>
    /// A clone that the pool does not keep is destroyed.
    /// </summary>
    public void PutObject(GameObject obj)
    {
        if (!_objects.Contains(obj))
        {
            Object.Destroy(obj);
            return;
        }

        obj.SetActive(false);
        obj.transform.SetParent(_parent, false);
    }

    public void Clear()
    {
        foreach (var obj in _objects)
        {
            if (obj)
            {
                Object.Destroy(obj);
            }
        }

        _objects.Clear();
    }

    private GameObject CreateObject()
    {
        var obj = Object.Instantiate(_template);
        obj.name = _template.name;
        obj.transform.SetParent(_parent, false);
        return obj;
    }
}
