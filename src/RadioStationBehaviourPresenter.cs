/*
 * Binds the serialized radio panels to the controller's working places in order. Panel i gets
 * working place i and is shown, and panels beyond the number of working places are hidden.
 * RadioPanels builds a new list copy on every call.
 */
using System.Linq;
using UnityEngine;

public class RadioStationBehaviourPresenter : BuildingBehaviourPresenter<RadioStationBehaviourController>
{
    [SerializeField]
    private RadioPanelPresenter[] _radioPanels;
    
    public System.Collections.Generic.List<RadioPanelPresenter> RadioPanels { get { return _radioPanels.ToList(); } }
    
    protected override void Init()
    {
        var workingPlaces = Controller.WorkingPlaces.ToList();
        for(int i = 0; i < _radioPanels.Length; ++i)
        {
            if(i < workingPlaces.Count)
            {
                _radioPanels[i].gameObject.SetActive(true);
                // The working place is cast with as, so one that is not a RadioPanelController
                // reaches Init as null.
                _radioPanels[i].Init(workingPlaces[i] as RadioPanelController);
            }
            else
            {
                _radioPanels[i].gameObject.SetActive(false);
            }
        }
    }
}
