using Core.Messaging;

#if UNITY_EDITOR
#endif



public class GameTimeController : IDeInitializable, IPausable, IGameTime, IController<GameTimeState, GameTimeStaticData>, IStateOwner<GameTimeState>
{
    public const float kScheduleUpdateDelay = 1;

    private GameTimeStaticData _data;
    private double _realTime;

    private uint _scheduleUpdate;
    private bool _isStarted;

    private readonly IntProperty _days = new IntProperty();
    private readonly IntProperty _weeks = new IntProperty();
    private readonly IntProperty _months = new IntProperty();
    private readonly IntProperty _realSeconds = new IntProperty();

    public IReadOnlyProperty<int> Days { get { return _days; } }
    public IReadOnlyProperty<int> Weeks { get { return _weeks; } }
    public IReadOnlyProperty<int> Months { get { return _months; } }
    public IReadOnlyProperty<int> RealSeconds { get { return _realSeconds; } }

    private float _timeScaleCoef = 1.0f;

    public static GameTimeController Create(GameTimeState state, GameTimeStaticData staticData)
    {
        GameTimeController controller = new GameTimeController();
        controller.Init(state, staticData);
        return controller;
    }

    public void Init(GameTimeState state, GameTimeStaticData staticData)
    {
        state = state ?? new GameTimeState();
        _data = staticData ?? new GameTimeStaticData();

        _realTime = state.RealTimeInSeconds;

        UpdateGameTime(true);
        StartSchedule();

        Logger.Info.Log(this, "Successfully inited, real time = " + _realTime);
    }

    public void DeInit()
    {
        StopSchedule();
        _data = null;
        _realTime = -1;
    }

    public GameTimeState GetState()
    {
        return new GameTimeState() { RealTimeInSeconds = (int)_realTime };
    }

    public void SetTimeScaleCoef(float coef)
    {
        _timeScaleCoef = coef;
    }

    public void Pause()
    {
        if (_isStarted)
        {
            StopSchedule();
        }
    }

    public void Resume()
    {
        if (!_isStarted)
        {
            StartSchedule();
        }
    }

    // Private Methods

    private void StartSchedule()
    {
        _scheduleUpdate = Director.Instance.Scheduler.ScheduleUpdate(OnScheduleUpdate, kScheduleUpdateDelay);
        _isStarted = true;
    }

    private void StopSchedule()
    {
        if (Director.Exists)
        {
            Director.Instance.Scheduler.UnSchedule(_scheduleUpdate);
        }

        _scheduleUpdate = 0;
        _isStarted = false;
    }
    private void OnScheduleUpdate()
    {
        _realTime += kScheduleUpdateDelay * _timeScaleCoef;
        UpdateGameTime();
    }

    private void UpdateGameTime(bool forced = false)
    {
        int realSeconds;
        int days;
        int weeks;
        int months;

        int time = (int)_realTime;
        ConvertToGameTime(ref time, out realSeconds, out days, out weeks, out months);

        if (_realSeconds.Set(realSeconds) || forced)
        {
            if (_days.Set(days) || forced)
                if (_weeks.Set(weeks) || forced)
                    _months.Set(months);
        }
    }

    private void ConvertToGameTime(ref int realTime, out int realSeconds, out int days, out int weeks, out int months)
    {
        int daysCount = _data.DaysMax - _data.DaysMin + 1;
        int weeksCount = _data.WeeksMax - _data.WeeksMin + 1;
        int monthsCount = _data.MonthsMax - _data.MonthsMin + 1;

        int cycleTime = monthsCount * daysCount * _data.OneDayInRealTimeSeconds;
        realTime = realTime % cycleTime;

        realSeconds = realTime;

        int dayIndex = realSeconds / _data.OneDayInRealTimeSeconds;
        days = _data.DaysMin + (dayIndex) % daysCount;
        weeks = _data.WeeksMin + (dayIndex / _data.DaysInWeek) % weeksCount;
        months = _data.MonthsMin + (dayIndex / _data.DaysInWeek / weeksCount) % monthsCount;
    }
}
