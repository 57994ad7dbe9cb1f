/*
 * An asset created in the editor that holds inventory card art and maps an item's rarity, lock
 * state, buff type or category to the sprite or colour to draw. The closed-back and mask lookups
 * return null for any rarity other than Special, Rare and Common. The frame, back, leaf and
 * parameter-holder lookups treat every other rarity as Common. When locked is true, the colour
 * lookups return the shared inactive colours, but the frame sprite stays specific to the rarity.
 */
using InventorySystem.Models;

using UnityEngine;

/// <summary>
/// Adds a create-asset menu entry so instances can be made in the editor; the fields below are set
/// in the inspector.
/// </summary>
[CreateAssetMenu(fileName = "ItemCollectionElementSpriteHelper", menuName = "TORDAVEX/ItemCollectionElementSpriteHelper")]
public class ItemCollectionElementSpriteHelper : ScriptableObject
{

    [Header("Back Sprites")]
    [SerializeField]
    private Sprite _rareBackNotOpen;
    [SerializeField]
    private Sprite _specialBackNotOpen;
    [SerializeField]
    private Sprite _commonBackNotOpen;

    [Header("Mask Sprites")]
    [SerializeField]
    private Sprite _rareBackMask;
    [SerializeField]
    private Sprite _specialBackMask;
    [SerializeField]
    private Sprite _commonBackMask;

    /// <summary>
    /// Each rarity has separate base, leaf and frame colours, and the frame colours also tint
    /// parameter holders.
    /// </summary>
    [Header("Back Colors")]
    [SerializeField]
    private Color _rareBackColor;
    [SerializeField]
    private Color _rareBackLeafColor;
    [SerializeField]
    private Color _rareBackFrameColor;

    [SerializeField]
    private Color _specialBackColor;
    [SerializeField]
    private Color _specialBackLeafColor;
    [SerializeField]
    private Color _specialBackFrameColor;

    [SerializeField]
    private Color _commonBackColor;
    [SerializeField]
    private Color _commonBackLeafColor;
    [SerializeField]
    private Color _commonBackFrameColor;

    /// <summary>
    /// Used for every rarity when locked is true.
    /// </summary>
    [Header("Inactive back Colors")]
    [SerializeField]
    private Color _inactiveBackColor;
    [SerializeField]
    private Color _inactiveBackLeafColor;
    [SerializeField]
    private Color _inactiveBackFrameColor;

    [Header("Frame Sprites")]
    [SerializeField]
    private Sprite _rareFrame;
    [SerializeField]
    private Sprite _specialFrame;
    [SerializeField]
    private Sprite _commonFrame;

    /// <summary>
    /// Icons for item and building buff parameters, chosen by GetParameterSpriteByType.
    /// </summary>
    [Header("Parameters Sprites")]
    [SerializeField]
    private Sprite _parameterHumanStrength;
    [SerializeField]
    private Sprite _parameterHumanCharisma;
    [SerializeField]
    private Sprite _parameterHumanIntelligence;
    [SerializeField]
    private Sprite _parameterHumanSpeed;

    [SerializeField]
    private Sprite _parameterBuildingCharisma;
    [SerializeField]
    private Sprite _parameterBuildingSuccesful;
    [SerializeField]
    private Sprite _parameterGrowSpeed;
    [SerializeField]
    private Sprite _parameterSaleBonus;

    /// <summary>
    /// Icons for item categories, chosen by GetCategorySpriteByType.
    /// </summary>
    [Header("Category Sprites")]
    [SerializeField]
    private Sprite _buildingEquipmentCategory;
    [SerializeField]
    private Sprite _handItemCategory;
    [SerializeField]
    private Sprite _outfitCategory;


    /// <summary>
    /// Returns the back sprite for an unopened item; rarities without a case give null.
    /// </summary>
    public Sprite GetClosedItemByType(GameConstants.Rarity type)
    {
        Sprite rt = null;
        switch (type)
        {
            case GameConstants.Rarity.Special:
                rt = _specialBackNotOpen;
                break;
            case GameConstants.Rarity.Rare:
                rt = _rareBackNotOpen;
                break;
            case GameConstants.Rarity.Common:
                rt = _commonBackNotOpen;
                break;
        }
        return rt;
    }

    /// <summary>
    /// Mask sprites follow the same three-way mapping and also give null for other rarities.
    /// </summary>
    public Sprite GetMaskSpriteByType(GameConstants.Rarity type)
    {
        Sprite rt = null;
        switch (type)
        {
            case GameConstants.Rarity.Special:
                rt = _specialBackMask;
                break;
            case GameConstants.Rarity.Rare:
                rt = _rareBackMask;
                break;
            case GameConstants.Rarity.Common:
                rt = _commonBackMask;
                break;
        }
        return rt;
    }

