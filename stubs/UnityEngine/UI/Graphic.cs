// Stand-in for the Unity engine: UnityEngine.UI Graphic, Image, RawImage and Text (plain state; nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;

        public virtual void SetNativeSize()
        {
        }
    }

    public class Image : Graphic
    {
        private Sprite _overrideSprite;
        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public Sprite overrideSprite
        {
            get => _overrideSprite != null ? _overrideSprite : sprite;
            set => _overrideSprite = value;
        }

        public float fillAmount
        {
            get => _fillAmount;
            set => _fillAmount = Mathf.Clamp01(value);
        }

        /// <summary>Sizes the rect to the shown sprite's pixel size.</summary>
        public override void SetNativeSize()
        {
            Sprite shown = overrideSprite;
            if (shown != null)
            {
                rectTransform.anchorMax = rectTransform.anchorMin;
                rectTransform.sizeDelta = shown.rect.size;
            }
        }
    }

    /// <summary>
    /// This has no SetNativeSize of its own, so Graphic's empty one runs and the rect is left as it
    /// is, while Unity's RawImage sizes the rect to its texture.
    /// </summary>
    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = string.Empty;
        public TextAnchor alignment { get; set; }
        public bool resizeTextForBestFit { get; set; }
    }
}
