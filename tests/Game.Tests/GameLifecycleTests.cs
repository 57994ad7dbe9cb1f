/*
 * Checks the game's lifecycle through GameRun. This covers game time advancing with frames, saves
 * on a period and on application pause, a reset confirmed in its alert, and calls made before the
 * game has started. It also covers quitting followed by a restart on the same data folder. Each
 * test reads the save file under the data path's State folder to tell whether a save happened.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class GameLifecycleTests
{
    private static string SaveFile => Path.Combine(Application.persistentDataPath, "State", "gamestate.json");

    [Fact]
    public void TheRunningGameAdvancesGameTime()
    {
        using (var run = new GameRun())
        {
            int start = Game.Controller.Time.RealSeconds.Value;
            run.Seconds(5);

            Assert.True(Game.Running.Value);
            // Five seconds are 50 frames of 0.1 s; the range from 4 to 6 allows for counting in
            // whole seconds.
            Assert.InRange(Game.Controller.Time.RealSeconds.Value - start, 4, 6);
        }
    }

    [Fact]
    public void TheStateIsSavedEvery30SecondsAndOnPause()
    {
        using (var run = new GameRun())
        {
            // There is no file after 20 s and a file by 35 s, so the first periodic save falls in
            // between.
            run.Seconds(20);
            Assert.False(File.Exists(SaveFile));
            run.Seconds(15);
            Assert.True(File.Exists(SaveFile));

            File.Delete(SaveFile);
            EngineLoop.SendApplicationPause(true);
            Assert.True(File.Exists(SaveFile));
            Assert.False(Game.Running.Value);
            EngineLoop.SendApplicationPause(false);
            Assert.True(Game.Running.Value);
        }
    }

    [Fact]
    public void ResetConfirmedInItsAlertStartsAFreshGameThatKeepsPurchasedCelebrities()
    {
        using (var run = new GameRun())
        {
            Game.Controller.User.Humans.GetHuman("celebrity_2").SetPurchased();
            Game.Controller.User.Wallet.Add(500);
            Game.SaveState();

            Game.Reset();
            // Button 2 confirms the reset, which stops the game and deletes the save.
            UnityEngine.Object.FindObjectOfType<AlertWindowPresenter>().OnButton2Clicked();
            Assert.False(Game.Running.Value);
            Assert.False(File.Exists(SaveFile));

            run.Until(() => Game.Running.Value, "Game.Running after the reset");
            // The fresh wallet holds 350, without the 500 added before, while the bought celebrity
            // stays purchased.
            Assert.Equal(350f, Game.Controller.User.Wallet.Currency.Value);
            Assert.True(Game.Controller.User.Humans.GetHuman("celebrity_2").Purchased.Value);
        }
    }

    [Fact]
    public void BeforeInitStartThrowsAndPauseAndSaveDoNothing()
    {
        using (new GameRun(false))
        {
            // No frame has run yet, so Start throws, while Pause and SaveState return without
            // running the game or writing a file.
            Assert.Throws<InvalidOperationException>(() => Game.Start());
            Game.Pause();
            Game.SaveState();

            Assert.False(Game.Running.Value);
            Assert.False(File.Exists(SaveFile));
        }
    }

    [Fact]
    public void QuittingSavesTheGameAndDisposesItAndASecondDisposeIsHarmless()
    {
        using (var run = new GameRun())
        {
            Game.Controller.User.Wallet.Add(500);
            EngineLoop.Quit();
            Assert.Null(Game.Controller);
            Assert.False(Game.Running.Value);
            // After Quit has already disposed the game, this second Dispose raises nothing.
            Game.Dispose();

            run.Restart();
            // The restart loads the saved 850: the starting 350 plus the 500 added before Quit.
            Assert.Equal(850f, Game.Controller.User.Wallet.Currency.Value);
        }
    }
}
