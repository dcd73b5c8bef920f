using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Screen for the online table. Although a local LeaderboardManager exists, every call here goes to
/// OnlineLeaderboardManager.
/// </summary>
public class LeaderboardUI : MonoBehaviour
{
    [Header("UI Panels")]
    [Tooltip("Main leaderboard panel that contains all leaderboard UI elements")]
    public GameObject leaderboardPanel;
    
    [Tooltip("Panel for entering player name when achieving a high score")]
    public GameObject nameEntryPanel;
    
    [Header("Leaderboard Display")]
    [Tooltip("Parent object where leaderboard entry UI elements will be created")]
    public Transform leaderboardContent;
    
    [Tooltip("Prefab for individual leaderboard entry UI elements")]
    public GameObject leaderboardEntryPrefab;
    
    [Tooltip("Text component showing leaderboard title")]
    public Text leaderboardTitle;
    
    [Header("Name Entry")]
    [Tooltip("Input field for entering player name")]
    public InputField playerNameInput;
    
    [Tooltip("Button to submit the player name")]
    public Button submitNameButton;
    
    [Tooltip("Button to skip name entry and use default")]
    public Button skipNameButton;
    
    [Tooltip("Text showing the score achieved")]
    public Text achievedScoreText;
    
    [Header("Navigation Buttons")]
    [Tooltip("Button to show the leaderboard")]
    public Button showLeaderboardButton;
    
    [Tooltip("Button to close the leaderboard")]
    public Button closeLeaderboardButton;
    
    [Tooltip("Button to clear all leaderboard entries")]
    public Button clearLeaderboardButton;
    
    [Header("Entry Display Settings")]
    [Tooltip("Color for the current player's entry")]
    public Color playerEntryColor = Color.yellow;
    
    [Tooltip("Color for other entries")]
    public Color defaultEntryColor = Color.white;
    
    [Tooltip("Color for the top score entry")]
    public Color topScoreColor = Color.yellow;
    
    private List<GameObject> currentEntryObjects = new List<GameObject>();
    private int pendingScore = 0;
    private bool isShowingNameEntry = false;
    
    private void Start()
    {
        SetupButtonListeners();
        
        // Connect to online leaderboard events
        if (OnlineLeaderboardManager.Instance != null)
        {
            // Subscribed only if the manager exists at Start. A manager created later never
            // triggers automatic refreshes.
            OnlineLeaderboardManager.Instance.OnLeaderboardUpdated += UpdateLeaderboardDisplay;
        }
        
        // Hide panels initially
        if (leaderboardPanel != null)
        {
            leaderboardPanel.SetActive(false);
        }
        
        if (nameEntryPanel != null)
        {
            nameEntryPanel.SetActive(false);
        }
        
        Debug.Log("LeaderboardUI initialized");
    }
    
    private void OnDestroy()
    {
        if (OnlineLeaderboardManager.Instance != null)
        {
            // Unsubscribes so that a destroyed UI is not called by a manager that outlives it.
            OnlineLeaderboardManager.Instance.OnLeaderboardUpdated -= UpdateLeaderboardDisplay;
        }
    }
    
    /// <summary>
    /// Setup button click listeners
    /// </summary>
    private void SetupButtonListeners()
    {
        if (showLeaderboardButton != null)
        {
            showLeaderboardButton.onClick.AddListener(ShowLeaderboard);
        }
        
        if (closeLeaderboardButton != null)
        {
            closeLeaderboardButton.onClick.AddListener(HideLeaderboard);
        }
        
        if (clearLeaderboardButton != null)
        {
            clearLeaderboardButton.onClick.AddListener(ConfirmClearLeaderboard);
        }
        
        if (submitNameButton != null)
        {
            submitNameButton.onClick.AddListener(SubmitPlayerName);
        }
        
        if (skipNameButton != null)
        {
            skipNameButton.onClick.AddListener(SkipNameEntry);
        }
        
        Debug.Log("Leaderboard UI button listeners set up");
    }
    
    /// <summary>
    /// Show the leaderboard panel
    /// </summary>
    public void ShowLeaderboard()
    {
        if (leaderboardPanel != null)
        {
            leaderboardPanel.SetActive(true);
            UpdateLeaderboardDisplay();
        }
        
        Debug.Log("Leaderboard panel shown");
    }
    
