using System;
using PlantsModels;

/// <summary>
/// The stock of one strain in a building. OnHarvestChanged reports every change of the amount.
/// </summary>
public class Goods
{
    private Harvest _harvest;

    public event Action<Harvest> OnHarvestChanged;

    public Goods(PlantStrain strain)
    {
        _harvest = new Harvest(strain, 0);
    }

    public PlantStrain PlantStrain
    {
        get { return _harvest.PlantStrain; }
    }

    public int Count
    {
        get { return _harvest.Amount; }
    }

    public void SetCount(int count)
    {
        if (_harvest.Amount == count)
        {
            return;
        }

        _harvest = new Harvest(_harvest.PlantStrain, count);
        if (OnHarvestChanged != null)
        {
            OnHarvestChanged(_harvest);
        }
    }
}
