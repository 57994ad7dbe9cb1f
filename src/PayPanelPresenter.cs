/*
 * Shows a price beside a linked slot and, when its button is clicked, tries to redeem the human
 * last passed to SetHuman through the user's employees. Init must run before clicks are handled. A
 * successful redemption hides the panel, which also clears the slot link; a failed one opens an
 * alert window.
 */
using UnityEngine;
using UnityEngine.UI;

public class PayPanelPresenter : UIDataViewPresenter
{
    [SerializeField]
    protected UIButtonPresenter _button;
    [SerializeField]
    protected Text _priceText;
    [SerializeField]
    private Vector2 _anchoredPositionDelta2D = new Vector2(0f, -20f);
    [SerializeField]
    private Vector3 _anchoredPositionDelta = (Vector3)new Vector2(0f, -0.5f);
    [SerializeField]
    protected RectTransform _rectTransform;
    protected RectTransform _linkedSlotRectTransform;
    protected bool _isInitialized;
    protected IHuman _activeHuman;

    public override void Init()
    {
        base.Init();
        // base.Init still runs on every call, but this guard keeps OnButtonClicked from being
        // subscribed more than once.
        if (this._isInitialized)
            return;
        if (_rectTransform == null)
            _rectTransform = gameObject.GetComponent<RectTransform>();
        if (_button == null)
            _button = gameObject.GetComponentInChildren<UIButtonPresenter>();
        _button.Command().Clicked += OnButtonClicked;
        _isInitialized = true;
    }

    public override void Hide()
    {
        base.Hide();
        _linkedSlotRectTransform = null;
    }

    public virtual void AttachToRectTransform(RectTransform rectTransform, bool useWorldSpace = false)
    {
        _linkedSlotRectTransform = rectTransform;
        if (useWorldSpace)
        {
            // World-space mode adds the 3D delta, so a slot at (2, 1, 0) puts the panel at (2,
            // 0.5, 0).
            _rectTransform.position = _linkedSlotRectTransform.position + _anchoredPositionDelta;
        }
        else
        {
            _rectTransform.anchoredPosition = _linkedSlotRectTransform.anchoredPosition + _anchoredPositionDelta2D;
            // Only the anchored branch moves the panel last among its siblings, so it draws on top
            // of them.
            _rectTransform.SetAsLastSibling();
        }
    }

    public void SetHuman(IHuman human)
    {
        _activeHuman = human;
    }

    public void SetPriceText(string text)
    {
        _priceText.text = text;
    }

    protected virtual void OnButtonClicked(ViewPresenter button)
    {
        bool res = Game.Controller.User.Employees.TryRedemption(_activeHuman);
        if (res)
        {
            Hide();
        }
        else
        {
            string caption = "Alert";
            string description = "Not enough money!";
            var controller = new AlertWindowController(WindowsPool.Instance);
            controller.ShowAlert(caption, description, null);
        }
    }
}
