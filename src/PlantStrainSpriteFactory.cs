/*
 * Produces sprites for plant strains from a singleton ScriptableObject configured in the editor.
 * Leaf sprites blend the source provider's base leaf, tinted with a primary colour, and a pattern
 * tinted with a secondary colour. Strain icons blend that leaf with the strain's bud at an offset,
 * and both kinds are passed to an ITextureBlenderManager chosen by _generationType in Init.
 * Growth-state icons come from a matching StrainStateAlternative when one exists, and otherwise
 * from the PlantRenderer, which renders a configured PlantTextureRenderer for the strain and
 * state. The source sprites and jar colours live in separate assets loaded from Resources on first
 * use.
 */
using UnityEngine;

using System;
using System.IO;
using System.Collections.Generic;

using TextureManagement;
using TextureManagement.Generation;

using GameConstants;

public sealed class PlantStrainSpriteFactory : ScriptableObjectSingleton<PlantStrainSpriteFactory>
{
	#region Nested classes

	[System.Serializable]
	public class StrainStateAlternative
	{
		public string StrainName;
		
		public Plant.GrowthStates TargetState;
		
		public Sprite Icon;
		
		public string IconPath;
	}
	#endregion

	#region Interface

	public static Sprite PrimaryLeaf
	{
		get { return SourceProvider.Leaf; }
	}

	public static Sprite[] Patterns
	{
		get { return SourceProvider.Patterns; }
	}
	
	public static Sprite[] Buds
	{
		get
		{
			return Instance._buds;
		}
	}

	public static Color[] PrimaryColors
	{
		get
		{
			return Instance._primaryColors;
		}
	}

	public static Color[] SecondaryColors
	{
		get
		{
			return Instance._secondaryColors;
		}
	}
	
	public static Color[] JarFillMainColors
	{
		get
		{
			return JarsColorsProvider.JarFillMainColor;
		}
	}
	
	public static Color[] JarFillTopColors1
	{
		get
		{
			return JarsColorsProvider.JarFillTopColor1;
		}
	}
	
	public static Color[] JarFillTopColors2
	{
		get
		{
			return JarsColorsProvider.JarFillTopColor2;
		}
	}
	
	public static Color[] JarFillTopColors3
	{
		get
		{
			return JarsColorsProvider.JarFillTopColor3;
		}
	}


	#endregion

	#region Implementation


    /// <summary>
    /// Filled lazily by GetSourceProvider; it stays null after a failed load, so the next access
    /// tries again.
    /// </summary>
    private PlantStrainSourceSpritesProvider _sourceProvider;
    private static PlantStrainSourceSpritesProvider SourceProvider
    {
		get { return Instance.GetSourceProvider(); }
    }

    private PlantStrainJarColorsProvider _jarColorsProvider;
    private static PlantStrainJarColorsProvider JarsColorsProvider
	{
		get { return Instance.GetJarsColorsProvider(); }
	}

	/// <summary>
	/// Configures the base singleton to load this asset from
	/// GameData/Strains/PlantStrainSpriteFactory, a path built from the type name, with
	/// UseAppResources set.
	/// </summary>
	static PlantStrainSpriteFactory()
	{
		var type = typeof(PlantStrainSpriteFactory);
		Path = "GameData/Strains/" + type.Name;
		UseAppResources = true;
	}
	

	/// <summary>
	/// Per-strain caches that TryGetCachedSprite reads from and ResetSprites empties one strain at
	/// a time.
	/// </summary>
	private readonly Dictionary<PlantsModels.PlantStrain, Sprite> _strainLeafsSprites = new Dictionary<PlantsModels.PlantStrain, Sprite>();
	private readonly Dictionary<PlantsModels.PlantStrain, Sprite> _strainSprites = new Dictionary<PlantsModels.PlantStrain, Sprite>();

	public static Sprite FetchLeafSprite(PlantsModels.PlantStrain strain)
	{
		var that = Instance;

		var cached = that.TryGetCachedSprite(strain, that._strainLeafsSprites);
		if (cached) return cached;

		// The blend key is built only from PatternId, PrimaryColorId and SecondaryColorId, so
		// strains sharing those three ids share a key.
		var data = new LeafSourceData(that, strain);

		return that._manager.FetchSprite(data);
	}

