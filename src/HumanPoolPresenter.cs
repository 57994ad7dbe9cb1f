/*
 * Keeps one HumanPresenter scene object for each human of the pool controller and tracks which of
 * them are in play. Init destroys any earlier objects, then builds a presenter for every
 * controller human, and each one starts disabled in the inactive list. Callers move presenters
 * between the active and inactive lists with ActivateHuman and DeactivateHuman. The query methods
 * filter those lists by recognition, post, id or name, and the GetPresenter extension looks
 * presenters up through FindPresenter.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic.Extensions;
using UnityEngine;

public class HumanPoolPresenter : MonoBehaviour
{
    [SerializeField] private GameObject _humanPrefab;

    /// <summary>
    /// Activation moves a presenter from the inactive list into this one; deactivation moves it
    /// back, or out of both lists when it is destroyed.
    /// </summary>
    private readonly EList<HumanPresenter> _activeHumans = new EList<HumanPresenter>();
    private readonly EList<HumanPresenter> _inactiveHumans = new EList<HumanPresenter>();

    private IHumanPoolController _controller;
    private HumanAssetUpdater _assetUpdater;

    /// <summary>
    /// Exposes only the active presenters, through a read-only interface over the live list, so
    /// what it shows changes as humans are activated and deactivated.
    /// </summary>
    public IReadonlyList<HumanPresenter> Humans
    {
        get { return _activeHumans; }
    }

    /// <summary>
    /// Must run before the other members: it sets the controller used by LoadAllHumans and
    /// DeactivateHuman and the asset updater handed to each new presenter. Calling it again first
    /// destroys every existing presenter object.
    /// </summary>
    public void Init(IHumanPoolController controller, HumanAssetUpdater humanAssetUpdater)
    {
        Clear();

        _controller = controller;
        _assetUpdater = humanAssetUpdater;

        LoadAllHumans();
    }

    public void DeInit()
    {
    }

    /// <summary>
    /// Searches the active list first and falls back to the inactive one, matching by controller
    /// reference; gives null when the human has no presenter here.
    /// </summary>
    public HumanPresenter FindPresenter(IHuman human)
    {
        HumanPresenter presenter = _activeHumans.Find(p=>p.Controller==human);
        if (presenter == null)
            presenter = _inactiveHumans.Find(p => p.Controller == human);

        return presenter;
    }

    public List<HumanPresenter> GetActiveCelebrities()
    {
        return _activeHumans.FindAll(h => h.Controller.Type.Recognition == HumanCharacteristic.Recognition.Celebrity);
    }
    /// <summary>
    /// Active celebrities come first in the result, followed by inactive ones; GetAllCrews keeps
    /// the same order.
    /// </summary>
    public List<HumanPresenter> GetAllCelebrities()
    {
        List<HumanPresenter> humans = _activeHumans.FindAll(h => h.Controller.Type.Recognition == HumanCharacteristic.Recognition.Celebrity);
        humans.AddRange(_inactiveHumans.FindAll(h => h.Controller.Type.Recognition == HumanCharacteristic.Recognition.Celebrity));
        return humans;
    }
    /// <summary>
    /// A crew member is a human with any of three posts: Staff, Crew or RadioWorker.
    /// </summary>
    public List<HumanPresenter> GetActiveCrews()
    {
        return _activeHumans.FindAll(h => h.Controller.Post.Value == HumanCharacteristic.Post.Staff    ||
                                          h.Controller.Post.Value == HumanCharacteristic.Post.Crew     ||
                                          h.Controller.Post.Value == HumanCharacteristic.Post.RadioWorker);
    }
    public List<HumanPresenter> GetAllCrews()
    {
        List<HumanPresenter> humans = _activeHumans.FindAll(h => h.Controller.Post.Value == HumanCharacteristic.Post.Staff ||
                                                                 h.Controller.Post.Value == HumanCharacteristic.Post.Crew ||
                                                                 h.Controller.Post.Value == HumanCharacteristic.Post.RadioWorker);
        humans.AddRange(_inactiveHumans.FindAll(h => h.Controller.Post.Value == HumanCharacteristic.Post.Staff ||
                                                     h.Controller.Post.Value == HumanCharacteristic.Post.Crew ||
                                                     h.Controller.Post.Value == HumanCharacteristic.Post.RadioWorker));
        return humans;
    }
    /// <summary>
    /// Customers are active humans with Common recognition and no post.
    /// </summary>
    public List<HumanPresenter> GetActiveCustomers()
    {
        return _activeHumans.FindAll(h => h.Controller.Type.Recognition==HumanCharacteristic.Recognition.Common &&
                                                h.Controller.Post.Value == HumanCharacteristic.Post.None);
    }
    public HumanPresenter GetActiveHumanForID(string id)
    {
        return _activeHumans.Find(h => h.Controller.Id == id);
    }
    public HumanPresenter GetActiveHumanForName(string humanName)
    {
        return _activeHumans.Find(h => h.Name == humanName);
    }
    public bool IsHumanActivated(HumanPresenter human)
    {
        return _activeHumans.Contains(human);
    }
    /// <summary>
    /// Picks at random among inactive presenters with the given recognition that also pass filter;
    /// a null filter accepts all of them. Random.Range with ints excludes the upper bound, so with
    /// 3 matches the index is 0, 1 or 2. With no match, null goes to the overload below, which then
    /// does nothing, and null is returned.
    /// </summary>
    public HumanPresenter ActivateHuman(HumanCharacteristic.Recognition recognition, Func<HumanPresenter, bool> filter = null)
    {
        HumanPresenter human = null;
        if(_inactiveHumans.Count>0)
        {
            List<HumanPresenter> inactive = _inactiveHumans.FindAll(a =>a.Controller.Type.Recognition==recognition && (filter==null || filter(a)));
            if(inactive.Count>0)
            {
                human = inactive[UnityEngine.Random.Range(0,inactive.Count)];
            }
        }
        ActivateHuman(human);

        return human;
    }
    /// <summary>
    /// Moves the presenter into the active list; null is ignored and returned as is. Unlike
    /// deactivation, this does not touch the controller's enabled state.
    /// </summary>
    public HumanPresenter ActivateHuman(HumanPresenter human)
    {
        if(human!=null)
        {
            _inactiveHumans.Remove(human);
            _activeHumans.Add(human);
        }

        return human;
    }
    /// <summary>
    /// For any non-null human the controller is disabled first. Without destroy, the presenter
    /// returns to the inactive list, and the Contains check keeps it from being added twice. With
    /// destroy, it leaves both lists, the pool controller is told to destroy the human and the
    /// GameObject is destroyed.
    /// </summary>
    public void DeactivateHuman(HumanPresenter human, bool destroy = false)
    {
        if (human == null)
            return;

        human.Controller.SetEnabled(false);

        _activeHumans.Remove(human);
        if (!destroy)
        {
            if (!_inactiveHumans.Contains(human))
            {
                _inactiveHumans.Add(human);
            }
           
        }
        else
        {
            _inactiveHumans.Remove(human);
            _controller.DestroyHuman(human.Controller);
            Destroy(human.gameObject);
        }
    }

    /// <summary>
    /// All presenters are created inside one BeginRendering scope, and the using block disposes
    /// that scope even if a creation throws.
    /// </summary>
    private void LoadAllHumans()
    {
        _activeHumans.Clear();
        _inactiveHumans.Clear();

        using (HumanAvatarSpriteFactory.BeginRendering())
        {
            foreach (IHuman human in _controller.Humans)
            {
                CreateHuman(human);
            }
        }
    }
    /// <summary>
    /// Builds and initializes a presenter for a human and parks it in the inactive list with its
    /// controller disabled; activation is a separate step.
    /// </summary>
    public HumanPresenter CreateHuman(IHuman human)
    {
        HumanPresenter presenter = CreateHuman(human.Id);
        presenter.Init(human, _assetUpdater);
        _inactiveHumans.Add(presenter);
        presenter.Controller.SetEnabled(false);
        return presenter;

    }
    /// <summary>
    /// The instance is named after the human id and parented with worldPositionStays set to false,
    /// so it keeps the prefab's local position, rotation and scale under this transform.
    /// </summary>
    private HumanPresenter CreateHuman(string id)
    {
        if (!_humanPrefab)
        {
            throw new InvalidOperationException("Failed to create Human - prefab is null");
        }

        GameObject instance = Instantiate(_humanPrefab);
        instance.name = id;
        instance.transform.SetParent(transform, false);

        return instance.GetComponent<HumanPresenter>();
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, while the lists are emptied at once so no
    /// presenter being destroyed stays reachable through them.
    /// </summary>
    private void Clear()
    {
        for (var i = 0; i < _activeHumans.Count; i++)
            Destroy(_activeHumans[i].gameObject);

        for (var i = 0; i < _inactiveHumans.Count; i++)
            Destroy(_inactiveHumans[i].gameObject);

        _activeHumans.Clear();
        _inactiveHumans.Clear();
    }

    /// <summary>
    /// Writes to the Unity log how many active humans with no post demand each strain, one line per
    /// strain name as name : count. For example, two such humans demanding the same strain produce
    /// that strain's name followed by : 2.
    /// </summary>
    public void Demands()
    {
        Dictionary<string, int> counter = new Dictionary<string, int>();
        HumanPresenter[] humans = _activeHumans.ToArray();

        for(int i=0;i< humans.Length;i++)
        {
            if(humans[i].Controller.Post.Value==HumanCharacteristic.Post.None)
            {
                if(!counter.ContainsKey(humans[i].Controller.Demand.Strain.StrainName))
                {
                    counter.Add(humans[i].Controller.Demand.Strain.StrainName, 0);
                }
                counter[humans[i].Controller.Demand.Strain.StrainName]++;
            }
        }

        for(int i=0;i< counter.Keys.Count;i++)
        {
            Debug.Log(counter.Keys.ToEList()[i] + " : " + counter[counter.Keys.ToEList()[i]]);
        }
    }
}
