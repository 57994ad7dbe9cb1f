using System;

public class CharacterInfoWindowController : BaseWindowController
{
    private CharacterInfoWindowPresenter _characterInfoWindowPresenter;

    /// <summary>
    /// Reads the presenter's property; valid only after Init.
    /// </summary>
    public IReadOnlyProperty<ReconTypes> CurrentReconType { get { return _characterInfoWindowPresenter.CurrentReconType; } }

    private HumanPresenter _previousHuman;

    public CharacterInfoWindowController(WindowsPriority priority) : base(priority)
    {
    }

    public override void Init()
    {
        _type = WindowType.CharacterInfoWindow;
        _presenter = CreateWindowView(_canvas, Type);
        _presenter.Hide();
        _characterInfoWindowPresenter = _presenter as CharacterInfoWindowPresenter;
        _characterInfoWindowPresenter.Init();
    }

    /// <summary>
    /// Unity's implicit bool on the presenter is false for destroyed objects, so the window update,
    /// selection and the click sound run only for a live human.
    /// </summary>
    public void SelectHuman(HumanPresenter human)
    {
        if (human)
        {
            _characterInfoWindowPresenter.UpdateHuman(human.Controller);
            human.Controller.Select(true);
            MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Click", false, 0f);
        }
    }

    public bool isHumansEquals(IHuman human)
    {
        return _characterInfoWindowPresenter.isHumansEquals(human);
    }
}
