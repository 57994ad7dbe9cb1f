/*
 * Holds the currently demanded plant strain and raises Updated only when Update supplies a
 * different strain.
 */
using System;
using PlantsModels;
using UnityEngine;

public class Demand : IDemand
{
    public event Action Updated;
    public Demand()
    {
    }
    public PlantStrain Strain { get; private set; }
    public void Update(PlantStrain strain)
    {
        // Passing the current strain again returns early, so subscribers hear only of real
        // changes.
        if (Strain == strain)
        {
            return;
        }

        Strain = strain;
        if (Updated != null)
        {
            Updated();
        }
    }

    public override string ToString()
    {
        return string.Format("[Demand: Strain={0}]", Strain == null ? "<none>" : Strain.StrainName);
    }

}
