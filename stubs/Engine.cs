// Stand-in for the Unity player loop: the frame, Awake/Start/Update messages, coroutines, Destroy and scene
// loading. Not Unity: example/ drives it (Frame, Run, Hold, MoveMouse) and registers the build list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal object wait;
        internal double until;
    }

    public static class Engine
    {
        public const float FrameSeconds = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<(string name, Action build)> buildList = new List<(string, Action)>();
        static List<MonoBehaviour> awakeQueue;
        internal static string pendingScene;
        static bool firstLoadDone;

        public static IReadOnlyList<GameObject> Objects => objects;
        public static bool QuitRequested => Application.quitRequested;

        // A fresh engine, as a new process would have: no objects, no scenes, default settings.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) Kill(go);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            buildList.Clear();
            pendingScene = null;
            firstLoadDone = false;
            SceneManager.Reset();
            Time.Reset();
            Input.Release();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f);
            Application.quitRequested = false;
        }

        public static void AddScene(string name, Action build)
        {
            buildList.Add((name, build));
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameSeconds);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        // The key is down in the first frame and held for the given time (one frame at least).
        public static void Hold(KeyCode key, float seconds)
        {
            Input.down.Add(key);
            Input.held.Add(key);
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameSeconds));
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
            Input.held.Remove(key);
        }

        public static void MoveMouse(float x, float y)
        {
            Input.mouseX = x;
            Input.mouseY = y;
            Frame();
        }

        // Input events (clicks, triggers) come after Start and before Update, as the event system and physics do.
        public static void Frame(Action events = null)
        {
            // Only Start and Update are sent each frame, unlike Unity, which also sends
            // FixedUpdate and LateUpdate; deltaTime here is the fixed FrameSeconds (0.02 s), not
            // the measured frame time.
            Time.Advance();
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.started && !b.destroyed && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            events?.Invoke();
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.destroyed && b.isActiveAndEnabled) Send(b, "Update");
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (coroutines.Contains(c) && c.frame < Time.frameCount && Ready(c)) Step(c);
            }
            ProcessDestroy();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                Load(scene);
                ProcessDestroy();
            }
            Input.down.Clear();
            Input.mouseX = Input.mouseY = 0f;
        }

        internal static void Load(string name)
        {
            // A name missing from the build list gives index -1, so buildList[index] throws after
            // the old objects are already killed; Unity's SceneManager instead logs an error and
            // leaves the current scene in place.
            int index = buildList.FindIndex(s => s.name == name);
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.transform.root.gameObject.kept) Kill(go);
            }
            SceneManager.activeScene = new Scene(name, index);
            awakeQueue = new List<MonoBehaviour>();
            buildList[index].build();
            List<MonoBehaviour> queued = awakeQueue;
            awakeQueue = null;
            foreach (MonoBehaviour b in queued)
            {
                // Awake goes to every queued behaviour that is not destroyed, even on an inactive
                // object, whereas Unity holds Awake back until the object is first active.
                if (!b.destroyed) Send(b, "Awake");
            }
            SceneManager.RaiseSceneLoaded();
            if (!firstLoadDone)
            {
                firstLoadDone = true;
                RunAfterSceneLoadMethods();
            }
        }

        static void RunAfterSceneLoadMethods()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "Assembly-CSharp"))
            {
                foreach (MethodInfo method in assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
                {
                    RuntimeInitializeOnLoadMethodAttribute attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (attribute != null && attribute.loadType == RuntimeInitializeLoadType.AfterSceneLoad) Invoke(null, method, null);
                }
            }
        }

        internal static void Added(Component component)
        {
            if (!(component is MonoBehaviour behaviour)) return;
            behaviours.Add(behaviour);
            // With no scene being built, Awake is sent at once instead, again whatever the
            // object's active state.
            if (awakeQueue != null) awakeQueue.Add(behaviour);
            else Send(behaviour, "Awake");
        }

        static void Send(MonoBehaviour behaviour, string message)
        {
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                messages[(type, message)] = method;
            }
            if (method != null) Invoke(behaviour, method, null);
        }

        // As in Unity, an exception in a script is logged and the frame goes on.
        internal static void Invoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (Object.IsNull(owner) || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive or destroyed!");
                return null;
            }
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        static bool Ready(Coroutine c)
        {
            if (c.wait is WaitForSeconds) return Time.scaledClock + 1e-6 >= c.until;
            if (c.wait is WaitForSecondsRealtime) return Time.unscaledClock + 1e-6 >= c.until;
            // Anything else yielded resumes in the next frame, including a Coroutine or
            // IEnumerator, for which Unity waits until it has finished.
            return true;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                coroutines.Remove(c);
                return;
            }
            c.frame = Time.frameCount;
            c.wait = c.routine.Current;
            if (c.wait is WaitForSeconds w) c.until = Time.scaledClock + w.seconds;
            if (c.wait is WaitForSecondsRealtime r) c.until = Time.unscaledClock + r.seconds;
        }

        internal static void StopCoroutinesUnder(GameObject go)
        {
            coroutines.RemoveAll(c => IsUnder(c.owner.transform, go.transform));
        }

        static bool IsUnder(Transform t, Transform ancestor)
        {
            return !ReferenceEquals(t, null) && (ReferenceEquals(t, ancestor) || IsUnder(t.parent, ancestor));
        }

        internal static void MarkForDestroy(Object obj)
        {
            if (!Object.IsNull(obj)) toDestroy.Add(obj);
        }

        static void ProcessDestroy()
        {
            foreach (Object obj in toDestroy.ToArray())
            {
                // Only GameObjects and non-Transform components are handled, so a Transform passed
                // to Destroy is dropped without a message, where Unity refuses it with an error.
                if (obj is GameObject go)
                {
                    foreach (GameObject gone in objects.Where(o => IsUnder(o.transform, go.transform)).ToArray()) Kill(gone);
                    go.transform.SetParent(null);
                }
                else if (obj is Component component && !(obj is Transform))
                {
                    component.gameObject.components.Remove(component);
                    Kill(component);
                }
            }
            toDestroy.Clear();
        }

        static void Kill(GameObject go)
        {
            // No OnDestroy or OnDisable is sent here, while Unity sends OnDestroy to each
            // behaviour and OnDisable to those that were enabled.
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component component in go.components) Kill(component);
        }

        static void Kill(Component component)
        {
            component.destroyed = true;
            if (component is MonoBehaviour behaviour)
            {
                behaviours.Remove(behaviour);
                coroutines.RemoveAll(c => ReferenceEquals(c.owner, behaviour));
            }
        }
    }
}
