/*
 * Value type that pairs a plant strain with an amount and serves as delivery cargo. Because it is
 * a struct, AddAmount and Subtract change only the variable they are called on.
 */
using PlantsModels;
using UnityEngine;

public struct Harvest
{
    private readonly PlantStrain _strain;
    private int _amount;

    public Harvest(Harvest another)
    {
        _strain = another.PlantStrain;
        _amount = another.Amount;
    }

    public Harvest(PlantStrain strain, int count)
    {
        _strain = strain;
        _amount = count;
    }

    public PlantStrain PlantStrain
    {
        get { return _strain; }
    }

    public int Amount
    {
        get { return _amount; }
    }

    public bool Empty
    {
        get { return _strain == null || _amount == 0; }
    }

    public void AddAmount(int amount)
    {
        _amount += amount;
    }

    public Harvest Subtract(int amount)
    {
        // Clamps to what is held: with 5 held, Subtract(8) removes 5, returns 5 of the strain, and
        // leaves 0.
        amount = Mathf.Min(_amount, amount);

        _amount -= amount;

        return new Harvest(_strain, amount);
    }

    public override string ToString()
    {
        return string.Format("{0}: {1}", _strain == null ? "<none>" : _strain.StrainName, _amount);
    }
}
