/*
 * Displays one parameter as an icon and a text, and can shift the text sideways by _offset.x
 * depending on the buff type.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemParameterPresenter : ViewPresenter
{
	[SerializeField]
	private Image _parameterImage;

	[SerializeField]
	private Text _parameterText;

	private RectTransform _textRectTransform;

	/// <summary>
	/// Records whether the close shift has been applied, so repeated calls in the same direction
	/// move the text only once.
	/// </summary>
	private bool _isTextPosSetClose;

	private Vector3 _offset = new Vector3(0f, 0f, 0f);

	public Sprite ParameterImage
	{
		get
		{
			return _parameterImage.sprite;
		}
		set
		{
			_parameterImage.sprite = value;
		}
	}

	public string ParameterText
	{
		get
		{
			return _parameterText.text;
		}
		set
		{
			_parameterText.text = value;
		}
	}

	private void Awake()
	{
		// Cached once here, and UpdateTextPos relies on it being set before it runs.
		_textRectTransform = _parameterText.GetComponent<RectTransform>();
	}

	public void UpdateTextPos(GameConstants.BuffTypes buff)
	{
		// Percentage buffs use the far position and all other buffs the close one. For example,
		// Item_SaleBonus after a close shift moves the text back right by _offset.x.
		if (buff == GameConstants.BuffTypes.Item_GrowSpeedBuff || buff == GameConstants.BuffTypes.Item_SaleBonus)
		{
			SetTextPosFar();
		}
		else
		{
			SetTextPosClosely();
		}
	}

	private void SetTextPosClosely()
	{
		if (!_isTextPosSetClose)
		{
			Vector2 anchoredPosition = _textRectTransform.anchoredPosition;
			_textRectTransform.anchoredPosition = new Vector2(anchoredPosition.x - _offset.x, anchoredPosition.y);
			_isTextPosSetClose = true;
		}
	}

	private void SetTextPosFar()
	{
		if (_isTextPosSetClose)
		{
			Vector2 anchoredPosition = _textRectTransform.anchoredPosition;
			_textRectTransform.anchoredPosition = new Vector2(anchoredPosition.x + _offset.x, anchoredPosition.y);
			_isTextPosSetClose = false;
		}
	}
}
