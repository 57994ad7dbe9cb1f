/*
 * Base quest that mirrors a persisted UserQuestState into observable properties and moves it
 * between states. Skip and Close throw on disallowed transitions, while Complete, called from
 * subclasses, ignores quests that are not Open. Each transition writes the new state back to the
 * user state. Subclasses supply the progress values and the events processor, which is stopped on
 * each accepted change to a state other than Open. Init must be called to copy progress and state
 * from the user state into the properties.
 */
using System;
using Core.Serialization;
using PurchaseSystem;
using RewardSystem;

namespace QuestsSystem
{
  public abstract class Quest : IQuestState
  {
    private readonly UserQuestState _userState;
    private readonly Property<QuestStates> _state = new Property<QuestStates>(QuestStates.Open);
    FloatProperty _calculatedProgress = new FloatProperty();
    IntProperty _currentProgress = new IntProperty();
    BoolProperty _canSkip = new BoolProperty();

    protected Quest(UserQuestState userState)
    {
      _userState = userState;
    }

    public event Action<Quest> Completed;

    public int TypeId
    {
      get { return _userState.PrototypeId; }
    }

    public string Description
    {
      get { return _userState.Description; }
    }

    /// <summary>
    /// CurrentState and State expose the same property.
    /// </summary>
    public IReadOnlyProperty<QuestStates> CurrentState { get { return _state; } }

    public Reward Reward { get { return _userState.Reward; } }

    public IReadOnlyProperty<QuestStates> State { get { return _state; } }

    public IReadOnlyProperty<float> CalculatedProgress { get { return _calculatedProgress; } }

    public IReadOnlyProperty<int> CurrentProgress { get { return _currentProgress; } }

    public IReadOnlyProperty<bool> CanSkip { get { return _canSkip; } }

    public abstract int TargetProgress { get; }

    protected abstract float CalculatedProgressValue { get; }

    protected abstract int CurrentProgressValue { get; }

    protected abstract ParameterEventsProcessor EventsProcessor { get; }

    public void Init()
    {
      UpdateProperties();
    }

    public void ReinitReward(Reward newReward)
    {
      _userState.Reward = newReward;
    }

    public UserQuestState GetState()
    {
      return _userState;
    }

    public void SetCanSkip(bool value)
    {
      _canSkip.Set(value, false);
    }

    public void Skip()
    {
      // ThrowError always throws, so each failed check ends the call.
      if (!_canSkip.Value)
        ThrowError("Skip is not allowed for current quest");

      if (_state.Value != QuestStates.Open)
        ThrowError("Cannot skip completed/closed/skipped quest");

      ChangedState(QuestStates.Skipped);
    }

    public void Close()
    {
      if (_state.Value != QuestStates.Completed)
        ThrowError("Cannot close non-completed quest");

      ChangedState(QuestStates.Closed);
    }

    protected void Complete()
    {
      if (_state.Value != QuestStates.Open)
        return;

      ChangedState(QuestStates.Completed);
    }

    protected void UpdateProperties()
    {
      // Re-reads the subclass progress values and the stored state; no events processing starts or
      // stops here.
      _calculatedProgress.Set(CalculatedProgressValue, false);
      _currentProgress.Set(CurrentProgressValue, false);
      _state.Set(_userState.CurrentState, false);
    }

    private void ChangedState(QuestStates state)
    {
      // The user state is written before Set, and the rest runs only when Set returns true.
      // Completed is raised for Skipped and Closed as well as for Completed.
      if (_state.Set(_userState.CurrentState = state, false))
      {
        if (state == QuestStates.Open)
          StartEventProcessing();
        else
          StopEventProcessing();

        if (Completed != null)
          Completed(this);
      }
    }

    protected virtual void StartEventProcessing()
    {
      EventsProcessor.StartProcessing();
    }

    protected virtual void StopEventProcessing()
    {
      EventsProcessor.StopProcessing();
    }

    protected void ThrowError(string message)
    {
      // Appends the quest summary from ToString to the message.
      throw new InvalidOperationException(message + "\r\n" + ToString());
    }

    public override string ToString()
    {
      return string.Format("{0}, id = {1}, state = {2}, progress = {3}/{4}",
        Description,
        _userState.PrototypeId,
        State.Value,
        CurrentProgressValue,
        TargetProgress);
    }
  }
}
