// Part of the Unity engine stand-in (stubs/UnityEngine): the player loop, messages, coroutines,
// 2D physics, and the host's members (EngineHost) that the example and the tests drive it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frame;
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<GameObject> Subtree(GameObject root) =>
            new[] { root }.Concat(root.transform.children.ToList().SelectMany(child => Subtree(child.gameObject)));

        private static IEnumerable<MonoBehaviour> Scripts(GameObject go) => go.components.OfType<MonoBehaviour>();

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            // Only Awake is sent when an object becomes active, and going inactive only stops
            // coroutines. Unity also sends OnEnable and OnDisable to the enabled scripts.
            if (!wasActive && go.activeInHierarchy)
            {
                foreach (MonoBehaviour script in Subtree(go).Where(o => o.activeInHierarchy).SelectMany(Scripts).ToList())
                    Awake(script);
            }
            else if (wasActive && !go.activeInHierarchy)
            {
                var inactive = new HashSet<GameObject>(Subtree(go));
                foreach (Coroutine c in coroutines.Where(c => inactive.Contains(c.owner.gameObject))) c.stopped = true;
            }
        }

        internal static void Awake(MonoBehaviour script)
        {
            if (script.awoken) return;
            script.awoken = true;
            Send(script, "Awake");
        }

        private static MethodInfo Message(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            return messageCache[(type, name)] = found;
        }

        // Calls a message on one script; an exception is logged and the game goes on, as in Unity.
        internal static void Send(MonoBehaviour script, string name, object argument = null)
        {
            MethodInfo method = Message(script.GetType(), name);
            if (method == null) return;
            try
            {
                method.Invoke(script, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        private static bool Runs(MonoBehaviour script) =>
            !script.destroyed && script.enabled && script.gameObject.activeInHierarchy;

        internal static void SendToObject(GameObject go, string name, object argument)
        {
            foreach (MonoBehaviour script in Scripts(go).ToList())
                if (Runs(script)) Send(script, name, argument);
        }

        private static List<MonoBehaviour> LiveScripts() =>
            objects.Where(go => go.activeInHierarchy).SelectMany(Scripts).ToList();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        private static void Advance(Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                coroutine.stopped = true;
                return;
            }
            object current = coroutine.routine.Current;
            coroutine.resumeAt = current is WaitForSeconds wait ? Time.current + wait.seconds : 0;
            coroutine.waitingOn = current as AsyncOperation;
            coroutine.startFrame = frame;
        }

        // A web request is waited for here, so it resumes in the frame after it was sent.
        private static bool Ready(Coroutine coroutine)
        {
            if (coroutine.startFrame == frame) return false;
            // This blocks the whole frame until the request completes. In Unity, frames keep
            // running while the request is in flight, and the coroutine resumes in whichever frame
            // it finishes.
            if (coroutine.waitingOn != null) coroutine.waitingOn.task.Wait();
            return Time.current >= coroutine.resumeAt - 1e-6;
        }

        internal static void Frame(float seconds)
        {
            frame++;
            float scaled = seconds * Time.timeScale;
            Time.current += scaled;
            Time.fixedAccumulator += scaled;
            while (Time.fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
            {
                Time.fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (MonoBehaviour script in LiveScripts())
                    if (Runs(script) && script.started) Send(script, "FixedUpdate");
                PhysicsStep(Time.fixedDeltaTime);
            }
            Time.deltaTime = scaled;
            foreach (MonoBehaviour script in LiveScripts())
            {
                if (!Runs(script) || script.started) continue;
                script.started = true;
                Send(script, "Start");
            }
            // Only Update is sent here, whereas Unity also calls LateUpdate on each running script
            // after every Update.
            foreach (MonoBehaviour script in LiveScripts())
                if (Runs(script) && script.started) Send(script, "Update");
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.stopped || coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy)
                    coroutine.stopped = true;
                else if (Ready(coroutine))
                    Advance(coroutine);
            }
            coroutines.RemoveAll(c => c.stopped);
            Input.EndFrame();
            DestroyPending();
        }

        private static void DestroyPending()
        {
            foreach (Object obj in pendingDestroy.ToList())
            {
                if (obj is GameObject go)
                {
                    foreach (GameObject part in Subtree(go).ToList())
                    {
                        foreach (MonoBehaviour script in Scripts(part).Where(s => s.awoken)) Send(script, "OnDestroy");
                        part.destroyed = true;
                        part.components.ForEach(c => c.destroyed = true);
                        objects.Remove(part);
                    }
                    go.transform.parent?.children.Remove(go.transform);
                }
                else if (obj is Component component)
                    component.gameObject.components.Remove(component);
                obj.destroyed = true;
            }
            pendingDestroy.Clear();
        }

        private static IEnumerable<Collider2D> Colliders(GameObject go) =>
            go.components.OfType<Collider2D>().Where(c => c.enabled);

        private static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            Vector3 ca = a.transform.position + a.transform.rotation * (Vector3)a.offset;
            Vector3 cb = b.transform.position + b.transform.rotation * (Vector3)b.offset;
            return Mathf.Abs(ca.x - cb.x) < (a.size.x + b.size.x) / 2f && Mathf.Abs(ca.y - cb.y) < (a.size.y + b.size.y) / 2f;
        }

        // Gravity moves each non-kinematic body; a body's collider that begins to overlap another
        // sends OnTriggerEnter2D (a trigger on either side) or OnCollisionEnter2D to both objects.
        private static void PhysicsStep(float dt)
        {
            List<GameObject> live = objects.Where(go => go.activeInHierarchy).ToList();
            // Bodies here only fall and move by their velocity, and nothing stops them at a
            // collider. Only BoxCollider2D pairs are tested, as boxes that never turn, and only
            // enter messages are sent. Unity pushes a dynamic body out of solid colliders and also
            // reports stay and exit.
            foreach (Rigidbody2D body in live.SelectMany(go => go.components.OfType<Rigidbody2D>()).ToList())
            {
                if (body.isKinematic) continue;
                body.velocity += new Vector2(0f, -9.81f) * body.gravityScale * dt;
                body.transform.position += (Vector3)(body.velocity * dt);
            }
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            foreach (GameObject bodyObject in live.Where(go => go.GetComponent<Rigidbody2D>() != null))
                foreach (BoxCollider2D own in Colliders(bodyObject).OfType<BoxCollider2D>())
                    foreach (BoxCollider2D other in live.Where(go => go != bodyObject).SelectMany(Colliders).OfType<BoxCollider2D>())
                    {
                        if (!Overlap(own, other)) continue;
                        now.Add((own, other));
                        if (!touching.Contains((own, other))) entered.Add((own, other));
                    }
            touching = now;
            foreach ((Collider2D own, Collider2D other) in entered)
            {
                if (!own.gameObject.activeInHierarchy || !other.gameObject.activeInHierarchy || !own.enabled || !other.enabled) continue;
                if (own.isTrigger || other.isTrigger)
                {
                    SendToObject(own.gameObject, "OnTriggerEnter2D", other);
                    SendToObject(other.gameObject, "OnTriggerEnter2D", own);
                }
                else
                {
                    SendToObject(own.gameObject, "OnCollisionEnter2D", new Collision2D(other.gameObject));
                    SendToObject(other.gameObject, "OnCollisionEnter2D", new Collision2D(own.gameObject));
                }
            }
        }

        internal static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            touching.Clear();
            frame = 0;
            Time.current = 0;
            Time.fixedAccumulator = 0;
            Time.deltaTime = 0;
            Time.timeScale = 1f;
            Input.Clear();
            PlayerPrefs.Reload();
            EngineHost.QuitRequested = false;
        }
    }

    /// <summary>The host's members (not Unity API): what the example and the tests drive the engine with.</summary>
    public static class EngineHost
    {
        public const float FrameSeconds = 1f / 60f;

        /// <summary>Set by Application.Quit: the host's loop ends.</summary>
        public static bool QuitRequested { get; internal set; }

        public static IEnumerable<GameObject> Objects => Engine.objects.ToList();

        public static void Frame() => Engine.Frame(FrameSeconds);

        /// <summary>Runs that much game time at 60 frames a second, or until the game quits.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameSeconds);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        /// <summary>Presses a key, held for that many seconds (at least one frame), running the frames.</summary>
        public static void Key(KeyCode key, float seconds = 0f)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameSeconds));
            Input.down.Add(key);
            Input.held.Add(key);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
            Input.held.Remove(key);
        }

        public static void Click()
        {
            Input.mouseDown = true;
            Frame();
        }

        public static void Touch()
        {
            Input.touches = new[] { new Touch { phase = TouchPhase.Began } };
            Frame();
        }

        /// <summary>Runs a message (OnDrawGizmosSelected, say) on the enabled scripts of an object.</summary>
        public static void SendMessage(GameObject target, string message) => Engine.SendToObject(target, message, null);

        /// <summary>Destroys every object, puts time back to 0 and rereads PlayerPrefs from its file.</summary>
        public static void Reset() => Engine.Reset();
    }
}
