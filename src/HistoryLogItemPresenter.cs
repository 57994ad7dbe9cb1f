/*
 * Shows one history log entry with a time label and a log text, and can add a live countdown of
 * the seconds left in a crew meeting decision. SetLogData stores the crew behaviour and the base
 * text, and when the timer flag is set it starts a chain of updates on the Director scheduler
 * every half second. Each update works out the remaining seconds from the crew data and rewrites
 * the label. Every stop path puts the plain text back. The scheduled handle lives in one field, so
 * each new schedule replaces the old one, and OnDestroy cancels it.
 */
using System;
using UnityEngine;

public class HistoryLogItemPresenter : ViewPresenter
{
	private const float DecisionUpdateTimer = 0.5f;

	private GameTimer _decisionTimer;

	[SerializeField]
	private UILabelPresenter _timeLogLabel;

	[SerializeField]
	private UILabelPresenter _historyLogLabel;

	private bool _isUseTimer;

	private uint _decisionSchedular;

	private GameRolesBehaviourSystem.CrewReconBehaviour _crewRecon;

	/// <summary>
	/// Base text without the countdown; every stop path writes this back to the label.
	/// </summary>
	private string _historyLogText = string.Empty;

	public bool IsUseTimer => _isUseTimer;

	public event Action OnDecisionTimerEndEvent;

	public event Action OnDecisionTimerStopEvent;

	public void SetLogData(GameRolesBehaviourSystem.CrewReconBehaviour crew, string time, string historyLog, bool needToShowTimer = false)
	{
		_crewRecon = crew;
		_historyLogText = historyLog;
		_timeLogLabel.SetText(time, isUpperCase: false);
		_historyLogLabel.SetText(historyLog, isUpperCase: false);
		_isUseTimer = needToShowTimer;
		if (needToShowTimer)
		{
			StartDecisionTimer();
		}
	}

	public void SetIsUseTimer(bool use)
	{
		_isUseTimer = use;
	}

	public void StopDecisionTimer()
	{
		MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_decisionSchedular);
		SetDefaultHistoryLogText();
		_isUseTimer = false;
	}

	private void StartDecisionTimer()
	{
		MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_decisionSchedular);
		_decisionSchedular = MonoSingleton<Director>.Instance.Scheduler.Schedule(OnDecisionTimerUpdate, 0.5f);
		OnDecisionTimerUpdate();
	}

	private void OnDecisionTimerUpdate()
	{
		// Clearing the flag through SetIsUseTimer or StopDecisionTimer ends the chain on its next
		// tick.
		if (!_isUseTimer)
		{
			MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_decisionSchedular);
			SetDefaultHistoryLogText();
			return;
		}
		// Progress is a fraction of the decision time: with 30 seconds and progress 0.4, elapsed
		// is 12 and 18 remain, and the int cast truncates, so 17.6 shows as 17.
		int decisionTime = _crewRecon.MeetingDecisionTime;
		float elapsedTime = (float)_crewRecon.MeetingDecisionProgress * (float)decisionTime;
		int remainingTime = (int)((float)decisionTime - elapsedTime);
		if (remainingTime > 0)
		{
			// The update reschedules itself each tick, so it stops once time reaches zero, the
			// timer is turned off, or the label rejects the text. A pending tick is dropped first,
			// so a direct call from StartDecisionTimer leaves a single chain.
			MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_decisionSchedular);
			_decisionSchedular = MonoSingleton<Director>.Instance.Scheduler.Schedule(OnDecisionTimerUpdate, 0.5f);
			if (!_historyLogLabel.SetText($"{_historyLogText} {remainingTime:D}s", isUpperCase: false))
			{
				MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_decisionSchedular);
				SetDefaultHistoryLogText();
			}
		}
		else
		{
			SetDefaultHistoryLogText();
		}
	}

	private void OnDestroy()
	{
		// The check keeps the cancel from going through the Director singleton when it no longer
		// exists.
		if (MonoSingleton<Director>.Exists)
		{
			MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_decisionSchedular);
		}
	}

	private void SetDefaultHistoryLogText()
	{
		_historyLogLabel.SetText(_historyLogText, isUpperCase: false);
	}
}
