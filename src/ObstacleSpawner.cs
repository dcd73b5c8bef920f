using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Core spawning system that randomly instantiates obstacles with random gap sizes.
/// Handles object pooling, gap calculation, movement, and cleanup.
/// </summary>
public class ObstacleSpawner : MonoBehaviour
{
    [Header("Spawning Settings")]
    [Tooltip("Time interval between obstacle spawns")]
    [Range(1f, 60f)]
    public float spawnInterval = 2f;
    
    [Tooltip("Minimum time between spawns (for difficulty scaling)")]
    [Range(0.5f, 60f)]
    public float minSpawnInterval = 1f;
    
    [Header("Horizontal Spawning (X Movement)")]
    [Tooltip("X position where obstacles spawn in horizontal mode")]
    public float spawnPositionX = 10f;
    
    [Tooltip("Minimum Y position for obstacle spawning in horizontal mode")]
    public float minSpawnY = -3f;
    
    [Tooltip("Maximum Y position for obstacle spawning in horizontal mode")]
    public float maxSpawnY = 3f;
    
    [Header("Vertical Spawning (Y Movement)")]
    [Tooltip("Y position where obstacles spawn in vertical mode")]
    public float spawnPositionY = 10f;
    
    [Tooltip("Minimum X position for obstacle spawning in vertical mode")]
    public float minSpawnX = -3f;
    
    [Tooltip("Maximum X position for obstacle spawning in vertical mode")]
    public float maxSpawnX = 3f;
    
    [Header("Obstacle Movement")]
    [Tooltip("Speed at which obstacles move towards the player")]
    [Range(1f, 10f)]
    public float obstacleSpeed = 3f;
    
    [Tooltip("Maximum obstacle speed (for difficulty scaling)")]
    [Range(5f, 15f)]
    public float maxObstacleSpeed = 8f;
    
    [Header("Gap Settings")]
    [Tooltip("Vertical gap size between upper and lower obstacles")]
    [Range(2f, 6f)]
    public float gapSize = 3f;
    
    [Tooltip("Minimum gap size (for difficulty scaling)")]
    [Range(1.5f, 3f)]
    public float minGapSize = 2f;
    
    [Header("Cleanup")]
    [Tooltip("X position where obstacles are destroyed in horizontal mode")]
    public float destroyPositionX = -12f;
    
    [Tooltip("Y position where obstacles are destroyed in vertical mode")]
    public float destroyPositionY = -12f;
    
    [Header("Difficulty Scaling")]
    [Tooltip("Enable difficulty scaling over time")]
    public bool enableDifficultyScaling = true;
    
    [Tooltip("Time in seconds for each difficulty increase")]
    [Range(10f, 60f)]
    public float difficultyIncreaseInterval = 15f;
    
    [Tooltip("Amount to decrease spawn interval each difficulty increase")]
    [Range(0.1f, 0.5f)]
    public float spawnIntervalDecrease = 0.2f;
    
    [Tooltip("Amount to increase obstacle speed each difficulty increase")]
    [Range(0.2f, 1f)]
    public float speedIncrease = 0.5f;
    
    [Tooltip("Amount to decrease gap size each difficulty increase")]
    [Range(0.1f, 0.3f)]
    public float gapSizeDecrease = 0.2f;
    
    [Header("Object Pooling")]
    [Tooltip("Enable object pooling for better performance")]
    public bool useObjectPooling = true;
    
    [Tooltip("Initial pool size for each obstacle type")]
    [Range(5, 20)]
    public int initialPoolSize = 10;
    
    [Header("Movement Mode")]
    [Tooltip("Select whether obstacles move horizontally (X) or vertically (Y)")]
    public ObstacleMoveMode moveMode = ObstacleMoveMode.Horizontal;
    
    [Header("Obstacle Prefabs")]
    [Tooltip("Array of obstacle prefabs to spawn randomly")]
    public GameObject[] obstaclePrefabs;
    
    [Tooltip("Prefab for the scoring trigger (invisible collider between obstacles)")]
    public GameObject scoreTriggerPrefab;
    
    // Private variables
    private bool isSpawning = false;
    private Coroutine spawnCoroutine;
    private float currentSpawnInterval;
    private float currentObstacleSpeed;
    private float currentGapSize;
    private float gameStartTime;
    
    // Object pooling
    private Dictionary<GameObject, Queue<GameObject>> obstaclePools;
    private Queue<GameObject> scoreTriggerPool;
    private List<GameObject> activeObstacles;
    private List<GameObject> activeScoreTriggers;
    
