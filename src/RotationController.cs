/*
 * Spins the attached object every frame at a per-axis speed in degrees per second, chosen between
 * that axis's min and max fields, or taken from the min fields when randomizing at start is off.
 * Start fixes these base speeds, optionally randomizes the starting orientation and starts the
 * randomization timer. Update then re-picks speeds on a timer if asked, scales them by the
 * multiplier into a target, and either jumps or eases the applied speed toward that target before
 * rotating. The public setters only change base speeds or settings, and Update rebuilds the target
 * every frame, so their effect shows on the next frame.
 */
using UnityEngine;

/// <summary>
/// Controls rotation of the attached GameObject around three axes.
/// Supports randomization with configurable min/max ranges.
/// </summary>
public class RotationController : MonoBehaviour
{
    [Header("X-Axis Rotation")]
    [Tooltip("Minimum rotation speed around the X-axis (degrees per second)")]
    [Range(-360f, 360f)]
    public float minRotationSpeedX;
    
    [Tooltip("Maximum rotation speed around the X-axis (degrees per second)")]
    [Range(-360f, 360f)]
    public float maxRotationSpeedX;
    
    [Header("Y-Axis Rotation")]
    [Tooltip("Minimum rotation speed around the Y-axis (degrees per second)")]
    [Range(-360f, 360f)]
    public float minRotationSpeedY;
    
    [Tooltip("Maximum rotation speed around the Y-axis (degrees per second)")]
    [Range(-360f, 360f)]
    public float maxRotationSpeedY;
    
    [Header("Z-Axis Rotation")]
    [Tooltip("Minimum rotation speed around the Z-axis (degrees per second)")]
    [Range(-360f, 360f)]
    public float minRotationSpeedZ;
    
    [Tooltip("Maximum rotation speed around the Z-axis (degrees per second)")]
    [Range(-360f, 360f)]
    public float maxRotationSpeedZ;
    
    [Header("Randomization Settings")]
    [Tooltip("Randomize rotation speeds on start using min/max ranges")]
    public bool randomizeOnStart = true;
    
    [Tooltip("Continuously randomize rotation speeds during gameplay")]
    public bool continuousRandomization = false;
    
    [Tooltip("Time interval between randomization updates (seconds)")]
    [Range(0.1f, 10f)]
    public float randomizationInterval = 2f;
    
    [Tooltip("Randomize initial rotation on start")]
    public bool randomizeInitialRotation = false;
    
    [Header("Control Settings")]
    [Tooltip("Enable/disable rotation")]
    public bool enableRotation = true;
    
    [Tooltip("Use local space rotation instead of world space")]
    public bool useLocalSpace = true;
    
    [Tooltip("Enable smooth rotation changes")]
    public bool smoothRotation = false;
    
    [Header("Advanced Settings")]
    [Tooltip("Multiply rotation speed by this factor")]
    [Range(0.1f, 5f)]
    public float speedMultiplier = 1f;
    
    [Tooltip("Speed of smooth rotation changes")]
    [Range(0.1f, 10f)]
    public float smoothingSpeed = 2f;
    
    // Internal state
    private Vector3 currentRotationSpeed;
    /// <summary>
    /// The speed Update aims for: the base per-axis speeds times speedMultiplier, rebuilt every
    /// frame.
    /// </summary>
    private Vector3 targetRotationSpeed;
    /// <summary>
    /// Time.time of the last timed re-pick, compared against randomizationInterval in Update.
    /// </summary>
    private float lastRandomizationTime;
    /// <summary>
    /// Base per-axis speeds before the multiplier, written only by Start, the randomize and set
    /// methods, and StopRotation.
    /// </summary>
    private float actualRotationSpeedX;
    private float actualRotationSpeedY;
    private float actualRotationSpeedZ;
    
    void Start()
    {
        // Initialize rotation speeds
        if (randomizeOnStart)
        {
            RandomizeRotationSpeeds();
        }
        else
        {
            // Use minimum values if not randomizing
            actualRotationSpeedX = minRotationSpeedX;
            // The max fields are ignored on this path, so a min of 0 with a max of 90 leaves that
            // axis still.
            actualRotationSpeedY = minRotationSpeedY;
            actualRotationSpeedZ = minRotationSpeedZ;
        }
        
        // Set initial target speed
        UpdateTargetRotationSpeed();
        // Copying the target here means smoothing starts from the full speed instead of ramping up
        // from zero on the first frame.
        currentRotationSpeed = targetRotationSpeed;
        
        // Initialize randomization timer
        lastRandomizationTime = Time.time;
        
        // Apply initial rotation randomization if enabled
        if (randomizeInitialRotation)
        {
            // Each Euler angle is drawn on its own from 0 to 360, then applied in the same space
            // that the spin uses.
            Vector3 randomRotation = new Vector3(
                Random.Range(0f, 360f),
                Random.Range(0f, 360f),
                Random.Range(0f, 360f)
            );
            
            if (useLocalSpace)
            {
                transform.localRotation = Quaternion.Euler(randomRotation);
            }
            else
            {
                transform.rotation = Quaternion.Euler(randomRotation);
            }
        }
        
        Debug.Log($"[RotationController] Initialized on {gameObject.name} - " +
                 $"X: {actualRotationSpeedX:F1}°/s, Y: {actualRotationSpeedY:F1}°/s, Z: {actualRotationSpeedZ:F1}°/s");
    }
    
