/*
 * Column sort button that holds a sort key and direction and supplies a Comparison ordering
 * objects by its SortableObjectInfo. A click on a disabled button enables it, and later clicks
 * flip the direction. Every click raises OnClick with the comparer. The arrow is greyed out when
 * disabled and flipped vertically for descending.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SortButtonPresenter : ViewPresenter
{
    #region Fields from Unity Editor

    [SerializeField] private Button _button;
    [SerializeField] private Image _arrowImage;
    [SerializeField] private FilterType _filterType;
    [SerializeField] private bool _enabled;
    [SerializeField] private SortableObjectInfo _sortInfo;
    [SerializeField] private Color _enabledArrowSpriteColor = Color.white;
    [SerializeField] private Color _disabledArrowSpriteColor = Color.gray;
    [SerializeField] private bool _ascending = true;

    #endregion


    #region Fields

    public event Action<SortButtonPresenter, Comparison<object>> OnClick;

    #endregion


    #region Props

    public FilterType FilterName
    {
        get { return _filterType; }
    }

    public bool Enabled
    {
        get { return _enabled; }
        set
        {
            // The view is repainted only when the value actually changes.
            if (_enabled != value)
            {
                _enabled = value;
                UpdateView();
            }
        }
    }

    public bool Ascending
    {
        get { return _ascending; }
        set
        {
            if (_ascending != value)
            {
                _ascending = value;
                UpdateView();
            }
        }
    }

    #endregion


    #region Presenter

    public override void Show()
    {
        base.Show();
        // The listener is added on Show and removed on Hide, so the button reacts only while
        // shown.
        _button.onClick.AddListener(OnButtonClick);
    }

    public override void Hide()
    {
        base.Hide();
        _button.onClick.RemoveListener(OnButtonClick);
    }

    #endregion


    #region MethodsPublicFields

    public Comparison<object> GetSortingHandler()
    {
        return Comparer;
    }

    #endregion


    #region Implementation

    private void OnButtonClick()
    {
        if (Enabled)
        {
            Ascending = !Ascending;
        }
        else
        {
            Enabled = true;
        }

        if (OnClick != null)
        {
            OnClick(this, Comparer);
        }
    }

    private int Comparer(object a, object b)
    {
        // For example, if the info compares a before b as -1, this returns -1 ascending and 1
        // descending, which reverses the order.
        var dirKoef = Ascending ? 1 : -1;
        return _sortInfo.Compare(a, b) * dirKoef;
    }

    private void UpdateView()
    {
        _arrowImage.color = Enabled ? _enabledArrowSpriteColor : _disabledArrowSpriteColor;
        // Setting the sign of the y scale mirrors the arrow while keeping its size.
        var vectorDirection = Ascending ? 1 : -1;
        _arrowImage.rectTransform.localScale =
            new Vector3(_arrowImage.rectTransform.localScale.x,
                Mathf.Abs(_arrowImage.rectTransform.localScale.y) * vectorDirection,
                _arrowImage.rectTransform.localScale.z);
    }

    #endregion
}