    // Parent objects for organization
    private Transform obstacleParent;
    private Transform scoreTriggerParent;
    
    // Enum for obstacle movement mode
    public enum ObstacleMoveMode
    {
        Horizontal,
        Vertical
    }
    
    /// <summary>
    /// CreateParentObjects must run before InitializeObjectPools, because pre-made instances are
    /// parented under the containers it creates.
    /// </summary>
    void Awake()
    {
        // Initialize current values
        currentSpawnInterval = spawnInterval;
        currentObstacleSpeed = obstacleSpeed;
        currentGapSize = gapSize;
        
        // Initialize lists
        activeObstacles = new List<GameObject>();
        activeScoreTriggers = new List<GameObject>();
        
        // Create parent objects for organization
        CreateParentObjects();
        
        // Initialize object pools if enabled
        if (useObjectPooling)
        {
            InitializeObjectPools();
        }
        
        Debug.Log("ObstacleSpawner initialized");
    }
    
    void Start()
    {
        // Check if prefabs are assigned
        if (obstaclePrefabs == null || obstaclePrefabs.Length == 0)
        {
            Debug.LogError("No obstacle prefabs assigned to ObstacleSpawner!");
        }
        
        if (scoreTriggerPrefab == null)
        {
            Debug.LogWarning("No score trigger prefab assigned to ObstacleSpawner!");
        }
        
        // Don't start spawning here - wait for GameManager to call StartSpawning()
        Debug.Log("ObstacleSpawner is ready. Waiting for GameManager to start spawning.");
    }
    
    void Update()
    {
        // While stopped, obstacles neither move nor get cleaned up; they stay frozen where they
        // are until cleared or restarted.
        if (!isSpawning) return;
        
        // Move obstacles
        MoveObstacles();
        
        // Clean up off-screen obstacles
        CleanupObstacles();
        
        // Update difficulty scaling
        if (enableDifficultyScaling)
        {
            UpdateDifficulty();
        }
    }
    
    /// <summary>
    /// Create parent objects for organization
    /// </summary>
    void CreateParentObjects()
    {
        GameObject obstacleContainer = new GameObject("Obstacles");
        obstacleContainer.transform.SetParent(transform);
        obstacleParent = obstacleContainer.transform;
        
        GameObject scoreTriggerContainer = new GameObject("Score Triggers");
        scoreTriggerContainer.transform.SetParent(transform);
        scoreTriggerParent = scoreTriggerContainer.transform;
    }
    
    /// <summary>
    /// Initialize object pools for all obstacle types
    /// </summary>
    void InitializeObjectPools()
    {
        obstaclePools = new Dictionary<GameObject, Queue<GameObject>>();
        
        // Create pools for each obstacle prefab
        foreach (GameObject prefab in obstaclePrefabs)
        {
            if (prefab != null)
            {
                Queue<GameObject> pool = new Queue<GameObject>();
                
                // Pre-instantiate obstacles
                for (int i = 0; i < initialPoolSize; i++)
                {
                    GameObject obstacle = Instantiate(prefab, obstacleParent);
                    // Pre-made objects start inactive so they are neither drawn nor collide until
                    // SpawnObstaclePair places and enables them.
                    obstacle.SetActive(false);
                    pool.Enqueue(obstacle);
                }
                
                // The pool is keyed by prefab reference. If the same prefab appears twice in the
                // array, the later pool replaces the earlier one, and the earlier pre-made objects
                // stay inactive and unreferenced.
                obstaclePools[prefab] = pool;
            }
        }
        
        // Create pool for score triggers
        if (scoreTriggerPrefab != null)
        {
            scoreTriggerPool = new Queue<GameObject>();
            
            for (int i = 0; i < initialPoolSize; i++)
            {
                GameObject trigger = Instantiate(scoreTriggerPrefab, scoreTriggerParent);
                trigger.SetActive(false);
                scoreTriggerPool.Enqueue(trigger);
            }
        }
        
        Debug.Log("Object pools initialized");
    }
    
