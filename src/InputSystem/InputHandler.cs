/*
 * Base component that polls input once per frame in a coroutine started on enable: first the
 * subclass's touch update, then callbacks for released keys. Subclasses raise OnTouchStart,
 * OnTouch and OnTouchEnd through the protected Raise methods. GetInputHandler keeps one static
 * host GameObject and makes sure it carries a TouchInputHandler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace InputSystem
{
    public abstract class InputHandler : MonoBehaviour
    {
        public delegate void ButtonEventHandler(KeyCode keyCode);

        public delegate void TouchEventHandler(TouchInfo tourchInfo);

        /// <summary>
        /// TouchInputHandler ignores finger ids at or above this value, so only ids 0 and 1 are
        /// tracked.
        /// </summary>
        public const int MaxActiveTouches = 2;
        
        private const string _GameObjectName = "InputHandler";

        /// <summary>
        /// One host object shared by all callers of GetInputHandler.
        /// </summary>
        private static GameObject _gameObject;

        /// <summary>
        /// Callbacks per key; a callback appears at most once in each list.
        /// </summary>
        private Dictionary<KeyCode, List<ButtonEventHandler>> _buttonSubscribers = new Dictionary<KeyCode, List<ButtonEventHandler>>();

        public event TouchEventHandler OnTouchStart;

        public event TouchEventHandler OnTouch;

        public event TouchEventHandler OnTouchEnd;
        
        private Coroutine _updateCoroutine;

        private void OnEnable()
        {
            // The handle is kept so OnDisable can stop this same coroutine.
            _updateCoroutine = StartCoroutine(UpdateInputCoroutine());
        }

        private void OnDisable()
        {
            StopCoroutine(_updateCoroutine);
        }

        public void SubscribeOnKeyReleased(KeyCode keyCode, ButtonEventHandler callback)
        {
            if (!_buttonSubscribers.ContainsKey(keyCode))
            {
                // A list is created the first time a key is used; lists stay even after they
                // become empty.
                _buttonSubscribers[keyCode] = new List<ButtonEventHandler>();
            }

            if( !_buttonSubscribers[keyCode].Contains(callback) )
            {
                _buttonSubscribers[keyCode].Add(callback);
            }
        }

        public void UnsubscribeFromKey(KeyCode keyCode, ButtonEventHandler callback)
        {
            if (_buttonSubscribers.ContainsKey(keyCode))
            {
                _buttonSubscribers[keyCode].Remove(callback);
            }
        }

        /// <summary>
        /// Return's expected InputHandler instance
        /// </summary>
        /// <param name="gameObjectToAttach">
        /// GameObject to attach InputHandler tp.
        /// if null, new GameObject( _GameObjectName ) will be created
        /// </param>
        public static InputHandler GetInputHandler(GameObject gameObjectToAttach = null)
        {
            // Switching to a different host destroys the handler on the old one at once;
            // GetComponent<InputHandler> finds any subclass.
            if (_gameObject && gameObjectToAttach && _gameObject != gameObjectToAttach)
            {
                InputHandler ih = _gameObject.GetComponent<InputHandler>();
                DestroyImmediate(ih);
                _gameObject = null;
            }

            // A first call with null creates an object named "InputHandler". A later call with
            // another object B removes the old handler and makes B the host.
            if (gameObjectToAttach)
            {
                if (_gameObject != gameObjectToAttach)
                {
                    _gameObject = gameObjectToAttach;
                }
            }
            else
            {
                if (!_gameObject)
                {
                    _gameObject = new GameObject(_GameObjectName);
                }
            }


            // The component added is always a TouchInputHandler, whatever the platform.
            InputHandler inputHandler = _gameObject.GetComponent<TouchInputHandler>();
            if (!inputHandler)
            {
                inputHandler = _gameObject.AddComponent<TouchInputHandler>();
            }

            Debug.Log("Created TouchInputHandler");

            return inputHandler;
        }

        protected abstract void UpdateTouchInput();

        protected virtual void UpdateKeyInput()
        {
            foreach (KeyValuePair<KeyCode, List<ButtonEventHandler>> pair in _buttonSubscribers)
            {
                if (Input.GetKeyUp(pair.Key))
                {
                    // Callbacks run in subscription order, once for each frame in which the key is
                    // released.
                    for (int i = 0; i < pair.Value.Count; i++)
                    {
                        pair.Value[i](pair.Key);
                    }
                }
            }
        }

        protected virtual void RaiseTouchStartEvent(TouchInfo tourchInfo)
        {
            if (OnTouchStart != null)
            {
                OnTouchStart(tourchInfo);
            }
        }

        protected virtual void RaiseTouchEvent(TouchInfo tourchInfo)
        {
            if (OnTouch != null)
            {
                OnTouch(tourchInfo);
            }
        }

        protected virtual void RaiseTouchEndEvent(TouchInfo tourchInfo)
        {
            if (OnTouchEnd != null)
            {
                OnTouchEnd(tourchInfo);
            }
        }
        
        private IEnumerator UpdateInputCoroutine()
        {
            while (true)
            {
                // Touch is processed before keys in each frame; yield null resumes on the next
                // frame.
                UpdateTouchInput();
                UpdateKeyInput();
                yield return null;
            }
        }
    }
}
