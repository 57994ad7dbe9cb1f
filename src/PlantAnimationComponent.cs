using PlantsModels;
using UnityEngine;

/// <summary>
/// A plant model: one object per growth state (by the state's index), with leaves and buds
/// drawn in the strain's sprites.
/// </summary>
public class PlantAnimationComponent : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _stateObjects = new GameObject[0];

    [SerializeField]
    private SpriteRenderer[] _leafRenderers = new SpriteRenderer[0];

    [SerializeField]
    private SpriteRenderer[] _budRenderers = new SpriteRenderer[0];

    public PlantStrain Strain { get; private set; }

    public int State { get; private set; }

    public void SetStrain(PlantStrain strain)
    {
        Strain = strain;
        for (var i = 0; i < _leafRenderers.Length; i++)
        {
            _leafRenderers[i].sprite = strain.GetLeafSprite();
        }
        for (var i = 0; i < _budRenderers.Length; i++)
        {
            _budRenderers[i].sprite = strain.GetBudSprite();
        }
    }

    public void Setup(int state)
    {
        State = state;
        for (var i = 0; i < _stateObjects.Length; i++)
        {
            _stateObjects[i].SetActive(i == state);
        }
    }
}
