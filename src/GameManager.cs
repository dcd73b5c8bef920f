using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    [Header("Game State Management")]
    [Tooltip("Current state of the game")]
    public GameState currentState = GameState.Menu;
    
    [Header("UI Panels")]
    [Tooltip("Main menu panel containing start button and title")]
    public GameObject menuPanel;
    
    [Tooltip("Gameplay UI panel containing score and pause button")]
    public GameObject gameplayPanel;
    
    [Tooltip("Game over panel containing final score and restart button")]
    public GameObject gameOverPanel;
    
    [Header("UI Elements")]
    [Tooltip("Text component displaying current score during gameplay")]
    public Text scoreText;
    
    [Tooltip("Text component displaying final score on game over screen")]
    public Text finalScoreText;
    
    [Tooltip("Text component displaying best score on game over screen")]
    public Text bestScoreText;
    
    [Tooltip("Button to start the game from menu")]
    public Button startButton;
    
    [Tooltip("Button to restart the game from game over screen")]
    public Button restartButton;
    
    [Tooltip("Button to pause/resume the game")]
    public Button pauseButton;
    
    [Tooltip("Button to return to main menu")]
    public Button menuButton;
    
    [Header("Game Settings")]
    [Tooltip("Normal time scale during gameplay")]
    [Range(0.5f, 2f)]
    public float normalTimeScale = 1f;
    
    [Tooltip("Time scale when game is paused")]
    [Range(0f, 1f)]
    public float pausedTimeScale = 0f;
    
    [Tooltip("Points awarded for passing through obstacles")]
    public int pointsPerObstacle = 1;
    
    [Tooltip("Default player name for leaderboard entries")]
    public string defaultPlayerName = "Player";
    
    [Header("Audio")]
    [Tooltip("Audio source for playing game sounds")]
    public AudioSource audioSource;
    
    [Tooltip("Sound played when scoring points")]
    public AudioClip scoreSound;
    
    [Tooltip("Sound played when game over occurs")]
    public AudioClip gameOverSound;
    
    [Tooltip("Sound played when starting the game")]
    public AudioClip startSound;
    
    // Game state management
    private int currentScore = 0;
    private int bestScore = 0;
    private bool isPaused = false;
    private bool isGameActive = false;
    
    // Component references
    private PlayerController playerController;
    private ObstacleSpawner obstacleSpawner;
    private GroundController groundController;
    private OnlineLeaderboardManager onlineLeaderboardManager;
    private LeaderboardUI leaderboardUI;
    
    public static GameManager Instance { get; private set; }
    
    void Awake()
    {
        // Singleton pattern
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return; // Exit early if this is a duplicate
        }
        
        // Load best score
        bestScore = PlayerPrefs.GetInt("BestScore", 0);
        
        // Get component references
        playerController = FindObjectOfType<PlayerController>();
        obstacleSpawner = FindObjectOfType<ObstacleSpawner>();
        groundController = FindObjectOfType<GroundController>();
        onlineLeaderboardManager = FindObjectOfType<OnlineLeaderboardManager>();
        leaderboardUI = FindObjectOfType<LeaderboardUI>();
        
        Debug.Log($"GameManager initialized. Best Score: {bestScore}");
    }
    
    void Start()
    {
        // Set up button listeners
        SetupButtonListeners();
        
        // Initialize game state
        SetGameState(GameState.Menu);
        
        // Update UI
        UpdateUI();
        
        Debug.Log("GameManager started in Menu state");
    }
    
    void Update()
    {
        HandleInput();
    }
    
    public void SetGameState(GameState newState)
    {
        GameState previousState = currentState;
        currentState = newState;
        
        Debug.Log($"Game state changed from {previousState} to {newState}");
        
        switch (newState)
        {
            case GameState.Menu:
                HandleMenuState();
                break;
                
            case GameState.Playing:
                HandlePlayingState();
                break;
                
            case GameState.Paused:
                HandlePausedState();
                break;
                
            case GameState.GameOver:
                HandleGameOverState();
                break;
        }
        
        UpdateUI();
    }
    
    private void HandleMenuState()
    {
        Time.timeScale = normalTimeScale;
        isGameActive = false;
        isPaused = false;
        
        // Reset player position
        if (playerController != null)
        {
            playerController.ResetPlayer();
        }
        
        // Stop obstacle spawning and clear existing obstacles
        if (obstacleSpawner != null)
        {
            obstacleSpawner.StopSpawning();
            obstacleSpawner.ClearAllObstacles(); // Ensure all obstacles and triggers are cleared
            Debug.Log("[GameManager] Obstacles and triggers cleared on menu.");
        }
        
        // Reset ground position
        if (groundController != null)
        {
            groundController.ResetGround();
            Debug.Log("[GameManager] Ground reset to initial position.");
        }
    }
    
    private void HandlePlayingState()
    {
        bool resuming = isPaused;
        Time.timeScale = normalTimeScale;
        isGameActive = true;
        isPaused = false;
        
        // Resuming from pause only restores time; the start logic below ran when the run began
        if (resuming)
            return;
        
        // Start player movement and controls
        if (playerController != null)
        {
            playerController.StartGame();
        }
        
        // Start obstacle spawning
        if (obstacleSpawner != null)
        {
            obstacleSpawner.StartSpawning();
        }
        
        // Start ground movement
        if (groundController != null)
        {
            groundController.StartGame();
        }
        
        // Play start sound
        PlaySound(startSound);
    }
    
    private void HandlePausedState()
    {
        Time.timeScale = pausedTimeScale;
        isPaused = true;
    }
    
    private void HandleGameOverState()
    {
        Time.timeScale = normalTimeScale;
        isGameActive = false;
        isPaused = false;
        
        // Stop obstacle spawning (but keep existing obstacles visible in background)
        if (obstacleSpawner != null)
        {
            obstacleSpawner.StopSpawning();
        }
        
        // Stop ground movement
        if (groundController != null)
        {
            groundController.StopGroundMovement();
        }
        
        // Update best score
        if (currentScore > bestScore)
        {
            bestScore = currentScore;
            PlayerPrefs.SetInt("BestScore", bestScore);
            PlayerPrefs.Save();
            Debug.Log($"New best score: {bestScore}");
        }
        
        // Check if score qualifies for leaderboard
        if (leaderboardUI != null)
        {
            if (leaderboardUI.CheckForHighScore(currentScore))
            {
                // Leaderboard UI will handle showing name entry and leaderboard
                Debug.Log($"Score {currentScore} qualifies for leaderboard - showing name entry");
            }
            else
            {
                Debug.Log($"Score {currentScore} does not qualify for leaderboard");
            }
        }
        else if (onlineLeaderboardManager != null)
        {
            // Fallback to old system for direct score submission
            onlineLeaderboardManager.SubmitScore(defaultPlayerName, currentScore, Time.time);
            Debug.Log($"Score {currentScore} submitted to online leaderboard");
        }
        
        // Play game over sound
        PlaySound(gameOverSound);
    }
    
    public void AddScore(int points = -1)
    {
        if (!isGameActive)
            return;
            
        // Use custom points if provided, otherwise use default
        if (points == -1)
        {
            points = pointsPerObstacle;
        }
        
        currentScore += points;
        UpdateScoreDisplay();
        PlaySound(scoreSound);
        
        Debug.Log($"Score increased by {points}. Current score: {currentScore}");
    }
    
    public void ResetScore()
    {
        currentScore = 0;
        UpdateScoreDisplay();
        Debug.Log("Score reset to 0");
    }
    
    private void UpdateScoreDisplay()
    {
        if (scoreText != null)
        {
            scoreText.text = currentScore.ToString();
        }
    }
    
    private void SetupButtonListeners()
    {
        if (startButton != null)
            startButton.onClick.AddListener(StartGame);
            
        if (restartButton != null)
            restartButton.onClick.AddListener(RestartGame);
            
        if (pauseButton != null)
            pauseButton.onClick.AddListener(TogglePause);
            
        if (menuButton != null)
            menuButton.onClick.AddListener(ReturnToMenu);
            
        Debug.Log("Button listeners set up");
    }
    
    private void UpdateUI()
    {
        // Update panel visibility
        if (menuPanel != null)
            menuPanel.SetActive(currentState == GameState.Menu);
            
        if (gameplayPanel != null)
            gameplayPanel.SetActive(currentState == GameState.Playing || currentState == GameState.Paused);
            
        if (gameOverPanel != null)
            gameOverPanel.SetActive(currentState == GameState.GameOver);
        
        // Update score displays
        UpdateScoreDisplay();
        
        if (finalScoreText != null)
            finalScoreText.text = "Score: " + currentScore.ToString();
            
        if (bestScoreText != null)
            bestScoreText.text = "Best: " + bestScore.ToString();
        
        // Update pause button text
        if (pauseButton != null && pauseButton.GetComponentInChildren<Text>() != null)
        {
            Text pauseButtonText = pauseButton.GetComponentInChildren<Text>();
            pauseButtonText.text = isPaused ? "Resume" : "Pause";
        }
    }
    
    public void StartGame()
    {
        ResetScore();
        SetGameState(GameState.Playing);
        Debug.Log("Game started");
    }
    
    public void RestartGame()
    {
        Debug.Log("[GameManager] RestartGame called: resetting player, obstacles, and state.");
        
        // Reset player immediately
        if (playerController != null)
        {
            playerController.ResetPlayer();
            Debug.Log("[GameManager] Player reset.");
        }
        
        // Clear obstacles immediately
        if (obstacleSpawner != null)
        {
            obstacleSpawner.ClearAllObstacles();
            Debug.Log("[GameManager] Obstacles and triggers cleared.");
        }
        
        // Reset ground position immediately
        if (groundController != null)
        {
            groundController.ResetGround();
            Debug.Log("[GameManager] Ground reset for restart.");
        }
        
        ResetScore();
        SetGameState(GameState.Playing);
        Debug.Log("[GameManager] Game restarted and set to Playing state.");
    }
    
    public void GameOver()
    {
        if (currentState != GameState.Playing)
            return;
            
        SetGameState(GameState.GameOver);
        Debug.Log("Game over. Final score: " + currentScore);
    }
    
    public void TogglePause()
    {
        if (currentState == GameState.Playing)
        {
            SetGameState(GameState.Paused);
        }
        else if (currentState == GameState.Paused)
        {
            SetGameState(GameState.Playing);
        }
    }
    
    public void ReturnToMenu()
    {
        SetGameState(GameState.Menu);
        Debug.Log("Returned to menu");
    }
    
    public void QuitGame()
    {
        Debug.Log("Quitting game");
        #if UNITY_EDITOR
            UnityEditor.EditorApplication.isPlaying = false;
        #else
            Application.Quit();
        #endif
    }
    
    private void HandleInput()
    {
        // Don't allow input during name entry
        if (leaderboardUI != null && leaderboardUI.IsNameEntryVisible())
            return;

        // ESC key for pause/resume
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (currentState == GameState.Playing)
            {
                TogglePause();
            }
            else if (currentState == GameState.Paused)
            {
                ReturnToMenu();
            }
        }
        
        // Space for start/restart
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (currentState == GameState.Menu)
            {
                StartGame();
            }
            else if (currentState == GameState.GameOver)
            {
                RestartGame();
            }
        }
        
        // R key for restart
        if (Input.GetKeyDown(KeyCode.R))
        {
            if (currentState == GameState.GameOver)
            {
                RestartGame();
            }
        }
    }
    
    private void PlaySound(AudioClip clip)
    {
        if (audioSource != null && clip != null)
        {
            audioSource.PlayOneShot(clip);
        }
    }
    
    // Public getter methods
    public int GetCurrentScore()
    {
        return currentScore;
    }
    
    public int GetBestScore()
    {
        return bestScore;
    }
    
    public bool IsGameActive()
    {
        return isGameActive;
    }
    
    public bool IsGamePaused()
    {
        return isPaused;
    }
    
    // Leaderboard methods
    public void ShowLeaderboard()
    {
        if (leaderboardUI != null)
        {
            leaderboardUI.ShowLeaderboard();
        }
        else
        {
            Debug.LogWarning("LeaderboardUI not found!");
        }
    }
    
    public void HideLeaderboard()
    {
        if (leaderboardUI != null)
        {
            leaderboardUI.HideLeaderboard();
        }
    }
    
    public int GetLeaderboardHighScore()
    {
        if (onlineLeaderboardManager != null)
        {
            var leaderboard = onlineLeaderboardManager.GetLeaderboard();
            if (leaderboard.Count > 0)
            {
                return leaderboard[0].score;
            }
        }
        return bestScore; // Fallback to local best score
    }
    
    public bool DoesScoreQualifyForLeaderboard(int score)
    {
        if (onlineLeaderboardManager != null)
        {
            return onlineLeaderboardManager.DoesScoreQualify(score);
        }
        return score > bestScore;
    }
    
    public enum GameState
    {
        Menu,
        Playing,
        Paused,
        GameOver
    }
}
