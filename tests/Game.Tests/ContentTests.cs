/*
 * Checks startup content loading and the saved game. One test expects a failed remote manifest to
 * leave the bundled content in use and cached. Another saves, restarts and compares values. A
 * third edits the saved JSON to force a manifest version change and expects the temp cache to be
 * cleared once, and a fourth replaces the bundled manifest so loading fails and expects the game
 * to stay in the loading scene.
 */
using System;
using System.IO;
using Core.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ContentTests
{
    /// <summary>
    /// Where Game.SaveState is expected to write; the tests edit this file as text between a save
    /// and a restart.
    /// </summary>
    private static string SaveFile => Path.Combine(Application.persistentDataPath, "State", "gamestate.json");

    private static string TempFile => Path.Combine(Application.temporaryCachePath, "old.bin");

    [Fact]
    public void AFailedRemoteManifestFallsBackToTheBundledContentWhichIsCached()
    {
        using (new GameRun())
        {
            // A default run logs in, uses manifest version 0 and the bundled buildings, and is
            // expected to leave the cached manifest file named below in persistent data.
            Assert.True(PlayFabLoginManager.LoggedIn);
            Assert.Equal(0, AppResources.Instance.ResourceManager.ManifestVersion);
            Assert.NotEmpty(Game.Controller.StaticData.City.Buildings);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "data", "latest_manifest_123")));
        }
    }

    [Fact]
    public void ASavedStateLoadsBackWithTheSameValues()
    {
        using (var run = new GameRun())
        {
            Game.Controller.User.Wallet.Add(1234);
            run.Seconds(3);
            // The wallet and RealSeconds, after run.Seconds(3), are captured just before saving,
            // so both must match after the restart.
            float money = Game.Controller.User.Wallet.Currency.Value;
            int seconds = Game.Controller.Time.RealSeconds.Value;
            Game.SaveState();

            run.Restart();

            Assert.Equal(money, Game.Controller.User.Wallet.Currency.Value);
            Assert.Equal(seconds, Game.Controller.Time.RealSeconds.Value);
        }
    }

    [Fact]
    public void AChangedManifestVersionClearsTheTempCacheOnce()
    {
        using (var run = new GameRun())
        {
            Game.SaveState();
            // Raises the saved UsedManifestVersion from 0 to 7 by plain text replacement, which
            // only matches if the JSON is written with exactly this spacing. The restart then sees
            // a version change and deletes TempFile; a second restart without the edit keeps it.
            File.WriteAllText(SaveFile, File.ReadAllText(SaveFile).Replace("\"UsedManifestVersion\": 0", "\"UsedManifestVersion\": 7"));
            File.WriteAllText(TempFile, "x");
            run.Restart();
            Assert.False(File.Exists(TempFile));

            Game.SaveState();
            File.WriteAllText(TempFile, "x");
            run.Restart();
            Assert.True(File.Exists(TempFile));
        }
    }

    [Fact]
    public void ContentThatCannotLoadEvenAfterTheDeclinedRetryLeavesTheLoopInInit()
    {
        string manifest = Path.Combine(AppContext.BaseDirectory, "Resources", "DataManagement", "loc_manifest.json");
        string bundled = File.ReadAllText(manifest);
        try
        {
            // Replaces the bundled manifest in the build output with one listing a single content
            // resource with Hash -1, which the test expects to fail loading.
            File.WriteAllText(manifest, "{\"Version\": 0, \"Resources\": [{\"Key\": \"content\", \"Value\": \"content.json\", \"Hash\": -1, \"Deps\": []}]}");
            using (var run = new GameRun(false))
            {
                // Waits for the failure alert, presses its first button, and allows five seconds
                // for any retry to end.
                run.Until(() => UnityEngine.Object.FindObjectOfType<AlertWindowPresenter>() != null, "the loading-failed alert");
                UnityEngine.Object.FindObjectOfType<AlertWindowPresenter>().OnButton1Clicked();
                run.Seconds(5);

                Assert.Null(UnityEngine.Object.FindObjectOfType<AlertWindowPresenter>());
                Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
                Assert.False(Game.Initialized.Value);
            }
        }
        finally
        {
            // Restores the bundled manifest even when an assertion fails, so later runs in the
            // same process load normally.
            File.WriteAllText(manifest, bundled);
        }
    }
}