	public static Sprite FecthStrainSprite(PlantsModels.PlantStrain strain)
	{
		var that = Instance;

		var cached = that.TryGetCachedSprite(strain, that._strainSprites);
		if (cached) return cached;

		// The leaf composite is fetched first because the strain icon is built on top of it and
		// its name becomes part of the icon's key.
		var rlsp = strain.GetLeafSprite();

		var data = new StrainSourceData(that, rlsp, strain.GetBudSprite());

		return that._manager.FetchSprite(data, true);
	}

    /// <summary>
    /// Resets the cached sprites of the specified strain (call this after changing strain data)
    /// </summary>
    public static void ResetSprites(PlantsModels.PlantStrain strain)
    {
        var that = Instance;
        that._strainSprites.Remove(strain);
        that._strainLeafsSprites.Remove(strain);
    }

	/// <summary>
	/// Unity's overloaded bool test treats a destroyed sprite as false; finding one clears the
	/// whole dictionary, not just that entry, and returns null so the caller builds a new sprite.
	/// </summary>
	private Sprite TryGetCachedSprite(PlantsModels.PlantStrain strain, Dictionary<PlantsModels.PlantStrain, Sprite> cache)
	{
		Sprite spr;
		if (cache.TryGetValue(strain, out spr))
		{
			if (!spr)
			{
				cache.Clear();
			}
			else
			{
				return spr;
			}
		}

		return null;
	}

	#region Plant State

	public static void PrecachePlantStates(Plant.GrowthStates state, IEnumerable<PlantsModels.PlantStrain> strains)
	{
		Instance.PreCachePlantStates(state, strains);
	}

	public static Sprite FetchPlantState(PlantsModels.PlantStrain strain, Plant.GrowthStates state)
	{
		return Instance.FetchState(strain, state);
	}

	/// <summary>
	/// Renders one sprite per strain for the given state; the using block disposes _renderer once
	/// the loop over all strains ends.
	/// </summary>
	private void PreCachePlantStates(Plant.GrowthStates state, IEnumerable<PlantsModels.PlantStrain> strains, bool destroyRenderer = true)
	{
		using (var toDestroy = _renderer)
		{
			foreach (var strain in strains)
			{
				// Built the same way as in FetchState, so a precached render and a later fetch use
				// the same key.
				var key = FormatKeyExtended(string.Format(RenderedPlantStateFormat, (int) state), strain);

				_renderer.EnsureSpriteRendered(key, pr =>
				{
					pr.SetStrain(strain, state);
				});
			}
		}
	}

	private Sprite FetchState(PlantsModels.PlantStrain strainType, Plant.GrowthStates state)
	{
		// A hand-set alternative icon takes priority over rendering.
		var alt = TryFetchAlternativeRender(strainType, state);

		if (alt)
		{
			return alt;
		}

		// Example: state value 2 gives the prefix PlantState_2, then FormatKeyExtended appends
		// PatternId, PrimaryColorId, SecondaryColorId, BudId and Successful, so strains differing
		// in any of these get separate renders.
		var key = FormatKeyExtended(string.Format(RenderedPlantStateFormat, (int)state), strainType);

		using (var toRelease = _renderer)
		{
			// The callback puts the strain and state on the PlantTextureRenderer used for the
			// render; _renderer is disposed when the block ends, after Fetch returns.
			return _renderer.Fetch(key, pr =>
			{
				pr.SetStrain(strainType, state);
			});
		}
	}

	private Sprite TryFetchAlternativeRender(PlantsModels.PlantStrain strainType, Plant.GrowthStates state)
	{
				if (_alternatives == null || _alternatives.Length <= 0)
				{
					return null;
				}
		
				// The first entry matching both StrainName and state wins; names are compared
				// exactly.
				var alt = Array.Find(_alternatives, a => a.StrainName == strainType.StrainName && a.TargetState == state);
				if (alt == null)
				{
					return null;
				}
		
				if (alt.Icon)
				{
					return alt.Icon;
				}
		
				
				if (!string.IsNullOrEmpty(alt.IconPath))
				{
					// A loaded icon is stored on the entry so later calls skip Resources.Load; a
					// failed load is retried on every call.
					var loadedIcon = Resources.Load<Sprite>(alt.IconPath);
					if (loadedIcon)
					{
						alt.Icon = loadedIcon;
						return loadedIcon;
					}
				}


		return null;
	}

	#endregion

	/// <summary>
	/// The blender must exist before any Fetch*Sprite call uses _manager; the renderer's cache is
	/// cleared in full because clearCache is false.
	/// </summary>
	protected override void Init()
	{
		InitBlender();
		InitRenderer(false);
	}

