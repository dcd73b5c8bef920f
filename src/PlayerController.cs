using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Collider2D))]
public class PlayerController : MonoBehaviour
{
    [Header("Movement Settings")]
    [Tooltip("Force applied upward when player taps/clicks")]
    [Range(1f, 20f)]
    public float jumpForce = 8f;
    
    [Tooltip("Maximum upward velocity the player can achieve")]
    [Range(5f, 15f)]
    public float maxUpwardVelocity = 10f;
    
    [Tooltip("Gravity scale applied to the rigidbody")]
    [Range(1f, 5f)]
    public float gravityScale = 2.5f;
    
    [Header("Horizontal Movement")]
    [Tooltip("Speed of horizontal movement when pressing left/right")]
    [Range(1f, 15f)]
    public float horizontalSpeed = 5f;
    
    [Tooltip("Maximum horizontal velocity the player can achieve")]
    [Range(3f, 20f)]
    public float maxHorizontalVelocity = 8f;
    
    [Tooltip("Horizontal movement smoothing/damping factor")]
    [Range(0.1f, 1f)]
    public float horizontalDamping = 0.8f;
    
    [Tooltip("Left boundary offset from camera edge (world units)")]
    [Range(0f, 3f)]
    public float leftBoundaryOffset = 1f;
    
    [Tooltip("Right boundary offset from camera edge (world units)")]
    [Range(0f, 3f)]
    public float rightBoundaryOffset = 1f;
    
    [Header("Rotation Settings")]
    [Tooltip("Enable rotation based on velocity")]
    public bool enableRotation = true;
    
    [Tooltip("Maximum rotation angle in degrees")]
    [Range(0f, 90f)]
    public float maxRotationAngle = 30f;
    
    [Tooltip("Speed of rotation interpolation")]
    [Range(1f, 10f)]
    public float rotationSpeed = 5f;
    
    [Header("Animation")]
    [Tooltip("Animator component for player animations")]
    public Animator playerAnimator;
    
    [Tooltip("Animation trigger name for flap animation")]
    public string flapAnimationTrigger = "Flap";
    
    [Header("Audio")]
    [Tooltip("Audio source for player sounds")]
    public AudioSource audioSource;
    
    [Tooltip("Sound played when player jumps/flaps")]
    public AudioClip flapSound;
    
    [Tooltip("Sound played when player hits obstacle")]
    public AudioClip hitSound;
    
    [Header("Boundaries")]
    [Tooltip("Y position where player dies if they fall below")]
    public float deathBoundaryY = -10f;
    
    [Tooltip("Y position where player dies if they fly above")]
    public float upperBoundaryY = 10f;
    
    [Header("Effects")]
    [Tooltip("Particle system for flap effect")]
    public ParticleSystem flapEffect;
    
    [Tooltip("Particle system for death effect")]
    public ParticleSystem deathEffect;
    
    // Component references
    private Rigidbody2D rb;
    private Collider2D playerCollider;
    private SpriteRenderer spriteRenderer;
    
    // State variables
    private bool isGameActive = false;
    private bool isDead = false;
    private bool inputEnabled = true;
    private Vector3 startPosition;
    private Quaternion startRotation;
    
    // Horizontal movement variables
    private float horizontalInput = 0f;
    private Camera mainCamera;
    
    private void Awake()
    {
        // Get component references
        rb = GetComponent<Rigidbody2D>();
        playerCollider = GetComponent<Collider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        
        // Get main camera reference
        mainCamera = Camera.main;
        if (mainCamera == null)
        {
            mainCamera = FindObjectOfType<Camera>();
        }
        
        // Store initial position and rotation
        startPosition = transform.position;
        startRotation = transform.rotation;
        
        // Set physics properties
        rb.gravityScale = gravityScale;
        
        Debug.Log("PlayerController initialized");
    }
    
    private void Start()
    {
        // Reset player to starting state
        ResetPlayer();
    }
    
    private void Update()
    {
        if (!isGameActive || isDead)
            return;
            
        // Handle input
        HandleInput();
        
        // Check boundaries
        CheckBoundaries();
        
        // Update rotation based on velocity
        UpdateRotation();
    }
    
    private void FixedUpdate()
    {
        if (!isGameActive || isDead)
            return;
            
        // Apply horizontal movement
        if (horizontalInput != 0)
        {
            float targetVelocityX = horizontalInput * horizontalSpeed;
            // Lerp with the damping factor as t moves this share of the gap each physics step; at
            // 0.8, from 0 toward 5, the velocity becomes 4.0 in the first step.
            float newVelocityX = Mathf.Lerp(rb.velocity.x, targetVelocityX, horizontalDamping);
            
            // Clamp horizontal velocity
            newVelocityX = Mathf.Clamp(newVelocityX, -maxHorizontalVelocity, maxHorizontalVelocity);
            
            // Apply horizontal movement
            rb.velocity = new Vector2(newVelocityX, rb.velocity.y);
        }
        else
        {
            // Apply horizontal damping when no input (slow down gradually)
            float dampedVelocityX = rb.velocity.x * (1f - horizontalDamping * 0.5f);
            rb.velocity = new Vector2(dampedVelocityX, rb.velocity.y);
        }
        
        // Apply vertical velocity limits
        if (rb.velocity.y > maxUpwardVelocity)
        {
            rb.velocity = new Vector2(rb.velocity.x, maxUpwardVelocity);
        }
    }
    
