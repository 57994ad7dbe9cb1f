/*
 * Paints a human's Spine skeleton slots in one skin color. Init takes the color from the human's
 * type, and UpdateSkinColor writes it into every chosen slot's RGBA. The chosen slots are found
 * once, by name rules plus a colors holder, and cached in _slotToRepaint. Sync copies another
 * component's color and clears the cache, so the next update finds the slots again.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using Object = UnityEngine.Object;

public class HumanSkinColorComponent : BehaviourPresenter<IHuman>, ISpineOptimizable
{
    [SerializeField]
    private Color _skinColor;
    private List<Spine.Slot> _slotToRepaint;

    /// <summary>
    /// Reads as always enabled. Setting it to true repaints, but only on an active and enabled
    /// component.
    /// </summary>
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
                UpdateSkinColor();
            }
        }
    }

    public Color SkinColor
    {
        get
        {
            return _skinColor;
        }

        set
        {
            _skinColor = value;
        }
    }

    private SkeletonAnimation _animation;
    /// <summary>
    /// Looks for the SkeletonAnimation on this object first, then in its children, and caches the
    /// first one found.
    /// </summary>
    private SkeletonAnimation Animation
    {
        get
        {
            if (_animation == null)
            {
                _animation = GetComponent<SkeletonAnimation>();
                if(_animation == null)
                {
                    _animation = GetComponentInChildren<SkeletonAnimation>();
                }
            }
            return _animation;
        }
    }

    public override void Init(IHuman controller)
    {
        _skinColor = controller.Type.View.color;
        UpdateSkinColor();
    }

    [ContextMenu("Update Skin Color")]
    public void UpdateSkinColor()
    {
        UpdateSlotsToRepaint();
        // Stays null only while the skeleton or its slots are unavailable, and then nothing is
        // painted.
        if (_slotToRepaint == null)
        {
            return;
        }
        for (int i = 0; i < _slotToRepaint.Count; i++)
        {
            var slot = _slotToRepaint[i];
            slot.R = _skinColor.r;
            slot.G = _skinColor.g;
            slot.B = _skinColor.b;
            slot.A = _skinColor.a;
        }
    }
    public void Sync(HumanSkinColorComponent other)
    {
        if(other != null)
        {
            _skinColor = other.SkinColor;
            _slotToRepaint = null;
        }
    }
    private void UpdateSlotsToRepaint()
    {
        if (_slotToRepaint != null)
        {
            return;
        }
        if (Animation == null
            || Animation.Skeleton == null
            || Animation.Skeleton.Slots == null)
        {
            return;
        }

        // The list is created before the holder is checked. With no holder the cache stays an
        // empty non-null list, so later updates paint nothing until Sync clears it.
        _slotToRepaint = new List<Spine.Slot>();
        // Falls back to loading the holder through PeopleEditor when Game.Controller is null.
        var colors = Game.Controller == null ? PeopleEditor.HumanSkinColorsHolder.Load() : Game.Controller.StaticData.PeopleStaticData.ColorHolder;
        if(colors == null)
        {
            return;
        }

        for (int i = 0; i < Animation.Skeleton.Slots.Count; i++)
        {
            var slot = Animation.Skeleton.Slots.Items[i];
            if(slot == null)
            {
                continue;
            }
            if (IsPaintingSlot(colors, slot))
            {
                _slotToRepaint.Add(slot);
            }
        }
    }
    /// <summary>
    /// A slot is painted if its name contains "body_0" or "head", or equals an explicit slot name.
    /// It is also painted if it contains "_body" and any mask string. For example, "arm_body_l"
    /// with mask "arm" passes through the mask rule.
    /// </summary>
    private static bool IsPaintingSlot(PeopleEditor.HumanSkinColorsHolder colors, Spine.Slot target)
    {
        string name = target.Data.Name;
        if (name.Contains("body_0"))
            return true;
        if (name.Contains("head"))
            return true;
        if (colors.ExplicitSlots != null && colors.ExplicitSlots.Length > 0)
        {
            for (int i = 0; i < colors.ExplicitSlots.Length; i++)
            {
                if (name == colors.ExplicitSlots[i])
                    return true;
            }
        }

        if (colors.SlotsMask != null && colors.SlotsMask.Length > 0 && name.Contains("_body"))
        {
            for (int i = 0; i < colors.SlotsMask.Length; i++)
            {
                var endstr = colors.SlotsMask[i];
                if (name.Contains(endstr))
                    return true;
            }

        }

        return false;
    }   
   
}
