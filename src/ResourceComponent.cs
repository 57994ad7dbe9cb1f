/*
 * Registers a serialized component in the application resource manager under _id each time it is
 * enabled. It is registered as a non-owned object, so disposal leaves the component alive.
 * Changing Id while the old key is registered moves the component to the new key, and an empty new
 * value only unregisters it.
 */
using System;
using UnityEngine;

public class ResourceComponent : MonoBehaviour
{
    [SerializeField]
    private Component _component;

    [SerializeField]
    private string _id;

    public string Id
    {
        get { return _id; }
        set
        {
            if (!string.IsNullOrEmpty(_id))
            {
                var rm = Core.Data.AppResources.Instance.ResourceManager;
                // Re-registers only when the manager knows the old key; otherwise the new id is
                // just stored for the next OnEnable.
                if (rm.Contains(_id))
                {
                    rm.UnRegister(_id);
                    if (!string.IsNullOrEmpty(value))
                    {
                        rm.Register(Core.Data.RUObject.CreateNoDestroy(value, _component));
                    }
                }
            }
            _id = value;
        }
    }

    private void OnEnable()
    {
        if (string.IsNullOrEmpty(_id))
        {
            Debug.LogError("Can't register resource with empty key, gameObject name: " + gameObject.name, gameObject);
            return;
        }

        Core.Data.AppResources.Instance.ResourceManager.Register(Core.Data.RUObject.CreateNoDestroy(_id, _component));
    }
}
