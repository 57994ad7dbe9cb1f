/*
 * Specialises the live queue for humans so that entries shift forward over time instead of all at
 * once. Every slot change restarts a coroutine on Director.Instance that walks the slots and moves
 * each human into the free slots ahead. Before some steps it waits a random time between the
 * configured bounds. New humans go straight after the last occupied slot, leaving earlier gaps for
 * the coroutine to close. While a human sits in a slot its Post value is watched, and once that
 * value becomes non-zero the human is removed from the queue.
 */
using System;
using System.Collections;
using UnityEngine;


public class HumanQueueController : LiveQueueController<IHuman>
{
    private float _minMovementTimeout;
    private float _maxMovementTimeout;
    private MonoBehaviour _coroutineExecutor;

    private Coroutine _moveSlotsCoroutine;
    public IBuildingController Building { get; private set; }

    public HumanQueueController()
    {
    }

    /// <summary>
    /// A maxMovementTimeout of zero or below, including the default, turns the random waits off, so
    /// the coroutine moves everyone without pausing.
    /// </summary>
    public void Init(IBuildingController building, int size, float minMovementTimeout = -1, float maxMovementTimeout = -1)
    {
        Init(size);
        Building = building;
        _minMovementTimeout = minMovementTimeout;
        _maxMovementTimeout = maxMovementTimeout;
        _coroutineExecutor = Director.Instance;
        // Subscribed after the base Init has filled the slots, so only later slot assignments are
        // tracked.
        _slots.CollectionChanged += Slots_CollectionChanged;
    }

    public void DeInit()
    {
        Building = null;
        _slots.CollectionChanged -= Slots_CollectionChanged;
    }

    private void Slots_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Assigning through the indexer raises Replace, which is how tokens enter and leave slots
        // here. Move actions keep the same tokens and need no rewiring.
        if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
        {
            foreach (QueueToken slot in e.OldItems)
            {
                if (slot != null && slot.Item != null)
                {
                    slot.Item.Post.SChanged -= Slot_Item_Post_ValueChanged;
                }
            }

            foreach (QueueToken slot in e.NewItems)
            {
                if (slot != null && slot.Item != null)
                {
                    slot.Item.Post.SChanged += Slot_Item_Post_ValueChanged;
                }

            }
        }

    }

    private void Slot_Item_Post_ValueChanged(IHuman sender)
    {
        if (sender.Post.Value != 0)
        {
            TryRemoveFromQueue(sender);
        }
    }

    /// <summary>
    /// The queue counts as full as soon as its last slot is taken, even with gaps ahead of it.
    /// </summary>
    public override bool IsFull { get { return !IsSlotEmpty(Size - 1); } }

    public override QueueToken TryReserveSlot(IHuman item, int index = -1)
    {
        if (_slots.Count > 0 && _slots[_slots.Count - 1] != null)
        {
            return null;
        }

        var slot = -1;
        // Scans from the back for the last occupied slot that is followed by a free one.
        // IsSlotEmpty is false outside the range, so i = -1 acts as a filled slot before the
        // front. With slots [A, empty, B, empty] the scan stops at i = 2 and reserves slot 3. With
        // all slots empty it reaches i = -1 and reserves slot 0.
        for (int i = Size - 1; i >= -1; i--)
        {
            if (!IsSlotEmpty(i) && IsSlotEmpty(i + 1))
            {
                slot = i + 1;
                break;
            }
        }

        if (slot < 0 || slot >= Size)
        {
            return null;
        }

        ++_count;

        var token = new QueueToken(item, slot);
        _slots[slot] = token;
        token.OnStateChanged += Slot_OnStateChanged;

        UpdateState();

        return token;
    }

    protected override void UpdateState()
    {
        if (_coroutineExecutor == null)
        {
            return;
        }

        // Only one shifting pass runs at a time; a new change restarts it from the front with the
        // current slots.
        if (_moveSlotsCoroutine != null)
        {
            _coroutineExecutor.StopCoroutine(_moveSlotsCoroutine);
        }

        _moveSlotsCoroutine = _coroutineExecutor.StartCoroutine(MoveSlotsCoroutine());
    }

    IEnumerator MoveSlotsCoroutine()
    {
        for (int i = 0; i < Size - 1; i++)
        {
            var slot = _slots[i];

            if (IsSlotEmpty(i) || slot.Position < 0)
            {
                if (!IsSlotEmpty(i + 1))
                {
                    for (int j = 0; i - j >= 0 && IsSlotEmpty(i - j); j++)
                    {
                        // A wait happens only on the step that brings a human into the front slot
                        // or right behind another occupied slot.
                        if (_maxMovementTimeout > 0 && !IsSlotEmpty(i - j + 1) && (i - j == 0 || !IsSlotEmpty(i - j - 1)))
                        {
                            const float mult = 1;
                            yield return new WaitForSeconds(UnityEngine.Random.Range(_minMovementTimeout * mult, _maxMovementTimeout * mult));
                        }
                        _slots.Move(i - j + 1, i - j);
                        if (!IsSlotEmpty(i - j))
                        {
                            // Only moved humans get their Position refreshed here, whereas the
                            // base pass renumbers every slot.
                            _slots[i - j].Position = i - j;
                        }
                    }
                }
            }
        }
    }
}
