/*
 * Positions a pop-up info panel over a caller-supplied RectTransform, shows only the content group
 * matching the requested type, and fills that group's labels from a list of strings. UpdateData
 * reads a Hashtable with the keys "rect", "type" and "values". The list is positional, and each
 * type reads fixed indices. Awake must run before UpdateData because it caches the panel's own
 * RectTransform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class MoreInfoWindowGroup
{
	public enum eType
	{
		Character,
		Equipment,
		Weed
	}

	public eType type;

	public GameObject groupGO;
}

public class MoreInfoWindowPresenter : UIDataViewPresenter
{
	[SerializeField]
	private MoreInfoWindowGroup[] _groups;

	[Header("Character Group")]
	[SerializeField]
	private Text characterStrengthLabel;

	[SerializeField]
	private Text characterIntelligenceLabel;

	[SerializeField]
	private Text characterSpeedLabel;

	[SerializeField]
	private Text characterCharismaLabel;

	[SerializeField]
	private Text characterTemporarityLabel;

	[Header("Equipment Group")]
	[SerializeField]
	private Text equipmentSpeedLabel;

	[SerializeField]
	private Text equipmentDemandLabel;

	[SerializeField]
	private Text equipmentTemporarityLabel;

	[Header("Weed Group")]
	[SerializeField]
	private Text weedStrengthLabel;

	[SerializeField]
	private Text weedSuccessfulLabel;

	[SerializeField]
	private Text weedDemandLabel;

	[SerializeField]
	private Text weedSpeedLabel;

	[SerializeField]
	private Text weedCureLabel;

	private RectTransform _rectTransform;

	private void Awake()
	{
		_rectTransform = GetComponent<RectTransform>();
	}

	public void UpdateData(Hashtable data)
	{
		RectTransform rectTransform = data["rect"] as RectTransform;
		// The value is unboxed as an int and converted, so 2 selects Weed.
		MoreInfoWindowGroup.eType eType = (MoreInfoWindowGroup.eType)(int)data["type"];
		List<string> list = (List<string>)data["values"];
		_rectTransform.position = rectTransform.position;
		_rectTransform.sizeDelta = rectTransform.sizeDelta;
		// Every group whose type differs is hidden, so groups that share the chosen type stay
		// visible together.
		for (int i = 0; i < _groups.Length; i++)
		{
			_groups[i].groupGO.SetActive(_groups[i].type == eType);
		}
		switch (eType)
		{
		case MoreInfoWindowGroup.eType.Character:
			characterStrengthLabel.text = list[0];
			characterIntelligenceLabel.text = list[1];
			characterSpeedLabel.text = list[2];
			characterCharismaLabel.text = list[3];
			// Needs at least four values. For example, ["5","3","7","2"] hides the fifth row.
			if (list.Count < 5 || string.IsNullOrEmpty(list[4]))
			{
				characterTemporarityLabel.transform.parent.gameObject.SetActive(value: false);
			}
			else
			{
				characterTemporarityLabel.text = list[4];
				characterTemporarityLabel.transform.parent.gameObject.SetActive(value: true);
			}
			break;
		case MoreInfoWindowGroup.eType.Equipment:
			equipmentSpeedLabel.text = list[0];
			// Needs three values, and each row is hidden when its value is empty.
			equipmentSpeedLabel.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(list[0]));
			equipmentDemandLabel.text = list[1];
			equipmentDemandLabel.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(list[1]));
			equipmentTemporarityLabel.text = list[2];
			equipmentTemporarityLabel.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(list[2]));
			break;
		case MoreInfoWindowGroup.eType.Weed:
			weedStrengthLabel.text = list[0];
			weedSuccessfulLabel.text = list[1];
			// Needs five values. For example, "20" displays as "$20".
			weedDemandLabel.text = "$" + list[2];
			weedSpeedLabel.text = list[3];
			weedCureLabel.text = list[4];
			break;
		}
	}
}
