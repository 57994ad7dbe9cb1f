/*
 * Tests for the services around play: the radio station window and its streaming, the news, ad and
 * info banners, the notification permission popup and the reminders scheduled on pause. It also
 * covers HUD quest notices, the info window, audio channels, analytics and the debug overlay. Each
 * test drives a GameRun, reads UI state through Field on private fields and invokes handlers
 * directly. Tap instead feeds touches through Input and waits a quarter second of real time. Plant
 * and LevelUp change the user's models directly to trigger the popup and the news, Posted<T>
 * gathers posted messages of a type, and Played collects the names of tracks a channel finishes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Analytics;
using BassAudio;
using Banners;
using Core.Audio;
using Core.Messaging;
using InputSystem;
using Newtonsoft.Json.Linq;
using Notifications.Remote;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;
using Look = GameConstants.BuildingConstants.BuildingLook;
using Object = UnityEngine.Object;
using static Fields;

public class ServicesTests
{
    private static BannersController Banners => (BannersController)Game.Controller.Banners;

    private static NotificationService Notifications => NPBinding.NotificationService;

    private static IBuildingController Building(string id) => ViewController.Instance.CityPresenter.GetBuildingForID(id).Controller;

    /// <summary>
    /// The first planter of growhouse_1, found among children including inactive ones.
    /// </summary>
    private static PlanterPresenter Planter => ViewController.Instance.CityPresenter.GetBuildingForID("growhouse_1")
        .GetComponentInChildren<GrowHouseBehaviourPresenter>(true).Planters[0];

    private static RemoteNotificationsPermissionsPopup Popup => Object.FindObjectOfType<RemoteNotificationsPermissionsPopup>();

    private static bool Shown(WindowType type) => WindowsPool.Instance.ContainsActiveWidnow(type);

    private static void Click(UIButtonPresenter button) => button.GetButton().onClick.Invoke();

    private static UIButtonPresenter Hud(string name) => Field<UIButtonPresenter>(Game.Controller.InGameHUDController, name);

    /// <summary>
    /// Posts on the global bus with a fresh object as sender.
    /// </summary>
    private static void Post<T>(T message) => Messaging.GlobalMessageBus.Post(new object(), message);

    private static T Banner<T>(string name) => Field<T>(Object.FindObjectOfType<BannersPresenter>(), name);

    /// <summary>
    /// The alert bodies of the scheduled notifications, in the order the dictionary yields its
    /// values.
    /// </summary>
    private static string[] Texts() => Notifications.Scheduled.Values.Select(n => n.AlertBody).ToArray();

    /// <summary>The keys of the tracks that the channel played to their end.</summary>
    private static List<string> Played(IAudioChannel channel)
    {
        // The list fills later, as the handler adds each finished track. The handler is never
        // removed, so it keeps collecting for the rest of the run.
        var played = new List<string>();
        ((AudioChannel)channel).TrackFinishPlaying += (c, e) => played.Add(e.Track.Name);
        return played;
    }

    /// <summary>A tap on the middle of the building's box; it reaches the game 0.2 s of real time after the finger lifts.</summary>
    private static void Tap(GameRun run, string building)
    {
        // The tap lands at an offset of (0, 2, 3) from the building's position.
        Tap(run, ViewController.Instance.CityPresenter.GetBuildingForID(building).transform.position + new Vector3(0, 2, 3));
    }

    private static void Tap(GameRun run, Vector3 world)
    {
        // Began and Ended go in separate frames. The 250 ms sleep outlasts the 0.2 s delay, and
        // one more frame lets the tap arrive.
        Vector2 at = Camera.main.WorldToScreenPoint(world);
        Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = at });
        run.Frames(1);
        Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Ended, position = at });
        run.Frames(1);
        Thread.Sleep(250);
        run.Frames(1);
    }

    private static void Key(GameRun run, KeyCode key)
    {
        // The key is held for one frame and released in the next.
        Input.SetKey(key, true);
        run.Frames(1);
        Input.SetKey(key, false);
        run.Frames(1);
    }

    private static void LevelUp(int level)
    {
        var experience = Game.Controller.User.Experience;
        // Adds the experience needed beyond level - 1, then claims the level. LevelUp(2) reaches
        // level 2 from level 1.
        experience.AddExperience(experience.GetNextLevelExperience(level - 1));
        experience.ClaimLevel(level);
    }

    /// <summary>Kush planted in the first planter the given times, each but the last crop removed again.</summary>
    private static void Plant(int times)
    {
        var kush = Game.Controller.User.Planting.GetStrain("Kush");
        // All seeds are added first. Each round removes the current crop before planting, so
        // Plant(4) plants four times and one crop remains.
        Game.Controller.User.Planting.AddSeed(kush, times);
        for (int i = 0; i < times; i++)
        {
            if (Planter.Controller.CurrentPlant != null)
            {
                Planter.Controller.RemoveCurrentPlant();
            }
            Planter.AddNewPlantStrain(kush);
        }
    }

    [Fact]
    public void TappingTheRadioStationShowsItsDJsWhoseSlotOpensTheStaffWindow()
    {
        using (var run = new GameRun())
        {
            Tap(run, "radiostation_1");
            Assert.True(Shown(WindowType.RadioStationInfoWindow));
            var window = Object.FindObjectOfType<RadioStationInfoWindowPresenter>();
            Assert.Equal("Radio Station", Field<Text>(window, "_nameLabel").text);
            Assert.Equal("Cannabis Radio", Field<Text>(window, "_organizationNameLabel").text);
            var slots = Field<BuildingInfoStaffButtonPresenter[]>(window, "_staffSlots");
            // The station has two DJs, and the third slot is empty.
            Assert.Equal(new[] { "employee_1", "employee_2", null }, slots.Select(s => s.AssignedStaff?.Controller.Id));

            // Pressing a DJ's slot opens the staff window and marks that slot selected.
            slots[1].GetButton().onClick.Invoke();
            Assert.True(Shown(WindowType.StaffWindow));
            Assert.True(slots[1].IsSelected);
        }
    }

    [Fact]
    public void InsideTheRadioStationItsStreamPlaysThroughBassLeavingStopsItAndWithoutAStreamItsMusicPlays()
    {
        using (var run = new GameRun())
        {
            var radio = Building("radiostation_1");
            var music = Played(ViewController.Instance.AudioManager.MusicChannel);
            var streamer = Object.FindObjectOfType<BassAudioStreamer>();
            Game.Controller.ShowInsideView(radio);
            run.Until(() => radio.Look.Value == Look.Inside, "the station's inside", 50);
            // The private stream handle is read so the audio library can be asked about the
            // channel's state directly.
            int stream = Field<int>(streamer, "_stream");
            Assert.Equal(BassAudioStreamer.stream_state.BASS_ACTIVE_PLAYING, BassAudioStreamer.BASS_ChannelIsActive(stream));

            Click(Hud("_backButton"));
            run.Seconds(1);
            Assert.Equal(BassAudioStreamer.stream_state.BASS_ACTIVE_STOPPED, BassAudioStreamer.BASS_ChannelIsActive(stream));
            // No music track finished while the stream played or after it stopped.
            Assert.Empty(music);

            // Once the library is freed no stream can be played.
            BassAudioStreamer.BASS_Free();
            Game.Controller.ShowInsideView(radio);
            run.Seconds(2.5f);
            // With no stream possible, entering the station plays the inside music on the music
            // channel.
            Assert.Contains("Inside_Music", music);
        }
    }

    [Fact]
    public void TheNewsButtonShowsTheNewsUntilItIsPressedAgainAndTheBannersCloseButtonHidesIt()
    {
        using (var run = new GameRun())
        {
            var news = Banners.NewsBanner;
            var banner = Banner<NewsBannerPresenter>("_newsBanner");
            Click(Hud("_newsButton"));
            // After the press and eleven seconds the news is shown, and the ticker starts at day,
            // week and month 1.
            run.Seconds(11);
            Assert.True(news.Shown);
            Assert.Equal("D:01 W:01 M:01", Field<NewsTickerWindowPresenter>(banner, "_ticker")._timeText.GetText());

            // A second press hides the news. A third shows it again, and the banner's close button
            // then hides it.
            Click(Hud("_newsButton"));
            run.Seconds(1);
            Assert.False(news.Shown);
            Click(Hud("_newsButton"));
            run.Seconds(1);
            Click(banner.BtnClosePresenter);
            run.Seconds(1);
            Assert.False(news.Shown);
        }
    }

    [Fact]
    public void NoBannerShowsWhileTheCollectionIsUpAndTheNewsOfAMarketUpdateHidesItselfAfter10Seconds()
    {
        using (var run = new GameRun())
        {
            var news = Banners.NewsBanner;
            // While the collection window is up, the level-2 news mentioning Haze is prepared but
            // not shown, even after a press.
            Click(Hud("_collectionButton"));
            LevelUp(2);
            Click(Hud("_newsButton"));
            run.Seconds(1);
            Assert.False(news.Shown);
            Assert.Contains("Haze", news.Message);

            // Once the collection closes, the level-3 news shows, is still up 8 s later, and hides
            // itself soon after.
            GameRun.Close(Object.FindObjectOfType<CollectionWindowPresenter>());
            LevelUp(3);
            run.Seconds(1);
            Assert.True(news.Shown);
            run.Seconds(7);
            Assert.True(news.Shown);
            run.Until(() => !news.Shown, "the news hiding itself", 20);
            // A tap while it slides out shows it again.
            Click(Hud("_newsButton"));
            run.Seconds(2);
            Assert.True(news.Shown);
        }
    }

    [Fact]
    public void AnAdOfASelectionClosesTheWindowAndShowsTheFirstRuleOfItsIdOncePerCooldown()
    {
        using (var run = new GameRun())
        {
            var ads = Banners.AdsBanner;
            var banner = Banner<AdsBannerPresenter>("_adsBanner");
            // Selecting a strain while the info window is open closes that window and shows the
            // ad, whose close button opens the ad's link.
            Click(Hud("_infoButton"));
            Post(new SelectStrainMessage("Kush"));
            Assert.False(Shown(WindowType.InfoWindow));
            Assert.True(ads.Shown);
            Assert.Equal("Grow Supply Co.", banner.Title.GetText());
            run.Seconds(1);
            Click(banner.BtnClosePresenter);
            Assert.Equal("https://example.com/grow-supply", EngineLoop.OpenedUrls.Last());
            run.Seconds(1);
            Assert.False(ads.Shown);

            // A second selection of the same strain within the cooldown leaves the info window
            // open and shows no ad.
            Click(Hud("_infoButton"));
            Post(new SelectStrainMessage("Kush"));
            Assert.True(Shown(WindowType.InfoWindow));
            Assert.False(ads.Shown);

            // Tapping the billboard shows its ad without selecting anything.
            Tap(run, GameObject.Find("billboard_1").transform.position);
            Assert.True(ads.Shown);
            Assert.Null(Game.Controller.SelectedItem.Value);
            Assert.Equal("City Billboard", banner.Title.GetText());
            run.Seconds(4);
            // Four seconds on, posting a billboard and a strain selection leaves no ad shown.
            Post(new SelectBillboardMessage("billboard_1"));
            Post(new SelectStrainMessage("Haze"));
            Assert.False(ads.Shown);
        }
    }

    [Fact]
    public void ACrewMemberSelectedAndAFullStorageShowTheirTipsTheLatterOnceIn5MinutesAndNoneWhilePaused()
    {
        using (var run = new GameRun())
        {
            var tip = Banners.InfoBanner;
            var banner = Banner<InfoBannerPresenter>("_infoBanner");
            // HireEmployee reports success with true.
            Assert.True(Game.Controller.User.Employees.HireEmployee("employee_3"));
            // He is a city employee too: his selection is posted twice, and the tip shows again once hidden.
            Game.Controller.Select(Game.Controller.User.Humans.GetHuman("employee_3"));
            run.Seconds(2);
            Assert.True(tip.Shown);
            Assert.Equal("Drag your crew member onto a building to put them to work.", banner.Message.GetText());
            Click(banner.BtnClosePresenter);
            run.Seconds(1);

            // A full storage shows its tip, which is gone 10 s later. A second full-storage
            // message inside five minutes shows nothing.
            Post(new NoFreeSpaceInStockMessage());
            Assert.StartsWith("Storage is full!", banner.Message.GetText());
            run.Seconds(10);
            Assert.False(tip.Shown);
            Post(new NoFreeSpaceInStockMessage());
            Assert.False(tip.Shown);

            Game.Controller.Select(null);
            // While the application is paused, selecting the crew member shows no tip.
            EngineLoop.SendApplicationPause(true);
            Game.Controller.Select(Game.Controller.User.Humans.GetHuman("employee_3"));
            Assert.False(tip.Shown);
            EngineLoop.SendApplicationPause(false);
        }
    }

    [Fact]
    public void AllowAtTheThirdPlantingRegistersNotificationsSoAPauseSchedulesTheRemindersThatResumeCancels()
    {
        using (var run = new GameRun())
        using (var launches = new Posted<DidLaunchAppWithNotification>())
        {
            // Three plantings bring no popup. The next one shows it, parented to the UI root
            // canvas.
            Plant(3);
            Assert.Null(Popup);
            Plant(1);
            Assert.Same(IXRIRA.UI.UIRoot.CanvasTransform, Popup.transform.parent);

            // Allowing records that the popup was shown and stores a 64-character uppercase hex
            // device token. It registers badge, sound and alert.
            Popup.OnAllowButtonClicked();
            Assert.True(Game.GetNotificationState().DidShowPermissionPopup);
            Assert.Matches("^[0-9A-F]{64}$", Game.GetNotificationState().DeviceToken);
            // A delivered push posts one launch message carrying its body.
            Pushwoosh.Instance.Deliver("harvest");
            Assert.Equal("harvest", launches.All.Single().NotificationBody);
            Assert.Equal(NotificationType.Badge | NotificationType.Sound | NotificationType.Alert, Notifications.RegisteredTypes);
            // The popup is gone 1.5 s after the choice and does not return on further plantings.
            run.Seconds(1.5f);
            Assert.Null(Popup);
            Plant(3);
            Assert.Null(Popup);

            // A fresh game counts as having sent today's harvest reminder, though a crop grows.
            Assert.NotNull(Planter.Controller.CurrentPlant);
            // A pause schedules exactly these two reminders in this order, the last one 47.5 hours
            // ahead within 5 s. Resuming cancels them all.
            EngineLoop.SendApplicationPause(true);
            Assert.Equal(new[] { "Your employees miss you, help out if you can.", "Your Hempire has grown, come see!" }, Texts());
            Assert.Equal(DateTime.Now.AddHours(47.5).Ticks, Notifications.Scheduled.Values.Last().FireDate.Ticks, TimeSpan.FromSeconds(5).Ticks);
            EngineLoop.SendApplicationPause(false);
            Assert.Empty(Notifications.Scheduled);
        }
    }

    [Fact]
    public void AfterADayThePauseAddsAHarvestReminderHalfAnHourAfterTheSoonestCropOnceADay()
    {
        using (var run = new GameRun())
        {
            Game.SaveState();
            // The saved state is edited on disk: the popup is marked shown and the last send is
            // set a day back, then the game restarts from the file.
            string file = Path.Combine(Application.persistentDataPath, "State", "gamestate.json");
            JObject state = JObject.Parse(File.ReadAllText(file));
            state["NotificationState"] = JObject.FromObject(new { IsFirstTutorialGrow = true, DidShowPermissionPopup = true, LastSendTime = DateTime.Now.AddDays(-1) });
            File.WriteAllText(file, state.ToString());
            run.Restart();
            // Catches the grow timer that the single planting starts.
            var timers = new Posted<GrowTimerStarted>();
            Plant(1);

            EngineLoop.SendApplicationPause(true);
            var harvest = Notifications.Scheduled.Values.First();
            Assert.Equal("Your crops are ready. Harvest now!", harvest.AlertBody);
            // Due is now plus the crop's remaining seconds plus 1800. A crop with 600 s left gives
            // a reminder 2400 s ahead.
            var due = DateTime.Now.AddSeconds((long)timers.All.Single().Timer.RemainingTimeSeconds + 1800);
            Assert.Equal(due.Ticks, harvest.FireDate.Ticks, TimeSpan.FromSeconds(5).Ticks);
            // The first pause schedules three notifications, and the next pause after resuming
            // schedules one fewer.
            Assert.Equal(3, Notifications.Scheduled.Count);
            EngineLoop.SendApplicationPause(false);
            EngineLoop.SendApplicationPause(true);
            Assert.Equal(2, Notifications.Scheduled.Count);
            EngineLoop.SendApplicationPause(false);
        }
    }

    [Fact]
    public void LaterTurnsNotificationsOffSoAPauseSchedulesNoRemindersButTheLowSeedOne()
    {
        using (var run = new GameRun())
        {
            var disabled = new Posted<PushNotificationsDisabledMessage>();
            Plant(4);
            // Later posts one disabled message and still records that the popup was shown.
            Popup.OnLaterButtonClicked();
            Assert.Single(disabled.All);
            Assert.True(Game.GetNotificationState().DidShowPermissionPopup);

            EngineLoop.SendApplicationPause(true);
            Assert.Empty(Notifications.Scheduled);
            // With notifications off, a pause schedules nothing, yet running low on seeds still
            // schedules its reminder.
            Post(new SeedsOnAutoPlantingRunningOut(600));
            Assert.Equal(new[] { "Running low on seeds. Buy more to keep growing." }, Texts());
            EngineLoop.SendApplicationPause(false);
        }
    }

    [Fact]
    public void HudNotificationsShowOneAtATimeForTheirShowTimeAndATapOnOneOpensTheQuestsAndDropsTheRest()
    {
        using (var run = new GameRun())
        {
            var notice = Object.FindObjectOfType<QuestsRewardNotificationControl>();
            Func<string> header = () => Field<UILabelPresenter>(notice, "_headerText").GetText();
            var quests = Object.FindObjectOfType<QuestsRewardNotificationController>();
            // Three queued notices show one at a time. A notice queued during the first does not
            // cut in, and the second appears only after the first's show time.
            quests.TestEnqueue(3);
            Assert.Equal("DEMO TEXT #0", header());
            run.Seconds(1);
            quests.TestEnqueue(1);
            Assert.Equal("DEMO TEXT #0", header());
            run.Seconds(4);
            Assert.Equal("DEMO TEXT #0", header());
            run.Until(() => header() == "DEMO TEXT #1", "the second notification", 20);

            run.Seconds(4);
            // Tapping the shown notice opens the quest window. The header stays as it was and the
            // control stops running, so the queued rest is dropped.
            Click(Field<UIButtonPresenter>(notice, "_backgroundButton"));
            Assert.True(Shown(WindowType.QuestWindow));
            run.Seconds(3);
            Assert.Equal("DEMO TEXT #1", header());
            Assert.False(notice.Running);

            // A notice queued while the cancelled one hides is still shown afterwards.
            quests.TestEnqueue(1);
            run.Seconds(1);
            Click(Field<UIButtonPresenter>(notice, "_backgroundButton"));
            quests.TestEnqueue(2);
            run.Until(() => header() == "DEMO TEXT #1", "a notification queued while the cancel hides", 100);
        }
    }

    [Fact]
    public void TheInfoButtonsWindowCopiesItsVersionOnASwipeAndOpensTheLinksTheResetAlertAndTheTutorial()
    {
        using (var run = new GameRun())
        {
            Click(Hud("_infoButton"));
            run.Frames(1);
            var window = Object.FindObjectOfType<InfoWindowPresenter>();
            var label = Field<Text>(window, "_versionLabel");
            // The label shows the user id and the version as "ID <id> v1.0.1(1/0)".
            string version = "ID " + PlayFabLoginManager.UserId + " v1.0.1(1/0)";
            Assert.Equal(version, label.text);

            // The swipe the input hands to its listeners (the stand-in's event system hits no UI).
            var swipe = new Gesture { Type = GestureType.Swipe, UITouch = true, Target = label.gameObject };
            // The private swipe handler is called through reflection with the gesture aimed at the
            // version label.
            typeof(InputManager).GetMethod("Swipe_OnGestureEnd", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(InputManager.Instance, new object[] { swipe });
            // The swipe copies the version to the clipboard. The label turns greener, then returns
            // to its first colour within 1.5 s.
            Assert.Equal(version, GUIUtility.systemCopyBuffer);
            Color start = label.color;
            run.Seconds(0.5f);
            Assert.True(label.color.g > label.color.r);
            run.Seconds(1);
            Assert.Equal(start, label.color);

            // The three link buttons open their three links in this order.
            Field<Button>(window, "_privacyPolicy").onClick.Invoke();
            Field<Button>(window, "_termOfUse").onClick.Invoke();
            Field<Button>(window, "_customerCare").onClick.Invoke();
            Assert.Equal(new[] { "https://example.com/privacy", "https://example.com/terms", "https://example.com/support" }, EngineLoop.OpenedUrls.TakeLast(3));
            // Reset asks for confirmation first, and its first button is then pressed.
            Field<Button>(window, "_resetGameBtn").onClick.Invoke();
            var alert = Object.FindObjectOfType<AlertWindowPresenter>();
            Assert.StartsWith("Are you sure you want to delete your progress", alert.Message);
            alert.OnButton1Clicked();

            var watched = new Posted<TutorialWatchMessage>();
            // Watch tutorial closes the info window, posts one TutorialWatchMessage, opens the
            // tutorial link and leaves the game running.
            Field<Button>(window, "_watchTutorial").onClick.Invoke();
            Assert.False(Shown(WindowType.InfoWindow));
            Assert.Single(watched.All);
            Assert.Equal("https://example.com/tutorial", EngineLoop.OpenedUrls.Last());
            Assert.True(Game.Running.Value);
        }
    }

    [Fact]
    public void SoundsAndInsideMusicPlayThroughTheChannels()
    {
        using (var run = new GameRun())
        {
            var audio = ViewController.Instance.AudioManager;
            var sounds = Played(audio.SoundChannel);
            var inside = Played(audio.MusicChannel);
            var noise = Played(audio.NoiseChannel);
            // Selecting and deselecting plays the click sound. The inside view plays inside music
            // and noise, and adding money plays the money sound.
            Game.Controller.Select(Building("growhouse_1"));
            Game.Controller.Select(null);
            Game.Controller.ShowInsideView(Building("growhouse_1"));
            Game.Controller.User.Wallet.Add(100);
            run.Seconds(2);
            Assert.Contains("Click", sounds);
            Assert.Contains("Money", sounds);
            Assert.Contains("Inside_Music", inside);
            Assert.Contains("Inside_Noise", noise);

            // The silent clip with a lone byte after its samples loads the same samples.
            byte[] wav = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "Audio", "silence.wav"));
            // The clip still loads 2000 samples with the extra byte appended.
            Assert.Equal(2000, AudioUtils.CreateAudioClip(wav.Append((byte)0).ToArray()).samples);
        }
    }

    [Fact]
    public void AnalyticsRecordTheLaunchAndTheStartWithItsLoadingTimeAndCountTimeInGameUntilAPause()
    {
        // Events are cleared before the run starts, so only this run's launch and start are seen.
        Flurry.Instance.LoggedEvents.Clear();
        using (var run = new GameRun())
        {
            var events = Flurry.Instance.LoggedEvents;
            Assert.Equal(new[] { "Game Launch", "Game Start" }, events.Select(e => e.Key));
            // The launch event carries "1", and the start event a loading time between 0 and 30.
            Assert.Equal("1", events[0].Value["launch game"]);
            Assert.InRange(float.Parse(events[1].Value["loadingTime"]), 0f, 30f);
            Assert.Equal(PlayFabLoginManager.GetDeviceId(), Flurry.Instance.UserId);

            // Time in game grows before a pause and stays fixed while paused, across a further 20
            // ms of real time.
            Thread.Sleep(20);
            EngineLoop.SendApplicationPause(true);
            TimeSpan played = AppAnalyticTracker.Instance.GetInGameControllerState().TimeInGame;
            Assert.True(played > TimeSpan.Zero);
            Thread.Sleep(20);
            Assert.Equal(played, AppAnalyticTracker.Instance.GetInGameControllerState().TimeInGame);
            EngineLoop.SendApplicationPause(false);
        }
    }

    [Fact]
    public void TheDebugOverlayShowsTheFrameRateOverTheOtherWindowsAndItsPAndRKeysPauseAndResume()
    {
        using (var run = new GameRun())
        {
            run.Seconds(1);
            var overlay = Object.FindObjectOfType<DebugInfoWindowPresenter>();
            // One second in, the overlay's frame counter reads "10", and it stays shown after the
            // collection window opens.
            Assert.Equal("10", Field<UILabelPresenter>(overlay, "_fpsCounterLabel").GetText());
            Click(Hud("_collectionButton"));
            Assert.True(Shown(WindowType.DebugInfoWindow));

            // P pauses the game and R resumes it, each held for one frame.
            Key(run, KeyCode.P);
            Assert.False(Game.Running.Value);
            Key(run, KeyCode.R);
            Assert.True(Game.Running.Value);
        }
    }
}
