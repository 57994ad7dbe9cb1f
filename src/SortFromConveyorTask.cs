/*
 * Reorders a conveyor's slots by item demand on each tick and always succeeds. The conveyor is
 * looked up from the context on every tick, not once in OnInit. First it records the slot index of
 * every held item. Then it walks the non-empty slots in order and moves each one in front of the
 * earliest slot it outranks, as found by FindMin. Slot 0 is skipped when its container is
 * delivering. Last, each held item is moved from wherever sorting left it back to its recorded
 * index, so held items keep their places.
 */
using UnityEngine;
using System.Collections.Generic;
using CoreEditor;

[System.Serializable]
[Category ("Human Behaviour")]
public class SortFromConveyorTask : HumanTask
{
    public string conveyorContextKey = "Conveyor";

    [System.NonSerialized]
    ConveyorController _conveyor;

    public string indexToRemoveKey = "indexToRemove";
    public string indexToInsertKey = "indexToInsert";
    
    /// <summary>
    /// Maps each held item's queue token to the index it had before sorting. It is rebuilt on every
    /// tick.
    /// </summary>
    Dictionary<LiveQueueController<ConveyorContainer>.QueueToken, int> _holdItems = new Dictionary<LiveQueueController<ConveyorContainer>.QueueToken, int>();

    // Ищем позицию ради которой перемещать объект
    public override Behaviour.NodeState Tick(float deltaTime)
    {
        _conveyor = Context.Evaluate(conveyorContextKey) as ConveyorController;
        
        _holdItems.Clear();
        for (int i = 0; i < _conveyor.QueueSlots.Count; i++)
        {
            if (_conveyor.QueueSlots[i] != null && !_conveyor.QueueSlots[i].IsEmpty && _conveyor.QueueSlots[i].Item.IsHold)
            {
                _holdItems[_conveyor.QueueSlots[i]] = i;
            }
        }


        int startForSorting = 0;
        // A delivering container in slot 0 is excluded, so it is never moved and never used as a
        // target.
        if(_conveyor.QueueSlots[0] != null && _conveyor.QueueSlots[0].Item != null && _conveyor.QueueSlots[0].Item.WeedContainer.IsDelivering)
        {
            startForSorting = 1;
        }
        
        for (int i = startForSorting; i < _conveyor.QueueSlots.Count; i++)
        {
            if (_conveyor.QueueSlots[i] == null || _conveyor.QueueSlots[i].IsEmpty)
            {
                continue;
            }

            int indexToInsert = FindMin(i);

            MoveConteiner(i, indexToInsert);
        }


        foreach (var item in _holdItems)
        {
            // IndexOf finds where the token ended up after sorting, so it can be moved back to its
            // saved index.
            MoveConteiner(_conveyor.QueueSlots.IndexOf(item.Key), item.Value);
        }

        return SetState(Behaviour.NodeState.Succeed);
	}

    void MoveConteiner(int from, int to)
    {
        if(from != to)
        {
            _conveyor.MoveContainer(from, to);
        }
    }

    /// <summary>
    /// Returns the lowest index before `from` whose demand is lower (HighDemand) or higher
    /// (LowDemand) than the demand at `from`, or returns `from` if there is none. Once index drops
    /// to i, later slots fail `index &gt; i`, so the first match wins. Example with HighDemand and
    /// demands [5, 2, 7], from=2: min=7, and slot 0 has 5 &lt; 7, so the result is 0. With from=1
    /// (demand 2), nothing is lower, so the result is 1.
    /// </summary>
    int FindMin(int from)
    {
        int index = from;
        int min = from >= 0 && from < _conveyor.QueueSlots.Count ? _conveyor.QueueSlots[from].Item.GetCurrentDemand() : 0;

        for (int i = 0; i < _conveyor.QueueSlots.Count; i++)
        {
            var token = _conveyor.QueueSlots[i];

            if (token == null || token.IsEmpty)
            {
                continue;
            }

            if (i == 0 && token.Item.WeedContainer.IsDelivering)
            {
                continue;
            }

            int d = _conveyor.QueueSlots[i].Item.GetCurrentDemand();

            if (_conveyor.SortingType == ConveyorSortingType.HighDemand)
            {
                if (d < min && index > i)
                {
                    index = i;
                    min = d;
                }
            }
            else if (_conveyor.SortingType == ConveyorSortingType.LowDemand)
            {
                if (d > min && index > i )
                {
                    index = i;
                    min = d;
                }
            }
        }
        return index;        
    }
}
