/*
 * Feeds device touches into the InputHandler touch events, keeping one TouchInfo per finger id
 * between frames so that listeners see the same object from start to end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace InputSystem
{
    /// <summary>
    /// Tracks at most MaxActiveTouches fingers by id. A finger's first frame raises the start
    /// event, and its end frame (which may be that same frame) raises the end event before the
    /// entry is removed.
    /// </summary>
    public class TouchInputHandler : InputHandler
    {
        /// <summary>
        /// Capacity is preset to the most fingers that can be tracked.
        /// </summary>
        private readonly Dictionary<int, TouchInfo> _activeTouches = new Dictionary<int, TouchInfo>(InputHandler.MaxActiveTouches);

        protected override void UpdateTouchInput()
        {
            for (int numTouches = Input.touchCount, i = 0; i < numTouches; ++i)
            {
                // Touches with finger ids at or above MaxActiveTouches are skipped entirely.
                if (Input.touches[i].fingerId < InputHandler.MaxActiveTouches)
                {
                    ProcessTouch(Input.touches[i]);
                }
                else
                {
                    continue;
                }
            }
        }

        private void ProcessTouch(Touch touch)
        {
            int fingerId = touch.fingerId;
            if (!_activeTouches.ContainsKey(fingerId))
            {
                // A new finger is recorded at its first position; that position is not updated
                // again within this frame.
                _activeTouches.Add(fingerId, new TouchInfo(fingerId, touch.position));
                RaiseTouchStartEvent(_activeTouches[fingerId]);
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    RaiseTouchEndEvent(_activeTouches[fingerId]);
                    _activeTouches.Remove(fingerId);
                }
            }
            else
            {
                // A finger that begins, moves twice and lifts yields start, touch, touch, end, all
                // with the same TouchInfo.
                _activeTouches[fingerId].UpdatePosition(touch.position);
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    RaiseTouchEndEvent(_activeTouches[fingerId]);
                    _activeTouches.Remove(fingerId);
                }
                else
                {
                    RaiseTouchEvent(_activeTouches[fingerId]);
                }
            }
        }
    }
}
