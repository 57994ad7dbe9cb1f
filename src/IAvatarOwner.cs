/*
 * Lends out an avatar GameObject and its view rectangle, and is told when the avatar is returned.
 */
using UnityEngine;

public interface IAvatarOwner
{
    GameObject GetAvatar();

    Rect GetViewRect();

    void OnAvatarReturned();
}