    /// <summary>
    /// Start spawning obstacles
    /// </summary>
    public void StartSpawning()
    {
        // Repeated calls are ignored, so a second StartSpawning neither restarts the coroutine nor
        // resets difficulty.
        if (isSpawning) return;
        
        isSpawning = true;
        // This start time is the base for difficulty levels. Each start resets the difficulty to
        // the inspector values.
        gameStartTime = Time.time;
        
        // Reset difficulty values
        currentSpawnInterval = spawnInterval;
        currentObstacleSpeed = obstacleSpeed;
        currentGapSize = gapSize;
        
        // Start spawn coroutine
        spawnCoroutine = StartCoroutine(SpawnObstacles());
        
        Debug.Log("Obstacle spawning started");
    }
    
    /// <summary>
    /// Stop spawning obstacles
    /// </summary>
    public void StopSpawning()
    {
        if (!isSpawning) return;
        
        // The flag is cleared before the coroutine is stopped; the coroutine's while test also
        // reads it, so the loop ends either way.
        isSpawning = false;
        
        if (spawnCoroutine != null)
        {
            StopCoroutine(spawnCoroutine);
            spawnCoroutine = null;
        }
        
        Debug.Log("Obstacle spawning stopped");
    }
    
    /// <summary>
    /// Clear all active obstacles
    /// </summary>
    public void ClearAllObstacles()
    {
        // Clear active obstacles
        foreach (GameObject obstacle in activeObstacles)
        {
            if (obstacle != null)
            {
                // With pooling on, cleared objects go back to their prefab's pool.
                if (useObjectPooling)
                {
                    ReturnObstacleToPool(obstacle, System.Array.Find(obstaclePrefabs, p => obstacle.name == p.name + "(Clone)"));
                }
                else
                {
                    Destroy(obstacle);
                }
            }
        }
        
        // Clear active score triggers
        foreach (GameObject trigger in activeScoreTriggers)
        {
            if (trigger != null)
            {
                if (useObjectPooling)
                {
                    ReturnScoreTriggerToPool(trigger);
                }
                else
                {
                    Destroy(trigger);
                }
            }
        }
        
        // The lists are emptied after both loops, so the foreach loops never iterate over a list
        // that is changing.
        activeObstacles.Clear();
        activeScoreTriggers.Clear();
        
        Debug.Log("All obstacles cleared");
    }
    
    /// <summary>
    /// Coroutine to spawn obstacles at intervals
    /// </summary>
    IEnumerator SpawnObstacles()
    {
        while (isSpawning)
        {
            SpawnObstaclePair();
            // The wait length is read on every pass, so a new currentSpawnInterval from difficulty
            // scaling or SetSpawnInterval applies from the next wait on. The first pair spawns at
            // once when spawning starts, before any wait.
            yield return new WaitForSeconds(currentSpawnInterval);
        }
    }
    
