/*
 * The touch gestures the input system distinguishes.
 */
namespace InputSystem
{
    public enum GestureType
    {
        SimpleTap,
        DoubleTap,
        Swipe,
        Drag,
        Pinch
    }
}
