using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drag avatar of a world object: AvatarGameObject is shown while dragged, with AvatarSprite on
/// its image when one is set.
/// </summary>
public class AvatarComponent : MonoBehaviour, IAvatarOwner
{
    public GameObject AvatarGameObject;

    private Image _avatarImage;

    public Sprite AvatarSprite { get; set; }

    public void Init()
    {
        if (AvatarGameObject == null)
        {
            return;
        }
        _avatarImage = AvatarGameObject.GetComponent<Image>();
        AvatarGameObject.SetActive(false);
    }

    public GameObject GetAvatar()
    {
        if (AvatarGameObject == null)
        {
            return null;
        }
        if (_avatarImage != null && AvatarSprite != null)
        {
            _avatarImage.sprite = AvatarSprite;
        }
        AvatarGameObject.SetActive(true);
        return AvatarGameObject;
    }

    public Rect GetViewRect()
    {
        return new Rect();
    }

    public void OnAvatarReturned()
    {
        if (AvatarGameObject != null)
        {
            AvatarGameObject.SetActive(false);
        }
    }
}
