/*
 * Asset holding named groups of emoji sprites. Both sprite lookups first find the group through
 * GetEmojiGroupData, which returns the first group whose name matches, or logs a warning and
 * returns null, so an unknown group yields a null sprite. Within a group, a sprite is matched by
 * its asset name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "EmojiData", menuName = "TORDAVEX/EmojiData", order = int.MaxValue)]
public class EmojiData : ScriptableObject
{
	[Serializable]
	public class EmojiGroupData
	{
		public string groupName;

		public List<Sprite> items;
	}

	public List<EmojiGroupData> emoji;

	public int initPoolSize = 4;

	public int maxPoolSize = 30;

	public Sprite GetSprite(string groupName, string spriteName)
	{
		EmojiGroupData emojiGroupData = GetEmojiGroupData(groupName);
		if (emojiGroupData != null)
		{
			for (int i = 0; i < emojiGroupData.items.Count; i++)
			{
				if (emojiGroupData.items[i].name == spriteName)
				{
					return emojiGroupData.items[i];
				}
			}
		}
		return null;
	}

	public Sprite GetRandomSpriteFromGroup(string groupName)
	{
		EmojiGroupData emojiGroupData = GetEmojiGroupData(groupName);
		if (emojiGroupData != null)
		{
			// The integer Random.Range excludes its maximum, so with 3 sprites the index is 0, 1
			// or 2.
			return emojiGroupData.items[UnityEngine.Random.Range(0, emojiGroupData.items.Count)];
		}
		return null;
	}

	public EmojiGroupData GetEmojiGroupData(string groupName)
	{
		for (int i = 0; i < emoji.Count; i++)
		{
			if (emoji[i].groupName == groupName)
			{
				return emoji[i];
			}
		}
		Debug.LogWarning("EmojiData.GetRandomSpriteFromGroup() groupName " + groupName + " doesn't exist!");
		return null;
	}
}
