/*
 * Whole-game tests for the menu, flapping, steering, scoring, game over, pausing, restarting and
 * quitting. Each test opens the scene through SceneTest and then drives the game only by input and
 * button presses through EngineHost and Press. It reads the outcome back through Shown, TextOf,
 * Get and the inherited Game and Player members. Time passes only when a test calls Run or Frame,
 * so every assertion about motion depends on how much game time the test let pass before it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1 to 7: menu and start, flap and steer, score, game over, pause, restart, quit.</summary>
public class GameFlowTests : SceneTest
{
    [Fact]
    public void OpensOnTheMenuAndStartButtonStartsPlay()
    {
        Open();
        Assert.True(Shown("MenuPanel"));
        Assert.False(Shown("GameplayPanel"));
        // Before Start, the player body is kinematic, so nothing moves it while the menu is shown.
        // Pressing Start must turn this off.
        Assert.True(Get<Rigidbody2D>("Player").isKinematic);

        Press("StartButton");

        Assert.Equal(GameManager.GameState.Playing, Game.currentState);
        Assert.False(Shown("MenuPanel"));
        Assert.Equal("0", TextOf("ScoreText"));
        Assert.True(Get<ObstacleSpawner>("ObstacleSpawner").IsSpawning());
        Assert.True(Get<GroundController>("GroundController").IsGroundMovementActive());
        Assert.False(Get<Rigidbody2D>("Player").isKinematic);
    }

    [Fact]
    public void SpaceFlapsTiltsUpAndSteeringStopsAtTheCameraEdge()
    {
        Open();
        EngineHost.Key(KeyCode.Space);
        EngineHost.Run(0.3f);
        // The first Space leaves the menu. The 0.3 s that follows lets that flap play out before
        // the height is sampled for the second flap.
        float before = Player.position.y;
        EngineHost.Key(KeyCode.Space);
        EngineHost.Run(0.1f);
        Assert.True(Player.position.y > before + 0.3f);
        Assert.True(Player.rotation.z > 0f, "tilts up while rising");

        // Steering left for 2 s must stop at the edge rather than pass it. 5 × 16/9 ≈ 8.89, and
        // taking off the offset of 1 gives about −7.89, inside the asserted range.
        Hover(2f, steer: KeyCode.LeftArrow);
        // Camera half width 5 * 16/9, less the left offset of 1.
        Assert.InRange(Player.position.x, -7.9f, -7.7f);
        Assert.Equal(GameManager.GameState.Playing, Game.currentState);
    }

    [Fact]
    public void ClickTouchAndUpArrowFlapToo()
    {
        Open();
        EngineHost.Key(KeyCode.Space);
        // Each flap method is tried in turn after 0.2 s of falling, so each one must replace the
        // downward velocity with an upward one above 7.
        foreach (System.Action flap in new System.Action[] { EngineHost.Click, EngineHost.Touch, () => EngineHost.Key(KeyCode.UpArrow) })
        {
            EngineHost.Run(0.2f);
            flap();
            Assert.True(Get<PlayerController>("Player").GetVelocity().y > 7f);
        }
    }

    [Fact]
    public void PassingAGapScoresAndRecyclesItsTrigger()
    {
        Open();
        PlayThroughFirstGap();
        Assert.Equal("1", TextOf("ScoreText"));
        Assert.Equal(1, Game.GetCurrentScore());
        Assert.Contains("Score trigger deactivated and returned to pool", Log.ToString());
        // No score trigger clone may still be active behind the player, left of x −2.5. That shows
        // the passed trigger went back to the pool instead of drifting on.
        Assert.DoesNotContain(EngineHost.Objects, o => o.name == "ScoreTrigger(Clone)" && o.activeInHierarchy && o.transform.position.x < -2.5f);
    }

    [Fact]
    public void AFallEndsOnGameOverAndTheBestScoreIsKeptAcrossRuns()
    {
        Open();
        PlayThroughFirstGap();
        // Three seconds with no input lets the player fall until the run ends.
        EngineHost.Run(3f);
        Assert.True(Shown("GameOverPanel"));
        Assert.Equal("Score: 1", TextOf("FinalScoreText"));
        Assert.Equal("Best: 1", TextOf("BestScoreText"));

        // Opening again starts a second run. The best of 1 must still show after a score of 0, so
        // it has to come back from what the first run stored.
        Open();
        PlayAndFall();
        Assert.Equal("Score: 0", TextOf("FinalScoreText"));
        Assert.Equal("Best: 1", TextOf("BestScoreText"));
    }

    [Theory]
    [InlineData("pipe")]
    [InlineData("top")]
    [InlineData("bottom")]
    public void HittingAPipeOrLeavingABoundEndsTheRun(string cause)
    {
        Open();
        var spawner = Get<ObstacleSpawner>("ObstacleSpawner");
        // Pinning both spawn limits to 3 puts every gap at the same height. With cause pipe, the
        // player keeps flapping near −0.6, below that gap, until a pipe ends the run. With cause
        // top, it flaps every frame until it is past y 10. With cause bottom, it never flaps again
        // and stops at the lowered deathBoundaryY of −2.
        spawner.minSpawnY = spawner.maxSpawnY = 3f;
        if (cause == "bottom") Get<PlayerController>("Player").deathBoundaryY = -2f;
        EngineHost.Key(KeyCode.Space);
        // The 600-frame cap stops a run that never ends from looping forever, and the state
        // assertion then fails.
        for (int frame = 0; frame < 600 && Game.currentState == GameManager.GameState.Playing; frame++)
        {
            if (cause == "top" || (cause == "pipe" && Player.position.y < -0.6f)) EngineHost.Key(KeyCode.Space);
            else EngineHost.Frame();
        }
        Assert.Equal(GameManager.GameState.GameOver, Game.currentState);
        float y = Player.position.y;
        if (cause == "pipe") Assert.InRange(y, -1.5f, 1.5f);
        if (cause == "top") Assert.True(y > 10f);
        if (cause == "bottom") Assert.InRange(y, -2.3f, -2f);
    }

    [Fact]
    public void EscapePausesAndReturnsToTheMenuAndMenuButtonResets()
    {
        Open();
        EngineHost.Key(KeyCode.Space);
        EngineHost.Key(KeyCode.Escape);
        // Escape during play pauses by setting timeScale to 0. A second of Run must then leave the
        // position unchanged to the last bit.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Resume", TextOf("PauseButtonLabel"));
        Vector3 frozen = Player.position;
        EngineHost.Run(1f);
        Assert.Equal(frozen, Player.position);

        Press("PauseButton");
        Assert.Equal("Pause", TextOf("PauseButtonLabel"));
        Assert.Equal(1f, Time.timeScale);

        // Pressing Pause resumed play, so the first Escape pauses again and the second one, from
        // the paused state, goes back to the menu. Returning there puts the player back at (−3, 0,
        // 0).
        EngineHost.Key(KeyCode.Escape);
        EngineHost.Key(KeyCode.Escape);
        Assert.True(Shown("MenuPanel"));
        Assert.Equal(new Vector3(-3f, 0f, 0f), Player.position);

        EngineHost.Key(KeyCode.Space);
        // Two seconds with no flaps let the player fall. The name prompt is skipped before the
        // menu button is pressed.
        EngineHost.Run(2f);
        Press("SkipNameButton");
        Press("MenuButton");
        Assert.True(Shown("MenuPanel"));
        Assert.Equal(0, Get<ObstacleSpawner>("ObstacleSpawner").GetActiveObstacleCount());
        Assert.Equal(new Vector3(-3f, 0f, 0f), Player.position);
        // The menu button must leave no active obstacles and a ground offset of 0, as well as the
        // start position.
        Assert.Equal(0f, Get<GroundController>("GroundController").GetGroundOffset());
    }

    [Fact]
    public void RSpaceAndRestartButtonStartAFreshRun()
    {
        Open();
        // Each restart method is tried in turn. Each pass ends with two Escapes, pause and then
        // menu, so the next pass starts from the menu like the first.
        foreach (System.Action restart in new System.Action[] { () => EngineHost.Key(KeyCode.R), () => EngineHost.Key(KeyCode.Space), () => Press("RestartButton") })
        {
            PlayAndFall();
            Press("SkipNameButton");
            restart();
            Assert.Equal(GameManager.GameState.Playing, Game.currentState);
            Assert.Equal("0", TextOf("ScoreText"));
            Assert.True(Player.position.y > -1f, "the player starts again from its start");
            EngineHost.Key(KeyCode.Escape);
            EngineHost.Key(KeyCode.Escape);
        }
    }

    [Fact]
    public void QuitButtonEndsTheProgram()
    {
        Open();
        Press("QuitButton");
        // In these stubs Application.Quit only sets QuitRequested, so the test can check that flag
        // and the process keeps running.
        Assert.True(EngineHost.QuitRequested);
    }
}