    /// <summary>
    /// Spawn an obstacle pair with random gap (supports both horizontal and vertical modes)
    /// </summary>
    void SpawnObstaclePair()
    {
        // An empty prefab array skips this spawn silently, while the coroutine keeps running and
        // trying each interval.
        if (obstaclePrefabs == null || obstaclePrefabs.Length == 0) return;
        
        // Select random obstacle prefab
        GameObject selectedPrefab = obstaclePrefabs[Random.Range(0, obstaclePrefabs.Length)];
        
        if (moveMode == ObstacleMoveMode.Horizontal)
        {
            // HORIZONTAL MODE: Obstacles move along X-axis
            // Calculate random gap position (Y-axis)
            float gapCenter = Random.Range(minSpawnY, maxSpawnY);
            
            // Calculate obstacle positions with gap
            float upperObstacleY = gapCenter + (currentGapSize / 2f);
            float lowerObstacleY = gapCenter - (currentGapSize / 2f);
            
            // Spawn upper obstacle
            Vector3 upperSpawnPos = new Vector3(spawnPositionX, upperObstacleY, 0f);
            GameObject upperObstacle = GetObstacleFromPool(selectedPrefab);
            if (upperObstacle != null)
            {
                upperObstacle.transform.position = upperSpawnPos;
                // The upper obstacle is turned 180 degrees around Z, so the same prefab faces the
                // gap from above while the lower one faces it from below.
                upperObstacle.transform.rotation = Quaternion.Euler(0f, 0f, 180f);
                upperObstacle.SetActive(true);
                activeObstacles.Add(upperObstacle);
            }
            
            // Spawn lower obstacle
            Vector3 lowerSpawnPos = new Vector3(spawnPositionX, lowerObstacleY, 0f);
            GameObject lowerObstacle = GetObstacleFromPool(selectedPrefab);
            if (lowerObstacle != null)
            {
                lowerObstacle.transform.position = lowerSpawnPos;
                lowerObstacle.transform.rotation = Quaternion.identity;
                lowerObstacle.SetActive(true);
                activeObstacles.Add(lowerObstacle);
            }
            
            // Spawn scoring trigger
            if (scoreTriggerPrefab != null)
            {
                Vector3 triggerSpawnPos = new Vector3(spawnPositionX, gapCenter, 0f);
                GameObject scoreTrigger = GetScoreTriggerFromPool();
                if (scoreTrigger != null)
                {
                    scoreTrigger.transform.position = triggerSpawnPos;
                    scoreTrigger.SetActive(true);
                    activeScoreTriggers.Add(scoreTrigger);
                }
            }
        }
        else if (moveMode == ObstacleMoveMode.Vertical)
        {
            // VERTICAL MODE: Obstacles move along Y-axis
            // Calculate random gap position (X-axis)
            float gapCenter = Random.Range(minSpawnX, maxSpawnX);
            
            // Spawn obstacle from TOP (moving down)
            Vector3 topSpawnPos = new Vector3(gapCenter, spawnPositionY, 0f);
            // Vertical mode places a single obstacle per spawn, centered on the random X, with no
            // pair around a gap.
            GameObject topObstacle = GetObstacleFromPool(selectedPrefab);
            if (topObstacle != null)
            {
                topObstacle.transform.position = topSpawnPos;
                topObstacle.transform.rotation = Quaternion.identity;
                topObstacle.SetActive(true);
                activeObstacles.Add(topObstacle);
            }
            
            // Spawn scoring trigger
            if (scoreTriggerPrefab != null)
            {
                // The trigger starts at the same position as the obstacle and moves at the same
                // speed, so the two stay overlapped as they travel.
                Vector3 triggerSpawnPos = new Vector3(gapCenter, spawnPositionY, 0f);
                GameObject scoreTrigger = GetScoreTriggerFromPool();
                if (scoreTrigger != null)
                {
                    scoreTrigger.transform.position = triggerSpawnPos;
                    scoreTrigger.SetActive(true);
                    activeScoreTriggers.Add(scoreTrigger);
                }
            }
            
            Debug.Log($"[ObstacleSpawner] Spawned VERTICAL obstacle at X: {gapCenter} (range: {minSpawnX} to {maxSpawnX}), Y: {spawnPositionY}");
        }
    }
    
    /// <summary>
    /// Get obstacle from pool or instantiate new one
    /// </summary>
    GameObject GetObstacleFromPool(GameObject prefab)
    {
        if (!useObjectPooling)
        {
            return Instantiate(prefab, obstacleParent);
        }
        
        // The key check covers prefabs that were null or absent when the pools were built; those
        // fall through to a fresh Instantiate.
        if (obstaclePools.ContainsKey(prefab) && obstaclePools[prefab].Count > 0)
        {
            return obstaclePools[prefab].Dequeue();
        }
        
        // If pool is empty, instantiate new one
        return Instantiate(prefab, obstacleParent);
    }
    
    /// <summary>
    /// Get score trigger from pool or instantiate new one
    /// </summary>
    GameObject GetScoreTriggerFromPool()
    {
        if (!useObjectPooling)
        {
            return Instantiate(scoreTriggerPrefab, scoreTriggerParent);
        }
        
        // scoreTriggerPool stays null when no trigger prefab was assigned at Awake, so this test
        // is needed even when pooling is on.
        if (scoreTriggerPool != null && scoreTriggerPool.Count > 0)
        {
            return scoreTriggerPool.Dequeue();
        }
        
        // If pool is empty, instantiate new one
        return Instantiate(scoreTriggerPrefab, scoreTriggerParent);
    }
    
    /// <summary>
    /// Return obstacle to pool
    /// </summary>
    void ReturnObstacleToPool(GameObject obstacle, GameObject prefab)
    {
        if (!useObjectPooling)
        {
            Destroy(obstacle);
            return;
        }
        
        obstacle.SetActive(false);
        
        // An obstacle whose prefab is not a pool key is deactivated but never enqueued. It stays
        // as an inactive child of the Obstacles container and is not reused.
        if (obstaclePools.ContainsKey(prefab))
        {
            obstaclePools[prefab].Enqueue(obstacle);
        }
    }
    
