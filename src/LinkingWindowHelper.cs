/*
 * Maps link state and link type to the texts, colours and icons shown by the linking window and
 * its items. Colours and icons come from the Inspector, and texts are fixed constants. Each type
 * check tests only for Warehouses, so any other LinkingBuildingType gets the shop variant.
 */
using UnityEngine;

public class LinkingWindowHelper : MonoBehaviour
{
	private const string WarehouseLinkingSubheader = "Link Warehouse";
	private const string SellhouseLinkingSubheader = "Link Conveyor";
	/// <summary>
	/// Public so the window can show it as the header before any slot is clicked.
	/// </summary>
	public const string EmptyBuildingHeaderText = "Select Building";
	/// <summary>
	/// {0} receives the plural building name built in GetEmptyHelpByLinkingType.
	/// </summary>
	private const string EmptyBuildingHelpText = "You don't have any available {0}";
	private const string WarehouseText = "Warehouse";
	private const string SellhouseText = "Shop";
	private const string LinkedStatusText = "Linked";
	private const string UnlinkedStatusText = "Unlinked";
	private const string LinkActionText = "LINK";
	private const string UnlinkActionText = "UNLINK";
	private const string HintWarehouseText = "Link any your Warehouses. You can link many spots.";
	private const string HintSellhouseText = "Select a Shop to link one of your Warehouses conveyors. One conveyor can be linked to one Shop at time";

	[Header("Common")]
	[SerializeField]
	private Color _linkedColor;
	[SerializeField]
	private Color _unlinkedColor;

	[SerializeField]
	private Color _nextElementColor;
	[SerializeField]
	private Color _currentElementColor;

	[SerializeField]
	private Sprite _warehouseTypeIcon;
	[SerializeField]
	private Sprite _sellHouseTypeIcon;

	public Color GetColorByStatus(bool isLinked) 
	{
		return isLinked ? _linkedColor : _unlinkedColor;
	}

	public Sprite GetBuildingTypeIconByLinkingType(LinkingBuildingType type) 
	{
		return type == LinkingBuildingType.Warehouses ? _warehouseTypeIcon : _sellHouseTypeIcon;
	}

	public string GetBuildingNameByLinkingType(LinkingBuildingType type) 
	{
		return type == LinkingBuildingType.Warehouses ? WarehouseText : SellhouseText;
	}

	public string GetSubHeaderByLinkingType(LinkingBuildingType type) 
	{
		return type == LinkingBuildingType.Warehouses ? WarehouseLinkingSubheader : SellhouseLinkingSubheader;
	}

	public string GetEmptyHelpByLinkingType(LinkingBuildingType type) 
	{
		var typeName = type == LinkingBuildingType.Warehouses ? WarehouseText : SellhouseText;
		// The plural is formed by appending s: Warehouse gives You don't have any available
		// Warehouses, and Shop gives Shops.
		var content = string.Format(EmptyBuildingHelpText, typeName + "s");
		return content;
	}

	/// <summary>
	/// Alternates row colours: even indexes (0, 2, 4) get _nextElementColor and odd ones get
	/// _currentElementColor. A negative odd index yields -1 from %, so it also gets
	/// _currentElementColor.
	/// </summary>
	public Color GetElementColor(int index) 
	{
		return index % 2 == 0 ? _nextElementColor : _currentElementColor;
	}

	public string GetStatusText(bool isLinked) 
	{
		return isLinked ? LinkedStatusText : UnlinkedStatusText;
	}

	/// <summary>
	/// Offers the action opposite to the state: a linked item shows UNLINK and an unlinked one
	/// shows LINK.
	/// </summary>
	public string GetActionText(bool isLinked) 
	{
		return isLinked ? UnlinkActionText : LinkActionText;
	}
}
