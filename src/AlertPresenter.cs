using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View of an alert dialog with a title and a message.
/// </summary>
public class AlertPresenter : ViewPresenter
{
    [SerializeField]
    private Text _title;

    [SerializeField]
    private Text _message;

    public string Title
    {
        get { return _title != null ? _title.text : null; }
        set
        {
            if (_title != null)
                _title.text = value;
        }
    }

    public string Message
    {
        get { return _message != null ? _message.text : null; }
        set
        {
            if (_message != null)
                _message.text = value;
        }
    }
}
