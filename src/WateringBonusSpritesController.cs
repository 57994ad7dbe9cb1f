/*
 * Wraps the watering bonus presenter found among a planter's children; if none is found, every
 * call does nothing and the count reads 0. The constructor leaves it cleared and hidden, and
 * Destroy drops the reference so later calls also do nothing.
 */
using UnityEngine;
using Core.Messaging;

public class WateringBonusSpritesController
{
	private WateringBonusSpritesPresenter _wateringBonusWindowPresenter;
	private RectTransform _canvasRectTransform;

 	public WateringBonusSpritesController(GameObject planterObject)
 	{
		_wateringBonusWindowPresenter = planterObject.GetComponentInChildren<WateringBonusSpritesPresenter>();

		if (_wateringBonusWindowPresenter == null) 
		{
			return;
		}

		_wateringBonusWindowPresenter.Clean ();
        _wateringBonusWindowPresenter.Hide();
 	}

    public int CurrentBonusCount { get { return (_wateringBonusWindowPresenter) ? _wateringBonusWindowPresenter.CurrentBonusesCount : 0; } }

	public void AddBonus()
	{
        // Unity's bool test on the presenter also fails for a destroyed object.
        if (!_wateringBonusWindowPresenter) return;
        _wateringBonusWindowPresenter.AddBonus();
    }

	public void Clean()
	{
		if (!_wateringBonusWindowPresenter) return;
		_wateringBonusWindowPresenter.Clean();
	}

	public void SetActive(bool active)
	{
		if (!_wateringBonusWindowPresenter) return;
		if (active)
		{
			_wateringBonusWindowPresenter.Show();
		}
		else
 		{
			_wateringBonusWindowPresenter.Hide();
		}
	}

    public void Destroy()
    {
        _wateringBonusWindowPresenter = null;
    }
}
