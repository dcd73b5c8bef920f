// Part of the Unity engine stand-in (stubs/UnityEngine): time, logging, PlayerPrefs, input, the
// application, and the components the scripts use. Devices and the renderer are stand-ins: sound,
// animation and particles print one line saying what they would play.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static double current;
        internal static float fixedAccumulator;

        public static float time => (float)current;
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    /// <summary>
    /// A key-value store that Save writes to a file, read again by the next run: the file named by
    /// the PLAYERPREFS_FILE environment variable, else playerprefs.json in the working directory.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string[]> values;

        private static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";

        private static Dictionary<string, string[]> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string[]>();
                return values;
            }
        }

        internal static void Reload() => values = null;

        private static string Get(string key, string type) =>
            Values.TryGetValue(key, out string[] entry) && entry[0] == type ? entry[1] : null;

        public static int GetInt(string key, int defaultValue = 0) =>
            Get(key, "int") is string v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Get(key, "float") is string v ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Get(key, "string") ?? defaultValue;

        public static void SetInt(string key, int value) => Values[key] = new[] { "int", value.ToString(CultureInfo.InvariantCulture) };
        public static void SetFloat(string key, float value) => Values[key] = new[] { "float", value.ToString("R", CultureInfo.InvariantCulture) };
        public static void SetString(string key, string value) => Values[key] = new[] { "string", value };

        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
    }

    public enum KeyCode { Space, Escape, R, UpArrow, LeftArrow, RightArrow, A, D }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
    }

    /// <summary>The devices are stand-ins: the host presses keys, clicks and touches.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static bool mouseDown;
        internal static Touch[] touches = new Touch[0];

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKey(KeyCode key) => held.Contains(key);
        /// <summary>
        /// Only button 0 can report a press here, while Unity also reports the other mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];

        internal static void EndFrame()
        {
            down.Clear();
            mouseDown = false;
            touches = new Touch[0];
        }

        internal static void Clear()
        {
            EndFrame();
            held.Clear();
        }
    }

    public static class Application
    {
        /// <summary>
        /// This is a fixed value here, while Unity returns the version set in the project's player
        /// settings.
        /// </summary>
        public static string version => "1.0";

        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// This is a fixed default here, while Unity's Camera.aspect follows the screen or render
        /// target size unless a script sets it.
        /// </summary>
        public float aspect = 16f / 9f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                    if (go.activeInHierarchy && go.CompareTag("MainCamera") && go.GetComponent<Camera>() is Camera camera && camera.enabled)
                        return camera;
                return null;
            }
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public bool isKinematic;
        public float gravityScale = 1f;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
        public Vector2 offset;
    }

    public class Collision2D
    {
        public GameObject gameObject { get; }
        internal Collision2D(GameObject other) { gameObject = other; }
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
    }

    public class Animator : Behaviour
    {
        public void SetTrigger(string name) => Console.WriteLine($"[Animator] {gameObject.name} would play trigger {name}");
    }

    public class AudioClip : Object
    {
        /// <summary>A blank placeholder clip (the host's; Unity loads clips as assets).</summary>
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Console.WriteLine($"[AudioSource] {gameObject.name} would play {clip.name}");
    }

    public class ParticleSystem : Component
    {
        public void Play() => Console.WriteLine($"[ParticleSystem] {gameObject.name} would play");
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawRay(Vector3 from, Vector3 direction) =>
            Console.WriteLine($"[Gizmos] would draw a ray from {from} along {direction} in {color}");
    }

    public static class JsonUtility
    {
        /// <summary>
        /// With IncludeFields set, public properties are read as well as fields, while Unity's
        /// JsonUtility fills fields only.
        /// </summary>
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}
