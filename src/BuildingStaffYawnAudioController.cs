/*
 * Plays a "Yawn" voice clip at random intervals of 120–300 seconds while a building is seen from
 * inside and has staff. Start subscribes to staff and look changes and schedules the first clip if
 * both conditions already hold. Each handler cancels the pending job and schedules a new one when
 * the conditions hold. Stop unsubscribes and cancels the pending job.
 */
using System.Linq;
using GameConstants;
using UnityEngine;


public class BuildingStaffYawnAudioController
{
    private uint? _yawnSchedule;
    private IBuildingController _buildingController;



    public BuildingStaffYawnAudioController(IBuildingController controller)
    {
        _buildingController = controller;
    }

    public void Start()
    {
        _buildingController.Staff.CollectionChanged += Controller_Building_Staff_CollectionChanged;
        _buildingController.Look.ValueChanged += Controller_Building_Look_Changed;

        if (_buildingController.Look.Value == BuildingConstants.BuildingLook.Inside && _buildingController.Staff.EnumerateValues().ToList().Count > 0)
            ScheduleYawnSound();
    }

    public void Stop()
    {
        _buildingController.Staff.CollectionChanged -= Controller_Building_Staff_CollectionChanged;
        _buildingController.Look.ValueChanged -= Controller_Building_Look_Changed;

        if (_yawnSchedule != null)
            MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_yawnSchedule.Value);
    }



    /// <summary>
    /// Look is not checked here; the scheduled callback checks both look and staff again before it
    /// plays.
    /// </summary>
    private void Controller_Building_Staff_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        if (_yawnSchedule != null)
            MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_yawnSchedule.Value);

        if (_buildingController.Staff.EnumerateValues().ToList().Count > 0)
            ScheduleYawnSound();
    }

    private void Controller_Building_Look_Changed(BuildingConstants.BuildingLook look)
    {
        if (_yawnSchedule != null)
            MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_yawnSchedule.Value);

        if (look == BuildingConstants.BuildingLook.Inside && _buildingController.Staff.EnumerateValues().ToList().Count > 0)
            ScheduleYawnSound();
    }

    /// <summary>
    /// The callback always reschedules itself with a new random delay, so the loop keeps running
    /// while the conditions are false. It ends only when a handler or Stop unschedules the stored
    /// key.
    /// </summary>
    private void ScheduleYawnSound()
    {
        var time = Random.Range(120f, 300f);
        _yawnSchedule = MonoSingleton<Director>.Instance.Scheduler.Schedule(() => 
        {
            if (_buildingController.Look.Value == BuildingConstants.BuildingLook.Inside && _buildingController.Staff.EnumerateValues().ToList().Count > 0)
                MonoSingleton<ViewController>.Instance.AudioManager.VoiceChannel.Play("Yawn", false);

            ScheduleYawnSound(); 
        }, time);
    }
}
