// Stand-in for Unity's materials, shaders and textures (UnityEngine): records of named properties, keywords and
// pixels so the game's code can run without the engine. Nothing is drawn.
using System;
using System.Collections.Generic;
using Unity.Collections;

namespace UnityEngine
{
    /// <summary>Stable ids for property and parameter names (Shader.PropertyToID, Animator.StringToHash).</summary>
    internal static class NameIds
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();

        public static int Get(string name)
        {
            name ??= string.Empty;
            lock (Ids)
            {
                if (!Ids.TryGetValue(name, out int id)) Ids[name] = id = Ids.Count + 1;
                return id;
            }
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Known = new Dictionary<string, Shader>();
        private static readonly Dictionary<int, float> GlobalFloats = new Dictionary<int, float>();
        private static readonly Dictionary<int, Vector4> GlobalVectors = new Dictionary<int, Vector4>();

        static Shader()
        {
            EngineLoop.Resetting += () =>
            {
                GlobalFloats.Clear();
                GlobalVectors.Clear();
            };
        }

        /// <summary>Any name is found: the shader is a named record made on first request.</summary>
        public static Shader Find(string name)
        {
            if (!Known.TryGetValue(name, out var shader) || shader == null) Known[name] = shader = new Shader { name = name };
            return shader;
        }

        public static int PropertyToID(string name) => NameIds.Get(name);

        public static void SetGlobalFloat(string name, float value) => SetGlobalFloat(PropertyToID(name), value);
        public static void SetGlobalFloat(int nameID, float value) => GlobalFloats[nameID] = value;
        public static float GetGlobalFloat(string name) => GetGlobalFloat(PropertyToID(name));
        public static float GetGlobalFloat(int nameID) => GlobalFloats.TryGetValue(nameID, out var v) ? v : 0f;
        public static void SetGlobalInt(string name, int value) => SetGlobalFloat(name, value);
        public static void SetGlobalInt(int nameID, int value) => SetGlobalFloat(nameID, value);
        public static int GetGlobalInt(string name) => (int)GetGlobalFloat(name);
        public static int GetGlobalInt(int nameID) => (int)GetGlobalFloat(nameID);
        public static void SetGlobalVector(string name, Vector4 value) => SetGlobalVector(PropertyToID(name), value);
        public static void SetGlobalVector(int nameID, Vector4 value) => GlobalVectors[nameID] = value;
        public static Vector4 GetGlobalVector(string name) => GetGlobalVector(PropertyToID(name));
        public static Vector4 GetGlobalVector(int nameID) => GlobalVectors.TryGetValue(nameID, out var v) ? v : default;
        public static void SetGlobalColor(string name, Color value) => SetGlobalVector(name, Material.ToVector(value));
        public static void SetGlobalColor(int nameID, Color value) => SetGlobalVector(nameID, Material.ToVector(value));
        public static Color GetGlobalColor(string name) => Material.ToColor(GetGlobalVector(name));
        public static Color GetGlobalColor(int nameID) => Material.ToColor(GetGlobalVector(nameID));
    }

    public class Material : Object
    {
        private static readonly int ColorId = Shader.PropertyToID("_Color");
        private static readonly int MainTexId = Shader.PropertyToID("_MainTex");

        // Ints are kept as floats and colours as vectors, so either accessor reads what the other wrote.
        private Dictionary<int, float> floats = new Dictionary<int, float>();
        private Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        private Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        private HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        /// <summary>A copy with the source's shader, properties and keywords.</summary>
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            shader = source.shader;
            name = source.name;
            floats = new Dictionary<int, float>(source.floats);
            vectors = new Dictionary<int, Vector4>(source.vectors);
            textures = new Dictionary<int, Texture>(source.textures);
            keywords = new HashSet<string>(source.keywords);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get => GetColor(ColorId);
            set => SetColor(ColorId, value);
        }

        public Texture mainTexture
        {
            get => GetTexture(MainTexId);
            set => SetTexture(MainTexId, value);
        }

        internal static Vector4 ToVector(Color c) => new Vector4(c.r, c.g, c.b, c.a);
        internal static Color ToColor(Vector4 v) => new Color(v.x, v.y, v.z, v.w);

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => floats[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out var v) ? v : 0f;

        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int nameID, int value) => SetFloat(nameID, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int nameID) => (int)GetFloat(nameID);

        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => vectors[nameID] = value;
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => vectors.TryGetValue(nameID, out var v) ? v : default;

        public void SetColor(string name, Color value) => SetVector(name, ToVector(value));
        public void SetColor(int nameID, Color value) => SetVector(nameID, ToVector(value));
        public Color GetColor(string name) => ToColor(GetVector(name));
        public Color GetColor(int nameID) => ToColor(GetVector(nameID));

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => textures[nameID] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => textures.TryGetValue(nameID, out var v) ? v : null;

        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>An RGBA32 texture whose pixels are kept in memory.</summary>
    public class Texture2D : Texture
    {
        private readonly byte[] data;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            data = new byte[Math.Max(0, width * height) * 4];
        }

        /// <summary>Number of Apply calls, i.e. uploads a real engine would have made.</summary>
        public int appliedCount { get; private set; }

        public NativeArray<T> GetRawTextureData<T>() where T : struct
        {
            int size = System.Runtime.CompilerServices.Unsafe.SizeOf<T>();
            return new NativeArray<T>(data, 0, data.Length / size);
        }

        public Color32 GetPixel32(int x, int y)
        {
            int i = (Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)) * 4;
            return new Color32(data[i], data[i + 1], data[i + 2], data[i + 3]);
        }

        public Color GetPixel(int x, int y) => GetPixel32(x, y);

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) => appliedCount++;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot };
    }
}