    protected override void Dispose()
    {
        DisposeRenderer();
    }

    #endregion
	

	#region Source data classes

	/// <summary>
	/// Common part of every blend request: the cache key, plus the pivot read from the factory.
	/// SourceProvider here is the factory instance, not the sprite provider asset.
	/// </summary>
	private abstract class BaseSourceData : ISourceTexturesData
	{
		private readonly string _key;
        
        
        protected readonly PlantStrainSpriteFactory SourceProvider;

		protected BaseSourceData(PlantStrainSpriteFactory sourceProvider, string key)
		{
			SourceProvider = sourceProvider;
			_key = key;
		}
		
		public string Key
		{
			get { return _key; }
		}
		
		public Vector2 SpritePivot
		{
            get
            {
				return SourceProvider._spritesPivot;
			}
        }

		public abstract ICollection<ITextureBlendTarget> GetBlendTargets();

		protected class BlendTarget : ITextureBlendTarget
		{
			public Sprite Sprite { get; set; }
			
			public Color ColorTint { get; set; }
			
			public Vector2 Offset { get; set; }
		}
	}

	private class LeafSourceData : BaseSourceData
	{
		private readonly int _patternId;
		private readonly int _primaryColorId;
		private readonly int _secondaryColorId;

		public LeafSourceData(PlantStrainSpriteFactory sourceProvider, PlantsModels.PlantStrain strain) : 
			base(sourceProvider, FormatKey(sourceProvider._leafSpritePrefix, strain))
		{
			_patternId = strain.PatternId;
			_primaryColorId = strain.PrimaryColorId;
			_secondaryColorId = strain.SecondaryColorId;
		}

		public override ICollection<ITextureBlendTarget> GetBlendTargets()
		{
			// Ids are checked against the array lengths before indexing and reported as
			// ArgumentException; the base leaf is listed first and the pattern overlay second.
			if (Patterns == null || _patternId >= Patterns.Length)
			{
				throw new ArgumentException("Failed to get Plant Strain pattern sprite: PatternId is invalid");
			}
			if (PrimaryColors == null || _primaryColorId >= PrimaryColors.Length)
			{
				throw new ArgumentException("Failed to get Plant Strain primary color: PrimaryColorId is invalid");
			}
			if (SecondaryColors == null || _secondaryColorId >= SecondaryColors.Length)
			{
				throw new ArgumentException("Failed to get Plant Strain secondary color: SecondaryColor is invalid");
			}

			var targets = new[]
			{
				new BlendTarget
				{
					Sprite = PrimaryLeaf,
					ColorTint = PrimaryColors[_primaryColorId]
				},
				new BlendTarget
				{
					Sprite = Patterns[_patternId],
					ColorTint = SecondaryColors[_secondaryColorId]
				}
			};

			return targets;

		}
	}

	private class StrainSourceData : BaseSourceData
	{
		private readonly Sprite _leafSprite;
		private readonly Sprite _budSprite;

		public StrainSourceData(PlantStrainSpriteFactory sourceProvider, Sprite leaf, Sprite bud) :
			base(sourceProvider, leaf.name + '_' + (bud ? bud.name : "???"))
		{
			// The base constructor builds the key before this body runs, so a missing bud puts the
			// placeholder ??? into the key instead of failing there, and this check then throws.
			if (!bud) throw new ArgumentNullException("bud");

			_leafSprite = leaf;
			_budSprite = bud;
		}

		public override ICollection<ITextureBlendTarget> GetBlendTargets()
		{
			// Both layers are untinted; only the bud is shifted, by _budOnStrainOffset.
			var targets = new[]
			{
				new BlendTarget
				{
					Sprite = _leafSprite,
					ColorTint = Color.white
				},

				new BlendTarget
				{
					Sprite = _budSprite,
					ColorTint = Color.white,
					Offset = SourceProvider._budOnStrainOffset
				}
			};

			return targets;
		}
	}

	#endregion

    #region Path to source providers
    private PlantStrainSourceSpritesProvider GetSourceProvider()
    {
		// Unity's == treats a destroyed asset as null, so a destroyed provider is loaded again.
		if (_sourceProvider != null)
		{
			return _sourceProvider;
		}
		
		_sourceProvider = Resources.Load<PlantStrainSourceSpritesProvider>(_spritesProviderFullPath);
		// A failed load is logged and null is returned; nothing is cached, so each access retries
		// the load.
		if (_sourceProvider == null)
		{
			Debug.LogError("Failed to load PlantStrainSourceSpritesProvider at path " + _spritesProviderFullPath);
		}
		return _sourceProvider;
    }

