/*
 * Drives the game's online leaderboard against a local HTTP server and against a closed port. Each
 * test gets its own server on a fresh loopback port from the constructor, and Dispose stops it.
 * Submit posts scores straight to that server to seed the board before Open loads the scene. Tests
 * then play runs, press buttons and read the rows, the manager's list and the PlayerPrefs cache.
 * Later Open calls at NoServer or a non-JSON server check the fallback to the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 12, 13 and 15: the online board through the server stand-in, and offline.</summary>
public class OnlineLeaderboardTests : SceneTest
{
    /// <summary>
    /// Base address for both Submit and Open, ending in a slash so the script name can be appended.
    /// </summary>
    private readonly string server;
    private readonly LeaderboardServer leaderboardServer;

    public OnlineLeaderboardTests()
    {
        // xUnit builds a new instance for every test, so every test starts a server on its own new
        // port.
        int port = FreePort();
        server = $"http://127.0.0.1:{port}/";
        leaderboardServer = new LeaderboardServer(port);
        leaderboardServer.Start();
    }

    private static int FreePort()
    {
        // Port 0 lets the OS choose an unused loopback port, which is read back and released for
        // the caller to bind.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public override void Dispose()
    {
        // Stopped before base.Dispose resets the engine and deletes the prefs file; a test that
        // already stopped it calls Stop a second time here.
        leaderboardServer.Stop();
        base.Dispose();
    }

    private void Submit(string name, int score)
    {
        using var client = new HttpClient();
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["player_name"] = name, ["score"] = score.ToString() });
        // Blocks on .Result so the entry is stored before the next step runs.
        Assert.True(client.PostAsync(server + "submit_score.php", form).Result.IsSuccessStatusCode);
    }

    private static OnlineLeaderboardManager Online => OnlineLeaderboardManager.Instance;

    /// <summary>
    /// Lists the Text of every active LeaderboardEntry clone, in the order EngineHost.Objects holds
    /// them, which the tests take as the on-screen order.
    /// </summary>
    private static Text[] Rows() =>
        EngineHost.Objects.Where(o => o.name == "LeaderboardEntry(Clone)" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Text>()).ToArray();

    [Fact]
    public void TwoGamesSubmittedUnderTwoNamesAreListedInOrder()
    {
        Open(server);
        // Every gap is pinned at height 0 and the player hovers through it, which gives a score of
        // 1.
        PlayThroughFirstGap();
        EngineHost.Run(3f);
        Assert.True(Shown("NameEntryPanel"));
        Assert.Equal("New High Score: 1!", TextOf("AchievedScoreText"));
        Get<InputField>("PlayerNameInput").text = "Bob";
        Press("SubmitNameButton");
        EngineHost.Run(0.1f);

        EngineHost.Key(KeyCode.R);
        EngineHost.Run(2f);
        // A whitespace-only name is stored as "Player", as the second row shows. With only one
        // entry on the board, a score of 0 still qualifies.
        Get<InputField>("PlayerNameInput").text = "   ";
        Press("SubmitNameButton");
        EngineHost.Run(0.1f);

        Text[] rows = Rows();
        Assert.Equal(2, rows.Length);
        Assert.StartsWith("1. Bob - 1 (", rows[0].text);
        Assert.StartsWith("2. Player - 0 (", rows[1].text);
        Assert.Equal("Leaderboard (Top 2)", TextOf("LeaderboardTitle"));
        // Only the top row is checked for yellow.
        Assert.Equal(Color.yellow, rows[0].color);
        Assert.Equal(1, Game.GetLeaderboardHighScore());
    }

    [Fact]
    public void SkipSendsTheScoreAsPlayerAndTheButtonsShowAndHideTheBoard()
    {
        // Seeded before Open, so the board loaded at startup already holds Ann's entry.
        Submit("Ann", 50);
        Open(server);
        Assert.Single(Online.GetLeaderboard());
        PlayAndFall();
        Press("SkipNameButton");
        EngineHost.Run(0.1f);
        Assert.Equal(new[] { "Ann", "Player" }, Online.GetLeaderboard().Select(e => e.playerName));

        Press("CloseLeaderboardButton");
        Assert.False(Shown("LeaderboardPanel"));
        Press("MenuButton");
        Press("LeaderboardButton");
        Assert.True(Shown("LeaderboardPanel"));
        Assert.Equal(2, Rows().Length);
        Game.HideLeaderboard();
        Assert.False(Shown("LeaderboardPanel"));
        Game.ShowLeaderboard();
        Assert.True(Shown("LeaderboardPanel"));
    }

    [Fact]
    public void AtCapacityATieWithTheLowestDoesNotQualifyAndNoNameEntryShows()
    {
        // Ten entries with scores 12 to 21 fill the board, so 12 ties the lowest and 13 beats it.
        for (int i = 0; i < 10; i++) Submit("P" + i, 12 + i);
        Open(server);
        Assert.Equal(21, Game.GetLeaderboardHighScore());
        Assert.False(Game.DoesScoreQualifyForLeaderboard(12));
        Assert.True(Game.DoesScoreQualifyForLeaderboard(13));

        PlayAndFall();
        Assert.False(Shown("NameEntryPanel"));
        // With no name entry up, R restarts straight into Playing.
        EngineHost.Key(KeyCode.R);
        Assert.Equal(GameManager.GameState.Playing, Game.currentState);
    }

    [Fact]
    public void WhileTheNameEntryShowsSpaceAndRDoNothing()
    {
        Open(server);
        PlayAndFall();
        Assert.True(Shown("NameEntryPanel"));
        EngineHost.Key(KeyCode.R);
        EngineHost.Key(KeyCode.Space);
        Assert.Equal(GameManager.GameState.GameOver, Game.currentState);
    }

    [Fact]
    public void WithNoServerTheCachedBoardIsUsedAndAFailedSubmissionIsReportedNotStored()
    {
        Submit("Ann", 50);
        Submit("Bob", 70);
        Open(server);
        // The first Open loaded Ann and Bob into the PlayerPrefs cache. The prefs file lives for
        // the whole test, so the next Open at the closed port reads that cache.
        leaderboardServer.Stop();

        Open(NoServer);
        // Bob at 70 comes before Ann at 50, so the cached list is kept highest first.
        Assert.Equal(new[] { "Bob", "Ann" }, Online.GetLeaderboard().Select(e => e.playerName));
        Assert.False(Online.IsOnline());
        var errors = new List<string>();
        // Subscribed after Open, so only errors from the submission are caught.
        Online.OnError += errors.Add;
        PlayAndFall();
        Press("SkipNameButton");
        EngineHost.Run(0.1f);
        Assert.Contains(errors, e => e.StartsWith("Failed to submit score"));
        Assert.Contains(errors, e => e.StartsWith("Score submission failed - server unavailable"));
        // The failed score is added neither to the list nor to the cached count.
        Assert.Equal(2, Online.GetLeaderboard().Count);
        Assert.Equal(2, PlayerPrefs.GetInt("OfflineLeaderboard_Count"));
    }

    [Fact]
    public void ClearLeaderboardButtonClearsTheLocalCache()
    {
        Submit("Ann", 50);
        Open(server);
        Assert.Equal(1, PlayerPrefs.GetInt("OfflineLeaderboard_Count"));
        Press("LeaderboardButton");
        Press("ClearLeaderboardButton");
        Assert.Equal(0, PlayerPrefs.GetInt("OfflineLeaderboard_Count"));

        // The reload at the closed port can only read the cache, and the cache was just emptied.
        Open(NoServer);
        Assert.Empty(Online.GetLeaderboard());
    }

    [Fact]
    public void ABoardThatIsNotJsonFallsBackToTheCacheAndLoadingGoesOn()
    {
        Submit("Ann", 50);
        Open(server);
        leaderboardServer.Stop();
        int port = FreePort();
        // Answers every request with an HTML body and the default status, so the fetch works but
        // parsing fails.
        var garbage = new HttpListener();
        garbage.Prefixes.Add($"http://127.0.0.1:{port}/");
        garbage.Start();
        new Thread(() =>
        {
            // Close makes GetContext throw, and the catch then ends the thread.
            while (garbage.IsListening)
            {
                try
                {
                    HttpListenerContext context = garbage.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes("<html>oops</html>");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception) { return; }
            }
        }) { IsBackground = true }.Start();

        Open($"http://127.0.0.1:{port}/");
        // Closed once the scene has loaded, so the refresh below meets a closed port.
        garbage.Close();
        // Log holds console output, which SceneTest redirects for each test.
        Assert.Contains("Error: Failed to parse leaderboard data", Log.ToString());
        Assert.Equal("Ann", Assert.Single(Online.GetLeaderboard()).playerName);
        Online.RefreshLeaderboard();
        // One frame lets the refresh finish and report its failure.
        EngineHost.Frame();
        Assert.Contains("Failed to load online leaderboard", Log.ToString());
    }
}
