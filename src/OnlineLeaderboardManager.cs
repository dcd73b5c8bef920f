/*
 * Keeps a leaderboard of top scores, with a game server as the main source and a PlayerPrefs cache
 * as the fallback. A single instance lives across scene loads. It fetches the leaderboard at
 * startup, after each successful score submission and on request. Each successful fetch replaces
 * both the shown list and the cached list, then rewrites the cache on disk. Listeners learn about
 * list updates, connection results and error messages through the events. When a request or parse
 * fails and offline fallback is on, the cached list is shown instead, and failed submissions are
 * reported but not stored.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class OnlineLeaderboardManager : MonoBehaviour
{
    [System.Serializable]
    public class LeaderboardEntry
    {
        public string playerName;
        public int score;
        public string date;
        public float playTime;
        /// <summary>
        /// True only for entries rebuilt from PlayerPrefs in LoadLocalLeaderboard; entries built
        /// from a server response are false.
        /// </summary>
        public bool isLocalEntry; // Track if entry is from local storage
        
        public LeaderboardEntry(string name, int playerScore, float gameTime, bool local = false)
        {
            playerName = name;
            score = playerScore;
            // Set to this device's clock when the object is built, so server and cached entries
            // show their load time here.
            date = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            playTime = gameTime;
            isLocalEntry = local;
        }
    }
    
    [System.Serializable]
    private class LeaderboardResponse
    {
        public ServerLeaderboardEntry[] entries;
    }
    
    /// <summary>
    /// JsonUtility matches JSON keys to field names exactly, so these snake_case names must match
    /// the server's keys.
    /// </summary>
    [System.Serializable]
    private class ServerLeaderboardEntry
    {
        public string player_name;
        public int score;
        public float play_time;
        public string created_at;
    }
    
    /// <summary>
    /// Endpoints are joined to this by plain concatenation, so the base must end with a slash or
    /// the paths run together.
    /// </summary>
    [Header("Server Configuration")]
    [Tooltip("Base URL of your Namecheap web server (e.g., https://yourdomain.example/flaptap/)")]
    public string serverBaseUrl = "https://yourdomain.example/flaptap/";
    
    [Tooltip("API endpoint for submitting scores")]
    public string submitScoreEndpoint = "submit_score.php";
    
    [Tooltip("API endpoint for retrieving leaderboard")]
    public string getLeaderboardEndpoint = "get_leaderboard.php";
    
    /// <summary>
    /// Sent to the server as the limit query value, and also the list size DoesScoreQualify treats
    /// as full.
    /// </summary>
    [Header("Leaderboard Settings")]
    [Tooltip("Maximum number of scores to retrieve from server")]
    [Range(5, 100)]
    public int maxLeaderboardEntries = 10;
    
    [Tooltip("Default player name for score entries")]
    public string defaultPlayerName = "Player";
    
    [Tooltip("Timeout for web requests in seconds")]
    [Range(5f, 30f)]
    public float requestTimeout = 10f;
    
    [Header("Offline Fallback")]
    [Tooltip("Use local storage when server is unavailable")]
    public bool enableOfflineFallback = true;
    
    [Tooltip("Key prefix for local PlayerPrefs storage")]
    public string localStoragePrefix = "OfflineLeaderboard_";
    
    // Singleton instance
    public static OnlineLeaderboardManager Instance { get; private set; }
    
    // Leaderboard data - ALWAYS from server when online
    private List<LeaderboardEntry> leaderboardEntries = new List<LeaderboardEntry>();
    /// <summary>
    /// Filled from PlayerPrefs in Awake, then replaced by each successful server load and written
    /// back to disk.
    /// </summary>
    private List<LeaderboardEntry> localEntries = new List<LeaderboardEntry>(); // For offline fallback only
    
    // Connection status
    private bool isOnline = false;
    /// <summary>
    /// Stops a second LoadOnlineLeaderboard from starting while one is waiting on the network.
    /// </summary>
    private bool isLoading = false;
    
    // Events
    public System.Action<List<LeaderboardEntry>> OnLeaderboardUpdated;
    /// <summary>
    /// Invoked after every request that finishes, even when the status is the same as before.
    /// </summary>
    public System.Action<bool> OnConnectionStatusChanged;
    /// <summary>
    /// A failed submission with fallback on raises this twice: once with the request error and once
    /// from HandleOfflineScore.
    /// </summary>
    public System.Action<string> OnError;
    
    private void Awake()
    {
        // Only the first instance loads data; a later copy in a new scene is destroyed so there is
        // one manager and one set of lists.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            
            // Initialize local storage for offline fallback
            if (enableOfflineFallback)
            {
                // The cache is loaded before the server request starts, so a failed first load can
                // fall back to it.
                LoadLocalLeaderboard();
            }
            
            // Start loading from server (primary source)
            StartCoroutine(LoadOnlineLeaderboard());
        }
        else
        {
            // The return skips the init log for the duplicate.
            Destroy(gameObject);
            return;
        }
        
        Debug.Log("OnlineLeaderboardManager initialized");
    }
    
    /// <summary>
    /// Submit a new score to the online leaderboard
    /// </summary>
    /// <param name="playerName">Name of the player</param>
    /// <param name="score">Score to submit</param>
    /// <param name="playTime">How long the player played (optional)</param>
    public void SubmitScore(string playerName, int score, float playTime = 0f)
    {
        // Null and empty names both become defaultPlayerName; whitespace-only names are sent as
        // they are.
        if (string.IsNullOrEmpty(playerName))
            playerName = defaultPlayerName;
            
        StartCoroutine(SubmitScoreCoroutine(playerName, score, playTime));
    }
    
    private IEnumerator SubmitScoreCoroutine(string playerName, int score, float playTime)
    {
        // Create form data
        WWWForm form = new WWWForm();
        form.AddField("player_name", playerName);
        form.AddField("score", score);
        // Sent with two decimals, so 12.345 seconds becomes "12.35".
        form.AddField("play_time", playTime.ToString("F2"));
        form.AddField("game_version", Application.version);
        
        string url = serverBaseUrl + submitScoreEndpoint;
        
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            // The int cast drops the fraction, so a 10.7 second setting waits 10 seconds.
            request.timeout = (int)requestTimeout;
            
            yield return request.SendWebRequest();
            
            if (request.result == UnityWebRequest.Result.Success)
            {
                Debug.Log($"Score submitted successfully: {playerName} - {score}");
                // A successful POST marks the manager online and then starts a reload, so
                // listeners get server rankings that include the new score.
                isOnline = true;
                OnConnectionStatusChanged?.Invoke(true);
                
                // Refresh leaderboard to get updated rankings from server
                StartCoroutine(LoadOnlineLeaderboard());
            }
            else
            {
                Debug.LogWarning($"Failed to submit score: {request.error}");
                isOnline = false;
                OnConnectionStatusChanged?.Invoke(false);
                OnError?.Invoke("Failed to submit score: " + request.error);
                
                // Notify about the failed submission when offline
                if (enableOfflineFallback)
                {
                    // HandleOfflineScore only reports the failure; the score is not queued or
                    // cached for a later retry.
                    HandleOfflineScore(playerName, score, playTime);
                }
            }
        }
    }
    
    /// <summary>
    /// Load leaderboard from online server - ALWAYS SERVER DATA
    /// </summary>
    public IEnumerator LoadOnlineLeaderboard()
    {
        // A call made while a load is running ends at once and does nothing. A reload started
        // after a submission can be lost this way if another load is still in progress.
        if (isLoading)
            yield break;
            
        isLoading = true;
        
        // With maxLeaderboardEntries 10 this asks for getLeaderboardEndpoint + "?limit=10".
        string url = serverBaseUrl + getLeaderboardEndpoint + $"?limit={maxLeaderboardEntries}";
        
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.timeout = (int)requestTimeout;
            
            yield return request.SendWebRequest();
            
            if (request.result == UnityWebRequest.Result.Success)
            {
                try
                {
                    // Parse response and REPLACE local data completely
                    ProcessLeaderboardResponse(request.downloadHandler.text);
                    // If parsing throws, this line is skipped and isOnline keeps its previous
                    // value.
                    isOnline = true;
                    OnConnectionStatusChanged?.Invoke(true);
                    
                    Debug.Log("Online leaderboard loaded successfully");
                }
                catch (System.Exception e)
                {
                    Debug.LogError($"Failed to parse leaderboard data: {e.Message}");
                    OnError?.Invoke("Failed to parse leaderboard data: " + e.Message);
                    
                    // Use cached data if parsing fails
                    if (enableOfflineFallback)
                    {
                        // A bad response body is handled like a network failure for display, but
                        // the connection status is left unchanged.
                        UseLocalLeaderboard();
                    }
                }
            }
            else
            {
                Debug.LogWarning($"Failed to load online leaderboard: {request.error}");
                isOnline = false;
                OnConnectionStatusChanged?.Invoke(false);
                OnError?.Invoke("Failed to load online leaderboard: " + request.error);
                
                // Fall back to cached data only when completely offline
                if (enableOfflineFallback)
                {
                    UseLocalLeaderboard();
                }
            }
        }
        
        isLoading = false;
    }
    
    private void ProcessLeaderboardResponse(string jsonResponse)
    {
        // JsonUtility cannot read a top-level JSON array, so the body is wrapped: [{...},{...}]
        // becomes {"entries":[{...},{...}]}.
        LeaderboardResponse response = JsonUtility.FromJson<LeaderboardResponse>("{\"entries\":" + jsonResponse + "}");
        // Throwing here sends control to the caller's catch, which shows the cached list instead.
        if (response.entries == null)
            throw new System.FormatException("Leaderboard response holds no entries");
        
        // CLEAR existing data and replace with server data ONLY
        leaderboardEntries.Clear();
        // The cache is cleared together with the shown list, so entries the server no longer
        // returns are dropped from disk on the next save.
        localEntries.Clear();
        
        foreach (var serverEntry in response.entries)
        {
            LeaderboardEntry entry = new LeaderboardEntry(
                serverEntry.player_name,
                serverEntry.score,
                serverEntry.play_time,
                false // This is from server, not local
            );
            leaderboardEntries.Add(entry);
            // Both lists hold the same entry objects. They are sorted into separate lists just
            // below, so later changes to one list's order or size do not affect the other.
            localEntries.Add(entry); // Cache the server data for offline use
        }
        
        // Ensure ordered by score descending
        leaderboardEntries = leaderboardEntries.OrderByDescending(e => e.score).ToList();
        localEntries = localEntries.OrderByDescending(e => e.score).ToList();
        
        // Save server data to local cache for offline use
        SaveLocalLeaderboard();
        
        // Notify listeners with SERVER DATA
        OnLeaderboardUpdated?.Invoke(leaderboardEntries);
        
        Debug.Log($"Server leaderboard cached locally: {leaderboardEntries.Count} entries");
    }
    
    private void HandleOfflineScore(string playerName, int score, float playTime)
    {
        // Don't create entries with fake ranks - just notify user
        Debug.LogWarning($"Cannot submit score while offline: {playerName} - {score}");
        // With fallback off this message is never raised, and only the submit error in the
        // coroutine reaches listeners.
        OnError?.Invoke("Score submission failed - server unavailable. Please try again when online.");
    }
    
    private void LoadLocalLeaderboard()
    {
        localEntries.Clear();
        
        // Count is the number of indexed entries; with nothing saved it reads 0 and the cache
        // stays empty.
        int count = PlayerPrefs.GetInt(localStoragePrefix + "Count", 0);
        
        for (int i = 0; i < count; i++)
        {
            // With the default prefix, entry 2 reads keys like OfflineLeaderboard_2_score; missing
            // keys fall back to Unknown and 0.
            string prefix = localStoragePrefix + i + "_";
            string name = PlayerPrefs.GetString(prefix + "name", "Unknown");
            int score = PlayerPrefs.GetInt(prefix + "score", 0);
            float playTime = PlayerPrefs.GetFloat(prefix + "playTime", 0f);
            
            // Cached entries get isLocalEntry true, and their date is rebuilt as the load time
            // here.
            localEntries.Add(new LeaderboardEntry(name, score, playTime, true));
        }
        
        // Ensure ordered by score descending
        localEntries = localEntries.OrderByDescending(e => e.score).ToList();
        
        Debug.Log($"Cached server leaderboard loaded: {localEntries.Count} entries");
    }
    
    private void SaveLocalLeaderboard()
    {
        // Keys at indices beyond the new Count can remain from a longer earlier save, but the
        // loader stops at Count and never reads them.
        PlayerPrefs.SetInt(localStoragePrefix + "Count", localEntries.Count);
        
        for (int i = 0; i < localEntries.Count; i++)
        {
            string prefix = localStoragePrefix + i + "_";
            var entry = localEntries[i];
            PlayerPrefs.SetString(prefix + "name", entry.playerName);
            PlayerPrefs.SetInt(prefix + "score", entry.score);
            PlayerPrefs.SetFloat(prefix + "playTime", entry.playTime);
        }
        
        // Flushes the PlayerPrefs writes to disk now.
        PlayerPrefs.Save();
    }
    
    private void UseLocalLeaderboard()
    {
        // A copy keeps the shown list intact when localEntries is later cleared, for example by
        // ClearLocalLeaderboard.
        leaderboardEntries = new List<LeaderboardEntry>(localEntries);
        OnLeaderboardUpdated?.Invoke(leaderboardEntries);
        
        Debug.Log("Using cached local leaderboard data (server unavailable)");
    }
    
    /// <summary>
    /// Get current leaderboard entries
    /// </summary>
    public List<LeaderboardEntry> GetLeaderboard()
    {
        // Callers get a new list, so adding or removing items does not change the manager's list.
        // The entry objects are still shared.
        return new List<LeaderboardEntry>(leaderboardEntries);
    }
    
    /// <summary>
    /// Check if currently online
    /// </summary>
    public bool IsOnline()
    {
        return isOnline;
    }
    
    /// <summary>
    /// Refresh leaderboard from server
    /// </summary>
    public void RefreshLeaderboard()
    {
        StartCoroutine(LoadOnlineLeaderboard());
    }
    
    /// <summary>
    /// Check if score qualifies for leaderboard
    /// </summary>
    public bool DoesScoreQualify(int score)
    {
        // While the list is shorter than the limit, any score qualifies, including 0 and negative
        // scores.
        if (leaderboardEntries.Count < maxLeaderboardEntries)
            return true;
            
        // This relies on the list being sorted high to low so that the last entry is the lowest.
        // With 10 of 10 entries and a lowest score of 50, a 50 does not qualify but a 51 does.
        int lowestScore = leaderboardEntries[leaderboardEntries.Count - 1].score;
        return score > lowestScore;
    }
    
    /// <summary>
    /// Clear local leaderboard data
    /// </summary>
    public void ClearLocalLeaderboard()
    {
        // Only the cache is emptied; the shown list stays as it is until the next load or
        // fallback.
        localEntries.Clear();
        SaveLocalLeaderboard();
        Debug.Log("Local leaderboard cleared");
    }
}
