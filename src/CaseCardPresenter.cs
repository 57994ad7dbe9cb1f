using UnityEngine;

/// <summary>
/// A reveal card of the dead-drop case, on the object of its animator. The last event of its flight animation calls
/// OnFinishFly, which hands the card's slot index to the case controller.
/// </summary>
public class CaseCardPresenter : MonoBehaviour, ICardPresenter
{
    [SerializeField] private Transform _frontImage;
    [SerializeField] private CaseAnimatorController _caseController;

    private int _index;

    public Transform FrontImage
    {
        get { return _frontImage; }
    }

    public void Init(int index)
    {
        _index = index;
    }

    /// <summary>
    /// Stops the flight animation, so its last event is not sent, and leaves the card face up at the position.
    /// </summary>
    public void SkipAnimation(Vector3 position)
    {
        GetComponent<Animator>().enabled = false;
        transform.position = position;
        transform.eulerAngles = Vector3.zero;
    }

    private void OnFinishFly()
    {
        _caseController.OnCardFinishFly(_index);
    }
}
