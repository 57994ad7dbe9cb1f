/*
 * Shows one suit on a human's Spine skeleton by setting slot alpha, and shows or hides hand-item
 * slots. Init binds to the human's suit and hand-item properties, so their changes re-run the suit
 * or hand-item update. Slot lists for each suit setup and for hand items are resolved lazily and
 * cached. The skeleton's reset event clears those caches, because resolved slots belong to the
 * skeleton that was reset.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using Object = UnityEngine.Object;

[ExecuteInEditMode]
public class HumanSuitComponent : BehaviourPresenter<IHuman>, ISpineOptimizable
{
    [SerializeField]
    private string _suitName;
    [SerializeField]
    private string _initialSuitName;

    bool ISpineOptimizable.Enabled
    {
        get
        {
            return true;
        }

        set
        {
            if (gameObject.activeInHierarchy && enabled && value)
            {
                UpdateSuit();
            }
        }
    }

    public string SuitName
    {
        get
        {
            // An empty current name falls back to the initial suit name.
            return string.IsNullOrEmpty(_suitName) ? _initialSuitName : _suitName;
        }
    }

    public bool HandItemEnabled
    {
        get
        {
            return !_handItemForceDisabled;
        }
        // The guard lets through only a real change. If the item is enabled and false is assigned,
        // 'false != false' is false, so it proceeds and sets the force-disable flag. Assigning
        // false again then returns early.
        set
        {
            if(_handItemForceDisabled != value)
            {
                return;
            }
            _handItemForceDisabled = !value;
            UpdateHandItem();
        }
    }

    private SkeletonAnimation _animation;
    private IReadOnlyProperty<string> _suit;
    private IReadOnlyProperty<string> _handItem;
    private Dictionary<PeopleEditor.HumanSuitsHolder.SuitSetup, List<Spine.Slot>> _slots;
    private List<Spine.Slot> _handItemSlots;
    private bool _handItemForceDisabled;
    protected void Awake()
    {
        _animation = GetComponentInChildren<SkeletonAnimation>();
        _animation.OnReset += ClearSlots;
    }

    public override void Init(IHuman human)
    {
         // The initial suit comes from static data only when none is serialized.
         if (string.IsNullOrEmpty(_initialSuitName))
        {
            _initialSuitName = Game.Controller.StaticData.PeopleStaticData.SuitHolder.OriginalSuitName;
        }
        // The old properties are unsubscribed first, so calling Init again with another human
        // leaves no handlers on the previous one.
        if(_suit != null)
        {
            _suit.Changed -= RefetchHumanSuit;
        }
        if(_handItem != null)
        {
            _handItem.Changed -= UpdateHandItem;
        }

        _suit = human.Suit;
        _handItem = human.HandItem;

        _suit.Changed += RefetchHumanSuit;
        _handItem.Changed += UpdateHandItem;
        SetSuit(_suit.Value);
        // UpdateSuit runs whatever SetSuit returns, so the first Init always applies alpha.
        UpdateSuit();
        UpdateHandItem();
    }

    private void ClearSlots(SkeletonRenderer sr)
    {
        if(_slots != null)
        {
            _slots.Clear();
        }
        _handItemSlots = null;
    }

    protected void OnDestroy()
    {
        if(_suit != null)
        {
            _suit.Changed -= RefetchHumanSuit;
        }
        if (_handItem != null)
        {
            _handItem.Changed -= UpdateHandItem;
        }
        if(_animation)
        {
            _animation.OnReset -= ClearSlots;
        }
    }

    private void RefetchHumanSuit()
    {
        if(_suit != null)
        {
            ChangeSuit(_suit.Value);
        }
    }

    private bool SetSuit(string suit)
    {
        // Names are lowercased, and a null or empty name becomes the initial suit. It returns true
        // only when the stored name actually changes.
        suit = !string.IsNullOrEmpty(suit) ? suit.ToLowerInvariant() : _initialSuitName;
        if (_suitName == suit)
        {
            return false;
        }
        _suitName = suit;
        return true;
    }
    public void ChangeSuit(string suit, bool force = false)
    {
        if(SetSuit(suit) || force)
        {
            UpdateSuit();
        }
    }

    public void UpdateHandItem()
    {
        if (_animation == null
            || _animation.Skeleton == null)
        {
            return;
        }

        // Hand-item slots are resolved by name once per skeleton, and missing slots are skipped. A
        // null name list leaves this null, so the next call retries.
        if(_handItemSlots == null)
        {
            var slotNames = Game.GetStaticDataSafe().PeopleStaticData.SuitHolder.HandItemsSlots;
            if(slotNames == null)
            {
                return;
            }
            _handItemSlots = new List<Spine.Slot>(slotNames.Count);
            for (int i = 0; i < slotNames.Count; i++)
            {
                var slot = _animation.Skeleton.FindSlot(slotNames[i]);
                if(slot != null)
                {
                    _handItemSlots.Add(slot);
                }
            }
        }
        var slotToActivate = _handItem == null ? string.Empty : _handItem.Value;
        for (int i = 0; i < _handItemSlots.Count; i++)
        {
            var slot = _handItemSlots[i];
            if(slot == null)
            {
                continue;
            }
            // The match is a substring test: a hand-item value of "umbrella_r" shows a slot named
            // "umbrella". With no hand item, or with the item force-disabled, alpha is 0.
            var isVisible = HandItemEnabled && (!string.IsNullOrEmpty(slotToActivate) && slotToActivate.Contains(slot.Data.Name));
            slot.A = isVisible ? 1f : 0f;
        }
    }


    public void UpdateSuit()
    {
        if (_animation == null 
            || _animation.Skeleton == null)
        {
            return;
        }

        // Hiding every other suit first and showing the target after it matters when setups share
        // slots. A shared slot ends visible because the target's pass runs last. Every setup that
        // carries the target name is shown.
        var allSuits = Game.GetStaticDataSafe().PeopleStaticData.SuitHolder.setups;
        var targetSuit = SuitName;
        for (int i = 0; i < allSuits.Count; i++)
        {
            var suit = allSuits[i];
            if (suit.suitName != targetSuit)
            {
                UpdateSlotAlpha(suit, 0f);
            }
        }
        for (int i = 0; i < allSuits.Count; i++)
        {
            var suit = allSuits[i];
            if (suit.suitName == targetSuit)
            {
                UpdateSlotAlpha(suit, 1f);
            }
        }
    }

    /// <summary>
    /// Only the name is copied. Slot alpha changes on the next UpdateSuit or ChangeSuit call.
    /// </summary>
    public void Sync(HumanSuitComponent other)
    {
        SetSuit(other.SuitName);
    }

    /// <summary>
    /// Picks the skeleton slots whose SlotData is in the setup's slot data and caches the result
    /// for each setup, until a skeleton reset clears the dictionary.
    /// </summary>
    private List<Spine.Slot> GetSlots(PeopleEditor.HumanSuitsHolder.SuitSetup setup)
    {
        List<Spine.Slot> slots;
        if (_slots == null)
        {
            _slots = new Dictionary<PeopleEditor.HumanSuitsHolder.SuitSetup, List<Spine.Slot>>();
        }
        else
        {
            if(_slots.TryGetValue(setup, out slots))
            {
                return slots;
            }
        }
        slots = new List<Spine.Slot>();
        var suitSlotsData = Game.GetStaticDataSafe().PeopleStaticData.SuitHolder.GetSuitSlots(setup);
        for (int j = 0; j < _animation.Skeleton.Slots.Count; j++)
        {
            var slot = _animation.Skeleton.Slots.Items[j];
            if(suitSlotsData.Contains(slot.Data))
            {
                slots.Add(slot);
            }
        }
        _slots[setup] = slots;
        return slots;
    }
    private void UpdateSlotAlpha(PeopleEditor.HumanSuitsHolder.SuitSetup setup, float alpha)
    {
        var slots = GetSlots(setup);
        UpdateSlotAlpha(slots, alpha);
    }
    private void UpdateSlotAlpha(IList<Spine.Slot> slots, float alpha)
    {
        for (int i = 0; i < slots.Count; i++)
        {
            var slot = slots[i];
            if (slot != null)
            {
                slot.A = alpha;
            }
        }
    }
}
