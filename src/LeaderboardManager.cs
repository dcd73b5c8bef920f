using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Keeps a persistent singleton high-score table in PlayerPrefs, sorted by score, highest first,
/// and capped at maxLeaderboardEntries.
/// </summary>
public class LeaderboardManager : MonoBehaviour
{
    [System.Serializable]
    public class LeaderboardEntry
    {
        public string playerName;
        public int score;
        public string date;
        public float playTime;
        
        /// <summary>
        /// Constructor for creating a leaderboard entry with the current date
        /// </summary>
        /// <param name="name">Player name</param>
        /// <param name="playerScore">Score achieved</param>
        /// <param name="gameTime">Total time played</param>
        public LeaderboardEntry(string name, int playerScore, float gameTime)
        {
            playerName = name;
            score = playerScore;
            // The date is stored as preformatted text, so stored entries cannot be re-sorted or
            // compared by date.
            date = System.DateTime.Now.ToString("MM/dd/yyyy");
            playTime = gameTime;
        }
        
        /// <summary>
        /// Full constructor for stored data
        /// </summary>
        /// <param name="name">Player name</param>
        /// <param name="playerScore">Score achieved</param>
        /// <param name="entryDate">Date of achievement</param>
        /// <param name="gameTime">Total time played</param>
        public LeaderboardEntry(string name, int playerScore, string entryDate, float gameTime)
        {
            playerName = name;
            score = playerScore;
            date = entryDate;
            playTime = gameTime;
        }
    }
    
    // Singleton pattern
    public static LeaderboardManager Instance { get; private set; }
    
    // Leaderboard data
    private List<LeaderboardEntry> leaderboardEntries = new List<LeaderboardEntry>();
    
    [Header("Leaderboard Settings")]
    [Tooltip("Maximum number of scores to store in the leaderboard")]
    [Range(5, 50)]
    public int maxLeaderboardEntries = 10;
    
    [Tooltip("Player name for score entries (can be set dynamically)")]
    public string defaultPlayerName = "Player";
    
    [Header("PlayerPrefs Keys")]
    [Tooltip("Key prefix for storing leaderboard data in PlayerPrefs")]
    public string leaderboardKeyPrefix = "Leaderboard_";
    
    [Tooltip("Key for storing the number of leaderboard entries")]
    public string entryCountKey = "LeaderboardCount";
    
    public System.Action<List<LeaderboardEntry>> OnLeaderboardUpdated;
    
