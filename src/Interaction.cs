using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Main class for UI Interaction 
/// </summary>
public class Interaction
{
    /// <summary>
    /// Indicates that all items are disabled except allowed ones
    /// </summary>
    private bool _isDisableState;

    /// <summary>
    /// Registered interactive items
    /// </summary>
    private readonly HashSet<IInteractable> _items = new HashSet<IInteractable>();

    /// <summary>
    /// Ids allowed to be interactive
    /// </summary>
    private readonly HashSet<string> _enabledIds = new HashSet<string>();

    /// <summary>
    /// Items disabled by this class
    /// </summary>
    private readonly HashSet<IInteractable> _disabledItems = new HashSet<IInteractable>();

    private Interaction()
    {
    }

    /// <summary>
    /// Creaet default instance
    /// </summary>
    public static Interaction Create()
    {
        var result = new Interaction();
        return result;
    }

#region Interface Opertaions
    /// <summary>
    /// Disable all registred interactive object and Enable only object that can handle Input
    /// </summary>
    public void DisableAllBegin()
    {
        // Items that are already non-interactive are skipped, so DisableAllEnd re-enables only
        // what this call turned off.
        foreach (var item in _items)
        {
            if (item.IsInteractive.Value == false)
                continue;

            _disabledItems.Add(item);
            SetInteractiveSafe(item, false);
        }

        // Set after the loop. From then on UpdateItemState forces items that turn interactive, or
        // that register later, back off unless their id is allowed.
        this._isDisableState = true;
    }

    /// <summary>
    /// Enable all previously disabled item
    /// </summary>
    public void DisableAllEnd()
    {
        // Does nothing without a preceding DisableAllBegin, so items disabled only through
        // DisableInteractive stay disabled.
        if (_isDisableState == false)
            return;

        // The flag is cleared before re-enabling, so any change notification raised by Set is
        // ignored by UpdateItemState.
        _isDisableState = false;

        foreach (var item in _disabledItems)
            SetInteractiveSafe(item, true);

        // Allowed ids are dropped as well, so the next DisableAllBegin starts with an empty allow
        // list.
        _enabledIds.Clear();
        _disabledItems.Clear();
    }

    /// <summary>
    /// Disable Input Object for <see cref="ids"/>
    /// Only for <see cref="IInteractable"/> object
    /// </summary>
    public void DisableInteractive(IEnumerable<string> ids)
    {
        foreach (var item in ids)
        {
            var id = item;
            // Without the id in the allow list, items with this id that register later are also
            // disabled while the disable state is on.
            if (this._enabledIds.Contains(id))
                this._enabledIds.Remove(id);

            // Several items may share one id, and all of them are changed.
            var interactable = this._items.Where(it => it.Id == id);

            foreach (var it in interactable)
            {
                if (!this._disabledItems.Contains(it))
                    this._disabledItems.Add(it);
                SetInteractiveSafe(it, false);
            }
        }
    }

    /// <summary>
    /// Enable Input Object for <see cref="ids"/>
    /// Only for <see cref="IInteractable"/> object
    /// </summary>
    public void EnableInteractive(string[] ids)
    {
        foreach (var item in ids)
        {
            var id = item;
            // An allowed id lets matching items pass UpdateItemState while the disable state is
            // on.
            if (!_enabledIds.Contains(id))
                _enabledIds.Add(id);

            var interactable = _items.Where(it => it.Id == id);
            foreach (var it in interactable)
            {
                // Removing the item from the disabled set keeps DisableAllEnd from touching it
                // later.
                if (_disabledItems.Contains(it))
                    _disabledItems.Remove(it);

                SetInteractiveSafe(it, true);
            }
        }
    }

