/*
 * Owns every human in the game session. Init rebuilds them from saved state plus static data: it
 * registers types, restores saved humans, adds each static celebrity and preset human that is
 * still missing, and then generates citizens. The purchased and found sublists are kept in step by
 * subscribing to each human's property changes. GetState saves only runtime-only types and the
 * humans worth keeping. Pause and Resume are passed to every human.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic.Extensions;
using System.Collections.ObjectModel.Extensions;
using System.Linq;
using Celebrities;
using DependecyInjection;
using PeopleEditor;
using UnityEngine;

public partial class HumanPoolController : IDeInitializable, IPausable
	, IDemandUsersController, IHumanPoolController, IController<UserHumansState, HumansStaticData, HumanGeneratorStaticData, CelebritiesData>
	, IStateOwner<UserHumansState>
{
	HumansStaticData _staticData;
	CelebritiesData _staticCelebritiesData;
	HumanGenerator _generator;

	/// <summary>
	/// This is the master list. The two collections below are subsets maintained by SubscribeHuman
	/// and the change handlers.
	/// </summary>
	readonly EList<HumanEntity, IHuman> _humans = new EList<HumanEntity, IHuman>();
	readonly EObservableCollection<HumanEntity, IHuman> _purchasedHumans = new EObservableCollection<HumanEntity, IHuman>();
	readonly EObservableCollection<HumanEntity, IHuman> _foundHumans = new EObservableCollection<HumanEntity, IHuman>();
	IReadOnlyProperty<int> _userLevel;

	IEnumerable<IDemandUser> IDemandUsersController.GetDemandUsers()
	{
		// The query is lazy, so the enabled filter is applied each time the result is enumerated.
		var users = _humans.AsReadonly()
			.Where(h => h.Enabled.Value)
			.Cast<IDemandUser>();
		return users;
	}

	public IReadonlyList<IHuman> Humans
	{
		get { return _humans; }
	}

	public IObservableReadonlyCollection<IHuman> PurchasedHumans
	{
		get { return _purchasedHumans; }
	}

	public IObservableReadonlyCollection<IHuman> FoundHumans
	{
		get { return _foundHumans; }
	}

	public HumansStaticData StaticData
	{
		get { return _staticData; }
	}

	public CelebritiesData StaticCelebritiesData
	{
		get { return _staticCelebritiesData; }
	}

	public int GenerateHumansCount
	{
		get { return _staticData.GeneratedCitizensCount; }
	}
}

//state
public partial class HumanPoolController
{
	public UserHumansState GetState()
	{
		// Only types that are neither static humans nor celebrity types are saved, and only if
		// some human with a post uses them, for example generated citizens.
		var state = new UserHumansState
			{
				Types = _humans.AsReadonly()
				.Where(h => h.Post.Value != HumanCharacteristic.Post.None)
				.Select(h => h.Type)
				.Where(t => (!_staticData.Humans.Contains(t)) && !_staticCelebritiesData.ContainsCelebrity(t.Id))
				.ToList()
				,
				Humans = _humans.AsReadonly()
					.Where(h => _staticData.PresetHumans == null || _staticData.PresetHumans.Find(ph => ph.TypeId == h.Type.Id) == null)
					.Where(h => (h.Post.Value != HumanCharacteristic.Post.None) || _foundHumans.Contains(h))
					.Select(h => h.GetState())
					.ToList(),
			};

		return state;
	}

	public void Init(UserHumansState state, HumansStaticData humansData, HumanGeneratorStaticData peopleEditorData, CelebritiesData celebritiesData)
	{
		_staticData = humansData;
		_staticCelebritiesData = celebritiesData;
		_generator = new HumanGenerator(peopleEditorData);

		//init from static templates
		_humans.Clear();
		_foundHumans.Clear();

		//STATIC HUMAN TYPES
		var types = new Dictionary<string, HumanType>();
		// Later registrations overwrite earlier ones with the same Id, so celebrity types override
		// saved types, and saved types override static ones.
		RegisterTypes(types, _staticData.Humans);
		RegisterTypes(types, state.Types);
		RegisterTypes(types, _staticCelebritiesData.Celebrities.Select(cd => cd.Type));

		for (int i = 0; i < state.Humans.Count; i++)
		{
			HumanState hs = state.Humans[i];

			HumanType type;
			// A saved human whose type cannot be resolved aborts the whole Init.
			if (!types.TryGetValue(hs.TypeId, out type))
				throw new InvalidOperationException("Failed to get HumanType = " + hs.TypeId);

			CelebrityData cd = _staticCelebritiesData.GetCelebrityData(hs.TypeId);
			HumanEntity h = HumanEntity.Create(hs, type, cd);

			// A saved common human without a post is logged and discarded.
			if (h.Post.Value == HumanCharacteristic.Post.None && h.Type.Recognition == HumanCharacteristic.Recognition.Common)
			{
				Logger.Error.Log("Human has post 'None' and recognition 'Common', but saved in game state, ignoring. " + "Id = " + h.Id);
				continue;
			}

			_humans.Add(h);
			SubscribeHuman(h);
		}

		//STATIC CELEBRITIES 
		for (int i = 0; i < _staticCelebritiesData.Celebrities.Count; i++)
		{
			CelebrityData cd = _staticCelebritiesData.Celebrities[i];
			// EnsureHuman skips ids that already exist, so celebrities restored from the save keep
			// their saved state.
			EnsureHuman(cd.Type, cd, null);
		}

		//preset humans
		if (_staticData.PresetHumans != null)
		{
			for (int i = 0; i < _staticData.PresetHumans.Count; i++)
			{
				HumanState hs = _staticData.PresetHumans[i];
				HumanType type;
				// Unlike saved humans, a preset with an unknown type is skipped silently.
				if (!types.TryGetValue(hs.TypeId, out type)) continue;
				EnsureHuman(type, null, hs);
			}
		}

		var expController = DependencyResolver<IExperienceController>.Resolve();
		// The level property must be captured before GenerateHumans, which reads it.
		_userLevel = expController.CurrentLevel;

		GenerateHumans();
	}

	public void DeInit()
	{
		foreach (var h in _humans)
		{
			UnSubscribeHuman(h);
		}

		_humans.Clear();
	}

	/// <summary>
	/// Matches on Type.Id, so each type yields at most one human through this path.
	/// </summary>
	private void EnsureHuman(HumanType type, CelebrityData cd, HumanState state)
	{
		HumanEntity h = _humans.Find(he => he.Id == type.Id);
		if (h != null) return;

		h = state == null ? HumanEntity.Create(type, cd) : HumanEntity.Create(state, type, cd);
		_humans.Add(h);
		SubscribeHuman(h);
	}

	/// <summary>
	/// The human gets no celebrity data and is not passed through SubscribeHuman, so it joins
	/// neither sublist through change tracking.
	/// </summary>
	public IHuman CreateHuman(HumanState state, HumanType type)
	{
		var human = HumanEntity.Create(state, type, null);
		_humans.Add(human);
		return human;
	}

	public bool DestroyHuman(IHuman human)
	{
		// Lookup goes through the IHuman view. A non-negative index means the object is one of the
		// stored HumanEntity instances.
		int index = _humans.AsInterfaceReadonly().IndexOf(human);
		if (index < 0) return false;
		_humans[index].DeInit();
		_humans.RemoveAt(index); //human is HumanEntity in case if index >= 0

		return true;
	}
}

public partial class HumanPoolController : IHumanPoolController
{
	public void RecalculateHumanStats(IHuman human)
	{
		// The cast throws for an IHuman that is not a HumanEntity.
		RecalculateHumanStatsImpl((HumanEntity)human);
	}

	void RecalculateHumanStatsImpl(HumanEntity human)
	{
		// Only generated types are recalculated: the generator rewrites the type's stats for the
		// current level, and the human then re-reads them.
		if (human.Type.IsGenerated)
		{
			_generator.RecalculateHumanStats(human.Type, _userLevel.Value);
			human.UpdateStats();
		}
	}
}

public partial class HumanPoolController
{
	void SubscribeHuman(HumanEntity h)
	{
		// An already-purchased human is listed at once. Otherwise the handler waits for a change
		// and adds or removes the human according to its new value.
		if (h.Purchased.Value)
		{
			_purchasedHumans.Add(h);
		}
		else
		{
			h.Purchased.SChanged += Human_Purchased_SChanged;
		}

		// The found listener is attached only while the human is unfound, and OnHumanFound adds
		// without checking the value.
		if (h.Found.Value)
		{
			_foundHumans.Add(h);
		}
		else
		{
			h.Found.SChanged += this.OnHumanFound;
		}
	}

	void UnSubscribeHuman(HumanEntity h)
	{
		h.Purchased.SChanged -= Human_Purchased_SChanged;
		h.Found.SChanged -= this.OnHumanFound;
	}

	void OnHumanFound(IHuman human)
	{
		var h = (HumanEntity)human;
		_foundHumans.Add(h);
	}

	void Human_Purchased_SChanged(IHuman human)
	{
		var h = (HumanEntity)human;
		if (human.Purchased.Value)
		{
			_purchasedHumans.Add(h);
		}
		else
		{
			_purchasedHumans.Remove(h);
		}
	}

	void GenerateHumans()
	{
		// The set is seeded with every existing type id, and each generated id is added to it, so
		// later calls are told to avoid all earlier names. Generated humans are not subscribed.
		var unigueNames = new HashSet<string>(_humans.AsReadonly().Select(h => h.Type.Id));
		int generatedHumans = GenerateHumansCount;
		for (int i = 0; i < generatedHumans; ++i)
		{
			HumanType genHuman = _generator.GenerateHumanType(_userLevel.Value, unigueNames);
			unigueNames.Add(genHuman.Id);
			genHuman.IsGenerated = true;
			var h = HumanEntity.Create(genHuman, null);
			_humans.Add(h);
		}
	}

	static void RegisterTypes(Dictionary<string, HumanType> container, IEnumerable<HumanType> types)
	{
		// A null sequence is ignored.
		if (types == null) return;
		foreach (var t in types)
			container[t.Id] = t;
	}

	public IHuman GetHuman(string name)
	{
		return _humans.Find(h => h.Id == name);
	}
}

//iPausable impl
public partial class HumanPoolController
{
	public void Pause()
	{
		foreach (IPausable pausable in _humans)
			pausable.Pause();
	}

	public void Resume()
	{
		foreach (IPausable pausable in _humans)
			pausable.Resume();
	}
}

public partial class HumanPoolController
{
	public IList<string> FetchPurchasedCelebrityIds()
	{
		// Returns null before Init has set the static data.
		if (_staticData == null)
			return null;

		var list = new List<string>();

		for (int i = 0; i < _humans.Count; i++)
		{
			var human = _humans[i];

			if (human.Purchased.Value && human.Type.Recognition == HumanCharacteristic.Recognition.Celebrity)
			{
				list.Add(human.Type.Id);
			}
		}

		return list;
	}
}
