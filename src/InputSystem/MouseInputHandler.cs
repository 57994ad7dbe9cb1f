/*
 * Treats the left mouse button as finger 0. A press creates a TouchInfo and raises start, holding
 * updates it and raises move, and release updates it, raises end and drops it.
 */
using UnityEngine;

namespace InputSystem
{
    public class MouseInputHandler : InputHandler
    {
        private TouchInfo _activeTouchInfo;

        protected override void UpdateTouchInput()
        {
            if (Input.GetMouseButtonDown(0))
            {
                _activeTouchInfo = new TouchInfo(0, Input.mousePosition);

                RaiseTouchStartEvent(_activeTouchInfo);
            }
            else if (Input.GetMouseButton(0) && _activeTouchInfo != null)
            {
                _activeTouchInfo.UpdatePosition(Input.mousePosition);

                RaiseTouchEvent(_activeTouchInfo);
            }
            else if (Input.GetMouseButtonUp(0) && _activeTouchInfo != null)
            {
                _activeTouchInfo.UpdatePosition(Input.mousePosition);

                RaiseTouchEndEvent(_activeTouchInfo);

                _activeTouchInfo = null;
            }
        }
    }
}
