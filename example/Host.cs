/*
 * Runs the game without a player, driven by text commands. Boot registers the scene builder and
 * starts the engine with the game's assembly. Each input helper sets key or pointer state on
 * EngineHost and then advances whole frames, so an action takes effect only through the frames it
 * runs. Screen reads back what the UI shows, through Texts and the main camera's position. Run
 * parses one command line and sends it to those helpers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace CosmicIntern.Example
{
    /// <summary>
    /// The engine's host part: boots the stand-in with the game's scene, runs frames at 60 a second,
    /// feeds keys and the mouse, and reads what the screen shows.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Simulated frames per second; Wait turns seconds into a frame count with it.
        /// </summary>
        const int FramesPerSecond = 60;

        public static void Boot(string prefsFile = null)
        {
            // A prefs file is passed to EngineHost only when one is given.
            if (prefsFile != null) EngineHost.SetPrefsFile(prefsFile);
            EngineHost.RegisterScene(SceneBuilder.ScenePath, SceneBuilder.Build);
            EngineHost.Boot(typeof(GameManager).Assembly);
        }

        /// <summary>
        /// Wait checks this before each frame and stops stepping once a quit has been requested.
        /// </summary>
        public static bool Quit => EngineHost.QuitRequested;

        /// <summary>The window closes: the game quits as Unity's player quits it.</summary>
        public static void Close() => Application.Quit();

        /// <summary>The window loses or regains focus.</summary>
        public static void Focus(bool focused) => EngineHost.SetFocus(focused);

        public static void Wait(float seconds)
        {
            // For example, 0.5 s gives Round(30) = 30 frames. 0.004 s rounds to 0, and Math.Max
            // raises it to 1, so every wait, even a zero or negative one, runs at least one frame
            // unless a quit is already requested.
            for (var i = Math.Max(1, (int)Math.Round(seconds * FramesPerSecond)); i > 0 && !Quit; i--) EngineHost.Frame();
        }

        public static void Press(Key key)
        {
            // The key is down for exactly one frame. The release is set without a frame of its
            // own, so it is first seen on the next frame that a later command runs.
            EngineHost.SetKey(key, true);
            EngineHost.Frame();
            EngineHost.SetKey(key, false);
        }

        public static void Hold(IEnumerable<Key> keys, float seconds)
        {
            // The keys are materialised once, so the release loop releases exactly the keys that
            // were pressed, even if the sequence is lazy.
            var held = keys.ToArray();
            foreach (var key in held) EngineHost.SetKey(key, true);
            Wait(seconds);
            foreach (var key in held) EngineHost.SetKey(key, false);
        }

        public static void Click(float x, float y)
        {
            // Move, press and release each get their own frame, so the game sees the pointer
            // arrive before the button goes down.
            EngineHost.MovePointer(new Vector2(x, y));
            EngineHost.Frame();
            EngineHost.PressPointer();
            EngineHost.Frame();
            EngineHost.ReleasePointer();
            EngineHost.Frame();
        }

        public static void Drag(float x1, float y1, float x2, float y2)
        {
            const int steps = 10;
            EngineHost.MovePointer(new Vector2(x1, y1));
            EngineHost.Frame();
            EngineHost.PressPointer();
            EngineHost.Frame();
            for (var i = 1; i <= steps; i++)
            {
                // The button goes down at the start point, then the pointer moves in ten equal
                // steps. From (100, 200) to (300, 200), step 5 is at (200, 200), and step 10 lands
                // exactly on (x2, y2) before the release.
                EngineHost.MovePointer(new Vector2(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps));
                EngineHost.Frame();
            }
            EngineHost.ReleasePointer();
            EngineHost.Frame();
        }

        /// <summary>
        /// Each visible text on an overlay canvas, top to bottom, with its screen centre: not hidden by
        /// a canvas group, and not under an opaque image that takes the pointer and is drawn after it.
        /// </summary>
        public static List<(string text, Vector2 centre)> Texts()
        {
            // Buffer reused for every text; GetWorldCorners fills its four entries.
            var corners = new Vector3[4];
            // Only enabled root overlay canvases count. Sorting by sortingOrder, and then taking
            // each canvas's graphics in hierarchy order, makes a later entry in drawn one that is
            // drawn over an earlier one. OrderBy is stable, so canvases with equal sortingOrder
            // keep the order FindObjectsByType returns.
            var drawn = UnityEngine.Object.FindObjectsByType<Canvas>()
                .Where(c => c.enabled && c.rootCanvas == c && c.renderMode == RenderMode.ScreenSpaceOverlay)
                .OrderBy(c => c.sortingOrder)
                .SelectMany(c => c.GetComponentsInChildren<Graphic>())
                .Where(g => g.enabled && !Hidden(g.transform)).ToList();
            var shown = new List<(string text, Vector2 centre)>();
            for (var i = 0; i < drawn.Count; i++)
            {
                // Only Text components count, and only those with non-blank text and an alpha
                // above 0.01.
                if (!(drawn[i] is Text text) || string.IsNullOrWhiteSpace(text.text) || text.color.a <= 0.01f) continue;
                text.rectTransform.GetWorldCorners(corners);
                // Centre is the midpoint of the bottom-left (0) and top-right (2) corners. On an
                // overlay canvas these world corners are screen pixels.
                var centre = (Vector2)((corners[0] + corners[2]) / 2);
                // Texts whose centre falls outside the 1600 x 1000 screen are dropped.
                if (centre.x < 0 || centre.x > 1600 || centre.y < 0 || centre.y > 1000) continue;
                // A text counts as covered only by a later Image or RawImage that takes raycasts,
                // has alpha of at least 0.95 and contains the centre. A scrim at alpha 0.93, or
                // any image with raycastTarget off, never hides it.
                if (drawn.Skip(i + 1).Any(g => (g is Image || g is RawImage) && g.raycastTarget && g.color.a >= 0.95f
                    && RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, centre))) continue;
                // Line breaks are flattened so each text prints on one line: "ESC\nCLOSE" becomes
                // "ESC / CLOSE".
                shown.Add((text.text.Replace("\r", "").Replace("\n", " / "), centre));
            }
            // Rows run top to bottom by y rounded to whole pixels, so texts at y 870.2 and 869.8
            // share a row and sort left to right by x.
            return shown.OrderByDescending(t => Math.Round(t.centre.y)).ThenBy(t => t.centre.x).ToList();
        }

        static bool Hidden(Transform t)
        {
            // Walks up every ancestor. One enabled CanvasGroup with alpha at most 0.01 anywhere up
            // the chain hides the graphic.
            for (; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && g.enabled && g.alpha <= 0.01f) return true;
            return false;
        }

        public static string Screen()
        {
            // Invariant culture keeps the decimal format the same on any locale. Centres print as
            // whole numbers.
            var lines = Texts().Select(t => string.Format(CultureInfo.InvariantCulture, "  {0}  @ ({1:0}, {2:0})", t.text, t.centre.x, t.centre.y)).ToList();
            var camera = Camera.main;
            // The camera line is added only when a main camera exists.
            if (camera) lines.Add(string.Format(CultureInfo.InvariantCulture, "  camera view centre ({0:0.0}, {1:0.0})", camera.transform.position.x, camera.transform.position.y));
            return "--- screen at " + Time.unscaledTime.ToString("0.00", CultureInfo.InvariantCulture) + " s ---\n" + string.Join("\n", lines);
        }

        /// <summary>
        /// "leftShift+w" gives [LeftShift, W]; matching ignores case. Enum.Parse throws on a name
        /// that is not a Key.
        /// </summary>
        public static Key[] Keys(string names) =>
            names.Split('+').Select(n => (Key)Enum.Parse(typeof(Key), n, true)).ToArray();

        /// <summary>Runs one command line of the example; returns what it prints, or null.</summary>
        public static string Run(string line)
        {
            // Repeated spaces produce no empty parts.
            var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with "#" do nothing and print nothing.
            if (parts.Length == 0 || parts[0].StartsWith("#")) return null;
            // Numbers parse with the invariant culture, so "0.5" works everywhere. A missing
            // argument throws from the array index.
            float Number(int i) => float.Parse(parts[i], CultureInfo.InvariantCulture);
            switch (parts[0].ToLowerInvariant())
            {
                case "wait": Wait(Number(1)); return null;
                // Press uses only the first key of a "+" combination.
                case "press": Press(Keys(parts[1])[0]); return null;
                case "hold": Hold(Keys(parts[1]), Number(2)); return null;
                case "click": Click(Number(1), Number(2)); return null;
                case "drag": Drag(Number(1), Number(2), Number(3), Number(4)); return null;
                case "screen": return Screen();
                // Only the exact word "on" focuses the window; any other word unfocuses it.
                case "focus": Focus(parts[1] == "on"); return null;
                // An unknown command is reported in the output instead of throwing.
                default: return "unknown command: " + line;
            }
        }
    }
}
