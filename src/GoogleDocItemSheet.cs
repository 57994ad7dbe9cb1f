/*
 * A ScriptableObject asset that holds an array of GoogleDocItem rows along with sheet and
 * worksheet names. OnEnable swaps a null array for an empty one, so readers can loop over
 * dataArray without a null check.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GoogleDocItemSheet : ScriptableObject {

	public GoogleDocItem[] dataArray;

	[SerializeField]
	[HideInInspector]
	public string sheetName = string.Empty;

	[SerializeField]
	[HideInInspector]
	public string worksheetName = string.Empty;


	[ExposeProperty]
	public string SheetName
	{
		get{ return sheetName; }
		set{ sheetName = value; }
	}

	[ExposeProperty]
	public string WorksheetName
	{
		get{ return worksheetName; }
		set{ worksheetName = value; }
	}

	void OnEnable()
	{
		if (dataArray == null)
		{
			dataArray = new GoogleDocItem[0];
		}
	}
}
