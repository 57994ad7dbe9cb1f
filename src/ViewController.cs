using Core.Audio;
using Core.Data;
using TycoonBuilder;
using UnityEngine;

/// <summary>
/// The view side of the running game: the city, human and banner presenters found in the loaded
/// scenes, the spawning of humans on the streets and the audio channels.
/// </summary>
public class ViewController : MonoSingleton<ViewController>
{
    /// <summary>
    /// Reachable without an instance, so views can subscribe before the game view exists.
    /// </summary>
    public static class Events
    {
        public static readonly HumanSpawnController SpawnController = new HumanSpawnController();
    }

    private readonly BoolProperty _isBannersBlocked = new BoolProperty();
    private readonly BoolProperty _isLevelUpWindowBlocked = new BoolProperty();

    private CityPresenter _cityPresenter;
    private HumanPoolPresenter _humanPoolPresenter;
    private IAudioManager _audioManager;

    /// <summary>
    /// While true, no banner is shown.
    /// </summary>
    public BoolProperty IsBannersBlocked
    {
        get { return _isBannersBlocked; }
    }

    public IReadOnlyProperty<bool> IsLevelUpWindowBlocked
    {
        get { return _isLevelUpWindowBlocked; }
    }

    public HumanSpawnController SpawnController
    {
        get { return Events.SpawnController; }
    }

    public CityPresenter CityPresenter
    {
        get
        {
            if (!_cityPresenter)
            {
                _cityPresenter = FindObjectOfType<CityPresenter>();
            }
            return _cityPresenter;
        }
    }

    public HumanPoolPresenter HumanPoolPresenter
    {
        get
        {
            if (!_humanPoolPresenter)
            {
                _humanPoolPresenter = FindObjectOfType<HumanPoolPresenter>();
            }
            return _humanPoolPresenter;
        }
    }

    /// <summary>
    /// Created on first use; clips are looked up by key among the application's resources.
    /// </summary>
    public IAudioManager AudioManager
    {
        get
        {
            if (_audioManager == null)
            {
                _audioManager = new AudioManager(gameObject, AppResources.Instance.ResourceManager);
            }
            return _audioManager;
        }
    }

    public void Init(GameController controller)
    {
        // The recon routes come first: a crew member's presenter takes the nearest of their waypoints as it is made.
        if (CityPresenter != null && CityPresenter.Recon != null)
        {
            CityPresenter.Recon.Init();
        }

        if (HumanPoolPresenter != null)
        {
            HumanPoolPresenter.Init(controller.User.Humans, controller.StaticData.PeopleStaticData.HumanAssets);
        }
        else
        {
            Logger.Error.Log(this, "No HumanPoolPresenter in the scene");
        }

        if (CityPresenter != null)
        {
            CityPresenter.Init(controller.City);
        }
        else
        {
            Logger.Error.Log(this, "No CityPresenter in the scene");
        }

        var banners = FindObjectOfType<BannersPresenter>();
        if (banners)
        {
            banners.Init(controller.Banners);
        }
    }

    /// <summary>
    /// Humans are spawned only when the scene has a human pool to take them from.
    /// </summary>
    public void StartController()
    {
        if (HumanPoolPresenter != null)
        {
            SpawnController.Start();
        }
    }

    public void DeInit()
    {
        SpawnController.Stop();

        if (HumanPoolPresenter != null)
        {
            HumanPoolPresenter.DeInit();
        }
    }
}
