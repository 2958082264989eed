// Stand-in for Unity's runtime services and plain components: Time, Input, Cursor, Debug, Application,
// the script attributes, coroutine waits, lights, colliders, renderers, audio and assets. Not Unity: no
// renderer, physics or sound device; each member keeps and returns the state the game gives it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        internal static double scaledClock;
        internal static double unscaledClock;

        internal static void Advance()
        {
            unscaledDeltaTime = Engine.FrameSeconds;
            // Every frame lasts exactly FrameSeconds, so with timeScale 0.5 deltaTime is 0.01 and
            // the scaled clock gains 0.01 per frame, while Unity measures the real frame time.
            deltaTime = Engine.FrameSeconds * timeScale;
            frameCount++;
            scaledClock += deltaTime;
            unscaledClock += unscaledDeltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            scaledClock = unscaledClock = 0;
        }
    }

    public enum KeyCode
    {
        None, Return, KeypadEnter, Escape, Space, Alpha1, Alpha2, Alpha3, UpArrow, DownArrow, W, A, S, D, E
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static float mouseX;
        internal static float mouseY;

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            // Any other axis name gives 0, where Unity throws for an axis that is not set up in
            // the input settings.
            return axisName == "Mouse X" ? mouseX : axisName == "Mouse Y" ? mouseY : 0f;
        }

        internal static void Release()
        {
            down.Clear();
            held.Clear();
            mouseX = mouseY = 0f;
        }
    }

    public enum CursorLockMode
    {
        None, Locked, Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public static class Application
    {
        internal static bool quitRequested;

        public static void Quit()
        {
            quitRequested = true;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad, BeforeSceneLoad
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }

        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType)
        {
            this.loadType = loadType;
        }
    }

    // Inspector and editor attributes: they do nothing here.
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    public class ContextMenuAttribute : Attribute
    {
        public ContextMenuAttribute(string itemName) { }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    public sealed class SerializeField : Attribute
    {
    }

    // Editor-only drawing: it draws nothing outside the editor.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public enum LightType
    {
        Spot, Directional, Point
    }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
    }

    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f);
    }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity;
        public Vector3 angularVelocity;
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class Material : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    // No sound device: it only keeps what is playing.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Stop, since no clip length is played out, whereas in
            // Unity it turns false when a non-looping clip ends.
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Canvas : Behaviour
    {
    }
}
