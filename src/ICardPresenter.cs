using UnityEngine;

/// <summary>
/// A reveal card of the dead-drop case: FrontImage holds the card's face, Init gives the card its
/// slot index, SkipAnimation ends its flight at once at the given position.
/// </summary>
public interface ICardPresenter
{
    Transform FrontImage { get; }

    void Init(int index);

    void SkipAnimation(Vector3 position);
}
