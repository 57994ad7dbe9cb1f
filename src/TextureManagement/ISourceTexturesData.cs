using System.Collections.Generic;
using UnityEngine;

namespace TextureManagement
{
    /// <summary>
    /// What to blend, in drawing order, and the key that names the result.
    /// </summary>
    public interface ISourceTexturesData
    {
        string Key { get; }
        Vector2 SpritePivot { get; }

        ICollection<ITextureBlendTarget> GetBlendTargets();
    }
}
