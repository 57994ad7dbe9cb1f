/*
 * Caches Spine slot lookups by name for one skeleton renderer and empties the cache whenever the
 * renderer raises OnReset.
 */
using System.Collections.Generic;
using Spine;
using Spine.Unity;

public class SpineSkeletonSlotsCache
{
    private readonly SkeletonRenderer _renderer;
    private readonly bool _cacheMissing;
    private readonly Dictionary<string, Slot> _slots = new Dictionary<string, Slot>();

    public SpineSkeletonSlotsCache(SkeletonRenderer renderer, bool cacheMissing)
    {
        _renderer = renderer;
        _cacheMissing = cacheMissing;
        if (_renderer != null)
        {
            _renderer.OnReset += r => _slots.Clear();
        }
    }

    public Slot FetchSlot(string slotName)
    {
        Slot slot;
        if (_slots.TryGetValue(slotName, out slot))
        {
            return slot;
        }
        // Nothing is cached while there is no renderer or skeleton, so a later call searches
        // again.
        if (_renderer == null || _renderer.Skeleton == null)
        {
            return null;
        }
        slot = _renderer.Skeleton.FindSlot(slotName);
        // With cacheMissing, a name that is not found is stored as null and returned from the
        // cache without a new search until the next reset.
        if (slot != null || _cacheMissing)
        {
            _slots[slotName] = slot;
        }
        return slot;
    }
}