    private void Awake()
    {
        // Singleton setup
        if (Instance == null)
        {
            // The first instance survives scene loads. Later copies destroy themselves before
            // loading, so only one table ever reads or writes the prefs.
            Instance = this;
            DontDestroyOnLoad(gameObject);
            LoadLeaderboard();
            
            // Initialize with some default entries if empty
            if (leaderboardEntries.Count == 0)
            {
                // Sample entries are also added after the table is cleared and the game restarts,
                // because a saved count of zero looks the same as a first run.
                AddDefaultEntries();
            }
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        
        Debug.Log($"LeaderboardManager initialized with {leaderboardEntries.Count} entries");
    }
    
    /// <summary>
    /// Add a new score to the leaderboard
    /// </summary>
    /// <param name="playerName">Name of the player</param>
    /// <param name="score">Score achieved</param>
    /// <param name="playTime">Total time played (optional)</param>
    public bool AddScore(string playerName, int score, float playTime = 0f)
    {
        if (string.IsNullOrEmpty(playerName))
        {
            playerName = defaultPlayerName;
        }
        
        // Entries are compared by reference below, so each call creates a distinct object even for
        // identical name and score.
        LeaderboardEntry newEntry = new LeaderboardEntry(playerName, score, playTime);
        
        // Add the new entry
        leaderboardEntries.Add(newEntry);
        
        // Sort by score (highest first)
        leaderboardEntries = leaderboardEntries.OrderByDescending(entry => entry.score).ToList();
        
        // Trim to max entries
        if (leaderboardEntries.Count > maxLeaderboardEntries)
        {
            // Example: capacity 10 and 11 entries after the add remove one entry at index 10.
            leaderboardEntries.RemoveRange(maxLeaderboardEntries, leaderboardEntries.Count - maxLeaderboardEntries);
        }
        
        // Check if the new entry made it to the leaderboard
        bool scoreRecorded = leaderboardEntries.Contains(newEntry);
        
        if (scoreRecorded)
        {
            // Save to PlayerPrefs
            SaveLeaderboard();
            
            // Invoke event
            OnLeaderboardUpdated?.Invoke(leaderboardEntries);
            
            Debug.Log($"New score added to leaderboard: {playerName} - {score}");
            return scoreRecorded;
        }
        else
        {
            Debug.Log($"Score {score} did not qualify for leaderboard");
            return scoreRecorded;
        }
    }
    
    /// <summary>
    /// Add current game score to leaderboard
    /// </summary>
    /// <param name="playerName">Name of the player</param>
    public bool AddCurrentScore(string playerName = null)
    {
        if (GameManager.Instance == null)
        {
            return false;
        }
        
        int currentScore = GameManager.Instance.GetCurrentScore();
        // Time.time is the time since the application started, not the length of the current game.
        float currentTime = Time.time;
        
        return AddScore(playerName ?? defaultPlayerName, currentScore, currentTime);
    }
    
    /// <summary>
    /// Get the current leaderboard
    /// </summary>
    /// <returns>List of leaderboard entries</returns>
    public List<LeaderboardEntry> GetLeaderboard()
    {
        // Returns a copy so callers cannot reorder or trim the stored list. The entry objects
        // themselves are shared.
        return new List<LeaderboardEntry>(leaderboardEntries);
    }
    
    /// <summary>
    /// Get formatted leaderboard as strings
    /// </summary>
    /// <returns>Array of formatted leaderboard strings</returns>
    public string[] GetLeaderboardStrings()
    {
        string[] entries = new string[leaderboardEntries.Count];
        
        for (int i = 0; i < leaderboardEntries.Count; i++)
        {
            LeaderboardEntry entry = leaderboardEntries[i];
            entries[i] = $"{i + 1}. {entry.playerName} - {entry.score} ({entry.date})";
        }
        
        return entries;
    }
    
    /// <summary>
    /// Get the highest score
    /// </summary>
    /// <returns>Highest score in leaderboard, or 0 if empty</returns>
    public int GetHighestScore()
    {
        return leaderboardEntries.Count > 0 ? leaderboardEntries[0].score : 0;
    }
    
    /// <summary>
    /// Get the rank of a specific score
    /// </summary>
    /// <param name="score">Score to check rank for</param>
    /// <returns>Rank (1-based) or -1 if not found</returns>
    public int GetScoreRank(int score)
    {
        for (int i = 0; i < leaderboardEntries.Count; i++)
        {
            // Returns the first entry with this exact score. Tied scores share the best rank, and
            // a score not in the table gives -1.
            if (leaderboardEntries[i].score == score)
            {
                return i + 1;
            }
        }
        return -1;
    }
    
    /// <summary>
    /// Check if a score would qualify for the leaderboard
    /// </summary>
    /// <param name="score">Score to test</param>
    /// <returns>True if score would qualify</returns>
    public bool DoesScoreQualify(int score)
    {
        // Must agree with AddScore's tie handling: at capacity a score equal to the lowest does
        // not qualify.
        if (leaderboardEntries.Count < maxLeaderboardEntries)
        {
            return true; // Always qualifies if there's space
        }
        
        int minScore = leaderboardEntries[leaderboardEntries.Count - 1].score;
        return score > minScore;
    }
    
    /// <summary>
    /// Clear all leaderboard data
    /// </summary>
    public void ClearLeaderboard()
    {
        leaderboardEntries.Clear();
        // Only the count is written as 0. Old per-index keys stay in PlayerPrefs but are never
        // read, because loading stops at the count.
        SaveLeaderboard();
        OnLeaderboardUpdated?.Invoke(leaderboardEntries);
        Debug.Log("Leaderboard cleared");
    }
    
    /// <summary>
    /// Reset leaderboard to default entries (useful for testing)
    /// </summary>
    [ContextMenu("Reset to Default Leaderboard")]
    public void ResetToDefaultLeaderboard()
    {
        // ClearLeaderboard already fires the event with an empty list, so listeners see two
        // updates here.
        ClearLeaderboard();
        AddDefaultEntries();
        OnLeaderboardUpdated?.Invoke(leaderboardEntries);
        Debug.Log("Leaderboard reset to default entries");
    }
    
    /// <summary>
    /// Save leaderboard to PlayerPrefs
    /// </summary>
    private void SaveLeaderboard()
    {
        // Save entry count
        PlayerPrefs.SetInt(entryCountKey, leaderboardEntries.Count);
        
        // Save each entry
        for (int i = 0; i < leaderboardEntries.Count; i++)
        {
            LeaderboardEntry entry = leaderboardEntries[i];
            
            // Keys look like "Leaderboard_3_score". They depend on both prefix settings, and
            // changing either orphans the existing saved data.
            string keyBase = leaderboardKeyPrefix + i.ToString() + "_";
            PlayerPrefs.SetString(keyBase + "name", entry.playerName);
            PlayerPrefs.SetInt(keyBase + "score", entry.score);
            PlayerPrefs.SetString(keyBase + "date", entry.date);
            PlayerPrefs.SetFloat(keyBase + "playTime", entry.playTime);
        }
        
        // Writes to disk now instead of waiting for the application to quit.
        PlayerPrefs.Save();
        Debug.Log("Leaderboard saved to PlayerPrefs");
    }
    
    /// <summary>
    /// Load leaderboard from PlayerPrefs
    /// </summary>
    private void LoadLeaderboard()
    {
        leaderboardEntries.Clear();
        
        int entryCount = PlayerPrefs.GetInt(entryCountKey, 0);
        
        for (int i = 0; i < entryCount; i++)
        {
            string keyBase = leaderboardKeyPrefix + i.ToString() + "_";
            
            // Missing keys fall back to placeholder values, so a count larger than the stored
            // entries yields "Unknown" rows with score 0.
            string playerName = PlayerPrefs.GetString(keyBase + "name", "Unknown");
            int score = PlayerPrefs.GetInt(keyBase + "score", 0);
            string date = PlayerPrefs.GetString(keyBase + "date", System.DateTime.Now.ToString("MM/dd/yyyy"));
            float playTime = PlayerPrefs.GetFloat(keyBase + "playTime", 0f);
            
            LeaderboardEntry entry = new LeaderboardEntry(playerName, score, date, playTime);
            leaderboardEntries.Add(entry);
        }
        
        // Sort loaded entries to ensure proper order
        leaderboardEntries = leaderboardEntries.OrderByDescending(entry => entry.score).ToList();
        
        Debug.Log($"Leaderboard loaded: {leaderboardEntries.Count} entries");
    }
    
    /// <summary>
    /// Set the default player name for score submissions
    /// </summary>
    /// <param name="name">New default player name</param>
    public void SetDefaultPlayerName(string name)
    {
        if (!string.IsNullOrEmpty(name))
        {
            defaultPlayerName = name;
            Debug.Log($"Default player name set to: {defaultPlayerName}");
        }
    }
    
    /// <summary>
    /// Set maximum number of leaderboard entries
    /// </summary>
    /// <param name="maxEntries">New maximum entries</param>
    public void SetMaxLeaderboardEntries(int maxEntries)
    {
        // A lower cap trims the lowest scores permanently and saves at once. Raising the cap later
        // does not bring them back.
        maxLeaderboardEntries = Mathf.Clamp(maxEntries, 1, 100);
        
        // Trim current leaderboard if needed
        if (leaderboardEntries.Count > maxLeaderboardEntries)
        {
            leaderboardEntries.RemoveRange(maxLeaderboardEntries, leaderboardEntries.Count - maxLeaderboardEntries);
            SaveLeaderboard();
            OnLeaderboardUpdated?.Invoke(leaderboardEntries);
        }
        
        Debug.Log($"Max leaderboard entries set to: {maxLeaderboardEntries}");
    }
    
    /// <summary>
    /// Add some default leaderboard entries
    /// </summary>
    private void AddDefaultEntries()
    {
        string[] defaultNames = { "FlapMaster", "SkyHigh", "WingCommander", "AirAce", "FlightPro", 
                                 "CloudDancer", "FeatherFly", "SoaringStar", "WindRider", "Rookie" };
        int[] defaultScores = { 100, 85, 72, 58, 45, 34, 25, 18, 12, 5 };
        
        // Capacity may be below ten, so the samples are cut to fit. The names and scores arrays
        // must stay the same length.
        for (int i = 0; i < defaultNames.Length && i < maxLeaderboardEntries; i++)
        {
            LeaderboardEntry entry = new LeaderboardEntry(
                defaultNames[i], 
                defaultScores[i], 
                UnityEngine.Random.Range(30f, 180f) // Random play times 30s-3min
            );
            leaderboardEntries.Add(entry);
        }
        
        // Sort and save
        leaderboardEntries = leaderboardEntries.OrderByDescending(entry => entry.score).ToList();
        SaveLeaderboard();
        
        Debug.Log("Default leaderboard entries added");
    }
    
    /// <summary>
    /// Add test scores for debugging
    /// </summary>
    [ContextMenu("Add Test Scores")]
    public void AddTestScores()
    {
        string[] testNames = { "Alice", "Bob", "Charlie", "Diana", "Eve" };
        int[] testScores = { 150, 120, 100, 80, 60 };
        
        for (int i = 0; i < testNames.Length; i++)
        {
            // Each call goes through AddScore, so test scores compete for capacity and are saved
            // like real ones.
            AddScore(testNames[i], testScores[i], UnityEngine.Random.Range(30f, 300f));
        }
        
        Debug.Log("Test scores added to leaderboard");
    }
    
    /// <summary>
    /// Print leaderboard to console for debugging
    /// </summary>
    [ContextMenu("Print Leaderboard")]
    public void PrintLeaderboard()
    {
        Debug.Log("=== LEADERBOARD ===");
        string[] entries = GetLeaderboardStrings();
        
        if (entries.Length == 0)
        {
            Debug.Log("No scores recorded yet");
        }
        else
        {
            foreach (string entry in entries)
            {
                Debug.Log(entry);
            }
        }
        Debug.Log("==================");
    }
}
