/*
 * Builds Spine region attachments for an item sprite. An attachment takes the given name, or the
 * sprite's name when that name is null or empty.
 */
using Spine;
using UnityEngine;

public class ItemAttachmentLoader
{
    private readonly Sprite _sprite;

    public ItemAttachmentLoader(Sprite sprite, Shader shader)
    {
        _sprite = sprite;
    }

    public RegionAttachment NewRegionAttachment(Skin skin, string name, string path)
    {
        return new RegionAttachment(string.IsNullOrEmpty(name) ? _sprite.name : name);
    }
}
