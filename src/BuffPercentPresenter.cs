/*
 * Shows a buff as a rounded percentage label with an icon, hiding both when the value is zero or
 * negative; for example, 0.25 gives "25%".
 */
using UnityEngine;
using UnityEngine.UI;

public class BuffPercentPresenter : UIDataViewPresenter
{
	[SerializeField]
	private Image _image;

	[SerializeField]
	private UILabelPresenter _label;

	public void SetBuffValue (float value)
	{
		if (_label != null)
		{
			_label.SetText(string.Format("{0}%", Mathf.RoundToInt(100 * value).ToString ()));
		}

		if (value > 0)
		{
			if (_label != null)
			{
				_label.enabled = true;
			}
			_image.enabled = true;
		}
		else
		{
			if (_label != null)
			{
				_label.enabled = false;
			}
			_image.enabled = false;
		}
	}

}
