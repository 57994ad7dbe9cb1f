/*
 * Takes the ScrollRect on its own object and resets it to the left and bottom once at Start, in
 * edit mode as well as in play mode.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ContentRectSizeAgjustment : MonoBehaviour
{
    [SerializeField]
    private ScrollRect _scrollRect;

    HorizontalLayoutGroup layerGroup;

    private void Start()
    {
        _scrollRect = GetComponent<ScrollRect>();
        _scrollRect.horizontalNormalizedPosition = 0;
        _scrollRect.verticalNormalizedPosition = 0;
    }

    private void Update()
    {

    }

}
