/*
 * Creates and drives on-screen tutorial pointers, with one cached controller per PointerType:
 * Current loads the matching prefab from Resources on first request, parents it under the main
 * canvas and hides it. The Show methods place the pointer either from a world position through the
 * main camera or over a UI RectTransform. The fly variants move the pointer with LeanTween while
 * its Animator is off and turn the Animator back on in OnFlyFinish.
 */
using UnityEngine;
using System.Collections.Generic;

public class PointerControllerTutorial
{
    private Canvas _canvas;
    private Camera _camera;
    private RectTransform _rectTransform;
    private PointerPresenter _presenter;
    private PointerType _pointerType;

    private Animator _pointerAnimator;

    /// <summary>
    /// Holds one controller per PointerType, filled lazily by Current and emptied by Dispose.
    /// </summary>
    private static Dictionary<PointerType, PointerControllerTutorial> _currentPointers = new Dictionary<PointerType, PointerControllerTutorial>();

    private PointerControllerTutorial(PointerType pointerType)
    {
        _canvas = CanvasFinder.GetMainCanvas();
        _camera = Camera.main;

        var id = "";

        // Each listed type maps to a prefab name under the UI/Tutorial resources folder.
        switch (pointerType)
        {
            case PointerType.Arrow:
                id = "ArrowPointerTutorial";
                break;
            
            case PointerType.Finger:
                id = "FingerPointerOneClick";
                break;

            case PointerType.DoubleTapFinger:
                id = "FingerPointerDoubleClick";
                break;

            case PointerType.SwipeFinger:
                id = "FingerSwipePointer";
                break;
        }
        
        var prefab = Resources.Load<UnityEngine.Object>("UI/Tutorial/" + id);
        var view = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
        
        // Passing false for worldPositionStays keeps the prefab's local position, rotation and
        // scale relative to the canvas instead of its world placement.
        view.transform.SetParent(_canvas.transform, false);
        _presenter = view.GetComponent<PointerPresenter>();
        _pointerAnimator = view.GetComponentInChildren<Animator>();
        // ViewBounds is the rect that later placement and rotation act on.
        _rectTransform = _presenter.ViewBounds;

        // The view starts hidden, so getting a pointer through Current shows nothing until a Show
        // call.
        HidePointer();
    }
        
    public RectTransform PresenterRectTransform
    {
        get
        {
            return _rectTransform;
        }
    }
    
    public static PointerControllerTutorial Current(PointerType type)
    {
        if (!_currentPointers.ContainsKey(type))
        {
            _currentPointers.Add(type, Create(type));
        }
        
        return _currentPointers[type];
    }

    /// <summary>
    /// Checks the cache without the side effect of Current, which would load and instantiate the
    /// prefab.
    /// </summary>
    public static bool ExistCurrent(PointerType type) 
    {
        return _currentPointers.ContainsKey(type);
    }
    
    public void ShowPointerWithFly(Vector3 targetPos, Vector2 offset, Vector2 startPoint, float flyTime, float angle, float scale)
    {
        // The Animator is paused so it doesn't drive the pointer during the tween; OnFlyFinish
        // turns it back on.
        if(_pointerAnimator != null)
            _pointerAnimator.enabled = false;
        
        _presenter.Show();
        // As the last sibling it draws above the other children of the same parent.
        _presenter.transform.SetAsLastSibling();

        // A zero startPoint skips both the placement and the sorting override, so the fly target
        // comes from where the bounds already are.
        var isPointerCentered = startPoint == Vector2.zero;

        if (!isPointerCentered)
        {
            _rectTransform.SetWorldPosition(targetPos, _camera, _canvas, startPoint);
            SetLayerOrder();
        }
        
        // The target is the rect center plus offset in the bounds' local space, converted to world
        // space; for example, center (0,0) with offset (0,40) aims 40 local units above the
        // center.
        LeanTween.move(_presenter.Pointer, _rectTransform.TransformPoint((Vector3)(_rectTransform.rect.center + offset)), flyTime)
            .setOnComplete(OnFlyFinish);

        // The z angle is set absolutely, keeping the current x and y Euler angles.
        _rectTransform.eulerAngles = new Vector3(_rectTransform.eulerAngles.x, _rectTransform.eulerAngles.y, angle);
    }

    public void ShowPointerWithFly(RectTransform targetTransform, Vector2 offset, Vector2 startPoint, float flyTime, float angle, float scale)
    {
        if(_pointerAnimator != null)
            _pointerAnimator.enabled = false;
        
        _presenter.Show();
        _presenter.transform.SetAsLastSibling();
        
        var isPointerCentered = startPoint == Vector2.zero;

        if (!isPointerCentered)
        {
            _rectTransform.SetUIPosition(targetTransform, _canvas, startPoint);
            SetLayerOrder();
        }
        
        // When centered, the tween aims at the target element itself rather than at the pointer
        // bounds.
        var t = isPointerCentered ? targetTransform : _rectTransform;
        
        LeanTween.move(_presenter.Pointer, t.TransformPoint((Vector3)(t.rect.center + offset)), flyTime)
            .setOnComplete(OnFlyFinish);
        
        _rectTransform.eulerAngles = new Vector3(_rectTransform.eulerAngles.x, _rectTransform.eulerAngles.y, angle);
    }

    public void ShowPointer(Vector3 targetPos, Vector2 offset, float angle, float scale)
    {
        _presenter.Show();
        _presenter.transform.SetAsLastSibling();

        _rectTransform.SetWorldPosition(targetPos, _camera, _canvas, offset, angle);
    }

    public void ShowPointer(RectTransform targetTransform, Vector2 offset, float angle, float scale)
    {
        _presenter.Show();
        _presenter.transform.SetAsLastSibling();
        _rectTransform.SetUIPosition(targetTransform, _canvas, offset, angle, scale);
    }
    
    public void HidePointer()
    {
        _presenter.Hide();
    }
    
    public void OnFlyFinish()
    {
        if(_pointerAnimator != null)
            _pointerAnimator.enabled = true; 
    }

    /// <summary>
    /// GetComponentInChildren also finds a Canvas on the presenter object itself; sorting order 2
    /// is forced here and nothing in this class resets it.
    /// </summary>
    private void SetLayerOrder()
    {
        var canvas = _presenter.gameObject.GetComponentInChildren<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingOrder = 2;
    }
    
    private static PointerControllerTutorial Create(PointerType pointerType)
    {
        var controller = new PointerControllerTutorial(pointerType);
        
        return controller;
    }

    public static void Dispose() {
        _currentPointers.Clear();
    }
}
