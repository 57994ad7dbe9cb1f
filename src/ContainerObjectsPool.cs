/*
 * Sets up three object pools on Awake, for conveyor containers, weed containers and delivery
 * buttons. Each pool is built from its own serialized prefab under its own parent transform, and
 * all three pass the same 20 and _containersPoolSize arguments to ObjectPoolManager.CreatePool.
 */
using UnityEngine;

public class ContainerObjectsPool : MonoSingleton<ContainerObjectsPool>
{
    [SerializeField, Header("Conveyor Containers")]
    private GameObject _conveyorContainerPrefab;
    [SerializeField] private Transform _conveyorContainersRoot;

    [SerializeField, Header("Weed Containers")]
    private GameObject _weedContainerPrefab;
    [SerializeField] private Transform _weedContainersRoot;

    [SerializeField, Header("Delivery Buttons")]
    private GameObject _deliveryButtonPrefab;

    [SerializeField]
    private int _containersPoolSize = 40;

    private void Awake()
    {
        ObjectPoolManager.CreatePool(_conveyorContainerPrefab, 20, _containersPoolSize, _conveyorContainersRoot);
        ObjectPoolManager.CreatePool(_weedContainerPrefab, 20, _containersPoolSize, _weedContainersRoot);
        // Delivery buttons are parented to the dynamic buttons panel, whose singleton Instance is
        // read here, during Awake.
        ObjectPoolManager.CreatePool(_deliveryButtonPrefab, 20, _containersPoolSize, DynamicButtonsPanelPresenter.Instance.DynamicButtonsTransform);
    }
}
