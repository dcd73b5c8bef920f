/*
 * Spawns clouds on a timed coroutine just past the right of the camera view, each at a random
 * height and speed. Awake fills a fixed-size queue from the prefabs when pooling is on. SpawnCloud
 * takes a cloud from that queue, adds it to the active list and starts it. When the cloud leaves
 * it calls ReturnCloudToPool, which either resets and re-enqueues it or destroys it. Each frame,
 * UpdateDynamicPositions recomputes the spawn and despawn x from the camera and narrows the spawn
 * height band.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloudSpawner : MonoBehaviour
{
    [Header("Spawning Settings")]
    [Tooltip("Minimum Y position for cloud spawning")]
    public float minSpawnY = -3f;
    
    [Tooltip("Maximum Y position for cloud spawning")]
    public float maxSpawnY = 8f;
    
    [Tooltip("X position where clouds spawn (usually off-screen right)")]
    public float spawnX = 15f;
    
    [Tooltip("X position where clouds despawn (usually off-screen left)")]
    public float despawnX = -15f;
    
    [Tooltip("Time interval between cloud spawns")]
    [Range(1f, 10f)]
    public float spawnInterval = 3f;
    
    [Tooltip("Random variance in spawn timing")]
    [Range(0f, 2f)]
    public float spawnVariance = 1f;
    
    [Header("Movement Settings")]
    [Tooltip("Minimum movement speed for clouds")]
    [Range(0.1f, 3f)]
    public float minMoveSpeed = 1f;
    
    [Tooltip("Maximum movement speed for clouds")]
    [Range(0.1f, 10f)]
    public float maxMoveSpeed = 4f;
    
    [Header("Cloud Prefabs")]
    [Tooltip("Array of cloud prefabs to spawn randomly")]
    public GameObject[] cloudPrefabs;
    
    [Header("Pool Settings")]
    [Tooltip("Maximum number of clouds in the pool")]
    [Range(5, 50)]
    public int maxPoolSize = 20;
    
    [Tooltip("Enable object pooling for performance")]
    public bool useObjectPooling = true;
    
    [Header("Auto Start")]
    [Tooltip("Start spawning clouds automatically")]
    public bool autoStart = true;
    
    /// <summary>
    /// Inactive clouds ready for reuse; filled once in Awake and refilled as clouds return.
    /// </summary>
    private Queue<Cloud> cloudPool = new Queue<Cloud>();
    private List<Cloud> activeClouds = new List<Cloud>();
    private bool isSpawning = false;
    private Coroutine spawnCoroutine;
    private Camera mainCamera;
    
    void Awake()
    {
        mainCamera = Camera.main;
        // Falls back to any Camera in the scene when none is tagged main; with no camera,
        // UpdateDynamicPositions does nothing and the Inspector positions stay in use.
        if (mainCamera == null)
        {
            mainCamera = FindObjectOfType<Camera>();
        }
        
        // Validate prefabs
        if (cloudPrefabs == null || cloudPrefabs.Length == 0)
        {
            Debug.LogWarning("CloudSpawner: No cloud prefabs assigned!");
            // Returning here leaves the pool empty, so with pooling on every spawn attempt gets
            // null and no cloud appears.
            return;
        }
        
        // Initialize pool if using object pooling
        if (useObjectPooling)
        {
            InitializePool();
        }
        
        Debug.Log($"CloudSpawner initialized with {cloudPrefabs.Length} prefab types");
    }
    
    void Start()
    {
        if (autoStart)
        {
            StartSpawning();
        }
    }
    
    void Update()
    {
        // Update spawn boundaries based on camera size
        UpdateDynamicPositions();
    }
    
    private void InitializePool()
    {
        // Pre-instantiate clouds for pooling
        for (int i = 0; i < maxPoolSize; i++)
        {
            // Each pooled slot picks its prefab at random once, so the mix of cloud types is fixed
            // at creation.
            GameObject prefab = cloudPrefabs[Random.Range(0, cloudPrefabs.Length)];
            GameObject cloudObject = Instantiate(prefab, transform);
            
            // Ensure the cloud has a Cloud component
            Cloud cloud = cloudObject.GetComponent<Cloud>();
            if (cloud == null)
            {
                cloud = cloudObject.AddComponent<Cloud>();
            }
            
            // Configure cloud for pooling
            cloud.SetDespawnX(despawnX);
            cloudObject.SetActive(false);
            
            cloudPool.Enqueue(cloud);
        }
        
        Debug.Log($"Cloud pool initialized with {maxPoolSize} clouds");
    }
    
    private Cloud GetCloudFromPool()
    {
        if (!useObjectPooling)
        {
            // Create new instance if not using pooling
            GameObject prefab = cloudPrefabs[Random.Range(0, cloudPrefabs.Length)];
            GameObject cloudObject = Instantiate(prefab, transform);
            
            Cloud cloud = cloudObject.GetComponent<Cloud>();
            if (cloud == null)
            {
                cloud = cloudObject.AddComponent<Cloud>();
            }
            
            cloud.SetDespawnX(despawnX);
            return cloud;
        }
        
        // Get from pool
        if (cloudPool.Count > 0)
        {
            Cloud cloud = cloudPool.Dequeue();
            cloud.gameObject.SetActive(true);
            return cloud;
        }
        
        Debug.LogWarning("CloudSpawner: No clouds available in pool!");
        // An empty pool means every cloud is in flight; SpawnCloud skips this spawn and the
        // coroutine tries again after the next wait.
        return null;
    }
    
    public void ReturnCloudToPool(Cloud cloud)
    {
        if (cloud == null)
            return;
            
        // Remove from active clouds
        if (activeClouds.Contains(cloud))
        {
            activeClouds.Remove(cloud);
        }
        
        if (useObjectPooling)
        {
            // Reset cloud and return to pool
            cloud.ResetCloud();
            // ResetCloud leaves the cloud inactive and hidden; Cloud.ReturnToPool deactivates its
            // object after this call returns.
            cloudPool.Enqueue(cloud);
        }
        else
        {
            // Destroy if not using pooling
            Destroy(cloud.gameObject);
        }
        
        Debug.Log($"Cloud returned to pool. Active clouds: {activeClouds.Count}");
    }
    
    public void StartSpawning()
    {
        // Keeps a second call from starting another coroutine and doubling the spawn rate.
        if (isSpawning)
            return;
            
        isSpawning = true;
        spawnCoroutine = StartCoroutine(SpawnClouds());
        Debug.Log("Cloud spawning started");
    }
    
    public void StopSpawning()
    {
        if (!isSpawning)
            return;
            
        isSpawning = false;
        
        if (spawnCoroutine != null)
        {
            // Stopping the coroutine ends a wait that is in progress; clearing isSpawning alone
            // would end the loop only after the current wait and one more spawn.
            StopCoroutine(spawnCoroutine);
            spawnCoroutine = null;
        }
        
        Debug.Log("Cloud spawning stopped");
    }
    
    private System.Collections.IEnumerator SpawnClouds()
    {
        while (isSpawning)
        {
            // Wait for spawn interval with variance
            float waitTime = spawnInterval + Random.Range(-spawnVariance, spawnVariance);
            // Example: interval 3 with variance 1 gives a wait between 2 and 4 seconds; interval 1
            // with variance 2 can give -1, which is raised to 0.5.
            waitTime = Mathf.Max(waitTime, 0.5f); // Minimum wait time
            
            // WaitForSeconds counts scaled time, so a time scale of 0 holds the next spawn.
            yield return new WaitForSeconds(waitTime);
            
            // Spawn a cloud
            SpawnCloud();
        }
    }
    
    private void SpawnCloud()
    {
        Cloud cloud = GetCloudFromPool();
        if (cloud == null)
            return;
        
        // Calculate random spawn position
        float randomY = Random.Range(minSpawnY, maxSpawnY);
        Vector3 spawnPosition = new Vector3(spawnX, randomY, 0f);
        
        // Calculate random movement speed
        float randomSpeed = Random.Range(minMoveSpeed, maxMoveSpeed);
        
        // Initialize cloud, with the despawn edge of the camera as it is now
        cloud.SetDespawnX(despawnX);
        cloud.Initialize(this, randomSpeed, spawnPosition);
        
        // Track active cloud
        activeClouds.Add(cloud);
        
        Debug.Log($"Cloud spawned at Y: {randomY:F1} with speed: {randomSpeed:F1}");
    }
    
    private void UpdateDynamicPositions()
    {
        if (mainCamera == null)
            return;
            
        // Calculate dynamic spawn and despawn positions based on camera
        float cameraHeight = 2f * mainCamera.orthographicSize;
        // Example: orthographicSize 5 and aspect 16/9 give height 10 and width about 17.78. With
        // the camera at x 0, spawnX becomes about 10.89 and despawnX about -10.89, 2 units past
        // each edge. Inspector values for both are overwritten every frame while a camera exists.
        float cameraWidth = cameraHeight * mainCamera.aspect;
        
        Vector3 cameraPosition = mainCamera.transform.position;
        
        // Spawn clouds at the right edge of the screen
        spawnX = cameraPosition.x + cameraWidth / 2f + 2f;
        
        // Despawn clouds at the left edge of the screen
        despawnX = cameraPosition.x - cameraWidth / 2f - 2f;
        
        // Adjust Y spawn positions based on camera view
        float screenBottom = cameraPosition.y - cameraHeight / 2f;
        // The two lines below only ever raise minSpawnY and lower maxSpawnY, so the band never
        // widens again. With the defaults -3 and 8 and a camera at y 0 with size 5, the band
        // becomes -3 to 6.
        float screenTop = cameraPosition.y + cameraHeight / 2f;
        
        // Keep spawn area within reasonable bounds
        minSpawnY = Mathf.Max(minSpawnY, screenBottom - 1f);
        maxSpawnY = Mathf.Min(maxSpawnY, screenTop + 1f);
    }
    
    public void ClearAllClouds()
    {
        // Return all active clouds to pool
        for (int i = activeClouds.Count - 1; i >= 0; i--)
        {
            // Each ReturnToPool calls back into ReturnCloudToPool, which removes that cloud from
            // activeClouds, so the loop runs from the end to keep the remaining indices valid.
            if (activeClouds[i] != null)
            {
                activeClouds[i].ReturnToPool();
            }
        }
        
        activeClouds.Clear();
        Debug.Log("All clouds cleared and returned to pool");
    }
    
    // Public getter methods
    public int GetActiveCloudCount()
    {
        return activeClouds.Count;
    }
    
    public int GetPoolCount()
    {
        return cloudPool.Count;
    }
    
    public void SetSpawnInterval(float interval)
    {
        spawnInterval = Mathf.Clamp(interval, 0.5f, 20f);
        Debug.Log($"Cloud spawn interval set to: {spawnInterval}");
    }
    
    public void SetSpeedRange(float minSpeed, float maxSpeed)
    {
        minMoveSpeed = Mathf.Clamp(minSpeed, 0.1f, 10f);
        // The maximum is clamped from the new minimum upward, so SetSpeedRange(3, 2) gives 3 to 3
        // and every cloud moves at speed 3.
        maxMoveSpeed = Mathf.Clamp(maxSpeed, minMoveSpeed, 15f);
        Debug.Log($"Cloud speed range set to: {minMoveSpeed} - {maxMoveSpeed}");
    }
    
    public void SetSpawnYRange(float minY, float maxY)
    {
        minSpawnY = minY;
        // Keeps the band at least 1 unit tall, so SetSpawnYRange(2, 2) gives 2 to 3; the next
        // Update may still narrow it to the camera view.
        maxSpawnY = Mathf.Max(maxY, minY + 1f);
        Debug.Log($"Cloud spawn Y range set to: {minSpawnY} - {maxSpawnY}");
    }
}
