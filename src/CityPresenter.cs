using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The city's view: the building presenters below it, found by their ids, and the recon view.
/// </summary>
public class CityPresenter : MonoBehaviour
{
    [SerializeField] private ReconPresenter _recon;

    private readonly Dictionary<string, BuildingPresenter> _buildings = new Dictionary<string, BuildingPresenter>();

    public ReconPresenter Recon
    {
        get
        {
            if (!_recon)
            {
                _recon = GetComponentInChildren<ReconPresenter>(true) ?? FindObjectOfType<ReconPresenter>();
            }
            return _recon;
        }
    }

    /// <summary>
    /// Links every building presenter to its building. A building without a presenter in the city
    /// is only logged.
    /// </summary>
    public void Init(ICityController city)
    {
        for (int i = 0; i < city.Buildings.Count; i++)
        {
            var building = city.Buildings[i];
            var presenter = GetBuildingForID(building.Id);
            if (presenter == null)
            {
                Logger.Warning.Log(this, "No presenter for building id = " + building.Id);
                continue;
            }
            presenter.Init(building);
        }
    }

    /// <summary>
    /// Null when no building presenter below the city has this id.
    /// </summary>
    public BuildingPresenter GetBuildingForID(string id)
    {
        BuildingPresenter presenter;
        if (id == null || !_buildings.TryGetValue(id, out presenter) || !presenter)
        {
            CollectBuildings();
            if (id == null || !_buildings.TryGetValue(id, out presenter))
            {
                return null;
            }
        }
        return presenter;
    }

    /// <summary>
    /// The building whose staff includes the human, or null.
    /// </summary>
    public IBuildingController GetBuildingWithStaff(IHuman human)
    {
        var buildings = Game.Controller.City.Buildings;
        for (int i = 0; i < buildings.Count; i++)
        {
            if (buildings[i].ContainsEmployee(human))
            {
                return buildings[i];
            }
        }
        return null;
    }

    private void CollectBuildings()
    {
        _buildings.Clear();
        foreach (var presenter in GetComponentsInChildren<BuildingPresenter>(true))
        {
            if (!string.IsNullOrEmpty(presenter.Id))
            {
                _buildings[presenter.Id] = presenter;
            }
        }
    }
}
