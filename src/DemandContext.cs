/*
 * Pairs a strain with a quantity, both fixed at construction; the IDemand overload copies the
 * demand's strain at that moment.
 */
using PlantsModels;
using UnityEngine;
public class DemandContext : IDemandContext
{
    public DemandContext(IDemand demand, int quantity) : this(demand.Strain, quantity)
    {   
    }

    public DemandContext(PlantStrain strain, int quantity)
    {
        Strain = strain;
        Quantity = quantity;
    }

    public PlantStrain Strain { get; private set; }
    public int Quantity { get; private set; }
}