    void Update()
    {
        // While disabled the timer is not advanced, so on re-enabling a re-pick fires at once if
        // the interval has already passed.
        if (!enableRotation) return;
        
        // Handle continuous randomization
        if (continuousRandomization && Time.time - lastRandomizationTime >= randomizationInterval)
        {
            RandomizeRotationSpeeds();
            // The timer restarts from the current frame time rather than adding the interval, so
            // frame timing adds a little delay to each cycle: with an interval of 2 and the last
            // pick at 10.0, a pick seen at 12.01 sets the next one due at 14.01.
            lastRandomizationTime = Time.time;
        }
        
        // Update target rotation speed
        UpdateTargetRotationSpeed();
        
        // Apply smooth rotation if enabled
        if (smoothRotation)
        {
            // The blend factor depends on the frame time, so easing is approximate: with
            // smoothingSpeed 2 at about 60 fps the factor is about 0.033, closing roughly 3% of
            // the remaining gap each frame. A factor of 1 or more snaps straight to the target.
            currentRotationSpeed = Vector3.Lerp(currentRotationSpeed, targetRotationSpeed, 
                                              smoothingSpeed * Time.deltaTime);
        }
        else
        {
            currentRotationSpeed = targetRotationSpeed;
        }
        
        // Apply rotation
        Vector3 rotationAmount = currentRotationSpeed * Time.deltaTime;
        
        // Self spins about the object's own axes and World spins about the scene axes, so the same
        // speeds look different once the object is tilted.
        if (useLocalSpace)
        {
            transform.Rotate(rotationAmount, Space.Self);
        }
        else
        {
            transform.Rotate(rotationAmount, Space.World);
        }
    }
    
    /// <summary>
    /// Update the target rotation speed based on current settings
    /// </summary>
    private void UpdateTargetRotationSpeed()
    {
        // Example: a base X speed of 90 with multiplier 1.5 gives a target of 135 degrees per
        // second on X.
        targetRotationSpeed = new Vector3(
            actualRotationSpeedX * speedMultiplier,
            actualRotationSpeedY * speedMultiplier,
            actualRotationSpeedZ * speedMultiplier
        );
    }
    
    /// <summary>
    /// Randomize rotation speeds within the specified ranges
    /// </summary>
    private void RandomizeRotationSpeeds()
    {
        // Each axis is drawn on its own, so the three speeds are not linked.
        actualRotationSpeedX = Random.Range(minRotationSpeedX, maxRotationSpeedX);
        actualRotationSpeedY = Random.Range(minRotationSpeedY, maxRotationSpeedY);
        actualRotationSpeedZ = Random.Range(minRotationSpeedZ, maxRotationSpeedZ);
        
        Debug.Log($"[RotationController] Randomized speeds on {gameObject.name} - " +
                 $"X: {actualRotationSpeedX:F1}°/s, Y: {actualRotationSpeedY:F1}°/s, Z: {actualRotationSpeedZ:F1}°/s");
    }
    
    /// <summary>
    /// Set rotation speed ranges
    /// </summary>
    public void SetRotationSpeedRanges(float minX, float maxX, float minY, float maxY, float minZ, float maxZ)
    {
        // All six bounds are replaced before the re-pick so that every axis draws from its new
        // range.
        minRotationSpeedX = minX;
        maxRotationSpeedX = maxX;
        minRotationSpeedY = minY;
        maxRotationSpeedY = maxY;
        minRotationSpeedZ = minZ;
        maxRotationSpeedZ = maxZ;
        
        // Immediately apply new ranges
        RandomizeRotationSpeeds();
        
        Debug.Log($"[RotationController] Set rotation ranges - X: [{minX}, {maxX}], Y: [{minY}, {maxY}], Z: [{minZ}, {maxZ}]");
    }
    
