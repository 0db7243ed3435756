// Plain stand-in of the Unity engine, written for the CosmicIntern scripts: keyboard and input actions (state only).
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>Keyboard keys, by their physical (US layout) position; a small subset of Unity's.</summary>
    public enum Key
    {
        /// <summary>
        /// These numeric values differ from Unity's Key enum, so casting a Key to or from int does
        /// not give Unity's numbers.
        /// </summary>
        None,
        Space, Enter, Escape,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftArrow, RightArrow, UpArrow, DownArrow,
        NumpadEnter,
    }

    /// <summary>The keyboard. There is always one; the host sets its keys and starts each frame.</summary>
    public class Keyboard
    {
        static readonly int count = MaxKey() + 1;
        static readonly bool[] wanted = new bool[count];
        static readonly bool[] wentDown = new bool[count];
        static readonly Keyboard instance = new Keyboard(); // after count: initialisers run in order

        readonly KeyControl[] controls = new KeyControl[count];

        Keyboard()
        {
            for (int i = 1; i < count; i++) controls[i] = new KeyControl();
        }

        static int MaxKey()
        {
            int max = 0;
            foreach (Key k in Enum.GetValues(typeof(Key))) max = Math.Max(max, (int)k);
            return max;
        }

        /// <summary>
        /// This always returns the one keyboard and is never null, unlike Unity, where current is
        /// null when no keyboard is present.
        /// </summary>
        public static Keyboard current => instance;

        public KeyControl this[Key key]
        {
            get
            {
                int i = (int)key;
                if (i <= 0 || i >= count) throw new ArgumentOutOfRangeException(nameof(key), key, "Key is not a keyboard key");
                return controls[i];
            }
        }

        public KeyControl aKey => this[Key.A];
        public KeyControl dKey => this[Key.D];
        public KeyControl eKey => this[Key.E];
        public KeyControl sKey => this[Key.S];
        public KeyControl wKey => this[Key.W];
        public KeyControl spaceKey => this[Key.Space];
        public KeyControl enterKey => this[Key.Enter];
        public KeyControl numpadEnterKey => this[Key.NumpadEnter];
        public KeyControl escapeKey => this[Key.Escape];
        public KeyControl leftArrowKey => this[Key.LeftArrow];
        public KeyControl rightArrowKey => this[Key.RightArrow];

        /// <summary>Host: the key is held down (true) or up (false) from the next frame on.</summary>
        internal static void SetKey(Key key, bool down)
        {
            int i = (int)key;
            if (i <= 0 || i >= count) return;
            if (down && !wanted[i]) wentDown[i] = true;
            wanted[i] = down;
        }

        /// <summary>Host, once at the start of every frame: applies the keys set since the last frame.</summary>
        internal static void BeginFrame()
        {
            for (int i = 1; i < count; i++)
            {
                var c = instance.controls[i];
                bool was = c.pressed;
                c.pressed = wanted[i];
                c.pressedThisFrame = (c.pressed && !was) || wentDown[i];
                wentDown[i] = false;
            }
        }

        /// <summary>Host, at boot: every key up, no pending presses.</summary>
        internal static void Reset()
        {
            Array.Clear(wanted, 0, count);
            Array.Clear(wentDown, 0, count);
            for (int i = 1; i < count; i++) { instance.controls[i].pressed = false; instance.controls[i].pressedThisFrame = false; }
        }

        internal static bool IsDown(Key key) { int i = (int)key; return i > 0 && i < count && instance.controls[i].pressed; }
    }

    /// <summary>An action of an input actions asset; reads its value from its keyboard 2D vector composites.</summary>
    public class InputAction
    {
        internal sealed class Composite
        {
            public readonly List<Key> up = new List<Key>(), down = new List<Key>(), left = new List<Key>(), right = new List<Key>();
        }

        internal readonly string name;
        internal readonly List<Composite> composites = new List<Composite>();
        bool isEnabled;

        internal InputAction(string name) { this.name = name; }

        public void Enable() => isEnabled = true;
        public void Disable() => isEnabled = false;

        /// <summary>
        /// Any type other than Vector2 yields default here, whereas Unity throws when the requested
        /// type does not match the action's value.
        /// </summary>
        public TValue ReadValue<TValue>() where TValue : struct
            => isEnabled && typeof(TValue) == typeof(Vector2) ? (TValue)(object)ReadVector2() : default;

        /// <summary>The composites' sum, clamped and normalised (the 2D vector's default mode).</summary>
        Vector2 ReadVector2()
        {
            float x = 0f, y = 0f;
            foreach (var c in composites)
            {
                x += (AnyDown(c.right) ? 1f : 0f) - (AnyDown(c.left) ? 1f : 0f);
                y += (AnyDown(c.up) ? 1f : 0f) - (AnyDown(c.down) ? 1f : 0f);
            }
            x = Math.Clamp(x, -1f, 1f);
            y = Math.Clamp(y, -1f, 1f);
            if (x != 0f || y != 0f)
            {
                float m = (float)Math.Sqrt(x * x + y * y);
                x /= m; y /= m;
            }
            return new Vector2(x, y);
        }

        static bool AnyDown(List<Key> list)
        {
            foreach (var k in list) if (Keyboard.IsDown(k)) return true;
            return false;
        }
    }

    internal sealed class InputActionMap
    {
        public string name;
        public readonly List<InputAction> actions = new List<InputAction>();
    }

    /// <summary>An input actions asset (Unity's .inputactions JSON). Copies made by Instantiate get their own actions.</summary>
    public class InputActionAsset : ScriptableObject
    {
        [SerializeField] string json;

        // Parsed lazily from json; owner tells whether the parse belongs to this object (a field-by-field
        // copy would otherwise share the original's actions and their enabled state).
        [NonSerialized] List<InputActionMap> maps;
        [NonSerialized] InputActionAsset owner;

        public static InputActionAsset FromJson(string json)
        {
            if (json == null) throw new ArgumentNullException(nameof(json));
            var asset = new InputActionAsset();
            asset.json = json;
            string assetName = asset.Parse();
            if (!string.IsNullOrEmpty(assetName)) asset.name = assetName;
            return asset;
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            if (actionNameOrId == null) throw new ArgumentNullException(nameof(actionNameOrId));
            if (maps == null || owner != this) Parse();
            string wanted = actionNameOrId.Trim();
            string mapName = null, actionName = wanted;
            int slash = wanted.IndexOf('/');
            if (slash >= 0) { mapName = wanted.Substring(0, slash); actionName = wanted.Substring(slash + 1); }
            // Only names are compared. Unlike Unity, an action's id is never matched.
            foreach (var map in maps)
                if (mapName == null || string.Equals(map.name, mapName, StringComparison.OrdinalIgnoreCase))
                    foreach (var action in map.actions)
                        if (string.Equals(action.name, actionName, StringComparison.OrdinalIgnoreCase)) return action;
            if (throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in '{name}'", nameof(actionNameOrId));
            return null;
        }

        string Parse()
        {
            maps = new List<InputActionMap>();
            owner = this;
            if (string.IsNullOrEmpty(json)) return null;
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using var doc = JsonDocument.Parse(json, options);
            var root = doc.RootElement;
            if (root.TryGetProperty("maps", out var mapsElement) && mapsElement.ValueKind == JsonValueKind.Array)
            {
                foreach (var m in mapsElement.EnumerateArray())
                {
                    var map = new InputActionMap { name = Str(m, "name") };
                    maps.Add(map);
                    if (m.TryGetProperty("actions", out var actions) && actions.ValueKind == JsonValueKind.Array)
                        foreach (var a in actions.EnumerateArray())
                            map.actions.Add(new InputAction(Str(a, "name")));
                    if (m.TryGetProperty("bindings", out var bindings) && bindings.ValueKind == JsonValueKind.Array)
                        ReadBindings(map, bindings);
                }
            }
            return Str(root, "name");
        }

        /// <summary>
        /// Only 2DVector composites whose parts are keyboard keys become input. Plain bindings,
        /// other composite kinds and other devices are skipped, so actions bound only through them
        /// always read zero, unlike in Unity.
        /// </summary>
        static void ReadBindings(InputActionMap map, JsonElement bindings)
        {
            InputAction.Composite composite = null;
            foreach (var b in bindings.EnumerateArray())
            {
                var action = FindIn(map, Str(b, "action"));
                string path = Str(b, "path") ?? "";
                if (Bool(b, "isComposite"))
                {
                    composite = null;
                    if (action != null && path.StartsWith("2DVector", StringComparison.OrdinalIgnoreCase))
                        action.composites.Add(composite = new InputAction.Composite());
                    continue;
                }
                if (Bool(b, "isPartOfComposite"))
                {
                    if (composite == null || !TryKey(path, out var partKey)) continue;
                    switch ((Str(b, "name") ?? "").ToLowerInvariant())
                    {
                        case "up": composite.up.Add(partKey); break;
                        case "down": composite.down.Add(partKey); break;
                        case "left": composite.left.Add(partKey); break;
                        case "right": composite.right.Add(partKey); break;
                    }
                    continue;
                }
                composite = null;
            }
        }

        static InputAction FindIn(InputActionMap map, string name)
        {
            foreach (var a in map.actions)
                if (string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase)) return a;
            return null;
        }

        /// <summary>"&lt;Keyboard&gt;/upArrow" -> Key.UpArrow; other devices and unknown keys give false.</summary>
        static bool TryKey(string path, out Key key)
        {
            key = Key.None;
            const string prefix = "<Keyboard>/";
            if (path == null || !path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) return false;
            string control = path.Substring(prefix.Length).Trim();
            if (control.Length == 0 || char.IsDigit(control[0]) || control[0] == '-' || control[0] == '+') return false;
            return Enum.TryParse(control, true, out key) && key != Key.None && Enum.IsDefined(typeof(Key), key);
        }

        static string Str(JsonElement e, string property)
            => e.ValueKind == JsonValueKind.Object && e.TryGetProperty(property, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

        static bool Bool(JsonElement e, string property)
            => e.ValueKind == JsonValueKind.Object && e.TryGetProperty(property, out var v) && v.ValueKind == JsonValueKind.True;
    }
}

namespace UnityEngine.InputSystem.Controls
{
    /// <summary>A button: held now, and pressed down in this frame.</summary>
    public class ButtonControl
    {
        internal bool pressed, pressedThisFrame;

        internal ButtonControl() { }

        public bool isPressed => pressed;
        public bool wasPressedThisFrame => pressedThisFrame;
    }

    /// <summary>One key of the keyboard.</summary>
    public class KeyControl : ButtonControl
    {
        internal KeyControl() { }
    }
}

namespace UnityEngine.InputSystem.UI
{
    /// <summary>The UI input module; only a marker component here, the event system does the pointer and submit work.</summary>
    public class InputSystemUIInputModule : MonoBehaviour
    {
    }
}
