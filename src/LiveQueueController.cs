/*
 * Maintains a fixed number of ordered slots, each holding null or a QueueToken that ties an item
 * to its position and reservation state. Items reserve a slot with TryReserveSlot, confirm it with
 * TryApplyReserved, and leave through TryRemoveFromQueue or Dequeue from the front. Each of these
 * calls UpdateState, which slides items forward into free slots and renumbers their positions. The
 * Changed event reports applies, removals and moves to outside listeners, and subclasses can
 * override UpdateState and the reservation rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel.Extensions;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

public class LiveQueueController<TItem>
    where TItem : class
{
    public enum QueueTicketStates
    {
        None,
        Reserved,
        Stay
    }

    /// <summary>
    /// Handle given to an item while it is in the queue. Its OnStateChanged fires on any State or
    /// Position change, but the queue reacts only to the switch to None.
    /// </summary>
    public class QueueToken
    {
        public Action<QueueToken> OnStateChanged;

        public TItem Item { get; private set; }
        public bool IsEmpty { get { return null == Item; } }

        private QueueTicketStates _state;
        public QueueTicketStates State
        {
            get { return _state; }
            private set
            {
                if (_state == value)
                {
                    return;
                }

                _state = value;
                if (OnStateChanged != null)
                {
                    OnStateChanged(this);
                }
            }
        }

        private int _position;
        public int Position
        {
            get
            {
                return _position;
            }
            set
            {
                if (_position == value)
                {
                    return;
                }

                _position = value;
                if (OnStateChanged != null)
                {
                    OnStateChanged(this);
                }
            }
        }

        /// <summary>
        /// OnStateChanged has no listeners yet, so setting Position and State here raises nothing.
        /// A null item leaves the state at None.
        /// </summary>
        public QueueToken(TItem item, int pos)
        {
            Item = item;
            Position = pos;
            if (item != null)
            {
                State = QueueTicketStates.Reserved;
            }

        }

        public void Apply()
        {
            State = QueueTicketStates.Stay;
        }

        /// <summary>
        /// Position is cleared through the field, so no event fires for it. The State change to
        /// None then fires once, letting the queue unhook and recompact, and only after that are
        /// the item and listeners dropped.
        /// </summary>
        public void Dispose()
        {
            _position = -1;
            State = QueueTicketStates.None;
            Item = null;
            OnStateChanged = null;
        }
    }

    public event Action<LiveQueueController<TItem>, NotifyCollectionChangedEventArgs> Changed;

    protected readonly ObservableCollection<QueueToken> _slots = new ObservableCollection<QueueToken>();

    protected int _count;

    /// <summary>
    /// Compares Size with the reserved count, so a queue of size 0 counts as full.
    /// </summary>
    virtual public bool IsFull { get { return Size == Count; } }

    virtual public int Size { get { return _slots.Count; } }

    virtual public int Count { get { return _count; } }

    public IObservableReadonlyCollection<QueueToken> Slots { get { return _slots; } }

    /// <summary>
    /// Must run before the other calls. It clears the slots and fills them with size nulls, which
    /// fixes Size.
    /// </summary>
    public void Init(int size)
    {
        _slots.Clear();

        for (int i = 0; i < size; i++)
        {
            _slots.Add(null);
        }

        OnInit();
    }

    virtual protected void OnInit() { }

    /// <summary>
    /// Refuses when the last slot holds any token. With an index, tokens at that index and beyond
    /// are shifted one step back, starting from the end: with [A, B, empty] and index 0 the moves
    /// give [empty, A, B], and the token lands in slot 0. Without an index, the first null or empty
    /// slot is used.
    /// </summary>
    virtual public QueueToken TryReserveSlot(TItem item, int index = -1)
    {
        if (_slots.Count > 0 && _slots[_slots.Count - 1] != null)
        {
            return null;
        }

        var slot = -1;
        if (index >= 0)
        {
            for (int i = _slots.Count - 1; i > index; i--)
            {
                if (_slots[i - 1] != null && !_slots[i - 1].IsEmpty)
                {
                    _slots.Move(i - 1, i);
                }
            }
            slot = index;
        }
        else
        {
            for (int i = 0; i < Size; i++)
            {
                if (_slots[i] == null || _slots[i].IsEmpty)
                {
                    slot = i;
                    break;
                }
            }
        }
        if (slot < 0)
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

    public QueueToken TryApplyReserved(TItem item)
    {
        // Items are matched with Equals here, while Contains compares references.
        var token = _slots.FirstOrDefault(s =>s != null && s.Item != null && s.Item.Equals(item));
        if (token != null)
            token.Apply();


        // The Add notification fires on apply, not on reservation, so listeners only see confirmed
        // places.
        if (token != null && Changed != null)
            Changed(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, token, token.Position));
        return token;
    }

    public QueueToken TryRemoveFromQueue(TItem item)
    {
        var token = _slots.FirstOrDefault(s => s != null && s.Item != null && s.Item.Equals(item));
        // A missing item is logged, and the slots are still recompacted before null is returned.
        if (token == null)
        {
            Logger.Warning.Log("Did not find item in queue to delete");
            UpdateState();
            return null;
        }

        var index = _slots.IndexOf(token);
        --_count;
        // The slot is cleared before Dispose, so the State change to None inside Dispose
        // recompacts a queue that no longer holds this token.
        _slots[index] = null;


        token.Dispose();

        if (Changed != null)
        {
            Changed(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));
        }
        UpdateState();
        return token;
    }

    public void TryMoveItem(int fromIndex, int to)
    {
        // The token is captured before the move so the event carries the moved slot's content.
        var from = _slots[fromIndex];
        _slots.Move(fromIndex, to);
        UpdateState();

        if (Changed != null)
            Changed(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, from, fromIndex, to));
    }

    public bool Contains(TItem item)
    {
        for (int i = 0; i < _slots.Count; i++)
        {
            if (_slots[i] != null && _slots[i].Item == item)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Only the front slot is checked: an empty front gives null even if later slots hold items.
    /// After a removal, the remaining items move up through UpdateState.
    /// </summary>
    public TItem Dequeue()
    {
        var slot = _slots.FirstOrDefault();

        if (slot != null && !slot.IsEmpty)
        {
            --_count;

            var item = slot.Item;
            _slots[0] = null;
            slot.Dispose();
            UpdateState();

            if (Changed != null)
            {
                Changed(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));
            }

            return item;
        }

        return null;
    }

    /// <summary>
    /// Returns the front item without removing it, or null when the front slot is null or empty.
    /// </summary>
    public TItem Pick()
    {
        var slot = _slots.FirstOrDefault();

        if (slot != null)
        {

            return  slot.Item;
        }

        return null;
    }

    public IEnumerable<TItem> EnumerateValues()
    {
        foreach (var slot in _slots)
        {
            if (slot != null && !slot.IsEmpty)
            {
                
                yield return slot.Item;
      
            }
        }
    }

    /// <summary>
    /// Pulls each item forward into the run of free slots before it, then sets every token's
    /// Position to its index. With [empty, A, empty, B] the moves give [A, empty, empty, B] and
    /// then [A, B, empty, empty], ending with A at 0 and B at 1.
    /// </summary>
    virtual protected void UpdateState()
    {
        for (int i = 0; i < Size - 1; i++)
        {
            var s = _slots[i];

            if (s == null || s.IsEmpty || s.Position < 0)
            {
                if (_slots[i + 1] != null && !_slots[i + 1].IsEmpty)
                {
                    for (int j = 0; i - j >= 0 && (_slots[i - j] == null || _slots[i - j].IsEmpty); j++)
                    {
                        _slots.Move(i - j + 1, i - j);
                    }

                }

            }
        }

        for (int i = 0; i < Size; i++)
        {
            if (_slots[i] != null)
            {
                _slots[i].Position = i;
            }
        }
    }

    /// <summary>
    /// Indexes outside the slots count as not empty, which the scans use as a boundary.
    /// </summary>
    protected bool IsSlotEmpty(int index)
    {
        return (index >= 0 && index < _slots.Count && (_slots[index] == null || _slots[index].IsEmpty));
    }

    /// <summary>
    /// Unhooks a token once it is disposed and recompacts the slots; Reserved, Stay and position
    /// changes are ignored.
    /// </summary>
    protected void Slot_OnStateChanged(QueueToken handler)
    {

        if (handler.State == QueueTicketStates.None)
        {
            handler.OnStateChanged -= Slot_OnStateChanged;
            UpdateState();
        }
    }
}
