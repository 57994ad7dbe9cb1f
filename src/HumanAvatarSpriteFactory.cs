/*
 * Singleton asset, with its Path under Factories, that turns a HumanPresenter into a sprite
 * through a RenderedTexturesManager of HumanRendererHelper, keyed by a string. The key joins the
 * GameObject name, the suit and, unless the configured animation is empty or idle_front, that
 * animation, e.g. Guard_Police or Guard_Police_walk. FetchState and Precache build the same key
 * and the same setup callback, which poses the helper's copy of the human. ResetCachedSprites
 * clears every key matching the human's name, and BeginRendering hands out the manager's
 * IDisposable scope.
 */
using System;
using TextureManagement;
using UnityEngine;

public class HumanAvatarSpriteFactory : ScriptableObjectSingleton<HumanAvatarSpriteFactory>
{
	[Serializable]
	private class HumanAvatarRenderer : RenderedTexturesManager<HumanRendererHelper>
	{
	}

	public const string DefaultRenderingAnimationName = "idle_front";

	[SerializeField]
	[Header("Texture Rendering Settings")]
	private HumanAvatarRenderer _renderer;

	[SerializeField]
	public string _humanRenderingAnimation = "idle_front";

	static HumanAvatarSpriteFactory()
	{
		// Runs before any static member of this class is used, so Path is set before those members
		// reach Instance.
		ScriptableObjectSingleton<HumanAvatarSpriteFactory>.Path = "Factories/" + typeof(HumanAvatarSpriteFactory).Name;
	}

	protected override void Init()
	{
		if (_renderer != null)
		{
			_renderer.ClearCache();
		}
	}

	public static void ClearCache()
	{
		if (ScriptableObjectSingleton<HumanAvatarSpriteFactory>.Instance._renderer != null)
		{
			ScriptableObjectSingleton<HumanAvatarSpriteFactory>.Instance._renderer.ClearCache();
		}
	}

	protected override void Dispose()
	{
		base.Dispose();
		if (_renderer != null)
		{
			_renderer.Dispose();
		}
	}

	private static string FormatKey(HumanPresenter human, string targetSuit, string targetAnimation)
	{
		if (!string.IsNullOrEmpty(targetAnimation))
		{
			return $"{human.gameObject.name}_{targetSuit}_{targetAnimation}";
		}
		return $"{human.gameObject.name}_{targetSuit}";
	}

	private static string FormatKeyPattern(HumanPresenter human)
	{
		// Wildcards on both sides match any key containing the name, covering every suit and
		// animation of that human.
		return $"*{human.gameObject.name}*";
	}

	public static IDisposable BeginRendering()
	{
		return ScriptableObjectSingleton<HumanAvatarSpriteFactory>.Instance._renderer.BeginRendering();
	}

	public static Sprite FetchRenderedSprite(HumanPresenter human, bool cache, string overrideSuit)
	{
		return ScriptableObjectSingleton<HumanAvatarSpriteFactory>.Instance.FetchState(human, cache, overrideSuit);
	}

	public static void ResetCachedSprites(HumanPresenter human)
	{
		ScriptableObjectSingleton<HumanAvatarSpriteFactory>.Instance._renderer.ClearCache(FormatKeyPattern(human));
	}

	public static void PrecacheRenderedSprite(HumanPresenter human, string overrideSuit)
	{
		ScriptableObjectSingleton<HumanAvatarSpriteFactory>.Instance.Precache(human, overrideSuit);
	}

	private void Precache(HumanPresenter human, string overrideSuit)
	{
		if (string.IsNullOrEmpty(overrideSuit))
		{
			// An empty suit is replaced by the original suit, so the key names it and the helper
			// never falls back to the human's current suit.
			overrideSuit = Game.Controller.StaticData.PeopleStaticData.SuitHolder.OriginalSuitName;
		}
		string overrideAnimation = _humanRenderingAnimation;
		// Null both shortens the key and makes the helper play idle_front, so an empty setting and
		// idle_front share one key.
		if (string.IsNullOrEmpty(overrideAnimation) || overrideAnimation == "idle_front")
		{
			overrideAnimation = null;
		}
		string fullKey = FormatKey(human, overrideSuit, overrideAnimation);
		_renderer.EnsureSpriteRendered(fullKey, delegate(HumanRendererHelper hr)
		{
			hr.SetupTarget(human, overrideSuit, overrideAnimation);
		});
	}

	private Sprite FetchState(HumanPresenter human, bool cache, string overrideSuit)
	{
		if (string.IsNullOrEmpty(overrideSuit))
		{
			overrideSuit = Game.Controller.StaticData.PeopleStaticData.SuitHolder.OriginalSuitName;
		}
		string overrideAnimation = _humanRenderingAnimation;
		if (string.IsNullOrEmpty(overrideAnimation) || overrideAnimation == "idle_front")
		{
			overrideAnimation = null;
		}
		string fullKey = FormatKey(human, overrideSuit, overrideAnimation);
		return _renderer.Fetch(fullKey, delegate(HumanRendererHelper hr)
		{
			hr.SetupTarget(human, overrideSuit, overrideAnimation);
		}, null, cache);
	}
}
