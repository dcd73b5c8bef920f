using UnityEngine;

/// <summary>
/// Moves a ground container down in step with the highest altitude the player has reached, so
/// climbing makes the ground appear to fall away. Descending never raises the ground again until
/// ResetGround.
/// </summary>
public class GroundController : MonoBehaviour
{
    [Header("Ground Movement Settings")]
    [Tooltip("Speed multiplier for ground movement relative to player altitude")]
    [Range(0.1f, 2.0f)]
    public float groundMoveSpeed = 0.5f;
    
    /// <summary>
    /// A negative value clamps every offset to a negative upper bound below zero, and Mathf.Clamp
    /// then returns that bound, which would lift the ground instead of lowering it.
    /// </summary>
    [Tooltip("Maximum distance the ground can move down")]
    [Range(-50f, 50f)]
    public float maxGroundOffset = 20f;
    
    /// <summary>
    /// Used as a Lerp fraction per second, not per frame. At 0.8 and 60 fps each frame closes about
    /// 1.3% of the remaining gap.
    /// </summary>
    [Tooltip("Smoothing factor for ground movement")]
    [Range(0.1f, 1.0f)]
    public float movementSmoothing = 0.8f;
    
    [Tooltip("Player altitude threshold before ground starts moving")]
    [Range(0f, 10f)]
    public float altitudeThreshold = 2.0f;
    
    [Header("References")]
    [Tooltip("Reference to the player transform for altitude tracking")]
    public Transform playerTransform;
    
    [Tooltip("Reference to the ground container object to move")]
    public Transform groundContainer;
    
    private Vector3 initialGroundPosition;
    private Vector3 targetGroundPosition;
    private float playerStartY;
    /// <summary>
    /// Stays false until StartGame, so nothing moves on a freshly loaded scene.
    /// </summary>
    private bool isGameActive = false;
    /// <summary>
    /// Measured from playerStartY, so it only means something against the start point captured by
    /// StartGame, ResetGround or SetReferences.
    /// </summary>
    private float maxAltitudeReached = 0f;
    private PlayerController playerController;
    
    private void Awake()
    {
        
        if (playerTransform == null)
        {
            // Fallback lookup when the Inspector field is empty. It searches the whole scene once,
            // in Awake only.
            playerController = FindObjectOfType<PlayerController>();
            if (playerController != null)
            {
                playerTransform = playerController.transform;
            }
        }
        
        // Find ground container if not assigned
        if (groundContainer == null)
        {
            // Found by exact object name. Renaming the object in the scene silently breaks this
            // fallback.
            GameObject groundObj = GameObject.Find("GroundCont");
            if (groundObj != null)
            {
                groundContainer = groundObj.transform;
            }
        }
        
        // Log warnings if references still missing
        if (playerTransform == null)
        {
            Debug.LogWarning("GroundController: Player transform not found!");
        }
        
        if (groundContainer == null)
        {
            Debug.LogWarning("GroundController: Ground container not found! Looking for 'GroundCont' GameObject.");
        }
        
        // Store initial positions
        if (groundContainer != null)
        {
            // The initial position is captured once here, so any scene setup that moves the
            // container after Awake shifts the baseline.
            initialGroundPosition = groundContainer.position;
            targetGroundPosition = initialGroundPosition;
        }
        
        if (playerTransform != null)
        {
            playerStartY = playerTransform.position.y;
        }
        
        Debug.Log("GroundController initialized");
    }
    
    private void Update()
    {
        // The missing-reference checks also keep UpdateGroundPosition free of null guards.
        if (!isGameActive || playerTransform == null || groundContainer == null)
        {
            return;
        }
        
        UpdateGroundPosition();
    }
    
    private void UpdateGroundPosition()
    {
        // Calculate player altitude relative to starting position
        float currentAltitude = playerTransform.position.y - playerStartY;
        
        // Track maximum altitude reached (only ever increases)
        if (currentAltitude > maxAltitudeReached)
        {
            maxAltitudeReached = currentAltitude;
        }
        
        // Only start moving ground if player has reached the threshold
        if (maxAltitudeReached > altitudeThreshold)
        {
            // Ground only moves when player reaches NEW altitude peaks
            float groundOffset = (maxAltitudeReached - altitudeThreshold) * groundMoveSpeed;
            
            // Clamp the ground movement
            groundOffset = Mathf.Clamp(groundOffset, 0f, maxGroundOffset);
            
            // Set target position (only moving down, creating fall effect)
            targetGroundPosition = initialGroundPosition + Vector3.down * groundOffset;
        }
        else
        {
            // Keep ground at initial position until threshold is reached
            targetGroundPosition = initialGroundPosition;
        }
        
        // Smoothly move ground to target position
        groundContainer.position = Vector3.Lerp(
            groundContainer.position, 
            targetGroundPosition, 
            movementSmoothing * Time.deltaTime
        );
        
        // Debug logging
        if (currentAltitude > altitudeThreshold)
        {
            // Logs every frame while above the threshold.
            Debug.Log($"Player altitude: {currentAltitude:F1}, Ground offset: {(targetGroundPosition.y - initialGroundPosition.y):F1}");
        }
    }
    