    /// <summary>
    /// Disable double tap for <see cref="ids"/>
    /// </summary>
    public string[] DisableDoubleTap(string[] ids)
    {
        // The lazy query is enumerated twice. The returned ids include items that are not
        // InteractiveComponent, with one entry per item, so a shared id appears more than once.
        var idList = GetInteractable(ids);
        foreach (var item in idList)
        {
            if(item is InteractiveComponent)
            {
                (item as InteractiveComponent).IsInteractiveDoubleTap(false);
            }
        }
        return idList.Select(i => i.Id).ToArray();
    }
    /// <summary>
    /// Enable double tap for <see cref="ids"/>
    /// </summary>
    public string[] EnableDoubleTap(string[] ids)
    {
        var idList = GetInteractable(ids);
        foreach (var item in idList)
        {
            if (item is InteractiveComponent)
            {
                (item as InteractiveComponent).IsInteractiveDoubleTap(true);
            }
        }
        return idList.Select(i => i.Id).ToArray();
    }

    /// <summary>
    /// Items for Control
    /// </summary>
    public IEnumerable<IInteractable> Items
    {
        get { return _items; }
    }

    /// <summary>
    /// Enabled Object Ids
    /// </summary>
    public IEnumerable<string> EnabledIds
    {
        get { return _enabledIds; }
    }

    /// <summary>
    /// Register new <see cref="IInteractable"/> object
    /// </summary>
    public void Register(IInteractable item)
    {
        // Null and already-registered items are ignored, so an item is never subscribed twice.
        if (item == null)
            return;

        if (_items.Contains(item))
            return;

        _items.Add(item);
        item.IsInteractive.SChanged += Item_IsInteractive_SChanged;
        // An item registered while the disable state is on is turned off at once unless its id is
        // allowed.
        UpdateItemState(item);
    }

    /// <summary>
    /// Unregister <see cref="IInteractable"/> object
    /// </summary>
    public void UnRegister(IInteractable item)
    {
        if (!_items.Contains(item))
            return;

        // The item stays in the disabled set, so a later DisableAllEnd still sets it back to
        // interactive.
        item.IsInteractive.SChanged -= Item_IsInteractive_SChanged;
        _items.Remove(item);
    }

    /// <summary>
    /// Клинап обработчиков
    /// </summary>
    public void Cleanup()
    {
        // Unsubscribes and forgets every item. The disable flag, the allow list and the disabled
        // set are kept.
        foreach (var item in _items)
        {
            item.IsInteractive.SChanged -= Item_IsInteractive_SChanged;
        }

        _items.Clear();
    }

    /// <summary>
    /// Call when some object change 'Interactive' propperty
    /// </summary>
    void Item_IsInteractive_SChanged(IInteractable item)
    {
        UpdateItemState(item);
    }

    /// <summary>
    /// Get Collection of IInteractable object that have same id strings
    /// Only for <see cref="IInteractable"/> object
    /// </summary>
    private IEnumerable<IInteractable> GetInteractable(string[] ids)
    {
        // Lazy query, so results reflect _items at the moment it is enumerated.
        return _items.Where(i => ids.Contains(i.Id));
    }

    /// <summary>
    /// Safe Update Item State when item required to cange 'interactive' state.
    /// </summary>
    private void UpdateItemState(IInteractable item)
    {
        // We don't change state by self in all state
        if (_isDisableState == false)
            return;

        // If object disabled, skip it
        if (_disabledItems.Contains(item))
            return;

        // If object not disabled but allow for change, skip it
        if (_enabledIds.Contains(item.Id))
            return;

        // If object already disabled, skip it
        if (item.IsInteractive.Value == false)
            return;

        // Object changed state from another return to ours
        SetInteractiveSafe(item, false);
        // Recorded so that DisableAllEnd turns it back on.
        _disabledItems.Add(item);
    }

    /// <summary>
    /// Set <see cref="IInteractable"/> data
    /// </summary>
    private void SetInteractiveSafe(IInteractable item, bool value)
    {
        // A failing setter on one item is logged with its id instead of thrown, so bulk loops
        // carry on to the next item.
        if (item == null)
            return;
        try
        {
            item.IsInteractive.Set(value, false);
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("{0}, {1}, {2}", item.Id, e.Message, e.StackTrace);
        }
    }

#endregion
}
