/*
 * Unity singleton that keeps one AnalyticsController and passes lifecycle calls (init with a
 * state, start, pause, resume, deinit, state query) straight to it. Init must run first, since it
 * creates the controller. TrackGameLaunched stores the time that TrackGameStarted subtracts, so
 * launch is tracked before start.
 */
using System.Collections.Generic;
using Core.Analytics;
using UnityEngine;

public class AppAnalyticTracker : MonoSingleton<AppAnalyticTracker>
{
    private AnalyticsController _analyticController;

    public System.DateTime GameLaunchTime { get; private set; }

    public override void Init()
    {
        base.Init();
        _analyticController = new AnalyticsController();
    }

    public void InitInGameController(AnalyticsState state)
    {
        _analyticController.Init(state);
    }

    public void DeinitInGameController()
    {
        _analyticController.DeInit();
    }

    public void StartInGameController()
    {
        _analyticController.Start();
    }

    public AnalyticsState GetInGameControllerState()
    {
        return _analyticController.GetState();
    }

    public void OnPause()
    {
        _analyticController.Pause();
    }

    public void OnResume()
    {
        _analyticController.Resume();
    }

    public void TrackGameLaunched()
    {
        GameLaunchTime = System.DateTime.Now;

        _analyticController.LogEvent("Game Launch", new Dictionary<string, string>()
                                                    {
                                                        {"launch game", "1"}
                                                    });
    }

    public void TrackGameStarted()
    {
        // Seconds from launch to start, e.g. 3.46 s becomes loadingTime "3.5" through the F1
        // format; if TrackGameLaunched never ran, the default DateTime is the start point.
        float timeSpenOnLoading = (float)(System.DateTime.Now - this.GameLaunchTime).TotalSeconds;        
        _analyticController.LogEvent("Game Start", new Dictionary<string, string>()
                                                   {
                                                       {"loadingTime", string.Format("{0:F1}", timeSpenOnLoading)},
                                                       {"start game", "1"}
                                                   });
    }

	void Awake()
	{
		// Keeps this object, with its controller and launch time, alive across scene loads.
		DontDestroyOnLoad (this);
	}
}
