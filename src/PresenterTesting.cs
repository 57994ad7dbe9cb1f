/*
 * Manual test harness: in Update, keys 1, 2 and 3 show an Arrow pointer on a UI element, a Finger
 * pointer at a scene transform, or a mentor dialog, and each logs a line; key 4 does nothing.
 */
using UnityEngine;

public class PresenterTesting : MonoBehaviour
{
    private PointerController _pointer;
    
    [SerializeField]
    private RectTransform _uiElementTarget;
    [SerializeField]
    private Transform _transformTarget;
    [SerializeField]
    private Vector3 _pointerOffset;

    private MentorController _mentor;
    
    private void Start()
    {}

    /// <summary>
    /// GetKeyDown fires once per press, so a held key doesn't rerun a test every frame.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown("1"))
        {
            Test1TypeArrow();
        }
        
        if (Input.GetKeyDown("2"))
        {
            Test2TypeFinger();
        }

        if (Input.GetKeyDown("3"))
        {
            Test3Mentor();
        }
        
        if (Input.GetKeyDown("4"))
        {
           
        }
    }

    private void Test1TypeArrow()
    {
        _pointer = PointerController.Current(PointerType.Arrow);
        // The UI overload takes the RectTransform target directly.
        _pointer.ShowPointer(_uiElementTarget, _pointerOffset, 0f);
        
        Debug.LogFormat("PresenterTesting.Test1TypeArrow - OK");
    }

    private void Test2TypeFinger()
    {
        _pointer = PointerController.Current(PointerType.Finger);
        // Here the transform's world position is passed, so the pointer is placed from a scene
        // point rather than a UI rect.
        _pointer.ShowPointer(_transformTarget.position, _pointerOffset, 0f);
        
        Debug.LogFormat("PresenterTesting.Test2TypeFinger - OK");
    }

    private void Test3Mentor()
    {
        _mentor = MentorController.Current;
        _mentor.ShowMentor("Planting and Housing", "Our world it is the most beautiful place in our space", null, true);
        
        Debug.LogFormat("PresenterTesting.Test3Mentor - OK");
    }
}
