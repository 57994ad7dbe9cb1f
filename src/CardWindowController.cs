/*
 * Owns the card window view and decides whether it shows hire info for a celebrity or for a plain
 * human, keeping that flag current as celebrity lives start and end. Init creates the hidden view
 * and subscribes to both spawn events, and Destroy removes those handlers after the base cleanup.
 * UpdateCelebrityInfo stores the celebrity so that later life events can be matched to it.
 */
using UnityEngine;

public class CardWindowController : BaseWindowController
{
    CardWindowPresenter _cardWindowPresenter;

    private HumanPresenter _celebrity;

    public CardWindowController(WindowsPriority priority) : base(priority)
    {
    }

    public override void Init()
    {
        InitWindow();

        ViewController.Events.SpawnController.CelebrityLifeStarted += OnCelebrityLifeChanged;
        ViewController.Events.SpawnController.CelebrityLifeEnded += OnCelebrityLifeChanged;
    }

    public void InitWindow()
    {
        _type = WindowType.CardWindow;
        _presenter = CreateWindowView(_canvas, Type);
        _presenter.Hide();
        _cardWindowPresenter = _presenter as CardWindowPresenter;
        _cardWindowPresenter.Init();
    }

    public void UpdateCelebrityInfo(HumanPresenter celebrity)
    {
        _celebrity = celebrity;

        var creator = _celebrity != null ? Game.Controller.User.Humans.GetHuman(_celebrity.name) : null;
        var active = _celebrity != null && ViewController.Instance.HumanPoolPresenter.GetActiveHumanForName(_celebrity.name) != null;

        // Because || binds looser than &&, this is true when there is no celebrity, or when it has
        // no post and has not been purchased.
        var isNeedToShowHireInfo = celebrity == null || celebrity.Controller.Post.Value == GameConstants.HumanPostType.none && !celebrity.Controller.Purchased.Value;

        // Only a found, active user human can hide the hire info, which then shows when life
        // points are at most zero and the check above holds: 0 life points with no post and no
        // purchase gives true, 5 life points gives false.
        if (creator != null && creator.Found.Value && active) 
            _cardWindowPresenter.IsNeedToShowHireInfo = !(creator.LifePoint.Value > 0 || !isNeedToShowHireInfo);
        else 
            _cardWindowPresenter.IsNeedToShowHireInfo = true;

        _cardWindowPresenter.UpdateInfo(_celebrity);
    }

    public void UpdateHumanInfo(HumanPresenter human)
    {
        _cardWindowPresenter.IsNeedToShowHireInfo = false;
        _cardWindowPresenter.UpdateHumanInfo(human);
    }

    public override void Destroy()
    {
        base.Destroy();

        ViewController.Events.SpawnController.CelebrityLifeStarted -= OnCelebrityLifeChanged;
        ViewController.Events.SpawnController.CelebrityLifeEnded -= OnCelebrityLifeChanged;
    }

    void OnCelebrityLifeChanged(HumanPresenter celebrity)
    {
        // Reacts only to the stored celebrity, matched by Name, and shows hire info exactly when
        // an active human with that name is in the pool.
        if (_cardWindowPresenter != null && _celebrity != null && celebrity.Name.Equals(_celebrity.Name)) 
            _cardWindowPresenter.IsNeedToShowHireInfo = ViewController.Instance.HumanPoolPresenter.GetActiveHumanForName(_celebrity.name) != null;
    }
}