    /// <summary>
    /// Hide the leaderboard panel
    /// </summary>
    public void HideLeaderboard()
    {
        if (leaderboardPanel != null)
        {
            leaderboardPanel.SetActive(false);
        }
        
        Debug.Log("Leaderboard panel hidden");
    }
    
    /// <summary>
    /// Update the leaderboard display with current data
    /// </summary>
    public void UpdateLeaderboardDisplay()
    {
        // Either missing reference means nothing is drawn and old rows are left in place.
        if (OnlineLeaderboardManager.Instance == null || leaderboardContent == null)
        {
            return;
        }
        
        // Clear existing entries
        ClearLeaderboardEntries();
        
        // Get current leaderboard from online source
        List<OnlineLeaderboardManager.LeaderboardEntry> entries = OnlineLeaderboardManager.Instance.GetLeaderboard();
        
        // Create UI entries
        for (int i = 0; i < entries.Count; i++)
        {
            CreateLeaderboardEntryUI(entries[i], i + 1);
        }
        
        // Update title
        if (leaderboardTitle != null)
        {
            // Shows the number of rows received, not a fixed capacity.
            leaderboardTitle.text = $"Leaderboard (Top {entries.Count})";
        }
        
        Debug.Log($"Leaderboard display updated with {entries.Count} entries");
    }
    
    /// <summary>
    /// Update leaderboard display (called by event)
    /// </summary>
    private void UpdateLeaderboardDisplay(List<OnlineLeaderboardManager.LeaderboardEntry> entries)
    {
        // The event's list is ignored, and the manager is queried again, so both refresh paths
        // draw the same data.
        UpdateLeaderboardDisplay();
    }
    
    /// <summary>
    /// Create UI element for a leaderboard entry
    /// </summary>
    /// <param name="entry">Leaderboard entry data</param>
    /// <param name="rank">Rank position (1-based)</param>
    private void CreateLeaderboardEntryUI(OnlineLeaderboardManager.LeaderboardEntry entry, int rank)
    {
        if (leaderboardEntryPrefab == null || leaderboardContent == null)
        {
            return;
        }
        
        GameObject entryObj = Instantiate(leaderboardEntryPrefab, leaderboardContent);
        currentEntryObjects.Add(entryObj);
        
        // Get text components
        Text[] texts = entryObj.GetComponentsInChildren<Text>();
        
        // Only the first Text in the prefab is filled. Any further Text children keep their prefab
        // content.
        if (texts.Length >= 1)
        {
            // Single text component with all information
            string entryText = $"{rank}. {entry.playerName} - {entry.score} ({entry.date})";
            texts[0].text = entryText;
            
            // Color coding
            if (rank == 1)
            {
                texts[0].color = topScoreColor;
            }
            else
            {
                texts[0].color = defaultEntryColor;
            }
        }
        
        Debug.Log($"Created UI entry for rank {rank}: {entry.playerName} - {entry.score}");
    }
    
    /// <summary>
    /// Clear all leaderboard entry UI objects
    /// </summary>
    private void ClearLeaderboardEntries()
    {
        foreach (GameObject entryObj in currentEntryObjects)
        {
            if (entryObj != null)
            {
                // Destroy runs at the end of the frame, so the old rows stay visible until then
                // even though the list is cleared now.
                Destroy(entryObj);
            }
        }
        currentEntryObjects.Clear();
    }
    
    /// <summary>
    /// Show name entry panel for new high score
    /// </summary>
    /// <param name="score">Score achieved</param>
    public void ShowNameEntry(int score)
    {
        if (nameEntryPanel == null)
        {
            return;
        }
        
        // Holds the score until Submit or Skip, because the button callbacks take no parameters.
        pendingScore = score;
        isShowingNameEntry = true;
        
        nameEntryPanel.SetActive(true);
        
        // Update score display
        if (achievedScoreText != null)
        {
            achievedScoreText.text = $"New High Score: {score}!";
        }
        
        // Clear input field and focus
        if (playerNameInput != null)
        {
            playerNameInput.text = "";
            // Select and ActivateInputField together put the caret in the field so the player can
            // type without clicking.
            playerNameInput.Select();
            playerNameInput.ActivateInputField();
        }
        
        Debug.Log($"Name entry panel shown for score: {score}");
    }
    
