// Stand-in for Unity's camera, screen and display settings (UnityEngine): a camera projects points with its
// field of view and the screen size, and the settings are records, so the game's code can run without the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000f;
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private int m_CullingMask = -1;
        private float? aspectOverride;

        /// <summary>The first enabled camera tagged MainCamera, else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var camera in FindObjectsOfType<Camera>())
                {
                    if (!camera.isActiveAndEnabled) continue;
                    if (camera.CompareTag("MainCamera")) return camera;
                    first ??= camera;
                }
                return first;
            }
        }

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }
        public float farClipPlane { get => m_FarClipPlane; set => m_FarClipPlane = value; }
        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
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

        /// <summary>A ray from the near plane through the viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector2 half = HalfExtents;
            Vector3 offset = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, 1f);
            Quaternion rotation = transform.rotation;
            if (m_Orthographic)
                return new Ray(transform.position + rotation * new Vector3(offset.x, offset.y, m_NearClipPlane), rotation * Vector3.forward);
            return new Ray(transform.position + rotation * (offset * m_NearClipPlane), rotation * offset.normalized);
        }

        public Ray ScreenPointToRay(Vector3 position) =>
            ViewportPointToRay(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
    }

    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }

        public override string ToString() => $"{width} x {height}";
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

        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }

        public static Resolution currentResolution => new Resolution { width = width, height = height };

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

        public static void SetResolution(int width, int height, bool fullscreen) =>
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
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