    /// <summary>
    /// Start ground movement (called when game begins)
    /// </summary>
    public void StartGame()
    {
        isGameActive = true;
        
        // Reset tracking
        if (playerTransform != null)
        {
            // This does not clear maxAltitudeReached, so a peak from an earlier run still counts
            // until ResetGround is called.
            playerStartY = playerTransform.position.y;
        }
        
        Debug.Log("Ground movement started");
    }
    
    /// <summary>
    /// Reset ground to initial position (called on game reset)
    /// </summary>
    public void ResetGround()
    {
        isGameActive = false;
        maxAltitudeReached = 0f;
        
        // Reset ground to initial position
        if (groundContainer != null)
        {
            groundContainer.position = initialGroundPosition;
            targetGroundPosition = initialGroundPosition;
        }
        
        // Reset player start altitude
        if (playerTransform != null)
        {
            playerStartY = playerTransform.position.y;
        }
        
        Debug.Log("Ground reset to initial position");
    }
    
    /// <summary>
    /// Stop ground movement
    /// </summary>
    public void StopGroundMovement()
    {
        isGameActive = false;
        Debug.Log("Ground movement stopped");
    }
    
    /// <summary>
    /// Get current ground offset
    /// </summary>
    /// <returns>Current ground offset from initial position</returns>
    public float GetGroundOffset()
    {
        if (groundContainer == null) return 0f;
        // Positive while the ground is lowered. Reads the smoothed actual position, not the
        // target.
        return initialGroundPosition.y - groundContainer.position.y;
    }
    
    /// <summary>
    /// Get player altitude relative to game start
    /// </summary>
    /// <returns>Player altitude change from start</returns>
    public float GetPlayerAltitude()
    {
        if (playerTransform == null) return 0f;
        return playerTransform.position.y - playerStartY;
    }
    
    /// <summary>
    /// Check if ground movement is active
    /// </summary>
    /// <returns>True if ground is moving</returns>
    public bool IsGroundMovementActive()
    {
        return isGameActive;
    }
    
    /// <summary>
    /// Set ground movement speed
    /// </summary>
    /// <param name="speed">New movement speed multiplier</param>
    public void SetGroundMoveSpeed(float speed)
    {
        // The setters allow wider ranges than the Inspector sliders, up to 5 here.
        groundMoveSpeed = Mathf.Clamp(speed, 0.1f, 5f);
        Debug.Log($"Ground move speed set to: {groundMoveSpeed}");
    }
    
    /// <summary>
    /// Set altitude threshold
    /// </summary>
    /// <param name="threshold">New altitude threshold</param>
    public void SetAltitudeThreshold(float threshold)
    {
        altitudeThreshold = Mathf.Clamp(threshold, 0f, 20f);
        Debug.Log($"Altitude threshold set to: {altitudeThreshold}");
    }
    
    /// <summary>
    /// Set maximum ground offset
    /// </summary>
    /// <param name="maxOffset">New maximum ground offset</param>
    public void SetMaxGroundOffset(float maxOffset)
    {
        // The lower bound of 1 here, unlike the Inspector range, prevents a negative cap through
        // this path.
        maxGroundOffset = Mathf.Clamp(maxOffset, 1f, 100f);
        Debug.Log($"Max ground offset set to: {maxGroundOffset}");
    }
    
    /// <summary>
    /// Manually reassign references (useful for runtime changes)
    /// </summary>
    /// <param name="player">New player transform</param>
    /// <param name="ground">New ground container transform</param>
    public void SetReferences(Transform player, Transform ground)
    {
        playerTransform = player;
        groundContainer = ground;
        
        // Reinitialize if we have valid references
        if (groundContainer != null)
        {
            // Treats wherever the new container is now as its resting position. Any current offset
            // becomes the new baseline.
            initialGroundPosition = groundContainer.position;
            targetGroundPosition = initialGroundPosition;
        }
        
        if (playerTransform != null)
        {
            playerStartY = playerTransform.position.y;
        }
        
        Debug.Log("Ground controller references updated");
    }
}
