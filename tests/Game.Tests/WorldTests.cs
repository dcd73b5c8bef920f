/*
 * Checks the moving world: obstacle pairs from the spawner, difficulty growth, vertical mode, the
 * ground that sinks as the player climbs, pooled clouds, the Spinner and the Drifter. Most tests
 * open the scene at the closed server address and let time pass with EngineHost.Run. Where
 * collisions would end play, StartWithGhostPlayer keeps the run going. Results are read through
 * positions, active flags, pool counts and the components' getters.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 8 to 11: obstacles, ground, clouds, Spinner and Drifter.</summary>
public class WorldTests : SceneTest
{
    private static ObstacleSpawner Spawner => Get<ObstacleSpawner>("ObstacleSpawner");

    /// <summary>
    /// Only active clones count, so pipes waiting in the pool are left out.
    /// </summary>
    private static GameObject[] ActivePipes() =>
        EngineHost.Objects.Where(o => o.name == "Pipe(Clone)" && o.activeInHierarchy).ToArray();

    /// <summary>Starts play with a player that neither falls nor collides, so the world runs on.</summary>
    private static void StartWithGhostPlayer()
    {
        // Play starts before the collider and physics are turned off, so the state is already
        // Playing while the player stays put.
        EngineHost.Key(KeyCode.Space);
        Get<BoxCollider2D>("Player").enabled = false;
        Get<Rigidbody2D>("Player").isKinematic = true;
    }

    [Fact]
    public void PairsSpawnAroundARandomGapMoveTowardThePlayerAndArePooledOffScreen()
    {
        Open();
        StartWithGhostPlayer();
        // Sorted by height, so pair[0] is the lower pipe and pair[1] the upper.
        GameObject[] pair = ActivePipes().OrderBy(p => p.transform.position.y).ToArray();
        Assert.Equal(2, pair.Length);
        Assert.All(pair, p => Assert.Equal(10f, p.transform.position.x, 3));
        // The pipes sit 3 units apart, the starting gap size, and their midpoint is the random gap
        // centre.
        Assert.Equal(3f, pair[1].transform.position.y - pair[0].transform.position.y, 3);
        Assert.InRange((pair[0].transform.position.y + pair[1].transform.position.y) / 2f, -3f, 3f);

        EngineHost.Run(2f);
        // From x 10 to 4 in 2 seconds, which is 3 units a second.
        Assert.All(pair, p => Assert.Equal(4f, p.transform.position.x, 1));

        // 22 units at 3 a second: both, the upper one (turned 180 degrees) too, go back to the pool.
        EngineHost.Run(6f);
        Assert.All(pair, p => Assert.False(p.activeSelf));
        EngineHost.Run(12f);
        // After 12 more seconds the lower pipe is back in play, so pooled pipes are reused.
        Assert.Contains(pair[0], ActivePipes());
        // Over the whole run only 10 pipe objects were ever created.
        Assert.Equal(10, EngineHost.Objects.Count(o => o.name == "Pipe(Clone)"));
    }

    [Fact]
    public void DifficultyRisesOverTimeWithinItsBounds()
    {
        Open();
        StartWithGhostPlayer();
        EngineHost.Run(47f);
        // After 47 seconds the interval, speed and gap (3 at the start) have all changed but are
        // still short of their limits.
        Assert.Equal(1.4f, Spawner.GetCurrentSpawnInterval(), 3);
        Assert.Equal(4.5f, Spawner.GetCurrentObstacleSpeed(), 3);
        Assert.Equal(2.4f, Spawner.GetCurrentGapSize(), 3);
        EngineHost.Run(120f);
        // After 167 seconds all three sit at their bounds, 1, 8 and 2, and stay there.
        Assert.Equal(1f, Spawner.GetCurrentSpawnInterval(), 3);
        Assert.Equal(8f, Spawner.GetCurrentObstacleSpeed(), 3);
        Assert.Equal(2f, Spawner.GetCurrentGapSize(), 3);
        // Ordering by x, then y, and taking the last two gives the rightmost pair, lower then
        // upper. Their spacing shows the current gap of 2.
        GameObject[] pair = ActivePipes().OrderBy(p => p.transform.position.x).ThenBy(p => p.transform.position.y).TakeLast(2).ToArray();
        Assert.Equal(2f, pair[1].transform.position.y - pair[0].transform.position.y, 3);
    }

    [Fact]
    public void VerticalModeDropsSingleObstaclesThatAreCleanedUpBelow()
    {
        Open();
        // Set before play starts, so the first obstacle is already spawned in vertical mode.
        Spawner.moveMode = ObstacleSpawner.ObstacleMoveMode.Vertical;
        StartWithGhostPlayer();
        GameObject first = Assert.Single(ActivePipes());
        Assert.Equal(10f, first.transform.position.y, 3);
        Assert.InRange(first.transform.position.x, -3f, 3f);
        EngineHost.Run(1f);
        // From y 10 to 7 in a second, a fall of 3 units a second.
        Assert.Equal(7f, first.transform.position.y, 1);
        EngineHost.Run(6.5f);
        // By then it would be near y -12.5, and it has gone back to the pool.
        Assert.False(first.activeSelf);
    }

    [Fact]
    public void ClimbingToNewPeaksLowersTheGroundAndResetPutsItBack()
    {
        Open();
        var ground = Get<GroundController>("GroundController");
        EngineHost.Key(KeyCode.Space);
        // Flapping whenever the player drops below y 5 sends it to new heights, which lowers the
        // ground.
        Hover(3f, y: 5f);
        float offset = ground.GetGroundOffset();
        Assert.True(offset > 0.5f, "the ground went down: " + offset);
        // The ground object sits at its base height of -4.5 minus the offset.
        Assert.Equal(-4.5f - offset, Find("Ground").transform.position.y, 3);

        // Lower than the peak, the ground keeps going toward the same target and never comes back up.
        Hover(1f, y: 2f);
        // Checked with greater-or-equal, since the offset may still be moving toward the earlier
        // target.
        Assert.True(ground.GetGroundOffset() >= offset);

        Game.ReturnToMenu();
        // Returning to the menu sets the offset back to zero and stops the ground moving.
        Assert.Equal(0f, ground.GetGroundOffset());
        Assert.False(ground.IsGroundMovementActive());
    }

    [Fact]
    public void TheGroundStaysBelowTheThresholdAndWithinItsMaximum()
    {
        Open();
        var ground = Get<GroundController>("GroundController");
        EngineHost.Key(KeyCode.Space);
        // Hovering near y 0.3 never reaches the height that moves the ground.
        Hover(2f, y: 0.3f);
        Assert.Equal(0f, ground.GetGroundOffset());

        // Changed in the middle of play, so the cap applies to the climb that follows.
        ground.maxGroundOffset = 0.3f;
        Hover(3f, y: 7f);
        // Even at y 7 the offset stays at or under the new cap of 0.3.
        Assert.InRange(ground.GetGroundOffset(), 0.1f, 0.3f);
    }

    [Fact]
    public void CloudsSpawnAtTheRightEdgeDriftLeftAndReturnToThePool()
    {
        Open();
        var clouds = Get<CloudSpawner>("CloudSpawner");
        // After 4.1 seconds exactly one cloud has spawned.
        EngineHost.Run(4.1f);
        Cloud cloud = EngineHost.Objects.Select(o => o.GetComponent<Cloud>()).First(c => c != null && c.IsActive());
        Assert.Equal(1, clouds.GetActiveCloudCount());
        Assert.InRange(cloud.GetPosition().x, 5f, 10.9f);
        Assert.InRange(cloud.GetPosition().y, -3f, 6f);
        Assert.InRange(cloud.GetMoveSpeed(), 1f, 4f);

        float x = cloud.GetPosition().x;
        EngineHost.Run(1f);
        // Over one second a cloud moves left by exactly its speed.
        Assert.Equal(x - cloud.GetMoveSpeed(), cloud.GetPosition().x, 2);
        // This is the time to travel from x to -15, after which the cloud is back in the pool.
        EngineHost.Run((x + 15f) / cloud.GetMoveSpeed());
        Assert.False(cloud.gameObject.activeSelf);
        // The 20 clouds are split between the pool and the screen, and none are made beyond that.
        Assert.Equal(20, clouds.GetPoolCount() + clouds.GetActiveCloudCount());

        clouds.ClearAllClouds();
        clouds.StopSpawning();
        // With spawning stopped, ten seconds bring no new cloud.
        EngineHost.Run(10f);
        Assert.Equal(0, clouds.GetActiveCloudCount());
        Assert.Equal(20, clouds.GetPoolCount());
    }

    [Fact]
    public void CloudSpawnerSettersKeepTheirRangesSane()
    {
        Open();
        var clouds = Get<CloudSpawner>("CloudSpawner");
        // Given a maximum below the minimum, the maximum is raised to the minimum, 3.
        clouds.SetSpeedRange(3f, 1f);
        Assert.Equal(3f, clouds.maxMoveSpeed);
        clouds.SetSpawnYRange(4f, 2f);
        // Here the maximum below the minimum becomes one above it, 5.
        Assert.Equal(5f, clouds.maxSpawnY);
        clouds.SetSpawnInterval(0f);
        // An interval of zero is raised to 0.5.
        Assert.Equal(0.5f, clouds.spawnInterval);
    }

    [Fact]
    public void SpinnerSpinsAtRandomSpeedsInItsRangesAndItsControlsWork()
    {
        Open();
        var spinner = Get<RotationController>("Spinner");
        // The speed is drawn when the scene starts: none on x, small on y, and z within 45 to 90.
        Vector3 speed = spinner.GetCurrentRotationSpeed();
        Assert.Equal(0f, speed.x);
        Assert.InRange(speed.y, -20f, 20f);
        Assert.InRange(speed.z, 45f, 90f);
        Quaternion before = Find("Spinner").transform.rotation;
        EngineHost.Run(0.5f);
        Assert.NotEqual(before, Find("Spinner").transform.rotation);

        spinner.SetSpeedMultiplier(2f);
        EngineHost.Frame();
        // The multiplier takes effect within one frame and doubles the z speed.
        Assert.Equal(speed.z * 2f, spinner.GetCurrentRotationSpeed().z, 3);

        spinner.continuousRandomization = true;
        spinner.randomizationInterval = 0.5f;
        EngineHost.Run(0.6f);
        // With randomization every 0.5 seconds, 0.6 seconds is enough for at least one new draw.
        Assert.NotEqual(speed.z * 2f, spinner.GetCurrentRotationSpeed().z);

        spinner.smoothRotation = true;
        spinner.continuousRandomization = false;
        float z = spinner.GetCurrentRotationSpeed().z;
        spinner.SetRotationSpeedRangeZ(300f, 300f);
        EngineHost.Frame();
        // The multiplier of 2 is still set, so the target is 600. Smooth rotation moves past z + 1
        // in one frame but stays under 599, so it is not there yet.
        Assert.InRange(spinner.GetCurrentRotationSpeed().z, z + 1f, 599f);

        spinner.StopRotation();
        // Stop zeroes the speed and Reset puts the rotation back to identity, and a further second
        // of frames changes neither.
        spinner.ResetRotation();
        EngineHost.Run(1f);
        Assert.Equal(Vector3.zero, spinner.GetCurrentRotationSpeed());
        Assert.Equal(Quaternion.identity, Find("Spinner").transform.rotation);
    }

    [Fact]
    public void DrifterMovesAtItsSpeeds()
    {
        Open();
        float x = Find("Drifter").transform.position.x;
        EngineHost.Run(2f);
        // One unit in two seconds, a drift of 0.5 units a second along x.
        Assert.Equal(x + 1f, Find("Drifter").transform.position.x, 2);
    }
}
