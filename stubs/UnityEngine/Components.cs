// Stand-in for the 2D game engine, which can't be had here: the components that show, sound and
// collide. Nothing is drawn or played: what a screen or a speaker would give is one trace line.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public int sortingOrder { get; set; }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Starts at 1.6 here, while a new Unity camera has an orthographicSize of 5.
        /// </summary>
        private float size = 1.6f;

        /// <summary>The first enabled camera of an active object.</summary>
        public static Camera main
        {
            get
            {
                // Returns the first live camera whatever its tag; Unity's Camera.main only returns
                // a camera tagged MainCamera.
                foreach (Camera cam in EngineLoop.Live<Camera>()) return cam;
                return null;
            }
        }

        /// <summary>Half the height of the view, in world units.</summary>
        public float orthographicSize
        {
            get => size;
            set
            {
                if (value != size) EngineLoop.Trace("camera size " + EngineLoop.Num(value));
                size = value;
            }
        }

        /// <summary>Screen pixels, origin at the bottom left, to world units of an orthographic view.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = size * 2f / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, p.z);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Writable fields here so the host can set them; in Unity Screen.width and Screen.height
        /// are read-only and report the real display.
        /// </summary>
        public static int width = 480;
        public static int height = 320;
    }

    /// <summary>A box of size times its object's world scale, centred on its object's position.</summary>
    public class Collider2D : Behaviour
    {
        public Vector2 size;
    }

    public static class Physics2D
    {
        /// <summary>The first enabled collider of an active object whose box holds the point.</summary>
        public static Collider2D OverlapPoint(Vector2 point)
        {
            foreach (Collider2D col in EngineLoop.Live<Collider2D>())
            {
                Vector3 p = col.transform.position;
                Vector3 s = col.transform.worldScale;
                if (System.Math.Abs(point.x - p.x) < col.size.x * s.x / 2f && System.Math.Abs(point.y - p.y) < col.size.y * s.y / 2f) return col;
            }
            return null;
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        private float vol = 1f;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public float volume
        {
            get => vol;
            set
            {
                if (isPlaying && value != vol) EngineLoop.Trace("volume " + gameObject.name + " " + clip.name + " " + EngineLoop.Num(value));
                vol = value;
            }
        }

        public void Play()
        {
            isPlaying = true;
            EngineLoop.Trace("play " + gameObject.name + " " + clip.name + " " + EngineLoop.Num(vol) + (loop ? " loop" : ""));
        }

        public void Stop()
        {
            if (isPlaying) EngineLoop.Trace("stop " + gameObject.name + " " + clip.name);
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            EngineLoop.Trace("se " + oneShot.name + " " + EngineLoop.Num(volumeScale));
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        IPhonePlayer,
    }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

        public static void OpenURL(string url)
        {
            EngineLoop.Trace("url " + url);
        }
    }

    public enum KeyCode
    {
        Backspace,
        Return,
        Escape,
        Space,
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow,
        RightControl,
        JoystickButton0,
        Joystick1Button0, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4,
        Joystick2Button0, Joystick2Button1, Joystick2Button2, Joystick2Button3, Joystick2Button4,
        Joystick3Button0, Joystick3Button1, Joystick3Button2, Joystick3Button3, Joystick3Button4,
        Joystick4Button0, Joystick4Button1, Joystick4Button2, Joystick4Button3, Joystick4Button4,
    }

    /// <summary>Set each frame by the host. No joystick is attached, so every axis is 0.</summary>
    public static class Input
    {
        private static HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static bool mouseHeld;
        private static bool mouseDown;

        public static Vector3 mousePosition { get; private set; }

        public static void SetFrame(IEnumerable<KeyCode> keys, bool mouse, Vector3 mousePos)
        {
            HashSet<KeyCode> now = new HashSet<KeyCode>(keys);
            down = new HashSet<KeyCode>(now);
            down.ExceptWith(held);
            held = now;
            mouseDown = mouse && !mouseHeld;
            mouseHeld = mouse;
            mousePosition = mousePos;
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool anyKey => held.Count > 0 || mouseHeld;
        public static float GetAxisRaw(string axisName) => 0f;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        private string value = "";

        public string text
        {
            get => value;
            set
            {
                this.value = value;
                EngineLoop.Trace("text " + gameObject.name + ": " + value);
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
    }
}
