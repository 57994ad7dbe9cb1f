using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// A scroll list whose elements are copies of a prefab under the scroll content. The add and
/// remove actions get each element's object as it comes and goes.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class CustomUiScrollView : MonoBehaviour
{
    [SerializeField] private GameObject _elementPrefab;

    private readonly List<GameObject> _elements = new List<GameObject>();
    private int _elementCount;
    private ScrollRect _scrollRect;

    private ScrollRect ScrollRect
    {
        get
        {
            if (_scrollRect == null)
            {
                _scrollRect = GetComponent<ScrollRect>();
            }
            return _scrollRect;
        }
    }

    private RectTransform Content
    {
        get { return ScrollRect.content != null ? ScrollRect.content : (RectTransform)transform; }
    }

    private RectTransform Viewport
    {
        get { return (RectTransform)transform; }
    }

    public void SetPrefab(GameObject prefab)
    {
        _elementPrefab = prefab;
    }

    /// <summary>
    /// The number of elements CreateAllElements makes.
    /// </summary>
    public void SetElementCount(int count)
    {
        _elementCount = count;
    }

    public void SetScrollMovementType(ScrollRect.MovementType movementType)
    {
        ScrollRect.movementType = movementType;
    }

    /// <summary>
    /// Brings the list to the set element count. With removeOld every current element goes first,
    /// so all of them are made anew.
    /// </summary>
    public void CreateAllElements(bool removeOld = false, Action<GameObject> onAdd = null, Action<GameObject> onRemove = null)
    {
        if (removeOld)
        {
            while (_elements.Count > 0)
            {
                RemoveElement(_elements.Count - 1, onRemove);
            }
        }

        while (_elements.Count > _elementCount)
        {
            RemoveElement(_elements.Count - 1, onRemove);
        }

        while (_elements.Count < _elementCount)
        {
            AddScrollElement(onAdd);
        }
    }

    public GameObject AddScrollElement(Action<GameObject> onAdd = null)
    {
        return AddScrollElement(_elementPrefab, onAdd);
    }

    public GameObject AddScrollElement(GameObject prefab, Action<GameObject> onAdd)
    {
        var element = (GameObject)Object.Instantiate(prefab);
        element.transform.SetParent(Content, false);
        element.SetActive(true);
        _elements.Add(element);

        if (onAdd != null)
        {
            onAdd(element);
        }
        return element;
    }

    public void RemoveElement(int index, Action<GameObject> onRemove = null)
    {
        var element = _elements[index];
        _elements.RemoveAt(index);

        if (onRemove != null)
        {
            onRemove(element);
        }
        Destroy(element);
    }

    /// <summary>
    /// An object that is not an element of this list is left alone.
    /// </summary>
    public void RemoveElement(Transform element, Action<GameObject> onRemove = null)
    {
        var index = _elements.IndexOf(element.gameObject);
        if (index >= 0)
        {
            RemoveElement(index, onRemove);
        }
    }

    public void MoveToLastElement()
    {
        ScrollRect.verticalNormalizedPosition = 0f;
        ScrollRect.horizontalNormalizedPosition = 1f;
    }

    public void MoveScrollLeftByItemSize()
    {
        MoveHorizontallyByItemSize(-1f);
    }

    public void MoveScrollRightByItemSize()
    {
        MoveHorizontallyByItemSize(1f);
    }

    /// <summary>
    /// Scrolls so that the item's centre sits viewPart of the view's height below its top.
    /// </summary>
    public void MoveToElement(RectTransform item, float viewPart)
    {
        var view = GetWorldRect(Viewport);
        var target = view.yMax - viewPart * view.height;
        var delta = target - GetWorldRect(item).center.y;
        Content.position = Content.position + new Vector3(0f, delta, 0f);
    }

    /// <summary>
    /// True when the item lies inside the view on the checked axes; it may stick out by border of
    /// its own size.
    /// </summary>
    public bool CheckIsItemInContentRect(RectTransform item, bool checkVertical = true, float border = 0f, bool checkHorizontal = true)
    {
        var view = GetWorldRect(Viewport);
        var rect = GetWorldRect(item);

        if (checkVertical &&
            (rect.yMin + border * rect.height < view.yMin || rect.yMax - border * rect.height > view.yMax))
        {
            return false;
        }

        if (checkHorizontal &&
            (rect.xMin + border * rect.width < view.xMin || rect.xMax - border * rect.width > view.xMax))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True when the item reaches into the lowest viewPart of the view's height.
    /// </summary>
    public bool CheckIsItemInBottomBorder(RectTransform item, float viewPart)
    {
        var view = GetWorldRect(Viewport);
        return GetWorldRect(item).yMin < view.yMin + viewPart * view.height;
    }

    /// <summary>
    /// True when the item is in the bottom border and reaches into the rightmost viewPart of the
    /// view's width.
    /// </summary>
    public bool CheckIsItemInBottomRightCorner(RectTransform item, float viewPart)
    {
        var view = GetWorldRect(Viewport);
        return CheckIsItemInBottomBorder(item, viewPart) && GetWorldRect(item).xMax > view.xMax - viewPart * view.width;
    }

    private void MoveHorizontallyByItemSize(float direction)
    {
        var item = _elements.Count > 0 ? _elements[0].transform as RectTransform : null;
        if (item == null)
        {
            return;
        }

        var itemWidth = GetWorldRect(item).width;
        var scrollWidth = GetWorldRect(Content).width - GetWorldRect(Viewport).width;
        if (scrollWidth <= 0f)
        {
            return;
        }

        ScrollRect.horizontalNormalizedPosition =
            Mathf.Clamp01(ScrollRect.horizontalNormalizedPosition + direction * itemWidth / scrollWidth);
    }

    private static Rect GetWorldRect(RectTransform rectTransform)
    {
        var rect = rectTransform.rect;
        var min = rectTransform.TransformPoint((Vector3)rect.min);
        var max = rectTransform.TransformPoint((Vector3)rect.max);
        return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
    }
}
