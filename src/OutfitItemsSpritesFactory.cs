/*
 * Produces cached outfit item sprites by rendering them with OutfitItemRenderer through a
 * RenderedTexturesManager held on a singleton asset. FetchOutfitItemSprite checks that the outfit
 * config names a known suit, then fetches by a key built from the item id and config, setting up
 * the renderer with that config when a render is needed.
 */
using System;
using PeopleEditor;
using TextureManagement;
using UnityEngine;

public class OutfitItemsSpritesFactory : ScriptableObjectSingleton<OutfitItemsSpritesFactory>
{
	[Serializable]
	private class OutfitRenderer : RenderedTexturesManager<OutfitItemRenderer>
	{
	}

	[Header("Texture Rendering Settings")]
	[SerializeField]
	private OutfitRenderer _renderer;

	static OutfitItemsSpritesFactory()
	{
		// The static constructor sets Path before any static member is first used: "Factories/"
		// followed by the class name.
		Path = "Factories/" + typeof(OutfitItemsSpritesFactory).Name;
	}

	public static IDisposable BeginRendering()
	{
		return Instance._renderer.BeginRendering();
	}

	public static Sprite FetchOutfitItemSprite(InventorySystem.Models.ItemType outfitItem)
	{
		return Instance.FetchOutfitSprite(outfitItem);
	}

	private Sprite FetchOutfitSprite(InventorySystem.Models.ItemType outfitItem)
	{
		if ( outfitItem == null ) return null;
		
		// When Game.Controller is null, the suits holder is loaded directly instead of being taken
		// from static data.
		HumanSuitsHolder suitsHolder = 
			(Game.Controller == null) 
				? HumanSuitsHolder.Load()
				: Game.Controller.StaticData.PeopleStaticData.SuitHolder;
		
		// Items whose outfit config is not a known suit get no sprite.
		if ( !suitsHolder.ContainsSuit(outfitItem.OutfitConfig)) return null;

		return
			_renderer.Fetch(
				FormatKey(outfitItem),
				oir =>
				{
					oir.SetupOutfitConfig(outfitItem.OutfitConfig);
				});
	}

	private static string FormatKey(InventorySystem.Models.ItemType item)
	{
		// For id hat and config gardener the key is OutfitItem_hat_gardener.
		return string.Format("OutfitItem_{0}_{1}", item.Id, item.OutfitConfig);
	}

	[ContextMenu("Clear Cache")]
	private void ClearCache()
	{
		// The wildcard pattern matches the keys built by FormatKey.
		_renderer?.ClearCache("OutfitItem_*.*");
	}

	protected override void Init()
	{
		// Init clears the whole cache, not only the outfit keys.
		_renderer?.ClearCache();
	}

	protected override void Dispose()
	{
		_renderer?.Dispose();
	}
}
