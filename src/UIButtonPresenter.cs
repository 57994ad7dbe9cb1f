using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button view: clicks and selections go to its command while it is interactive. It registers
/// with Game.Interaction under its Id, so the tutorial can lock and unlock it.
/// </summary>
[RequireComponent(typeof(Button))]
public class UIButtonPresenter : ViewPresenter, IInteractable
{
    [SerializeField] private string _id;

    [SerializeField] protected Button _button;

    private UIButtonCommand _command;

    private readonly Property<bool, IInteractable> _isInteractive;

    public UIButtonPresenter()
    {
        _isInteractive = new Property<bool, IInteractable>(this, true);
    }

    public string Id
    {
        get { return _id; }
        set { _id = value; }
    }

    public Property<bool, IInteractable> IsInteractive
    {
        get { return _isInteractive; }
    }

    public UIButtonCommand Command()
    {
        if (_command == null)
        {
            _command = new UIButtonCommand();
        }

        return _command;
    }

    public Button GetButton()
    {
        if (_button == null)
        {
            _button = GetComponent<Button>();
        }

        return _button;
    }

    private void Awake()
    {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnClicked);
    }

    private void Start()
    {
        IsInteractive.ValueChanged += IsInteractive_ValueChanged;
        IsInteractive_ValueChanged(IsInteractive.Value);
        Game.Interaction.Register(this);
        OnStarting();
    }

    private void OnDestroy()
    {
        Game.Interaction.UnRegister(this);
    }

    /// <summary>
    /// Runs at the end of Start, once the button is registered.
    /// </summary>
    protected virtual void OnStarting()
    {
    }

    protected void OnClicked()
    {
        if (IsInteractive.Value)
        {
            Command().OnClicked(this);
        }
    }

    protected void OnSelected()
    {
        if (IsInteractive.Value)
        {
            Command().OnSelected(this);
        }
    }

    private void IsInteractive_ValueChanged(bool isInteractive)
    {
        if (GetButton() != null)
        {
            _button.interactable = isInteractive;
        }
    }
}