    private void HandleInput()
    {
        if (!inputEnabled)
            return;
        
        bool jumpPressed = false;
        
        // Check for mouse click (desktop)
        if (Input.GetMouseButtonDown(0))
        {
            jumpPressed = true;
        }
        
        // Check for space key (desktop)
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.UpArrow))
        {
            jumpPressed = true;
        }
        
        // Check for horizontal movement input
        horizontalInput = 0f;
        if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
        {
            horizontalInput = -1f;
        }
        else if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
        {
            horizontalInput = 1f;
        }
        
        // Check for touch input (mobile)
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                jumpPressed = true;
            }
        }
        
        // Apply jump if any input detected
        if (jumpPressed)
        {
            Jump();
        }
    }
    
    /// <summary>
    /// Make the player jump/flap upward
    /// </summary>
    public void Jump()
    {
        if (!isGameActive || isDead || !inputEnabled)
            return;
            
        // Apply upward force
        rb.velocity = new Vector2(rb.velocity.x, jumpForce);
        
        // Play animation
        if (playerAnimator != null)
        {
            playerAnimator.SetTrigger(flapAnimationTrigger);
        }
        
        // Play sound
        PlaySound(flapSound);
        
        // Play flap effect
        if (flapEffect != null)
        {
            flapEffect.Play();
        }
        
        Debug.Log("Player jumped with force: " + jumpForce);
    }
    
    private void UpdateRotation()
    {
        if (!enableRotation)
            return;
            
        // Calculate rotation based on vertical velocity
        float targetRotation = 0f;
        
        if (rb.velocity.y > 0)
        {
            // Going up - rotate up
            targetRotation = Mathf.Lerp(0, maxRotationAngle, rb.velocity.y / maxUpwardVelocity);
        }
        else
        {
            // Going down - rotate down
            targetRotation = Mathf.Lerp(0, -maxRotationAngle, Mathf.Abs(rb.velocity.y) / 10f);
        }
        
        // Apply rotation
        Quaternion targetQuaternion = Quaternion.Euler(0, 0, targetRotation);
        // The t value rotationSpeed * deltaTime gives a frame-rate dependent ease toward the
        // target; values above 1 are clamped by Lerp, which snaps straight to it.
        transform.rotation = Quaternion.Lerp(transform.rotation, targetQuaternion, rotationSpeed * Time.deltaTime);
    }
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (isDead)
            return;
            
        // Check if passed through score trigger
        if (other.CompareTag("ScoreTrigger"))
        {
            // Add score
            if (GameManager.Instance != null)
            {
                // -1 tells AddScore to award GameManager's pointsPerObstacle.
                GameManager.Instance.AddScore(-1);
            }
            
            Debug.Log("Player scored a point");
            
            // Deactivate the score trigger completely
            GameObject triggerObj = other.gameObject;
            // The spawner is looked up on every score, which is a scene-wide search; when none
            // exists the trigger is simply deactivated.
            ObstacleSpawner spawner = FindObjectOfType<ObstacleSpawner>();
            if (spawner != null)
            {
                // The trigger is disabled right after scoring so overlapping or repeated enter
                // events cannot score the same gap twice.
                spawner.DeactivateScoreTrigger(triggerObj);
            }
            else
            {
                // Fallback: just remove the trigger
                triggerObj.SetActive(false);
            }
            
            Debug.Log("Score trigger deactivated to prevent multiple scoring");
        }
        
        // Check if hit obstacle
        if (other.CompareTag("Obstacle"))
        {
            Die();
        }
    }
    
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (isDead)
            return;
            
        // Check if hit obstacle or ground
        if (collision.gameObject.CompareTag("Obstacle") || collision.gameObject.CompareTag("Ground"))
        {
            Die();
        }
    }
    
    private void CheckBoundaries()
    {
        Vector3 currentPosition = transform.position;
        
        // Check vertical boundaries
        if (currentPosition.y < deathBoundaryY)
        {
            Die();
            return;
        }
        
        if (currentPosition.y > upperBoundaryY)
        {
            Die();
            return;
        }
        
        // Check horizontal boundaries
        if (mainCamera != null)
        {
            // Calculate screen boundaries in world coordinates
            float screenHeight = 2f * mainCamera.orthographicSize;
            float screenWidth = screenHeight * mainCamera.aspect;
            
            // Get camera position
            Vector3 cameraPos = mainCamera.transform.position;
            
            // Calculate left and right boundaries
            float leftBoundary = cameraPos.x - (screenWidth / 2f) + leftBoundaryOffset;
            float rightBoundary = cameraPos.x + (screenWidth / 2f) - rightBoundaryOffset;
            
            // Clamp player position to stay within boundaries
            if (currentPosition.x < leftBoundary)
            {
                // Setting transform.position directly moves the body outside the physics step; the
                // velocity is also zeroed so the next FixedUpdate does not push it back out.
                transform.position = new Vector3(leftBoundary, currentPosition.y, currentPosition.z);
                // Stop horizontal movement when hitting boundary
                rb.velocity = new Vector2(0, rb.velocity.y);
                Debug.Log("Player hit left boundary");
            }
            else if (currentPosition.x > rightBoundary)
            {
                transform.position = new Vector3(rightBoundary, currentPosition.y, currentPosition.z);
                // Stop horizontal movement when hitting boundary
                rb.velocity = new Vector2(0, rb.velocity.y);
                Debug.Log("Player hit right boundary");
            }
        }
    }
    
    /// <summary>
    /// Start the game for this player
    /// </summary>
    public void StartGame()
    {
        isGameActive = true;
        isDead = false;
        inputEnabled = true;
        
        // Enable physics
        rb.isKinematic = false;
        
        // Enable collider
        playerCollider.enabled = true;
        
        Debug.Log("Player game started");
    }
    
    /// <summary>
    /// Reset player to starting position and state
    /// </summary>
    public void ResetPlayer()
    {
        // Reset position and rotation
        transform.position = startPosition;
        transform.rotation = startRotation;
        
        // Reset physics
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0f;
        // The body stays kinematic until StartGame, so gravity cannot move the player while
        // waiting on a menu.
        rb.isKinematic = true; // Keep kinematic until game starts
        
        // Reset state
        isGameActive = false;
        isDead = false;
        // Input stays off after a reset, and only StartGame or SetInputEnabled turns it back on.
        inputEnabled = false;
        
        // Reset input state
        horizontalInput = 0f;
        
        // Reset visuals
        playerCollider.enabled = true;
        if (spriteRenderer != null)
        {
            spriteRenderer.enabled = true;
        }
        
        Debug.Log("Player reset to starting position");
    }
    
    private void Die()
    {
        // Several collisions, triggers or boundary checks can arrive in the same frame, so this
        // guard keeps GameOver from being called more than once.
        if (isDead)
            return;
            
        isDead = true;
        inputEnabled = false;
        
        // Play death sound
        PlaySound(hitSound);
        
        // Play death effect
        if (deathEffect != null)
        {
            deathEffect.Play();
        }
        
        // Notify game manager
        if (GameManager.Instance != null)
        {
            GameManager.Instance.GameOver();
        }
        
        Debug.Log("Player died");
        
        // Start death sequence
        StartCoroutine(DeathSequence());
    }
    
    private IEnumerator DeathSequence()
    {
        // Stop movement
        rb.velocity = Vector2.zero;
        rb.isKinematic = true;
        
        // Flash effect (optional)
        if (spriteRenderer != null)
        {
            // Three blink cycles of 0.1 s off and 0.1 s on take about 0.6 s; the collider is
            // disabled only after they finish.
            for (int i = 0; i < 3; i++)
            {
                spriteRenderer.enabled = false;
                yield return new WaitForSeconds(0.1f);
                spriteRenderer.enabled = true;
                yield return new WaitForSeconds(0.1f);
            }
        }
        
        // Disable collider to prevent further collisions
        playerCollider.enabled = false;
    }
    
    private void PlaySound(AudioClip clip)
    {
        if (audioSource != null && clip != null)
        {
            audioSource.PlayOneShot(clip);
        }
    }
    
    /// <summary>
    /// Get player alive status
    /// </summary>
    public bool IsAlive()
    {
        return !isDead;
    }
    
    /// <summary>
    /// Get player game active status
    /// </summary>
    public bool IsGameActive()
    {
        return isGameActive;
    }
    
    /// <summary>
    /// Get current player velocity
    /// </summary>
    public Vector2 GetVelocity()
    {
        return rb.velocity;
    }
    
    /// <summary>
    /// Enable or disable input (useful for UI overlays)
    /// </summary>
    public void SetInputEnabled(bool enabled)
    {
        inputEnabled = enabled;
        Debug.Log($"Player input {(enabled ? "enabled" : "disabled")}");
    }
    
    /// <summary>
    /// Set jump force (useful for power-ups or difficulty scaling)
    /// </summary>
    public void SetJumpForce(float force)
    {
        // The clamp matches the inspector range of jumpForce, so values set from code cannot go
        // outside what the editor allows.
        jumpForce = Mathf.Clamp(force, 1f, 20f);
        Debug.Log("Jump force set to: " + jumpForce);
    }
}
