/*
 * Holds child transforms used as places, collected in the editor by the Bind context-menu command,
 * and exposes this object's world position at Awake as a property.
 */
using System.Linq;
using UnityEngine;

public class PlacesComponent : MonoBehaviour, IPositionable
{
    public Transform[] Places
    {
        get
        {
            return _places;
        }
    }

    [SerializeField]
    private Transform[] _places;

	[ContextMenu("Bind")]
	public void Bind()
	{
        // Includes inactive descendants at every depth and leaves out only this object's own
        // transform.
        _places = GetComponentsInChildren<Transform>(true).Where(t => t != transform).ToArray();
	}

    Vector3Property _positionProperty = new Vector3Property();
    public Vector3Property Position {
        get {
            return _positionProperty;
        }
    }

    void Awake(){
        _positionProperty.Set(transform.position, false);
    }
}
