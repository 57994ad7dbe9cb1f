// Stand-in for the Unity engine: UnityEngine.UI Selectable, Button, Toggle and InputField (plain state; code raises events).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        private Image _image;

        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; }

        /// <summary>The image that shows the control's state; the Image beside it unless one is set.</summary>
        public Image image
        {
            get => _image != null ? _image : (_image = GetComponent<Image>());
            set => _image = value;
        }
    }

    public class Button : Selectable
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool _isOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>A change of value raises onValueChanged.</summary>
        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value)
                {
                    return;
                }
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        [System.Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [System.Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string _text = string.Empty;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public int characterLimit { get; set; }
        public bool isFocused { get; private set; }
        /// <summary>
        /// This stub never sets this to true, while Unity sets it when editing is cancelled.
        /// </summary>
        public bool wasCanceled { get; private set; }

        /// <summary>A new text is cut to characterLimit (when above 0) and raises onValueChanged.</summary>
        public string text
        {
            get => _text;
            set
            {
                value = value ?? string.Empty;
                if (characterLimit > 0 && value.Length > characterLimit)
                {
                    value = value.Substring(0, characterLimit);
                }
                if (_text == value)
                {
                    return;
                }
                _text = value;
                onValueChanged.Invoke(_text);
            }
        }

        /// <summary>
        /// This stub gives focus at once, while Unity only requests focus, which takes hold on a
        /// later update.
        /// </summary>
        public void ActivateInputField()
        {
            if (!isActiveAndEnabled || !interactable)
            {
                return;
            }
            isFocused = true;
            wasCanceled = false;
        }

        /// <summary>Ends editing: onEndEdit gets the text.</summary>
        public void DeactivateInputField()
        {
            if (!isFocused)
            {
                return;
            }
            isFocused = false;
            if (interactable)
            {
                onEndEdit.Invoke(_text);
            }
        }

        /// <summary>
        /// This is empty in the stub, while Unity moves the caret to the end of the text and
        /// extends the selection when shift is true.
        /// </summary>
        public void MoveTextEnd(bool shift)
        {
        }
    }
}