    /// <summary>
    /// Pairs a frame sprite with its tint so callers get both from one lookup.
    /// </summary>
    public struct RaritySpriteInfo
    {
        public Sprite RaritySprite;
        public Color RarityColor;
    }


    /// <summary>
    /// For example, Rare with locked true gives the rare frame sprite tinted with the inactive
    /// frame colour.
    /// </summary>
    public RaritySpriteInfo GetFrameSpriteInfoByType(GameConstants.Rarity type, bool locked)
    {
        var rt = new RaritySpriteInfo();
        switch (type)
        {
            case GameConstants.Rarity.Special:
                rt.RaritySprite = _specialFrame;
                rt.RarityColor = locked? _inactiveBackFrameColor : _specialBackFrameColor;
                break;
            case GameConstants.Rarity.Rare:
                rt.RaritySprite = _rareFrame;
                rt.RarityColor = locked ? _inactiveBackFrameColor : _rareBackFrameColor;
                break;
            default:
                rt.RaritySprite = _commonFrame;
                rt.RarityColor = locked ? _inactiveBackFrameColor : _commonBackFrameColor;
                break;
        }
        return rt;
    }

    public Color GetBackColorByType(GameConstants.Rarity type, bool locked)
    {
        // The lock state takes priority over rarity, so every locked item gets the same back
        // colour.
        if (locked)
        {
            return _inactiveBackColor;
        }
        switch (type)
        {
            case GameConstants.Rarity.Special:
                return _specialBackColor;
            case GameConstants.Rarity.Rare:
                return _rareBackColor;
            default:
                return _commonBackColor;
        }
    }

    /// <summary>
    /// Follows the same rules as GetBackColorByType, using the leaf colours.
    /// </summary>
    public Color GetLeafColorByType(GameConstants.Rarity type, bool locked)
    {
        if (locked)
        {
            return _inactiveBackLeafColor;
        }
        switch (type)
        {
            case GameConstants.Rarity.Special:
                return _specialBackLeafColor;
            case GameConstants.Rarity.Rare:
                return _rareBackLeafColor;
            default:
                return _commonBackLeafColor;
        }
    }

    /// <summary>
    /// Maps two building buffs and six item buffs to their icons; any other buff type returns null.
    /// </summary>
    public Sprite GetParameterSpriteByType(GameConstants.BuffTypes type)
    {
        Sprite rt = null;
        switch (type)
        {
            case GameConstants.BuffTypes.Building_SuccesfulBonus:
                return _parameterBuildingSuccesful;
            case GameConstants.BuffTypes.Building_CharismaBonus:
                return _parameterBuildingCharisma;

            case GameConstants.BuffTypes.Item_AddSpeed:
                return _parameterHumanSpeed;
            case GameConstants.BuffTypes.Item_AddCharisma:
                return _parameterHumanCharisma;
            case GameConstants.BuffTypes.Item_GrowSpeedBuff:
                return _parameterGrowSpeed;
            case GameConstants.BuffTypes.Item_AddIntelligence:
                return _parameterHumanIntelligence;
            case GameConstants.BuffTypes.Item_AddStrength:
                return _parameterHumanStrength;
            case GameConstants.BuffTypes.Item_SaleBonus:
                return _parameterSaleBonus;
        }
        return rt;
    }

    /// <summary>
    /// Returns exactly the frame colours that GetFrameSpriteInfoByType uses, so holders match the
    /// frame tint.
    /// </summary>
    public Color GetParameterHolderColorByType(GameConstants.Rarity type, bool locked)
    {
        if (locked)
            return _inactiveBackFrameColor;

        switch (type)
        {
            case GameConstants.Rarity.Special:
                return _specialBackFrameColor;
            case GameConstants.Rarity.Rare:
                return _rareBackFrameColor;
            default:
                return _commonBackFrameColor;
        }
    }

    /// <summary>
    /// Three categories have sprites; any other category returns null.
    /// </summary>
    public Sprite GetCategorySpriteByType(ItemCategories type)
    {
        Sprite rt = null;
        switch (type)
        {
            case ItemCategories.BuildingEquipment:
                return _buildingEquipmentCategory;
            case ItemCategories.HandItem:
                return _handItemCategory;
            case ItemCategories.Outfit:
                return _outfitCategory;
        }
        return rt;
    }

}
