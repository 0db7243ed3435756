// Plain stand-in of the Unity engine, written for the CosmicIntern scripts: application, debug,
// prefs, assets, renderers, lights, camera and audio. They keep their values; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum SystemLanguage { Belarusian, English, Russian, Ukrainian, Unknown }
    public enum CursorLockMode { None, Locked, Confined }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum TextureFormat { RGBA32 = 4 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum SpriteMeshType { FullRect, Tight }
    public enum SpriteDrawMode { Simple, Sliced, Tiled }
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public static class Application
    {
        public static bool isPlaying => true;
        /// <summary>The machine's UI language (languages the scripts don't name are Unknown).</summary>
        public static SystemLanguage systemLanguage => System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName switch
        {
            "be" => SystemLanguage.Belarusian,
            "en" => SystemLanguage.English,
            "ru" => SystemLanguage.Russian,
            "uk" => SystemLanguage.Ukrainian,
            _ => SystemLanguage.Unknown,
        };

        /// <summary>
        /// Unlike Unity, which closes the player, this only makes the Engine.Call with
        /// "OnApplicationQuit" and sets EngineHost.QuitRequested; any later call returns at once.
        /// </summary>
        public static void Quit()
        {
            if (EngineHost.QuitRequested) return;
            Engine.Call("OnApplicationQuit");
            EngineHost.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        /// <summary>
        /// The context argument is ignored here, while Unity uses it to link the message to an
        /// object.
        /// </summary>
        public static void LogError(object message, Object context) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    /// <summary>
    /// The size is fixed at 1600 by 1000, whereas Unity reports the real resolution.
    /// </summary>
    internal static class Screen
    {
        public const int Width = 1600, Height = 1000;
        public static int width => Width;
        public static int height => Height;
    }

    /// <summary>Kept in one text file: a line per key, "key\ttype\tvalue"; read on first use, written by Save().</summary>
    public static class PlayerPrefs
    {
        static string file = "PlayerPrefs.txt";
        static Dictionary<string, object> values;

        internal static void SetFile(string path) { file = path; values = null; }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (!File.Exists(file)) return values;
                foreach (var line in File.ReadAllLines(file))
                {
                    var parts = line.Split('\t');
                    if (parts.Length != 3) continue;
                    values[parts[0]] = parts[1] == "int"
                        ? int.Parse(parts[2], CultureInfo.InvariantCulture)
                        : (object)float.Parse(parts[2], CultureInfo.InvariantCulture);
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;

        public static void Save() => File.WriteAllLines(file, Values.Select(kv =>
            kv.Key + "\t" + (kv.Value is int ? "int" : "float") + "\t" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
    }

    public static class Resources
    {
        /// <summary>
        /// Gives a new empty object named after the path, unlike Unity, which loads the engine's
        /// built-in asset.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object, new() => new T { name = path };
    }

    /// <summary>
    /// Nothing is drawn here, unlike in Unity's scene view.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>
        /// Never gives null here, unlike Unity, which returns null for an unknown shader.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name)
        {
            // Ids count up from 1 in the order names are first asked for, so they are not Unity's
            // values.
            if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1;
            return id;
        }
        public static void SetGlobalVector(int nameID, Vector4 value) { }
    }

    /// <summary>A material keeps no shader properties here: nothing is drawn.</summary>
    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; name = shader ? shader.name : "Material"; }
        public Shader shader { get; set; }
        public bool HasProperty(string name) => false;
        public float GetFloat(string name) => 0;
    }

    public sealed class Font : Object
    {
        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size) => new Font { name = fontnames.FirstOrDefault() };
    }

    public class Texture : Object
    {
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    /// <summary>A texture keeps no pixels here: nothing is drawn.</summary>
    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { }

        public void SetPixels(Color[] colors) { }
        public void SetPixels32(Color32[] colors) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        /// <summary>
        /// The texture, extrude, meshType and border arguments are ignored here.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border) =>
            Create(texture, rect, pivot, pixelsPerUnit);
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }
        public Color[] colors { get; set; }
        public void MarkDynamic() { }
        public void RecalculateBounds() { }
    }

    public static class SortingLayer
    {
        public static int NameToID(string name) => name == "Default" ? 0 : Shader.PropertyToID("sortingLayer/" + name);
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public bool receiveShadows { get; set; }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
        /// <summary>
        /// Unlike Unity, which measures the mesh or sprite, the box is centred on the transform
        /// position and takes no account of rotation or pivot; a MeshRenderer always counts as one
        /// unit per axis before scaling.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.Scale(transform.lossyScale, LocalSize));
        internal virtual Vector3 LocalSize => Vector3.one;
    }

    public sealed class MeshFilter : Component { public Mesh sharedMesh { get; set; } }
    public sealed class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        public SpriteMaskInteraction maskInteraction { get; set; }
        internal override Vector3 LocalSize => drawMode != SpriteDrawMode.Simple ? (Vector3)size
            : sprite ? new Vector3(sprite.rect.width / sprite.pixelsPerUnit, sprite.rect.height / sprite.pixelsPerUnit, 0) : Vector3.zero;
    }

    public sealed class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
        public float alphaCutoff { get; set; }
        public bool isCustomRangeActive { get; set; }
        public int frontSortingLayerID { get; set; }
        public int frontSortingOrder { get; set; }
        public int backSortingLayerID { get; set; }
        public int backSortingOrder { get; set; }
    }

    public sealed class TextMesh : Component { public string text { get; set; } }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetBool(string name, bool value) => bools[name] = value;
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// Unity gives null when no camera is tagged "MainCamera"; here any camera is returned
        /// instead.
        /// </summary>
        public static Camera main => Object.FindObjectsByType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera")
            ?? Object.FindAnyObjectByType<Camera>();

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var unit = Screen.height / (2 * orthographicSize);
            return new Vector3(Screen.width / 2f + local.x * unit, Screen.height / 2f + local.y * unit, local.z);
        }
    }

    public sealed class AudioClip : Object
    {
        internal float length;

        /// <summary>A silent clip of the given length.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
    }

    public sealed class AudioSource : Behaviour
    {
        static readonly List<AudioSource> sources = new List<AudioSource>();
        readonly List<(AudioClip clip, float left)> shots = new List<(AudioClip, float)>();
        float playLeft;
        bool paused, playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public float spatialBlend { get; set; }
        public bool isPlaying => !paused && (playing || shots.Count > 0);
        /// <summary>Every clip started on this source since it was made, in order (for the host and tests).</summary>
        public readonly List<AudioClip> played = new List<AudioClip>();

        void Awake() { sources.Add(this); }
        void OnEnable() { if (playOnAwake && clip) Play(); }
        void OnDestroy() { sources.Remove(this); }

        public void Play()
        {
            if (!clip) return;
            playing = true;
            paused = false;
            playLeft = clip.length;
            played.Add(clip);
        }

        public void Stop() { playing = paused = false; shots.Clear(); }
        public void Pause() { if (playing || shots.Count > 0) paused = true; }
        public void UnPause() => paused = false;
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1);
        /// <summary>
        /// volumeScale has no effect here.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!clip) return;
            shots.Add((clip, clip.length));
            played.Add(clip);
        }

        /// <summary>
        /// Clip time here passes only through calls to this method, never on its own; a looping
        /// Play() keeps isPlaying true until Stop() is called.
        /// </summary>
        internal static void Advance(float dt)
        {
            sources.RemoveAll(s => !s);
            foreach (var s in sources)
            {
                if (s.paused || !s.isActiveAndEnabled) continue;
                for (var i = s.shots.Count - 1; i >= 0; i--)
                    if ((s.shots[i] = (s.shots[i].clip, s.shots[i].left - dt)).left <= 0) s.shots.RemoveAt(i);
                if (s.playing && !s.loop && (s.playLeft -= dt) <= 0) s.playing = false;
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
    public sealed class SortingGroup : Behaviour { public int sortingOrder { get; set; } }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class Light2D : Behaviour
    {
        public enum LightType { Parametric, Freeform, Sprite, Point, Global }
        public LightType lightType { get; set; } = LightType.Point;
        public float intensity { get; set; } = 1;
        public Color color { get; set; } = Color.white;
        public float pointLightInnerRadius { get; set; }
        public float pointLightOuterRadius { get; set; } = 1;
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Holds the namespace the scripts import; they use nothing from it.</summary>
    internal static class NamespaceMarker { }
}
