using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh engine, its own PlayerPrefs file, and the scene as the example builds it,
/// with its first frame run. The server address points at a closed port unless a test gives one.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected const string NoServer = "http://127.0.0.1:9/";
    private readonly string prefsFile = Path.Combine(Path.GetTempPath(), $"prefs-{Guid.NewGuid():N}.json");
    private readonly TextWriter console = Console.Out;
    protected readonly StringWriter Log = new StringWriter();

    protected SceneTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
        Console.SetOut(Log);
    }

    /// <summary>Builds the scene and runs its first frame, as the example does.</summary>
    protected void Open(string server = NoServer)
    {
        EngineHost.Reset();
        UnityEngine.Random.InitState(7);
        SceneBuilder.Build(server);
        EngineHost.Frame();
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
        Console.SetOut(console);
        File.Delete(prefsFile);
    }

    protected static GameObject Find(string name) => Program.Find(name);
    protected static T Get<T>(string name) => Find(name).GetComponent<T>();
    protected static bool Shown(string name) => Find(name).activeInHierarchy;
    protected static string TextOf(string name) => Get<Text>(name).text;
    protected static GameManager Game => GameManager.Instance;
    protected static Transform Player => Find("Player").transform;

    protected static void Press(string button)
    {
        Assert.True(Shown(button), button + " is not on screen");
        Get<Button>(button).onClick.Invoke();
        EngineHost.Frame();
    }

    /// <summary>Flaps whenever the player drops below y, holding a steering key (if any) meanwhile.</summary>
    protected static void Hover(float seconds, float y = -0.6f, KeyCode? steer = null)
    {
        for (int frame = 0; frame < seconds * 60 && !EngineHost.QuitRequested; frame++)
        {
            if (Player.position.y < y) EngineHost.Key(KeyCode.Space);
            else if (steer.HasValue) EngineHost.Key(steer.Value);
            else EngineHost.Frame();
        }
    }

    /// <summary>Starts a run and lets the player fall to the ground.</summary>
    protected static void PlayAndFall()
    {
        EngineHost.Key(KeyCode.Space);
        EngineHost.Run(2f);
        Assert.Equal(GameManager.GameState.GameOver, Game.currentState);
    }

    /// <summary>Starts a run with every gap at height 0 and hovers through the first gap.</summary>
    protected static void PlayThroughFirstGap()
    {
        var spawner = Get<ObstacleSpawner>("ObstacleSpawner");
        spawner.minSpawnY = spawner.maxSpawnY = 0f;
        EngineHost.Key(KeyCode.Space);
        Hover(5f);
    }
}