    private PlantStrainJarColorsProvider GetJarsColorsProvider()
    {
		if (_jarColorsProvider != null)
		{
			return _jarColorsProvider;
		}
		
		// Loaded and retried the same way as the sprite provider.
		_jarColorsProvider = Resources.Load<PlantStrainJarColorsProvider>(_jarColorsProviderFullPath);
		if (_jarColorsProvider == null)
		{
			Debug.LogError("Failed to load PlantStrainJarColorsProvider at path " + _jarColorsProviderFullPath);
		}
		return _jarColorsProvider;
    }
    #endregion


    // Naming managment

    private const string Prefix = "PlantState";
	/// <summary>
	/// Begins with Prefix, so the wildcard InitRenderer builds from Prefix covers keys made from
	/// this format.
	/// </summary>
	private const string RenderedPlantStateFormat = "PlantState_{0}";

	private enum GenerationTypes
	{
		Separated,
		Atlas
	}

	[Header("Textures Blending Settings")]
	[SerializeField]
	private string _spritesProviderFullPath;

    [SerializeField]
	private string _jarColorsProviderFullPath;

	[SerializeField]
	private GenerationTypes _generationType;

	[SerializeField]
	private string _leafSpritePrefix;
	
	[SerializeField]
	private string _atlasName;

	[SerializeField]
	private Vector2 _budOnStrainOffset;
	
	[SerializeField]
	private Vector2 _spritesPivot;

	[SerializeField]
	private Vector2 _atlasSlotSize;

	[SerializeField]
	[Header("Strains Buds")]
	private Sprite[] _buds;
	
	[Header("Blending Colors")]
	[SerializeField]
	private Color[] _primaryColors;
	[SerializeField]
	private Color[] _secondaryColors;

	[Header("Texture Rendering")]
	[SerializeField]
	private PlantRenderer _renderer;
	
	[SerializeField]
	private StrainStateAlternative[] _alternatives;

	[System.Serializable]
	private class PlantRenderer : RenderedTexturesManager<PlantTextureRenderer>
	{
	}

	private void InitBlender()
	{
		switch (_generationType)
		{
			case GenerationTypes.Separated:
				_manager = new SeparetedTextureBlenderManager();
				break;
			case GenerationTypes.Atlas:
				// A bad slot size is logged, but the atlas manager is still created with it.
				if (_atlasSlotSize.x <= 0 || _atlasSlotSize.y <= 0)
				{
					Debug.LogError("For proper atlas generating please set correct _atlasSlotSize", this);
				}
				_manager = new AtlasTextureBlenderManager(_atlasName, _atlasSlotSize);
				break;
			default:
				// Reached only for an enum value outside the two declared ones.
				throw new InvalidOperationException();
		}
	}

	[ContextMenu("Reset Cache")]
	private void ResetCache()
	{
		// Clears the renderer's whole cache, as Init does.
		InitRenderer(false);
	}

	private void InitRenderer(bool clearCache = false)
	{
		// With no renderer configured there is no render cache to clear.
		if (_renderer == null)
		{
			return;
		}

		if (clearCache)
		{
			_renderer.ClearCache(Prefix + "*.*");
		}
		else
		{
			_renderer.ClearCache();
		}
	}

    private void DisposeRenderer()
    {
        if (_renderer != null)
        {
            _renderer.Dispose();
        }
    }

	private ITextureBlenderManager _manager;

	/// <summary>
	/// Example: prefix Leaf with ids 2, 0 and 5 gives Leaf_2_0_5.
	/// </summary>
	private static string FormatKey(string prefix, PlantsModels.PlantStrain strain)
	{
		return string.Format("{0}_{1}_{2}_{3}", 
			prefix, strain.PatternId, strain.PrimaryColorId, strain.SecondaryColorId);
	}

	private static string FormatKeyExtended(string prefix, PlantsModels.PlantStrain strain)
	{
		return string.Format("{0}_{1}_{2}_{3}_{4}_{5}",
			prefix, strain.PatternId, strain.PrimaryColorId, strain.SecondaryColorId, strain.BudId, strain.Successful);
	}

}
