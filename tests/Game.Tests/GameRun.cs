using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Core.Data;
using Core.Messaging;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the game as the host does, in a fresh data folder: the engine is reset, the host's scenes installed and the
/// CoreLoop object created; the loop runs until Game.Running. Dispose tears the game down (the game's own OnDestroy
/// path) and deletes the folder.
/// </summary>
public sealed class GameRun : IDisposable
{
    public const float FrameLength = 0.1f;
    private const int MaxBootFrames = 600;

    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    private readonly bool _tutorial;

    /// <summary>
    /// With running false, only the CoreLoop object is created: the caller runs the frames. Without tutorial, a new
    /// game's tutorial is skipped whole once its first scene starts (the manager's own skip-all), as by a player past it.
    /// </summary>
    public GameRun(bool running = true, bool tutorial = false)
    {
        _tutorial = tutorial;
        Boot(running);
    }

    /// <summary>A second start of the game on the same data folder.</summary>
    public void Restart()
    {
        Boot(true);
    }

    public void Frames(int count)
    {
        EngineLoop.Run(count, FrameLength);
    }

    public void Seconds(float seconds)
    {
        Frames((int)Math.Ceiling(seconds / FrameLength));
    }

    /// <summary>One finger, a frame per point: down on the first, up on the last.</summary>
    public void Touch(params Vector2[] points)
    {
        for (int i = 0; i < points.Length; i++)
        {
            var phase = i == 0 ? TouchPhase.Began : i == points.Length - 1 ? TouchPhase.Ended : TouchPhase.Moved;
            Input.SetTouches(new UnityEngine.Touch { fingerId = 0, phase = phase, position = points[i] });
            Frames(1);
        }
    }

    /// <summary>Presses the window's close button, which must be on screen.</summary>
    public static void Close(Component window)
    {
        var button = window.transform.Find("CloseButton").GetComponent<UnityEngine.UI.Button>();
        Assert.True(button.isActiveAndEnabled, window.name + "'s close button is not on screen");
        button.onClick.Invoke();
    }

    /// <summary>Runs frames until the condition holds; fails after maxFrames.</summary>
    public void Until(Func<bool> condition, string what, int maxFrames = MaxBootFrames)
    {
        for (int i = 0; !condition(); i++)
        {
            if (i == maxFrames)
            {
                throw new TimeoutException(what + " not reached in " + maxFrames + " frames; see the game's log above.");
            }
            EngineLoop.Frame(FrameLength);
        }
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        if (Directory.Exists(DataPath))
        {
            Directory.Delete(DataPath, true);
        }
    }

    private void Boot(bool running)
    {
        EngineLoop.Reset();
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", DataPath);
        // The game reads its disk cache's map once per process; another data folder is another device.
        typeof(DataCache).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        // Nor does a new process keep the interaction lock of a tutorial scene that the last run left running.
        Game.Interaction.DisableAllEnd();
        Scenes.Install();
        new GameObject("CoreLoop").AddComponent<CoreLoopBehaviour>();
        if (running)
        {
            Until(() => Game.Running.Value, "Game.Running");
            SkipTutorial();
        }
    }

    private void SkipTutorial()
    {
        var tutorial = Game.Controller.Context.Evaluate<TutorialSystem.TutorialManager>(TutorialSystem.TutorialManager.kTutorialManagerKey);
        if (_tutorial || tutorial == null || Game.Controller.StaticData.Tutorial.Items.All(i => tutorial.GetState().SkipedBlocks.Contains(i.BlockId)))
        {
            return;
        }
        Until(() => Game.Controller.IsTutorialStarted, "the tutorial's first scene");
        typeof(TutorialSystem.TutorialManager).GetMethod("Tutor_ViewController_OnSkipAll", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tutorial, null);
    }
}

/// <summary>Records each message of type T that the game posts on the global bus; Dispose stops the recording.</summary>
public sealed class Posted<T> : IHandleMessage<T>, IDisposable
{
    public readonly System.Collections.Generic.List<T> All = new System.Collections.Generic.List<T>();

    public Posted()
    {
        Messaging.GlobalMessageBus.Subscribe(this);
    }

    public void Handle(object sender, T message)
    {
        All.Add(message);
    }

    public void Dispose()
    {
        Messaging.GlobalMessageBus.Unsubscribe(this);
    }
}

/// <summary>Reads a script's serialized or private field, declared on its type or on a base type.</summary>
public static class Fields
{
    public static T Field<T>(object owner, string name)
    {
        for (Type t = owner.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (field != null)
            {
                return (T)field.GetValue(owner);
            }
        }
        throw new MissingFieldException(name);
    }
}