    /// <summary>
    /// Set individual axis rotation ranges
    /// </summary>
    public void SetRotationSpeedRangeX(float min, float max)
    {
        minRotationSpeedX = min;
        maxRotationSpeedX = max;
        // Only X gets a new speed; the other axes keep their current values. The Y and Z setters
        // below work the same way for their own axis.
        actualRotationSpeedX = Random.Range(min, max);
        Debug.Log($"[RotationController] Set X rotation range: [{min}, {max}], new speed: {actualRotationSpeedX:F1}°/s");
    }
    
    public void SetRotationSpeedRangeY(float min, float max)
    {
        minRotationSpeedY = min;
        maxRotationSpeedY = max;
        actualRotationSpeedY = Random.Range(min, max);
        Debug.Log($"[RotationController] Set Y rotation range: [{min}, {max}], new speed: {actualRotationSpeedY:F1}°/s");
    }
    
    public void SetRotationSpeedRangeZ(float min, float max)
    {
        minRotationSpeedZ = min;
        maxRotationSpeedZ = max;
        actualRotationSpeedZ = Random.Range(min, max);
        Debug.Log($"[RotationController] Set Z rotation range: [{min}, {max}], new speed: {actualRotationSpeedZ:F1}°/s");
    }
    
    /// <summary>
    /// Immediately randomize rotation speeds
    /// </summary>
    public void RandomizeNow()
    {
        RandomizeRotationSpeeds();
    }
    
    /// <summary>
    /// Enable or disable rotation
    /// </summary>
    public void SetRotationEnabled(bool enabled)
    {
        enableRotation = enabled;
        Debug.Log($"[RotationController] Rotation {(enabled ? "enabled" : "disabled")} on {gameObject.name}");
    }
    
    /// <summary>
    /// Stop rotation and reset speeds to zero
    /// </summary>
    public void StopRotation()
    {
        // The ranges are zeroed as well as the speeds, so later timed or manual re-picks keep
        // producing zero. The enable flag is left unchanged.
        minRotationSpeedX = maxRotationSpeedX = 0f;
        minRotationSpeedY = maxRotationSpeedY = 0f;
        minRotationSpeedZ = maxRotationSpeedZ = 0f;
        
        actualRotationSpeedX = 0f;
        actualRotationSpeedY = 0f;
        actualRotationSpeedZ = 0f;
        
        // Clearing both vectors stops the object on this frame, even when smoothing would
        // otherwise ease it down.
        currentRotationSpeed = Vector3.zero;
        targetRotationSpeed = Vector3.zero;
        
        Debug.Log($"[RotationController] Stopped all rotation on {gameObject.name}");
    }
    
    /// <summary>
    /// Reset rotation to identity
    /// </summary>
    public void ResetRotation()
    {
        // Uses the same space setting as the spin, so in local space the object lines up with its
        // parent rather than with the world.
        if (useLocalSpace)
        {
            transform.localRotation = Quaternion.identity;
        }
        else
        {
            transform.rotation = Quaternion.identity;
        }
        
        Debug.Log($"[RotationController] Reset rotation on {gameObject.name}");
    }
    
    /// <summary>
    /// Get current rotation speed values
    /// </summary>
    public Vector3 GetCurrentRotationSpeed()
    {
        return currentRotationSpeed;
    }
    
    /// <summary>
    /// Set speed multiplier
    /// </summary>
    public void SetSpeedMultiplier(float multiplier)
    {
        // Clamped to the same 0.1 to 5 range as the Inspector slider, so 7 becomes 5 and 0 becomes
        // 0.1.
        speedMultiplier = Mathf.Clamp(multiplier, 0.1f, 5f);
        Debug.Log($"[RotationController] Set speed multiplier to {speedMultiplier} on {gameObject.name}");
    }
    
    /// <summary>
    /// Gizmos for visualizing rotation axes in Scene view
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (!enableRotation) return;
        
        // Draw rotation axes
        Gizmos.color = Color.red;
        // Draws a 2-unit ray along the object's own right axis when any X value is nonzero, even
        // if the object is not spinning about X yet. The Y and Z checks below use the up and
        // forward axes.
        if (actualRotationSpeedX != 0 || minRotationSpeedX != 0 || maxRotationSpeedX != 0)
        {
            Gizmos.DrawRay(transform.position, transform.right * 2f);
        }
        
        Gizmos.color = Color.green;
        if (actualRotationSpeedY != 0 || minRotationSpeedY != 0 || maxRotationSpeedY != 0)
        {
            Gizmos.DrawRay(transform.position, transform.up * 2f);
        }
        
        Gizmos.color = Color.blue;
        if (actualRotationSpeedZ != 0 || minRotationSpeedZ != 0 || maxRotationSpeedZ != 0)
        {
            Gizmos.DrawRay(transform.position, transform.forward * 2f);
        }
    }
}
