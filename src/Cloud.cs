/*
 * Moves a pooled sprite leftward each frame while it is active and hands it back to its
 * CloudSpawner once it passes despawnX. The spawner calls Initialize to place and start it. At the
 * edge, ReturnToPool clears the active flag and hides the sprite, lets the spawner reset or
 * destroy it, then deactivates the object.
 */
using UnityEngine;

public class Cloud : MonoBehaviour
{
    [Header("Movement Settings")]
    [Tooltip("Current movement speed of this cloud")]
    [Range(0.5f, 5f)]
    public float moveSpeed = 2f;
    
    [Tooltip("X position where cloud returns to pool (usually off-screen left)")]
    public float despawnX = -15f;
    
    private SpriteRenderer spriteRenderer;
    private CloudSpawner cloudSpawner;
    /// <summary>
    /// Gates both movement in Update and ReturnToPool, so a cloud that has already been returned is
    /// not handed back a second time.
    /// </summary>
    private bool isActive = false;
    /// <summary>
    /// Kept so ResetCloud can move the cloud back to where it last spawned.
    /// </summary>
    private Vector3 startPosition;
    
    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        Debug.Log("Cloud component initialized");
    }
    
    void Update()
    {
        if (!isActive)
            return;
            
        // Move cloud to the left
        transform.Translate(Vector3.left * moveSpeed * Time.deltaTime);
        
        // Check if cloud has moved off-screen
        if (transform.position.x <= despawnX)
        {
            // The test uses world x, so at speed 2 a cloud starting at x 15 reaches a despawnX of
            // -15 after about 15 seconds.
            ReturnToPool();
        }
    }
    
    public void Initialize(CloudSpawner spawner, float speed, Vector3 spawnPosition)
    {
        cloudSpawner = spawner;
        moveSpeed = speed;
        startPosition = spawnPosition;
        transform.position = spawnPosition;
        isActive = true;
        
        // Enable sprite renderer
        if (spriteRenderer != null)
        {
            spriteRenderer.enabled = true;
        }
        
        Debug.Log($"Cloud initialized at position {spawnPosition} with speed {speed}");
    }
    
    public void ReturnToPool()
    {
        if (!isActive)
            return;
            
        isActive = false;
        
        // Disable sprite renderer
        if (spriteRenderer != null)
        {
            spriteRenderer.enabled = false;
        }
        
        // Return to spawner pool
        if (cloudSpawner != null)
        {
            // The spawner resets the cloud here, which also sets moveSpeed back to 2 and the
            // position back to startPosition, before the object is deactivated below.
            cloudSpawner.ReturnCloudToPool(this);
        }
        
        // Disable game object (will be reused from pool)
        gameObject.SetActive(false);
        
        Debug.Log("Cloud returned to pool");
    }
    
    public void ResetCloud()
    {
        // Reset cloud for reuse
        isActive = false;
        moveSpeed = 2f;
        transform.position = startPosition;
        
        if (spriteRenderer != null)
        {
            spriteRenderer.enabled = false;
        }
        
        Debug.Log("Cloud reset for reuse");
    }
    
    // Public getter methods
    public bool IsActive()
    {
        return isActive;
    }
    
    public float GetMoveSpeed()
    {
        return moveSpeed;
    }
    
    public Vector3 GetPosition()
    {
        return transform.position;
    }
    
    public void SetMoveSpeed(float speed)
    {
        // Clamped to 0.1 to 10, wider than the Inspector slider, so SetMoveSpeed(20) gives 10.
        moveSpeed = Mathf.Clamp(speed, 0.1f, 10f);
        Debug.Log($"Cloud speed set to: {moveSpeed}");
    }
    
    public void SetDespawnX(float x)
    {
        despawnX = x;
        Debug.Log($"Cloud despawn X set to: {despawnX}");
    }
}
