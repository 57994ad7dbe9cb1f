/*
 * Loads one city scene additively on top of the scenes already open and tells subscribers when it
 * is ready. LoadCity records the name and starts the load. It then polls once a second through the
 * Director's scheduler until Unity reports the scene loaded, and raises OnCityWasLoadedEvent with
 * the name. Destroy unloads the last requested city if it is loaded.
 */
using System;

using UnityEngine;
using UnityEngine.SceneManagement;

public class CitiesController
{
    public const string kDefaultCityName = "BaseCity";
    public const float kLoadingCitySheduleDelay = 1.0f;

    public event Action<string> OnCityWasLoadedEvent;

    private string _loadedCityName;

    public void LoadCity (string cityName)
    {
        // A request for the city already recorded is ignored, so no second additive copy is loaded
        // and no second poll loop starts.
        if (cityName == _loadedCityName)
        {
            Debug.Log("CitiesController.LoadCity: " + cityName + " is already loaded");
            return;
        }

        _loadedCityName = cityName;

        SceneManager.LoadScene(_loadedCityName, LoadSceneMode.Additive);

        StartSheduleDelay();
    }

    /// <summary>
    /// Only the name recorded by the last LoadCity call is checked and unloaded.
    /// </summary>
    public void Destroy ()
    {
        if (SceneManager.GetSceneByName(_loadedCityName).isLoaded)
        {
            SceneManager.UnloadScene(_loadedCityName);
        }
    }

    private void StartSheduleDelay ()
    {
        MonoSingleton<Director>.Instance.Scheduler.Schedule(OnScheduleDelayEnd, kLoadingCitySheduleDelay);
    }

    /// <summary>
    /// Reschedules itself until the scene is loaded, so the event fires within about one poll
    /// interval after loading completes.
    /// </summary>
    private void OnScheduleDelayEnd()
    {
        if (SceneManager.GetSceneByName(_loadedCityName).isLoaded == true)
        {
            OnCityWasLoaded();
        }
        else
        {
            StartSheduleDelay();
        }
    }

    private void OnCityWasLoaded ()
    {
        if (OnCityWasLoadedEvent != null)
        {
            OnCityWasLoadedEvent(_loadedCityName);
        }
    }
}
