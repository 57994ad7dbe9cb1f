/*
 * Scene component marking one slot of a container holder, exposing the holder passed to Init and a
 * serialized queue index.
 */
using UnityEngine;

public class ContainerPlace : MonoBehaviour, IContainerPlace
{
    [SerializeField] DragAndDropZone _dragAndDropZone;
    [SerializeField] int _queuePosition;

    IContainerHolder _parentContainerHolder;

    public void Init(IContainerHolder holder)
    {
        _parentContainerHolder = holder;
    }

    void OnEnable()
    {
        // Adds a BoxCollider only when none is present, so each place ends up with a collider.
        if (!GetComponent<Collider>())
            gameObject.AddComponent<BoxCollider>();
    }

    #region IContainerPlace

    public IContainerHolder ContainerHolder
    {
        get { return _parentContainerHolder; }
    }

    public int Position
    {
        get { return _queuePosition; }
    }

    #endregion
}
