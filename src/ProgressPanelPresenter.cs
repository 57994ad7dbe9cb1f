/*
 * Experience bar that sizes a fill image in proportion to progress/max and labels it "shown/max".
 * Without animation, SetProgress jumps straight to the value. With animation, it runs a coroutine
 * state machine that grows the fill toward the target. If the target reaches the maximum, the bar
 * drains, the LevelPanelPresenter plays its level-switch animation, and that panel's end event
 * finishes the sequence and raises OnLevelUpAnimationEnd. Init must run first to hook that event
 * and capture the full width. DeInit unhooks it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ProgressPanelPresenter : UIDataViewPresenter
{
	/// <summary>
	/// _currentState keeps its value while the object is disabled, so OnEnable can resume.
	/// </summary>
	private enum AnimationState
	{
		None = 0,
		ProgressIncrease,
		ProgressDecrease,
		LevelUp,
	}

	#region Events

	public event System.Action OnLevelUpAnimationEnd;
	public event System.Action OnXPIncreaseAnimationEnd;

	#endregion

	#region Fields

	[SerializeField] private LevelPanelPresenter _levelPanelPresenter;
	[SerializeField] private float _progressIncreaseAnimationSpeed = 2f;
	[SerializeField] private float _progressDecreaseAnimationSpeed = 1f;
	[SerializeField] private Text _levelLabel;
	[SerializeField] private Text _progressLabel;
	[SerializeField] private RectTransform _progressFillRectTransform;
	[SerializeField] private RectTransform _progressBackgroundRectTransform;

	/// <summary>
	/// Each 0.02 s tick moves the fill by speed/50 of full width. With increase speed 2, that is
	/// 0.04 per tick, so an empty-to-full fill takes 25 ticks, about 0.5 s.
	/// </summary>
	private float _animationStepTime = .02f;
	private float _uiProgressMaxSteps = 50f;
	
	private float _minProgressFillImageWidth = 0f;
	private float _maxProgressFillImageWidth;
	private float _uiProgressCoef = 0f;
	private int _currentProgress;
	/// <summary>
	/// This is the number shown in the label. During animation it lags behind _currentProgress.
	/// </summary>
	private int _uiProgress;
	private int _maxProgress;
	private bool _isAnimation = false;
	private AnimationState _currentState;

	#endregion

	#region Properties

	public LevelPanelPresenter LevelPanelPresenter
	{
		get { return _levelPanelPresenter; }
	}

	public bool IsAnimation
	{
		get { return _isAnimation; }
	}

	#endregion

	#region Methods

	public override void Init()
	{
		base.Init();

		_levelPanelPresenter.Init();
		_levelPanelPresenter.OnAnimationHighlightedEnd += OnAnimationHighlightedEnd;
		// The full width is the fill's size at Init. If that is zero, UpdateProgressUI falls back
		// to the background width.
		_maxProgressFillImageWidth = _progressFillRectTransform.sizeDelta.x;
	}

	public void DeInit()
	{
		_levelPanelPresenter.OnAnimationHighlightedEnd -= OnAnimationHighlightedEnd;
	}

	public void SetLevel(int level)
	{
		// At the maximum level, the label shows Max instead of a number.
		if (level != Game.Controller.User.Experience.MaxLevel)
			_levelLabel.text = level.ToString();
		else
			_levelLabel.text = "Max";
	}

	public void SetMaxProgress(int maxProgress)
	{
		_maxProgress = maxProgress;
		UpdateProgressLabel();
	}

	public void SetProgress(int currentProgress, int maxProgress, bool isAnimated = false)
	{
		_currentProgress = currentProgress;
		_maxProgress = maxProgress;

		if (isAnimated == true)
		{
			_isAnimation = true;
			_currentState = AnimationState.ProgressIncrease;
			// A new animation stops the old one and starts from the currently shown _uiProgress.
			StopAllCoroutines();
			StartCoroutine(AnimationCoroutine());
		}
		else
		{
			var progressCoef = (float) _currentProgress / (float) _maxProgress;
			UpdateProgressUI(progressCoef, true);
		}
	}

	private void OnEnable()
	{
		// An interrupted level-up resumes from the level-switch step. Other unfinished states
		// restart the coroutine, which recomputes its start from _uiProgress.
		if (_currentState == AnimationState.LevelUp)
		{
			AnimationStartSwitchLevel();
		}
		else if (_currentState != AnimationState.None)
		{
			StartCoroutine(AnimationCoroutine());
		}
	}

	private IEnumerator AnimationCoroutine()
	{
		// Example: shown 30/100 with target 80/100 animates from 0.3 to 0.8.
		var progressCoef = (float) _uiProgress / (float) _maxProgress;
		var progressCoefEnd = (float) _currentProgress / (float) _maxProgress;
		while (_isAnimation)
		{
			switch (_currentState)
			{
				case AnimationState.None:
					_isAnimation = false;
					break;

				case AnimationState.ProgressIncrease:
					AnimationProgressIncrease(ref progressCoef, progressCoefEnd);
					break;

				case AnimationState.ProgressDecrease:
					AnimationProgressDecrease(ref progressCoef, progressCoefEnd);
					break;

				case AnimationState.LevelUp:
					// LevelUp does nothing per tick. The loop runs until OnAnimationHighlightedEnd
					// clears _isAnimation.
					break;
			}

			yield return new WaitForSeconds(_animationStepTime);
		}
	}

	private void AnimationProgressIncrease(ref float progressCoef, float progressCoefEnd)
	{
		progressCoef += _progressIncreaseAnimationSpeed * 1f / _uiProgressMaxSteps;
		if (progressCoef >= progressCoefEnd)
		{
			// Reaching the target with progress at or above max means a level was gained: the
			// stored progress resets to 0, the level pulse starts, and later ticks drain the bar.
			// The following UpdateProgressUI draws the target width but labels it 0.
			if (_currentProgress >= _maxProgress)
			{
				_currentProgress = 0;
				_currentState = AnimationState.ProgressDecrease;
				_levelPanelPresenter.StartAnimation(LevelPanelPresenter.AnimationType.ScaleDefault);
			}
			else
			{
				_currentState = AnimationState.None;
				_isAnimation = false;
				if (OnXPIncreaseAnimationEnd != null) OnXPIncreaseAnimationEnd();
			}

			progressCoef = progressCoefEnd;
			UpdateProgressUI(progressCoef, true);
		}
		else
		{
			UpdateProgressUI(progressCoef);
		}
	}

	private void AnimationStartSwitchLevel()
	{
		// This empties the bar, starts the highlighted level animation, and hides the fill until
		// OnAnimationHighlightedEnd shows it again.
		UpdateProgressUI(0, true);
		_levelPanelPresenter.StartAnimation(LevelPanelPresenter.AnimationType.ScaleHighlighted);
		_progressFillRectTransform.gameObject.SetActive(false);
	}

	private void AnimationProgressDecrease(ref float progressCoef, float progressCoefEnd)
	{
		// With decrease speed 1, each tick removes 0.02, so a full bar drains in 50 ticks. At
		// zero, the state becomes LevelUp.
		progressCoef -= _progressDecreaseAnimationSpeed * (1f / _uiProgressMaxSteps);
		if (progressCoef <= 0)
		{
			progressCoef = 0;
			_currentState = AnimationState.LevelUp;
			AnimationStartSwitchLevel();
		}
		else
		{
			UpdateProgressUI(progressCoef);
		}
	}

	private void OnAnimationHighlightedEnd()
	{
		_progressFillRectTransform.gameObject.SetActive(true);
		_currentState = AnimationState.None;
		_isAnimation = false;
		if (OnLevelUpAnimationEnd != null) OnLevelUpAnimationEnd();
	}

	private void UpdateProgressUI(float progressCoef, bool isEndProgressValue = false)
	{

		if (_maxProgressFillImageWidth == 0)
		{
			_maxProgressFillImageWidth = _progressBackgroundRectTransform.sizeDelta.x;
		}

		// At the maximum level, the bar is always drawn full, whatever coefficient comes in.
		if (Game.Controller.User.Experience.CurrentLevel.Value >= Game.Controller.User.Experience.MaxLevel)
		{
			progressCoef = 1f;
		}

		// A final step shows the exact stored progress. A mid-animation step derives it, for
		// example 100 × 0.44 truncates to 44.
		if (isEndProgressValue)
			_uiProgress = _currentProgress;
		else
			_uiProgress = (int)(_maxProgress * progressCoef);

		UpdateProgressLabel();


		// Width is linear between the min and max widths. With min 0 and max 200, coefficient 0.25
		// gives 50.
		float diffX = progressCoef * (_maxProgressFillImageWidth - _minProgressFillImageWidth);
		Vector2 newSizeDelta = new Vector2(_minProgressFillImageWidth + diffX, _progressFillRectTransform.sizeDelta.y);
		_progressFillRectTransform.sizeDelta = newSizeDelta;
	}

	private void UpdateProgressLabel()
	{
		// A maximum of int.MaxValue makes the label read Max.
		_progressLabel.text = _maxProgress != int.MaxValue ? _uiProgress + "/" + _maxProgress : "Max";
	}

	#endregion
}
