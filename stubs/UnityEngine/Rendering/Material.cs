// Stand-in for Unity's materials, shaders and textures (UnityEngine): records of named properties and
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

        public static int PropertyToID(string name) => NameIds.Get(name);

        public static void SetGlobalFloat(int nameID, float value) => GlobalFloats[nameID] = value;
        public static float GetGlobalFloat(string name) => GetGlobalFloat(PropertyToID(name));
        public static float GetGlobalFloat(int nameID) => GlobalFloats.TryGetValue(nameID, out var v) ? v : 0f;
        public static void SetGlobalVector(int nameID, Vector4 value) => GlobalVectors[nameID] = value;
        public static Vector4 GetGlobalVector(string name) => GetGlobalVector(PropertyToID(name));
        public static Vector4 GetGlobalVector(int nameID) => GlobalVectors.TryGetValue(nameID, out var v) ? v : default;
    }

    public class Material : Object
    {
        // Colours are kept as vectors, so either accessor reads what the other wrote.
        private Dictionary<int, float> floats = new Dictionary<int, float>();
        private Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        private Dictionary<int, Texture> textures = new Dictionary<int, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        /// <summary>A copy with the source's shader and properties.</summary>
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            shader = source.shader;
            name = source.name;
            floats = new Dictionary<int, float>(source.floats);
            vectors = new Dictionary<int, Vector4>(source.vectors);
            textures = new Dictionary<int, Texture>(source.textures);
        }

        public Shader shader { get; set; }

        internal static Vector4 ToVector(Color c) => new Vector4(c.r, c.g, c.b, c.a);
        internal static Color ToColor(Vector4 v) => new Color(v.x, v.y, v.z, v.w);

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => floats[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out var v) ? v : 0f;

        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => vectors[nameID] = value;
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => vectors.TryGetValue(nameID, out var v) ? v : default;

        public void SetColor(string name, Color value) => SetVector(name, ToVector(value));
        public Color GetColor(string name) => ToColor(GetVector(name));
        public Color GetColor(int nameID) => ToColor(GetVector(nameID));

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => textures[nameID] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => textures.TryGetValue(nameID, out var v) ? v : null;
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
            // Only the top level is kept, width*height*4 bytes, whereas Unity's two-argument
            // constructor also builds a mip chain, so its raw data is longer.
            data = new byte[Math.Max(0, width * height) * 4];
        }

        /// <summary>Number of Apply calls, i.e. uploads a real engine would have made.</summary>
        public int appliedCount { get; private set; }

        public NativeArray<T> GetRawTextureData<T>() where T : struct
        {
            int size = System.Runtime.CompilerServices.Unsafe.SizeOf<T>();
            return new NativeArray<T>(data, 0, data.Length / size);
        }

        /// <summary>
        /// Both arguments are ignored and the pixels stay readable, whereas Unity with
        /// makeNoLongerReadable true drops the CPU copy so later pixel reads fail.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) => appliedCount++;
    }

    public class Sprite : Object { }
}
