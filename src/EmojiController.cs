/*
 * Serves emoji sprites from one EmojiData asset, which is loaded on first access and shared by
 * every controller. Each controller also keeps a single pooled EmojiSpritesPresenter, taken from
 * the pool on first request and returned by HideEmojiPresenter.
 */
using UnityEngine;

public class EmojiController
{
	private static EmojiData _emojiData;

	private EmojiSpritesPresenter _humanEmojiSpritesPresenter;

	public static EmojiData EmojiData
	{
		get
		{
			if (_emojiData == null)
			{
				_emojiData = LegacyResourceManager.LoadResourcesForObject<EmojiData>("EmojiData", "Emoji/", false);
			}
			return _emojiData;
		}
	}

	public Sprite GetSprite(string spriteName, string groupName)
	{
		// Only string.Empty selects a random sprite from the group; a null name goes to the
		// by-name lookup.
		if (spriteName == string.Empty)
		{
			return EmojiData.GetRandomSpriteFromGroup(groupName);
		}
		return EmojiData.GetSprite(groupName, spriteName);
	}

	public EmojiSpritesPresenter GetEmojiPresenter(HumanPresenter human)
	{
		if (_humanEmojiSpritesPresenter == null)
		{
			GameObject @object = ObjectPoolManager.GetObject("Emoji");
			_humanEmojiSpritesPresenter = @object.GetComponent<EmojiSpritesPresenter>();
		}
		return _humanEmojiSpritesPresenter;
	}

	public void HideEmojiPresenter()
	{
		if (_humanEmojiSpritesPresenter != null)
		{
			ObjectPoolManager.PutObject(_humanEmojiSpritesPresenter.gameObject);
		}
		_humanEmojiSpritesPresenter = null;
	}
}