    /// <summary>
    /// Hide name entry panel
    /// </summary>
    public void HideNameEntry()
    {
        if (nameEntryPanel != null)
        {
            nameEntryPanel.SetActive(false);
        }
        
        isShowingNameEntry = false;
        // Reset after every submit or skip, so a second click finds the isShowingNameEntry guard
        // false and cannot submit twice.
        pendingScore = 0;
        
        Debug.Log("Name entry panel hidden");
    }
    
    /// <summary>
    /// Submit the entered player name
    /// </summary>
    public void SubmitPlayerName()
    {
        // Guards against button events arriving after the panel has closed.
        if (!isShowingNameEntry || OnlineLeaderboardManager.Instance == null)
        {
            Debug.LogWarning("Cannot submit name: name entry not showing or OnlineLeaderboardManager missing");
            return;
        }
        
        // Used when the input is missing or contains only whitespace. Names are trimmed before
        // they are sent.
        string playerName = "Player";
        
        // Check what's actually in the input field
        if (playerNameInput != null && !string.IsNullOrEmpty(playerNameInput.text.Trim()))
        {
            playerName = playerNameInput.text.Trim();
            Debug.Log($"Player entered name: '{playerName}'");
        }
        else
        {
            Debug.Log($"No name entered, using default: '{playerName}'");
        }
        
        // Submit to online leaderboard
        OnlineLeaderboardManager.Instance.SubmitScore(playerName, pendingScore, Time.time);
        Debug.Log($"Score submitted to online leaderboard: {playerName} - {pendingScore}");
        
        HideNameEntry();
        // Refreshes at once. If the submission updates later, the OnLeaderboardUpdated
        // subscription redraws again.
        ShowLeaderboard(); // Show the updated leaderboard
    }
    
    /// <summary>
    /// Skip name entry and use default name
    /// </summary>
    public void SkipNameEntry()
    {
        if (!isShowingNameEntry || OnlineLeaderboardManager.Instance == null)
        {
            return;
        }
        
        // Submit to online leaderboard with default name
        OnlineLeaderboardManager.Instance.SubmitScore("Player", pendingScore, Time.time);
        Debug.Log($"Score submitted to online leaderboard with default name: {pendingScore}");
        
        HideNameEntry();
        ShowLeaderboard(); // Show the updated leaderboard
    }
    
    /// <summary>
    /// Clear the local leaderboard
    /// </summary>
    public void ConfirmClearLeaderboard()
    {
        if (OnlineLeaderboardManager.Instance != null)
        {
            // Clears immediately when the button is pressed, without asking for confirmation
            // despite the method name.
            OnlineLeaderboardManager.Instance.ClearLocalLeaderboard();
            Debug.Log("Local leaderboard cleared by user");
        }
    }
    
    /// <summary>
    /// Check if a score qualifies for leaderboard and show name entry if needed
    /// </summary>
    /// <param name="score">Score to check</param>
    /// <returns>True if name entry was shown</returns>
    public bool CheckForHighScore(int score)
    {
        if (OnlineLeaderboardManager.Instance == null)
        {
            return false;
        }
        
        // Whether a score qualifies is decided entirely by OnlineLeaderboardManager. This only
        // opens the entry panel.
        if (OnlineLeaderboardManager.Instance.DoesScoreQualify(score))
        {
            Debug.Log($"Score {score} qualifies for leaderboard - showing name entry");
            ShowNameEntry(score);
            return true;
        }
        else
        {
            Debug.Log($"Score {score} does not qualify for leaderboard - no name entry needed");
        }
        
        return false;
    }
    
    /// <summary>
    /// Check if leaderboard panel is currently visible
    /// </summary>
    /// <returns>True if leaderboard is showing</returns>
    public bool IsLeaderboardVisible()
    {
        // activeInHierarchy is also false when a parent is inactive, not just when this panel has
        // been hidden.
        return leaderboardPanel != null && leaderboardPanel.activeInHierarchy;
    }
    
    /// <summary>
    /// Check if name entry panel is currently visible
    /// </summary>
    /// <returns>True if name entry is showing</returns>
    public bool IsNameEntryVisible()
    {
        return nameEntryPanel != null && nameEntryPanel.activeInHierarchy;
    }
}
