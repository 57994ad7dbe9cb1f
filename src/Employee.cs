/*
 * Wraps a human as staff that can be attached to working places and keeps the human's post in
 * step: Staff while attached, Crew after detaching, None after firing. A select-employee message
 * with the human's id is published whenever the human becomes selected.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.ObjectModel.Extensions;
using Core.Messaging;

public class Employee : IEmployee
{
    private IHuman _human;

    private ObservableCollection<IWorkingPlace> _workingPlaces = new ObservableCollection<IWorkingPlace>();
    private Employee(IHuman human)
    {
        _human = human;
        _human.IsSelected.Bind(OnSelectedChanged);
    }

    public IHuman Human => _human;

    public IObservableReadonlyCollection<IWorkingPlace> WorkingPlaces => _workingPlaces;

    public static Employee Create(IHuman human, HumanCharacteristic.Post post)
    {
        // The post is set before the wrapper exists, so the human already holds that post when the
        // selection binding is made.
        human.SetPost(post, false);
        return new Employee(human);
    }
    
    public void AttachToWorkingPlace(IWorkingPlace place)
    {
        if (place == null)
        {
            return;
        }

        // Attaching again to a place already held only sets the Staff post again, this time with
        // the flag true, and does not call AttachStaff a second time.
        if (_workingPlaces.Contains(place))
        {
            _human.SetPost(HumanCharacteristic.Post.Staff, true);
            return;
        }
        place.AttachStaff(this);
        _workingPlaces.Add(place);
        _human.SetPost(HumanCharacteristic.Post.Staff, false);
    }

    public void DetachFromWorkingPlace()
    {
        if (_workingPlaces.Count == 0)
        {
            return;
        }

        // Each place is told to detach before the list is cleared, and the post then falls back to
        // Crew.
        foreach (IWorkingPlace workingPlace in _workingPlaces)
        {
            workingPlace.DetachStaff(this);
        }
        _workingPlaces.Clear();
        _human.SetPost(HumanCharacteristic.Post.Crew, false);
    }

    /// <summary>
    /// Detaching first means the final post is None and not Crew. The selection handler is let go,
    /// so a human hired again is announced by his new employee alone.
    /// </summary>
    public void Fire()
    {
        _human.IsSelected.Detach(OnSelectedChanged);
        DetachFromWorkingPlace();
        _human.SetPost(HumanCharacteristic.Post.None, false);
    }

    private void OnSelectedChanged(bool selected)
    {
        if (selected)
        {
            Messaging.GlobalMessageBus.Post(this, new SelectEmployeeMessage(_human.Id));
        }
    }
}
