/*
 * Shows an emoji speech bubble parented to a given transform, holding one sprite or two side by
 * side. The right and up flags choose one of four serialized local positions. The left case flips
 * the bubble art on X, and the down case scales the whole object by -1 on Y while flipping the
 * sprite on Y so it stays upright. Hide returns the object to the pool only while the pool manager
 * exists.
 */
using UnityEngine;

public class EmojiSpritesPresenter : MonoBehaviour
{
	[SerializeField]
	private SpriteRenderer _bubble;

	[SerializeField]
	private SpriteRenderer _sprite;

	[SerializeField]
	private SpriteRenderer _secondSprite;

	[SerializeField]
	private Vector3 _rightUpBubblePosition = new Vector3(0.27f, 5.8f, 1f);

	[SerializeField]
	private Vector3 _rightDownBubblePosition = new Vector3(1.1f, 3.6f, 1.6f);

	[SerializeField]
	private Vector3 _leftUpBubblePosition = new Vector3(-0.27f, 5.8f, -1f);

	[SerializeField]
	private Vector3 _leftDownBubblePosition = new Vector3(-1.1f, 3.6f, -1.6f);

	[SerializeField]
	private Vector3 _localEulerAngles = default(Vector3);

	private Vector3 _spriteOffset = new Vector3(0.45f, 0.15f, 0f);

	private Vector3 _spriteDefaultPos = new Vector3(0f, 0.15f, 0f);

	public void ShowEmoji(Transform parentTransform, Sprite sprite, bool onTheRight = true, bool onTheUp = true, bool useDefaultPos = true)
	{
		base.transform.SetParent(parentTransform);
		base.transform.localPosition = GetBubblePosition(onTheRight, onTheUp);
		base.transform.localEulerAngles = _localEulerAngles;
		base.gameObject.SetActive(value: true);
		_bubble.flipX = !onTheRight;
		_sprite.sprite = sprite;
		_secondSprite.gameObject.SetActive(value: false);
		if (useDefaultPos)
		{
			_sprite.transform.localPosition = _spriteDefaultPos;
		}
		base.transform.localScale = ((!onTheUp) ? new Vector3(1f, -1f, 1f) : new Vector3(1f, 1f, 1f));
		_sprite.flipY = !onTheUp;
	}

	public void Hide()
	{
		if (MonoSingleton<ObjectPoolManager>.Exists)
		{
			ObjectPoolManager.PutObject(base.gameObject);
		}
	}

	public void ShowEmoji(Transform parentTransform, Sprite sprite, Sprite secondSprite, bool onTheRight = true, bool onTheUp = true)
	{
		// The first sprite is shifted left by the offset, to (-0.45, 0.15, 0) with the defaults,
		// and useDefaultPos false stops the shared overload from moving it back.
		_sprite.transform.localPosition = new Vector3(0f - _spriteOffset.x, _spriteOffset.y, _spriteOffset.z);
		ShowEmoji(parentTransform, sprite, onTheRight, onTheUp, useDefaultPos: false);
		// Set after the call above, because that call hides the second sprite every time.
		_secondSprite.sprite = secondSprite;
		_secondSprite.gameObject.SetActive(value: true);
	}

	private Vector3 GetBubblePosition(bool onTheRight = true, bool onTheUp = true)
	{
		if (onTheRight && onTheUp)
		{
			return _rightUpBubblePosition;
		}
		if (onTheRight && !onTheUp)
		{
			return _rightDownBubblePosition;
		}
		if (!onTheRight && onTheUp)
		{
			return _leftUpBubblePosition;
		}
		return _leftDownBubblePosition;
	}
}
