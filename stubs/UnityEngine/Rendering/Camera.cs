// Stand-in for Unity's camera, screen and display settings (UnityEngine): a camera projects points with its
// field of view and the screen size, and the settings are records, so the game's code can run without the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        private float? aspectOverride;

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        public float aspect
        {
            get => aspectOverride ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f);
            set => aspectOverride = value;
        }

        // Half the view's height and width at distance 1 (perspective) or in units (orthographic).
        private Vector2 HalfExtents
        {
            get
            {
                float h = m_Orthographic ? m_OrthographicSize : Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
                return new Vector2(h * aspect, h);
            }
        }

        /// <summary>x and y from 0 to 1 across the view, z the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents;
            float scale = m_Orthographic ? 1f : local.z;
            return new Vector3(0.5f + local.x / (2f * half.x * scale), 0.5f + local.y / (2f * half.y * scale), local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
    }

    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    /// <summary>The display; its size and modes are records the host may change.</summary>
    public static class Screen
    {
        private static readonly Resolution[] DefaultResolutions =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 }
        };

        private static Resolution[] available = DefaultResolutions;

        static Screen()
        {
            EngineLoop.Resetting += Reset;
            Reset();
        }

        private static void Reset()
        {
            available = DefaultResolutions;
            width = 1920;
            height = 1080;
            fullScreenMode = FullScreenMode.FullScreenWindow;
        }

        public static int width { get; private set; }
        public static int height { get; private set; }
        public static FullScreenMode fullScreenMode { get; set; }

        /// <summary>Copies of the display's modes, smallest first.</summary>
        public static Resolution[] resolutions => (Resolution[])available.Clone();

        /// <summary>Not a Unity API: the host sets the display's modes (smallest first).</summary>
        public static void SetAvailableResolutions(IEnumerable<Resolution> modes) => available = new List<Resolution>(modes).ToArray();

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }
    }

    public static class QualitySettings
    {
        static QualitySettings() => EngineLoop.Resetting += () => vSyncCount = 1;

        public static int vSyncCount { get; set; } = 1;
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class Cursor
    {
        static Cursor()
        {
            EngineLoop.Resetting += () =>
            {
                lockState = CursorLockMode.None;
                visible = true;
            };
        }

        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    /// <summary>Editor drawing aids: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class LightProbes
    {
        /// <summary>Light probes are not baked here, so there is nothing to rebuild.</summary>
        public static void TetrahedralizeAsync() { }
    }
}
