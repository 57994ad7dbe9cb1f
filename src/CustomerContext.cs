using UnityEngine;

/// <summary>
/// A customer at a cashbox with what it wants to buy. The stats and avatar are read live from the
/// human.
/// </summary>
public class CustomerContext
{
    public CustomerContext(IHuman human, IDemandContext demand)
    {
        Human = human;
        Demand = demand;
    }

    public IHuman Human { get; private set; }
    public IDemandContext Demand { get; private set; }

    /// <summary>
    /// Null while the human has no presenter.
    /// </summary>
    public Sprite Avatar
    {
        get
        {
            var presenter = Human.GetPresenter();
            return presenter != null ? presenter.FullSizeAvatarSprite : null;
        }
    }

    public int Strength { get { return Human.Strength.Value; } }
    public int Speed { get { return Human.Speed.Value; } }
    public int Intelligence { get { return Human.Intelligence.Value; } }
    public int Charisma { get { return Human.Charisma.Value; } }

    public bool IsCelebrity
    {
        get { return Human.Type.Recognition == HumanCharacteristic.Recognition.Celebrity; }
    }

    public IReadOnlyProperty<Vector3> Position { get { return Human.Position; } }
}
