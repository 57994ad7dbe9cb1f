/*
 * Animates a star and a level label by tweening their scales as multiples of the scales captured
 * in Init, so Init must run before any animation. StartAnimation cancels the running tweens and
 * coroutines, then starts one of two animations. ScaleDefault is a looping pulse. ScaleHighlighted
 * is a one-shot sequence: shrink to zero, raise OnAnimationChangeLevel, blink with particles,
 * settle, then raise OnAnimationHighlightedEnd.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LevelPanelPresenter : UIDataViewPresenter
{

	#region Events

	public event System.Action OnAnimationHighlightedEnd;
	public event System.Action OnAnimationChangeLevel;

	#endregion

	#region Fields

	/// <summary>
	/// These are the base scales read in Init. Every target scale is one of them times a
	/// coefficient.
	/// </summary>
	private Vector3 _defaultStarScale;
	private Vector3 _defaultLevelTextScale;
	[SerializeField] private int _highlightedBlickCount = 4;
	[SerializeField] private float _scaleSpeed = 3f;
	[SerializeField] private float _scaleSpeedHighlighted = 7f;
	[SerializeField] private float _scaleToNullSpeed = 15f;
	[SerializeField] private float _scaleCoefStart = 1f;
	[SerializeField] private float _scaleCoefEnd = 1.35f;
	[SerializeField] private float _scaleCoefMin = .8f;
	[SerializeField] private float _scaledTextCoef = 1.5f;

	[SerializeField] private List<ParticleSystem> _starsParticles;
	[SerializeField] private RectTransform _starRectTransform;
	[SerializeField] private RectTransform _levelTextRectTransform;
	[SerializeField] private Color _defaultColor;
	[SerializeField] private Color _highlightedColor;

	private AnimationType _animationType;

	private Image _starImage;

	#endregion

	#region Properties

	#endregion

	#region Methods

	public override void Init()
	{
		base.Init();
			
		// The highlight colors are applied to the Image on this same GameObject.
		_starImage = GetComponent<Image>();
		_defaultStarScale = _starRectTransform.localScale;
		_defaultLevelTextScale = _levelTextRectTransform.localScale;
	}

	public override void Show()
	{
		base.Show();
	}

	public override void Hide()
	{
		base.Hide();
	}

	public void StartAnimation(AnimationType type)
	{
		_animationType = type;
		// Both objects' tweens and all coroutines are stopped first, so a new sequence never
		// competes with an old one.
		LeanTween.cancel(_starRectTransform.gameObject);
		LeanTween.cancel(_levelTextRectTransform.gameObject);

		StopAllCoroutines();

		if (type == AnimationType.ScaleDefault)
		{
			StartCoroutine(AnimationScaleDefaultCoroutine());
		}
		else if (type == AnimationType.ScaleHighlighted)
		{
			StartCoroutine(AnimationScaleHighlightedCoroutine());
		}
	}

	private IEnumerator AnimationScaleDefaultCoroutine()
	{
		// With _scaleSpeed 3, each half of the pulse lasts about 0.33 s. The loop continues while
		// the type stays ScaleDefault.
		float tweenTime = 1f / _scaleSpeed;
		while (_animationType == AnimationType.ScaleDefault)
		{
			ScaleObjectsToTargetCoef(tweenTime, _scaleCoefMin);
			yield return new WaitForSeconds(tweenTime);

			ScaleObjectsToTargetCoef(tweenTime, _scaleCoefStart);
			yield return new WaitForSeconds(tweenTime);
		}
	}

	private IEnumerator AnimationScaleHighlightedCoroutine()
	{
		// The sequence shrinks to zero in 1/15 s, then raises OnAnimationChangeLevel while both
		// objects are at zero scale.
		float tweenTime = 1f / _scaleToNullSpeed;
		ScaleObjectsToTargetCoef(tweenTime, 0);
		yield return new WaitForSeconds(tweenTime);

		if (OnAnimationChangeLevel != null) OnAnimationChangeLevel();

		tweenTime = 1f / _scaleSpeedHighlighted;
		bool isScaledText = true;
		// With the default count of 4, there are four grow/shrink blinks. The text gets the extra
		// coefficient on every step except the last shrink, which returns it to its plain start
		// size.
		for (int i = 0; i < _highlightedBlickCount; i++)
		{
			_starImage.color = _highlightedColor;
			ScaleObjectsToTargetCoef(tweenTime, _scaleCoefEnd, isScaledText);
			yield return new WaitForSeconds(tweenTime);

			EmitStarParticles();
			_starImage.color = _defaultColor;
			if (i >= (_highlightedBlickCount - 1))
			{
				isScaledText = false;
			}
			ScaleObjectsToTargetCoef(tweenTime, _scaleCoefStart, isScaledText);
			yield return new WaitForSeconds(tweenTime);
		}

		// A final slow pulse settles both objects. The end event is raised, and then the type
		// resets to None.
		tweenTime = 1f / _scaleSpeed;
		ScaleObjectsToTargetCoef(tweenTime, _scaleCoefMin);
		yield return new WaitForSeconds(tweenTime);

		ScaleObjectsToTargetCoef(tweenTime, _scaleCoefStart);
		yield return new WaitForSeconds(tweenTime);
		if (OnAnimationHighlightedEnd != null) OnAnimationHighlightedEnd();

		_animationType = AnimationType.None;
	}

	private void ScaleObjectsToTargetCoef(float tweenTime, float scaleTargetCoef, bool isScaledText = false)
	{
		// Example: a default star scale of (1,1,1) with coefficient 1.35 gives 1.35, and the text
		// with isScaledText gives 1.35 × 1.5 = 2.025.
		Vector3 targetStarScale = _defaultStarScale * scaleTargetCoef;
		Vector3 targetTextScale = _defaultLevelTextScale * scaleTargetCoef;

		if (isScaledText)
		{
			targetTextScale *= _scaledTextCoef;
		}

		LeanTween.scale(_starRectTransform.gameObject, targetStarScale, tweenTime).setEase(LeanTweenType.easeInOutQuad);
		LeanTween.scale(_levelTextRectTransform.gameObject, targetTextScale, tweenTime).setEase(LeanTweenType.easeInOutQuad);
	}

	private void EmitStarParticles()
	{
		// Each system is stopped and then emits a burst equal to its maxParticles.
		var particlesCount = _starsParticles.Count;
		for (int i = 0; i < particlesCount; i++)
		{
			_starsParticles[i].Stop();
			_starsParticles[i].Emit(_starsParticles[i].maxParticles);
		}
	}

	public enum AnimationType
	{
		None = 0,
		ScaleDefault,
		ScaleHighlighted,
	}

	#endregion

}