    /// <summary>
    /// Return score trigger to pool
    /// </summary>
    void ReturnScoreTriggerToPool(GameObject trigger)
    {
        if (!useObjectPooling)
        {
            Destroy(trigger);
            return;
        }
        
        trigger.SetActive(false);
        
        // The same null case as the getter: with no trigger pool, the trigger is only deactivated
        // and kept for no reuse.
        if (scoreTriggerPool != null)
        {
            scoreTriggerPool.Enqueue(trigger);
        }
    }
    
    /// <summary>
    /// Move obstacles toward player (supports both horizontal and vertical movement)
    /// </summary>
    void MoveObstacles()
    {
        // Speed is in world units per second; scaling by deltaTime keeps movement independent of
        // the frame rate.
        float moveDistance = currentObstacleSpeed * Time.deltaTime;
        
        if (moveMode == ObstacleMoveMode.Horizontal)
        {
            // Move all active obstacles to the left (horizontal movement)
            for (int i = 0; i < activeObstacles.Count; i++)
            {
                if (activeObstacles[i] != null)
                {
                    activeObstacles[i].transform.Translate(Vector3.left * moveDistance, Space.World);
                }
            }
            
            // Move all active score triggers to the left
            for (int i = 0; i < activeScoreTriggers.Count; i++)
            {
                if (activeScoreTriggers[i] != null)
                {
                    activeScoreTriggers[i].transform.Translate(Vector3.left * moveDistance);
                }
            }
        }
        else if (moveMode == ObstacleMoveMode.Vertical)
        {
            // Move all active obstacles DOWN (vertical downward movement)
            // Obstacles spawn at top and move down across the screen
            for (int i = 0; i < activeObstacles.Count; i++)
            {
                if (activeObstacles[i] != null)
                {
                    activeObstacles[i].transform.Translate(Vector3.down * moveDistance);
                }
            }
            
            // Move all active score triggers DOWN
            for (int i = 0; i < activeScoreTriggers.Count; i++)
            {
                if (activeScoreTriggers[i] != null)
                {
                    activeScoreTriggers[i].transform.Translate(Vector3.down * moveDistance);
                }
            }
        }
    }
    
    /// <summary>
    /// Clean up obstacles that have moved off-screen (supports both horizontal and vertical modes)
    /// </summary>
    void CleanupObstacles()
    {
        if (moveMode == ObstacleMoveMode.Horizontal)
        {
            // Horizontal mode: Check X-axis cleanup
            // Check obstacles for cleanup
            for (int i = activeObstacles.Count - 1; i >= 0; i--)
            {
                if (activeObstacles[i] != null && activeObstacles[i].transform.position.x < destroyPositionX)
                {
                    GameObject obstacle = activeObstacles[i];
                    activeObstacles.RemoveAt(i);
                    
                    // Find the prefab for this obstacle
                    GameObject prefab = null;
                    // Instantiate names a clone after its prefab with a "(Clone)" suffix, so that
                    // exact name maps it back to its pool key.
                    foreach (GameObject p in obstaclePrefabs)
                    {
                        if (obstacle.name == p.name + "(Clone)")
                        {
                            prefab = p;
                            break;
                        }
                    }
                    ReturnObstacleToPool(obstacle, prefab);
                }
            }
            
            // Check score triggers for cleanup
            for (int i = activeScoreTriggers.Count - 1; i >= 0; i--)
            {
                if (activeScoreTriggers[i] != null && activeScoreTriggers[i].transform.position.x < destroyPositionX)
                {
                    GameObject trigger = activeScoreTriggers[i];
                    activeScoreTriggers.RemoveAt(i);
                    ReturnScoreTriggerToPool(trigger);
                }
            }
        }
        else if (moveMode == ObstacleMoveMode.Vertical)
        {
            // Vertical mode: Check Y-axis cleanup (obstacles moving downward)
            // Destroy when obstacle goes BELOW the destroy position
            for (int i = activeObstacles.Count - 1; i >= 0; i--)
            {
                if (activeObstacles[i] != null && activeObstacles[i].transform.position.y < destroyPositionY)
                {
                    GameObject obstacle = activeObstacles[i];
                    activeObstacles.RemoveAt(i);
                    
                    // Find the prefab for this obstacle
                    GameObject prefab = null;
                    foreach (GameObject p in obstaclePrefabs)
                    {
                        if (obstacle.name == p.name + "(Clone)")
                        {
                            prefab = p;
                            break;
                        }
                    }
                    ReturnObstacleToPool(obstacle, prefab);
                }
            }
            
            // Check score triggers for cleanup
            for (int i = activeScoreTriggers.Count - 1; i >= 0; i--)
            {
                if (activeScoreTriggers[i] != null && activeScoreTriggers[i].transform.position.y < destroyPositionY)
                {
                    GameObject trigger = activeScoreTriggers[i];
                    activeScoreTriggers.RemoveAt(i);
                    ReturnScoreTriggerToPool(trigger);
                }
            }
        }
    }
    
