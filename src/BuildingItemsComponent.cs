/*
 * Mirrors a building controller's items onto slot objects: slot object i is active only while
 * enabled and item i exists and is non-null. Init and SetEnabled both end in UpdateViews, which
 * recomputes every slot, and collection changes trigger it too.
 */
using System.Collections.Specialized;
using UnityEngine;

/// <summary>
/// Shows, inside a building, the object of each item slot that holds an item, while enabled.
/// </summary>
public class BuildingItemsComponent : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _slotViews = new GameObject[0];

    private IBuildingController _controller;
    private bool _enabled;

    public void Init(IBuildingController controller)
    {
        // Detaches from any earlier controller so that a repeated Init leaves one subscription.
        Unsubscribe();
        _controller = controller;
        _controller.Items.CollectionChanged += Items_CollectionChanged;
        UpdateViews();
    }

    public void SetEnabled(bool enabled)
    {
        _enabled = enabled;
        UpdateViews();
    }

    private void OnDestroy()
    {
        Unsubscribe();
    }

    private void Unsubscribe()
    {
        if (_controller != null)
        {
            _controller.Items.CollectionChanged -= Items_CollectionChanged;
        }
    }

    private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        UpdateViews();
    }

    private void UpdateViews()
    {
        for (int i = 0; i < _slotViews.Length; i++)
        {
            if (_slotViews[i] == null)
                continue;

            // With 3 items and 5 slot objects, slots 3 and 4 stay hidden.
            bool hasItem = _controller != null && i < _controller.Items.Count && _controller.Items[i] != null;
            _slotViews[i].SetActive(_enabled && hasItem);
        }
    }
}
