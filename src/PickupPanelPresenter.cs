/*
 * Listens on the global message bus for XP, seed and harvest pickups and shows each one with a
 * pooled presenter cloned from the matching template. Awake hides the three templates and builds a
 * pool for each. OnEnable and OnDisable pair the subscriptions, so a disabled panel gets no
 * pickups. Each handler picks a world offset from the pickup kind and its source, then ShowPickup
 * takes a pooled object by template name and starts it.
 */
using UnityEngine;
using Core.Messaging;

public class PickupPanelPresenter : MonoBehaviour,
    IHandleMessage<PickupXP>,
    IHandleMessage<PickupSeed>,
    IHandleMessage<PickupHarvest>
{
    [SerializeField]
    private PickupXPPresenter _pickupXpTemplate;

    [SerializeField]
    private PickupSeedPresenter _pickupSeedTemplate;

    [SerializeField]
    private PickupHarvestPresenter _pickupHarvestTemplate;
    
    [SerializeField]
    private int _poolSize = 2;

    #region IHandleMessage implementation

    void IHandleMessage<PickupXP>.Handle(object sender, PickupXP pickup)
    {
        ShowPickup<PickupXP>(_pickupXpTemplate.name, pickup, GetOffset(pickup));
    }

    void IHandleMessage<PickupSeed>.Handle(object sender, PickupSeed pickup)
    {
        ShowPickup<PickupSeed>(_pickupSeedTemplate.name, pickup, GetOffset(pickup));
    }

    void IHandleMessage<PickupHarvest>.Handle(object sender, PickupHarvest pickup)
    {
        ShowPickup<PickupHarvest>(_pickupHarvestTemplate.name, pickup, GetOffset(pickup));
    }

    #endregion

    #region MonoBehaviour

    protected void Awake()
    {
        _pickupXpTemplate.gameObject.SetActive(false);
        _pickupSeedTemplate.gameObject.SetActive(false);
        _pickupHarvestTemplate.gameObject.SetActive(false);

        ObjectPoolManager.CreatePool(_pickupXpTemplate.gameObject, _poolSize, 30, transform);
        ObjectPoolManager.CreatePool(_pickupSeedTemplate.gameObject, _poolSize, 30, transform);
        ObjectPoolManager.CreatePool(_pickupHarvestTemplate.gameObject, _poolSize, 30, transform);
    }

    protected void OnEnable()
    {
        Messaging.GlobalMessageBus.Subscribe<PickupXP>(this);
        Messaging.GlobalMessageBus.Subscribe<PickupSeed>(this);
        Messaging.GlobalMessageBus.Subscribe<PickupHarvest>(this);
    }

    protected void OnDisable()
    {
        Messaging.GlobalMessageBus.Unsubscribe<PickupXP>(this);
        Messaging.GlobalMessageBus.Unsubscribe<PickupSeed>(this);
        Messaging.GlobalMessageBus.Unsubscribe<PickupHarvest>(this);
    }

    #endregion
    
     #region Private

    /// <summary>
    /// The first match wins. An XP pickup from a human rises 2 units, XP from a planter rises 6,
    /// and a harvest from a planter moves by (-3, 2, 0). Anything else, such as a seed, gets no
    /// offset.
    /// </summary>
    private Vector3 GetOffset(Pickup target)
    {
        if (target is PickupXP && target.Source is IHuman)
        {
            return new Vector3(0, 2, 0);
        }

        if (target is PickupXP && target.Source is IPlanterController)
        {
            return new Vector3(0, 6, 0);
        }

        if (target is PickupHarvest && target.Source is IPlanterController)
        {
            return new Vector3(-3, 2, 0);
        }

        return Vector3.zero;
    }

    private void ShowPickup<TPickup>(string templateName, TPickup pickup, Vector3 offset) where TPickup : Pickup
    {
        // The pool is keyed by template name. The lookup by the generic PickupPresenter<TPickup>
        // finds the concrete presenter because each one derives from it for its own pickup type.
        PickupPresenter<TPickup> newPickupPresenter = ObjectPoolManager.GetObject(templateName).GetComponent<PickupPresenter<TPickup>>();
        newPickupPresenter.transform.localScale = Vector3.one;
        
        newPickupPresenter.Show(pickup, offset);
    }

    #endregion
}
