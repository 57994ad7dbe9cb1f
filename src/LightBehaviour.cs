/*
 * Switches a Light between off and the intensity it had at Awake, and can fade between them over
 * _tweenTime with LeanTween. Turning on enables the light before any fade. On the animated path,
 * turning off disables it only after the wait, so the light stays visible while it dims.
 */
using System.Collections;
using UnityEngine;

public class LightBehaviour : MonoBehaviour
{	
	[SerializeField]
	private Light _attachedLight;

	[SerializeField]
	private float _tweenTime = 0.6f;
	
	private float _defaultIntensity = 0f;

	private bool _isLightTurnedOn;

	private void Awake() 
	{			
		_defaultIntensity = _attachedLight.intensity;
		_isLightTurnedOn = _attachedLight.enabled;
	}

	public void TurnLightOff(bool isAnimated = false)
	{
		_isLightTurnedOn = false;
		SetLightIntensity(0f, isAnimated);
	}

	public void TurnLightOn(bool isAnimated = false)
	{
		_isLightTurnedOn = true;
		_attachedLight.enabled = _isLightTurnedOn;
		SetLightIntensity(_defaultIntensity, isAnimated);
	}

	private void SetLightIntensity(float intensity, bool isAnimated = false)
	{			
		// A fade needs this behaviour enabled to run its coroutine. StopAllCoroutines cancels the
		// delayed enable step of an earlier fade.
		if (isAnimated && enabled)
		{
			StopAllCoroutines();
			StartCoroutine(SetLightIntensity_Async(intensity));			
		}
		else
		{
			OnLightIntensityChanged(intensity);
			_attachedLight.enabled = _isLightTurnedOn;
		}
	}

	private IEnumerator SetLightIntensity_Async(float intensity)
	{
		var from = _attachedLight.intensity;
		LeanTween.value(_attachedLight.gameObject, OnLightIntensityChanged, from, intensity, _tweenTime).setEase(LeanTweenType.easeInOutQuad);			
		yield return new WaitForSeconds(_tweenTime);
		// Applies the on/off flag as it stands when the wait ends, so a call made during the fade
		// decides the final state.
		_attachedLight.enabled = _isLightTurnedOn;
	}

	private void OnLightIntensityChanged(float intensity)
	{
		_attachedLight.intensity = intensity;
	}
}
