using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The look of a human type: its Spine skin, skin colour and suit colours by slot.
/// </summary>
[Serializable]
public class HumanViewType
{
	public string skin;
	public Color color;
	public Dictionary<string, Color> SuitColorScheme;
}