    /// <summary>
    /// Update difficulty based on time elapsed
    /// </summary>
    void UpdateDifficulty()
    {
        // All three current values are recomputed from the inspector bases every frame. While
        // scaling is enabled, anything set through SetObstacleSpeed, SetSpawnInterval or
        // SetGapSize is replaced on the next Update.
        float timeElapsed = Time.time - gameStartTime;
        // Worked example with the defaults (interval 15s, elapsed 47s): the level is 3. That gives
        // a spawn interval of 2 - 3*0.2 = 1.4, a speed of 3 + 3*0.5 = 4.5 and a gap of 3 - 3*0.2 =
        // 2.4. The interval and gap hit their floors of 1 and 2 at level 5; the speed hits its cap
        // of 8 at level 10.
        int difficultyLevel = Mathf.FloorToInt(timeElapsed / difficultyIncreaseInterval);
        
        // Update spawn interval
        currentSpawnInterval = Mathf.Max(minSpawnInterval, spawnInterval - (difficultyLevel * spawnIntervalDecrease));
        
        // Update obstacle speed
        currentObstacleSpeed = Mathf.Min(maxObstacleSpeed, obstacleSpeed + (difficultyLevel * speedIncrease));
        
        // Update gap size
        currentGapSize = Mathf.Max(minGapSize, gapSize - (difficultyLevel * gapSizeDecrease));
    }
    
    /// <summary>
    /// Check if currently spawning
    /// </summary>
    public bool IsSpawning()
    {
        return isSpawning;
    }
    
    /// <summary>
    /// Get current obstacle speed
    /// </summary>
    public float GetCurrentObstacleSpeed()
    {
        return currentObstacleSpeed;
    }
    
    /// <summary>
    /// Get current spawn interval
    /// </summary>
    public float GetCurrentSpawnInterval()
    {
        return currentSpawnInterval;
    }
    
    /// <summary>
    /// Get current gap size
    /// </summary>
    public float GetCurrentGapSize()
    {
        return currentGapSize;
    }
    
    /// <summary>
    /// Get number of active obstacles
    /// </summary>
    public int GetActiveObstacleCount()
    {
        return activeObstacles.Count;
    }
    
    /// <summary>
    /// Set obstacle speed (for external control)
    /// </summary>
    public void SetObstacleSpeed(float speed)
    {
        // The lower bound of 1 matches the inspector minimum for obstacleSpeed; the upper bound is
        // the difficulty cap.
        currentObstacleSpeed = Mathf.Clamp(speed, 1f, maxObstacleSpeed);
        Debug.Log("Obstacle speed set to: " + currentObstacleSpeed);
    }
    
    /// <summary>
    /// Set spawn interval (for external control)
    /// </summary>
    public void SetSpawnInterval(float interval)
    {
        // The upper bound is the inspector base interval, so this can only keep or shorten the
        // interval, never lengthen it.
        currentSpawnInterval = Mathf.Clamp(interval, minSpawnInterval, spawnInterval);
        Debug.Log("Spawn interval set to: " + currentSpawnInterval);
    }
    
    /// <summary>
    /// Set gap size (for external control)
    /// </summary>
    public void SetGapSize(float size)
    {
        // As with the interval, the gap can only be narrowed from the base size down to
        // minGapSize.
        currentGapSize = Mathf.Clamp(size, minGapSize, gapSize);
        Debug.Log("Gap size set to: " + currentGapSize);
    }
    
    /// <summary>
    /// Deactivate score trigger when passed (called from PlayerController)
    /// </summary>
    public void DeactivateScoreTrigger(GameObject triggerObject)
    {
        if (triggerObject == null) return;
        
        // Remove from active triggers list
        if (activeScoreTriggers.Contains(triggerObject))
        {
            activeScoreTriggers.Remove(triggerObject);
            Debug.Log("Score trigger removed from active list");
        }
        
        // Return to pool
        ReturnScoreTriggerToPool(triggerObject);
        Debug.Log("Score trigger deactivated and returned to pool");
    }
} 
