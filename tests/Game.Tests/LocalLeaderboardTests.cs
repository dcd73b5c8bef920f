/*
 * Tests for the local leaderboard kept in PlayerPrefs, reached through
 * LeaderboardManager.Instance. A second Open within a test shows what the table saved and what a
 * later run loads back. The last test selects the Spinner through Program.Run and counts the
 * Gizmos lines that selection prints to the log.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job 14, the local PlayerPrefs table, and job 16, the Spinner's gizmos.</summary>
public class LocalLeaderboardTests : SceneTest
{
    private static LeaderboardManager Table => LeaderboardManager.Instance;

    /// <summary>
    /// These are the player names in table order, best first.
    /// </summary>
    private static string[] Names() => Table.GetLeaderboard().Select(e => e.playerName).ToArray();

    [Fact]
    public void AFirstRunSavesTheSampleRowsAndLaterRunsLoadTheSavedTable()
    {
        Open();
        Assert.Equal(10, PlayerPrefs.GetInt("LeaderboardCount"));
        // Only the first 21 characters, up to the opening parenthesis, are compared. The rest of
        // the row is left unchecked.
        Assert.Equal("1. FlapMaster - 100 (", Table.GetLeaderboardStrings()[0].Substring(0, 21));
        Assert.True(Table.AddScore("Zoe", 90));

        Open();
        Assert.Contains("Leaderboard loaded: 10 entries", Log.ToString());
        // Zoe's 90 goes second of 11 rows, and trimming back to 10 must still leave WindRider
        // last.
        Assert.Equal(new[] { "FlapMaster", "Zoe", "SkyHigh" }, Names().Take(3));
        Assert.Equal("WindRider", Names().Last());
    }

    [Fact]
    public void ContextMenuItemsPrintAddTestScoresAndResetFromTheMenuCommand()
    {
        Open();
        Program.Run("menu Leaderboards Add Test Scores");
        Program.Run("menu Leaderboards Print Leaderboard");
        Assert.Contains("1. Alice - 150", Log.ToString());
        Assert.Contains("10. FlightPro - 45", Log.ToString());
        Assert.DoesNotContain("Rookie", Names());

        Program.Run("menu Leaderboards Reset to Default Leaderboard");
        Assert.Equal("FlapMaster", Names()[0]);
        Assert.Equal(10, Names().Length);
    }

    [Fact]
    public void AtCapacityALowOrTiedScoreIsNotRecordedAndAHigherOneTrimsTheLowest()
    {
        Open();
        // The full table's lowest score is 5, so a tie at 5 does not qualify but 6 does. The empty
        // name is then stored as Player.
        Assert.False(Table.DoesScoreQualify(5));
        Assert.False(Table.AddScore("Tie", 5));
        Assert.False(Table.AddScore("Low", 1));
        Assert.True(Table.DoesScoreQualify(6));
        Assert.True(Table.AddScore("", 6));
        Assert.Equal("Player", Names().Last());
        Assert.Equal(10, Names().Length);
        // A score of 5 would not enter the table, so its rank is −1. A score of 85 would sit
        // second.
        Assert.Equal(-1, Table.GetScoreRank(5));
        Assert.Equal(2, Table.GetScoreRank(85));
    }

    [Fact]
    public void CapacityClearAndDefaultNameRules()
    {
        Open();
        var updates = new List<int>();
        Table.OnLeaderboardUpdated += list => updates.Add(list.Count);
        Table.SetMaxLeaderboardEntries(3);
        // Shrinking the table to 3 must raise OnLeaderboardUpdated exactly once, with the 3 rows
        // that remain.
        Assert.Equal(new[] { 3 }, updates);
        Table.SetDefaultPlayerName("");
        Table.SetDefaultPlayerName("Ace");
        Assert.True(Table.AddScore(null, 200));
        Assert.Equal(new[] { "Ace", "FlapMaster", "SkyHigh" }, Names());

        // After reopening, the table still has 3 rows, so the smaller capacity and its trimmed
        // rows are stored along with it.
        Open();
        Assert.Equal(3, Names().Length);
        Table.ClearLeaderboard();
        // An empty table reports a highest score of 0, and even a score of 0 qualifies.
        Assert.Equal(0, Table.GetHighestScore());
        Assert.True(Table.DoesScoreQualify(0));
    }

    [Fact]
    public void AddCurrentScoreTakesTheGamesScore()
    {
        Open();
        // Raising the capacity to 20 keeps the score of 1 in the table. It then ranks 11th, behind
        // the 10 sample rows.
        Table.SetMaxLeaderboardEntries(20);
        PlayThroughFirstGap();
        Assert.True(Table.AddCurrentScore("Me"));
        Assert.Equal(1, Table.GetLeaderboard().Single(e => e.playerName == "Me").score);
        Assert.Equal(11, Table.GetScoreRank(1));
    }

    [Fact]
    public void SelectingSpinnerDrawsARayForEachAxisItSpinsOn()
    {
        Open();
        Program.Run("select Spinner");
        string log = Log.ToString();
        Assert.DoesNotContain("in " + Color.red, log);
        Assert.Contains("in " + Color.green, log);
        Assert.Contains("from (6.00, 3.00, 0.00)", log);
        Assert.Single(log.Split('\n'), line => line.Contains("[Gizmos]") && line.Contains("in " + Color.blue));

        Get<RotationController>("Spinner").SetRotationEnabled(false);
        // The count comes from the log text captured before rotation was turned off. Selecting
        // again must add no Gizmos line at all.
        int rays = log.Split('\n').Count(line => line.Contains("[Gizmos]"));
        Program.Run("select Spinner");
        Assert.Equal(rays, Log.ToString().Split('\n').Count(line => line.Contains("[Gizmos]")));
    }
}
