// Stand-in for LeanTween: the ease names the game asks for (the stand-in tweens linearly).
public enum LeanTweenType
{
    easeInOutQuad,
    easeOutCubic,
    easeOutCirc
}
