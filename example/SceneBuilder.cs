/*
 * Assembles the game's whole scene in code. It makes a camera, the player with physics, sound and
 * effect objects, the ground, and inactive templates for pipes, score triggers, clouds and
 * leaderboard rows. It adds a spinner and a drifter, the UI panels with their buttons and texts,
 * and the objects holding the game and leaderboard scripts, whose public fields are pointed at the
 * objects made here. Everything hangs under one root that stays inactive while it is built and is
 * switched on at the end. Make, MakeText and MakeButton create each named, tagged and placed
 * object that Build then equips.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene, what a Unity scene file and its prefabs would hold, with every field
/// that the scripts leave to the inspector wired. Art and sound are blank placeholders. The example
/// and the tests both start from here.
/// </summary>
public static class SceneBuilder
{
    public const string DefaultServer = "http://127.0.0.1:8080/";

    /// <summary>Builds the scene under one inactive root and switches it on; the host runs the frames.</summary>
    public static GameObject Build(string serverBaseUrl = DefaultServer)
    {
        var root = new GameObject("Scene");
        // In Unity a script on an inactive object gets no Awake. Keeping the root off until the
        // end therefore lets every field below be set before any script wakes.
        root.SetActive(false);
        GameObject prefabs = Make("Prefabs", root);
        // Prefabs stays off even after the root is switched on, so its children are never active
        // in the hierarchy. Their scripts do not wake, Update skips them and physics ignores their
        // colliders, which leaves them as templates for the spawners.
        prefabs.SetActive(false);

        // Tagged MainCamera, the tag Unity's Camera.main looks for.
        Make("Main Camera", root, 0f, 0f, "MainCamera").AddComponent<Camera>();

        GameObject player = Make("Player", root, -3f, 0f);
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
        var audio = player.AddComponent<AudioSource>();
        var controller = player.AddComponent<PlayerController>();
        controller.playerAnimator = player.AddComponent<Animator>();
        controller.audioSource = audio;
        controller.flapSound = new AudioClip("flap");
        controller.hitSound = new AudioClip("hit");
        controller.flapEffect = Make("FlapEffect", player).AddComponent<ParticleSystem>();
        controller.deathEffect = Make("DeathEffect", player).AddComponent<ParticleSystem>();

        // Make sets the world position after parenting, so Ground ends at world y −4.5 alongside
        // its parent rather than 4.5 below it.
        GameObject ground = Make("Ground", Make("GroundCont", root, 0f, -4.5f), 0f, -4.5f, "Ground");
        ground.AddComponent<SpriteRenderer>();
        // A 40 by 1 box centred at y −4.5, with its top edge at −4. With the player's 0.6 box,
        // Overlap reports contact once their centres are less than (0.6 + 1) / 2 = 0.8 apart
        // vertically, that is once the player falls below y −3.7.
        ground.AddComponent<BoxCollider2D>().size = new Vector2(40f, 1f);
        Make("GroundController", root).AddComponent<GroundController>();

        GameObject pipe = Make("Pipe", prefabs, 0f, 0f, "Obstacle");
        pipe.AddComponent<SpriteRenderer>();
        var pipeBox = pipe.AddComponent<BoxCollider2D>();
        pipeBox.size = new Vector2(1f, 10f);
        // The offset puts the box centre 5 below the pipe's position, so an unturned pipe fills 10
        // units downward from it. Overlap rotates the offset with the object, so a pipe turned
        // 180° about z reaches 10 upward instead.
        pipeBox.offset = new Vector2(0f, -5f);
        GameObject scoreTrigger = Make("ScoreTrigger", prefabs, 0f, 0f, "ScoreTrigger");
        var triggerBox = scoreTrigger.AddComponent<BoxCollider2D>();
        triggerBox.size = new Vector2(0.5f, 2f);
        // A trigger, so overlapping it sends OnTriggerEnter2D to both sides instead of
        // OnCollisionEnter2D.
        triggerBox.isTrigger = true;
        var spawner = Make("ObstacleSpawner", root).AddComponent<ObstacleSpawner>();
        spawner.obstaclePrefabs = new[] { pipe };
        spawner.scoreTriggerPrefab = scoreTrigger;

        GameObject cloud = Make("Cloud", prefabs);
        cloud.AddComponent<SpriteRenderer>();
        cloud.AddComponent<Cloud>();
        Make("CloudSpawner", root).AddComponent<CloudSpawner>().cloudPrefabs = new[] { cloud };

        GameObject spinner = Make("Spinner", root, 6f, 3f);
        spinner.AddComponent<SpriteRenderer>();
        var rotation = spinner.AddComponent<RotationController>();
        rotation.minRotationSpeedZ = 45f;
        rotation.maxRotationSpeedZ = 90f;
        rotation.minRotationSpeedY = -20f;
        rotation.maxRotationSpeedY = 20f;
        GameObject drifter = Make("Drifter", root, -6f, 3f);
        drifter.AddComponent<SpriteRenderer>();
        drifter.AddComponent<SimpleTranslate2D>().speedX = 0.5f;

        GameObject canvas = Make("Canvas", root);
        GameObject menuPanel = Make("MenuPanel", canvas);
        Button startButton = MakeButton("StartButton", menuPanel, "Start");
        Button leaderboardButton = MakeButton("LeaderboardButton", menuPanel, "Leaderboard");
        Button quitButton = MakeButton("QuitButton", menuPanel, "Quit");
        GameObject gameplayPanel = Make("GameplayPanel", canvas);
        Text scoreText = MakeText("ScoreText", gameplayPanel, "0");
        Button pauseButton = MakeButton("PauseButton", gameplayPanel, "Pause");
        GameObject gameOverPanel = Make("GameOverPanel", canvas);
        Text finalScoreText = MakeText("FinalScoreText", gameOverPanel, "");
        Text bestScoreText = MakeText("BestScoreText", gameOverPanel, "");
        Button restartButton = MakeButton("RestartButton", gameOverPanel, "Restart");
        Button menuButton = MakeButton("MenuButton", gameOverPanel, "Menu");
        GameObject leaderboardPanel = Make("LeaderboardPanel", canvas);
        Text leaderboardTitle = MakeText("LeaderboardTitle", leaderboardPanel, "Leaderboard");
        GameObject leaderboardContent = Make("LeaderboardContent", leaderboardPanel);
        Button closeLeaderboardButton = MakeButton("CloseLeaderboardButton", leaderboardPanel, "Close");
        Button clearLeaderboardButton = MakeButton("ClearLeaderboardButton", leaderboardPanel, "Clear");
        GameObject nameEntryPanel = Make("NameEntryPanel", canvas);
        Text achievedScoreText = MakeText("AchievedScoreText", nameEntryPanel, "");
        InputField playerNameInput = Make("PlayerNameInput", nameEntryPanel).AddComponent<InputField>();
        Button submitNameButton = MakeButton("SubmitNameButton", nameEntryPanel, "Submit");
        Button skipNameButton = MakeButton("SkipNameButton", nameEntryPanel, "Skip");
        GameObject leaderboardEntry = Make("LeaderboardEntry", prefabs);
        // A bare Text serves as the leaderboard row template, kept inactive under Prefabs.
        leaderboardEntry.AddComponent<Text>();

        GameObject gameManagerObject = Make("GameManager", root);
        var gameAudio = gameManagerObject.AddComponent<AudioSource>();
        var gameManager = gameManagerObject.AddComponent<GameManager>();
        gameManager.menuPanel = menuPanel;
        gameManager.gameplayPanel = gameplayPanel;
        gameManager.gameOverPanel = gameOverPanel;
        gameManager.scoreText = scoreText;
        gameManager.finalScoreText = finalScoreText;
        gameManager.bestScoreText = bestScoreText;
        gameManager.startButton = startButton;
        gameManager.restartButton = restartButton;
        gameManager.pauseButton = pauseButton;
        gameManager.menuButton = menuButton;
        gameManager.audioSource = gameAudio;
        gameManager.scoreSound = new AudioClip("score");
        gameManager.gameOverSound = new AudioClip("gameover");
        gameManager.startSound = new AudioClip("start");
        // The Quit button is wired straight to QuitGame here. Every other button is handed to
        // GameManager or LeaderboardUI as a field.
        quitButton.onClick.AddListener(gameManager.QuitGame);

        GameObject leaderboards = Make("Leaderboards", root);
        leaderboards.AddComponent<OnlineLeaderboardManager>().serverBaseUrl = serverBaseUrl;
        leaderboards.AddComponent<LeaderboardManager>();
        var leaderboardUI = leaderboards.AddComponent<LeaderboardUI>();
        leaderboardUI.leaderboardPanel = leaderboardPanel;
        leaderboardUI.nameEntryPanel = nameEntryPanel;
        leaderboardUI.leaderboardContent = leaderboardContent.transform;
        leaderboardUI.leaderboardEntryPrefab = leaderboardEntry;
        leaderboardUI.leaderboardTitle = leaderboardTitle;
        leaderboardUI.playerNameInput = playerNameInput;
        leaderboardUI.submitNameButton = submitNameButton;
        leaderboardUI.skipNameButton = skipNameButton;
        leaderboardUI.achievedScoreText = achievedScoreText;
        leaderboardUI.showLeaderboardButton = leaderboardButton;
        leaderboardUI.closeLeaderboardButton = closeLeaderboardButton;
        leaderboardUI.clearLeaderboardButton = clearLeaderboardButton;

        // As in Unity, switching the root on wakes every script outside Prefabs at once, with each
        // field already set. Start and Update come only with the host's first frame.
        root.SetActive(true);
        return root;
    }

    private static GameObject Make(string name, GameObject parent, float x = 0f, float y = 0f, string tag = "Untagged")
    {
        // The tag defaults to Untagged. The position is set after parenting, so x and y are world
        // coordinates and z is always 0.
        var go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent.transform);
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }

    private static Text MakeText(string name, GameObject parent, string text)
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    private static Button MakeButton(string name, GameObject parent, string label)
    {
        Button button = Make(name, parent).AddComponent<Button>();
        // The label is a child Text named after the button plus Label, so the Start button appears
        // in the screen listing as "Text StartButtonLabel: Start".
        MakeText(name + "Label", button.gameObject, label);
        return button;
    }
}
