/*
 * Shows one jailed or hospitalised human as a list row: name, avatar, four stats, a Recover or
 * Bail label, a countdown bar and a redemption price. SetHumanInfo fills the row. It then starts a
 * GameTimer for the seconds left until the given exit date, reads the price and schedules a later
 * price refresh. Timer ticks move the progress bar and free the human once no time is left. The
 * select and pay buttons report back through OnTapHumanSelectEvent and the employees' redemption
 * call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class JailHospitalInfoPresenter : ViewPresenter
{
    public event Action<JailHospitalInfoPresenter> OnTapHumanSelectEvent;

    /// <summary>
    /// Full stay length in seconds, 2*60*60 = 7200, used as the denominator of the progress bar; a
    /// human with 1800 s left shows 0.25.
    /// </summary>
    private const float _TIME_IN_JAIL_HOSPITAL = 2*60f*60f;

    /// <summary>
    /// Redemption price from the last UpdatePrice call; the window reads it for the pay panel text.
    /// </summary>
    public float Price { get; private set; }

    [SerializeField]
    Image _background;
    [SerializeField]
    Image _icon;
    [SerializeField]
    Text _name;
    [SerializeField]
    Text _srength;
    [SerializeField]
    Text _intelligence;
    [SerializeField]
    Text _speed;
    [SerializeField]
    Text _charisma;
    [SerializeField]
    Text _priceText;
    [SerializeField]
    Text _lableText;
    [SerializeField]
    UIButtonPresenter _payOutBtn;
    [SerializeField]
    UIProgressBarPresenter _detention;
    [SerializeField]
    UIButtonPresenter _buttonSelect;

    /// <summary>
    /// Seconds until the exit date at the moment SetTimer ran; OnTimeChanged subtracts the timer's
    /// reported value from it to get the time still left.
    /// </summary>
    float _timeLeftOnShow;
    IHuman _human;

    public IHuman Human
    {
        get { return _human; }
    }


    /// <summary>
    /// Id returned by the scheduler for the pending price refresh, kept so OnDestroy can cancel it.
    /// </summary>
    private uint _sckeduleId;

    private GameTimer _timer = new GameTimer();

    private void Awake()
    {
        // Each button subscription runs only when that reference is assigned on the prefab.
        if (_payOutBtn != null) {
            _payOutBtn.Command().Clicked += OnPayOutClicked;
        }
        if (_buttonSelect != null) {
            _buttonSelect.Command().Clicked += OnHumanSelectClicked;
        }
    }

    public void SetEnableBackground(bool enable)
    {
        _background.enabled = enable;
    }

    public void SetHumanInfo(IHuman human, long date, bool isHospital)
    {
        if (human == null)
        {
            throw new ArgumentNullException("employee");
        }
        _human = human;
        _name.text = human.DisplayName;

        var humanPresenter = human.GetPresenter();
        var icon = humanPresenter.FullSizeAvatarSprite;
        if (icon != null)
        {
            _icon.sprite = icon;
        }

        _srength.text = human.Strength.Value.ToString();
        _intelligence.text = human.Intelligence.Value.ToString();
        _speed.text = human.Speed.Value.ToString();
        _charisma.text = human.Charisma.Value.ToString();


        _lableText.text = isHospital ? "Recover" : "Bail";

        // The timer has to be started before TryScedule, which reads its remaining time.
        SetTimer(date);

        UpdatePrice();
        TryScedule();
    }

    private void TryScedule()
    {
       var secondsUpdatePrice = GetSecondsUpdatePrice();
        if (secondsUpdatePrice > 0) {
            _sckeduleId = Director.Instance.Scheduler.Schedule(UpdatePrice, secondsUpdatePrice);
        }
    }

    /// <summary>
    /// Returns the seconds until the remaining time next falls below a whole hour, plus a 3 s
    /// margin, or -1 when less than an hour is left. Example: 2 h 15 min 10 s remaining is 8110 s
    /// and Hours is 2, so the result is 8110 - 7200 + 3 = 913 s.
    /// </summary>
    private int GetSecondsUpdatePrice()
    {
        var secondDelta = 3;
        var timeSpan = TimeSpan.FromSeconds(_timer.RemainingTime);
        if (timeSpan.Hours > 0) {
            return (int)timeSpan.TotalSeconds - (timeSpan.Hours * 60 * 60) + secondDelta;
        }
        return -1;
    }

    private void UpdatePrice()
    {
        Price = Game.Controller.User.Employees.GetRedemptionPrice(_human);
        _priceText.text = Price.ToString();
    }

    private void SetTimer(long date)
    {
        // date is in DateTime ticks, so its difference from now converts to the seconds left; a
        // date already past gives zero or less and starts no timer.
        TimeSpan dt = TimeSpan.FromTicks(date - DateTime.Now.Ticks);
        float seconds = (float)dt.TotalSeconds;
        if (seconds > 0)
        {
            _timeLeftOnShow = seconds;
            _timer.Reset();
            // Removing the handler before adding it keeps a single subscription when SetHumanInfo
            // runs again on the same row.
            _timer.OnTimeChangedEvent -= OnTimeChanged;
            _timer.Start(seconds);
            _timer.OnTimeChangedEvent += OnTimeChanged;
        }
        else
        {
            Debug.LogError("JailHospitalInfoPresenter: date is incorrect");
        }
    }

    void OnTimeChanged(float time)
    {
        // Once the time left reaches zero the human is released and the bar is not updated.
        var timeLeft = _timeLeftOnShow - time;
        if (timeLeft <= 0)
        {
            Game.Controller.User.Employees.LetHumanFree(_human);
            return;
        }
        _detention.SetValueProgress((double)timeLeft);

        var value = timeLeft / _TIME_IN_JAIL_HOSPITAL;
        _detention.SetProgress(value);
    }

    private void OnHumanSelectClicked(ViewPresenter presenter)
    {
        if (OnTapHumanSelectEvent != null)
        {
            OnTapHumanSelectEvent(this);
        }
    }

    private void OnPayOutClicked(ViewPresenter presenter)
    {
        // A false result from TryRedemption is shown as a not-enough-money alert with no callback.
        if (!Game.Controller.User.Employees.TryRedemption(Human))
        {
            var title = "Alert";
            var message = "Not enough money!";
            var controller = new AlertWindowController(WindowsPool.Instance);
            controller.ShowAlert(title, message, null);
        }
    }

    void OnDestroy()
    {
        // The scheduler is reached only while the Director still exists.
        if (Director.Exists)
        {
            Director.Instance.Scheduler.UnSchedule(_sckeduleId);
        }
        _timer.OnTimeChangedEvent -= OnTimeChanged;
    }
}
