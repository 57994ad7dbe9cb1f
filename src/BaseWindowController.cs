/*
 * Base for UI window controllers: the constructor takes the main canvas and a priority, and a
 * subclass binds a presenter found under that canvas through CreateWindowView. The public methods
 * then show, hide, measure and destroy that presenter. ShowWindow pushes the stored priority to
 * the presenter before showing it, so a SetPriority call takes effect on the next show.
 */
using UnityEngine;

public abstract class BaseWindowController
{
    protected WindowType _type;
    protected Canvas _canvas;
    private int _priority;

    protected ViewPresenter _presenter;

    public BaseWindowController()
        : this(WindowsPriority.MiddlePriority)
    {
    }

    public BaseWindowController(WindowsPriority priority)
    {
        _canvas = CanvasFinder.GetMainCanvas();

        // The enum value becomes the numeric priority.
        _priority = (int)priority;
    }

    public WindowType Type
    {
        get
        {
            return _type;
        }
    }

    public int Priority
    {
        get
        {
            return _priority;
        }
    }

    public int CurrentSiblingIndex
    {
        get
        {
            return _presenter.transform.GetSiblingIndex();
        }
    }


    private bool _inputEnabled = true;

    public bool InputEnabled
    {
        get
        {
            return _inputEnabled;
        }
        set
        {
            _inputEnabled = value;
        }
    }

    public bool IsActive()
    {
        return _presenter.IsActive;
    }

    /// <summary>
    /// Converts the view bounds to screen pixels: the size is multiplied by the canvas scaleFactor
    /// and centred on the UI camera's projection of the bounds' position, so a 100x50 rect at scale
    /// 2 gives 200x100. Without bounds an empty rect is returned.
    /// </summary>
    public Rect GetViewRect()
    {
        if (_presenter.ViewBounds == null)
            return new Rect();

        var point =
            MonoSingleton<InputSystem.InputManager>.Instance.UICamera.WorldToScreenPoint(_presenter.ViewBounds.position);
        var rt = _presenter.ViewBounds.rect;
        rt.size = rt.size* _canvas.scaleFactor;
        rt.center = new Vector2(point.x,point.y);
        return rt;
    }

    public virtual void Init()
    {
    }

    public virtual void UpdateData()
    {
    }

    public void ShowWindow()
    {
        if (_presenter == null)
        {
            Debug.LogWarning("BaseWindowController._presenter == null");
            return;
        }
        _presenter.SetPriority(_priority);
        _presenter.Show();
    }

    public void HideWindow()
    {
        // The implicit bool test also catches a presenter whose Unity object was destroyed.
        if (_presenter == null || !_presenter || !_presenter.IsActive)
            return;
        _presenter.Hide();
        _presenter.gameObject.SetActive(false);
    }

    public void SetPriority(int priority)
    {
        _priority = priority;
    }

    protected ViewPresenter CreateWindowView(Canvas canvas, WindowType type)
    {
        if (null == canvas)
            return null;

        // Looks up a direct child named after the window type; if no such child exists, the
        // .gameObject access throws.
        var view = canvas.transform.FindChild(type.ToString()).gameObject;

        view.transform.SetParent(canvas.transform, false);
        view.SetActive(true);
        var viewPresenter = view.GetComponent<ViewPresenter>();
        viewPresenter.Owner = this;

        return viewPresenter;
    }

    public virtual void Destroy()
    {
        _presenter.Owner = null;
        _presenter.DestroyView();
    }
}
