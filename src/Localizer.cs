/*
 * Replaces static UI text (legacy Text and TextMesh) with localized strings and re-applies them
 * whenever Loc raises Changed. On each scene load it clears its tracking and registers every such
 * component under the scene's roots; only text for which Loc.Static returns a value is tracked.
 * Each entry keeps the original source text and the value last written, so a later refresh skips
 * any component whose text has changed since then.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UIText = UnityEngine.UI.Text;

namespace CosmicIntern
{
    public static class Localizer
    {
        /// <summary>
        /// applied holds what this class last wrote; Apply compares it with the live text to tell
        /// whether something else has taken over the component.
        /// </summary>
        private sealed class Entry
        {
            public Component target;
            public string source;
            public string applied;
        }

        private static readonly List<Entry> entries = new List<Entry>();
        /// <summary>
        /// Holds every component seen since the last clear, tracked or not, so a second Register
        /// over the same hierarchy adds nothing.
        /// </summary>
        private static readonly HashSet<Component> known = new HashSet<Component>();

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void Init()
        {
            // The previous game is destroyed with its scene; discard references carefully.
            entries.Clear();
            known.Clear();
            // Removing before adding leaves exactly one handler each, even if Init runs more than
            // once in a process.
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
            Loc.Changed -= Refresh;
            Loc.Changed += Refresh;
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            entries.Clear();
            known.Clear();
            foreach (GameObject root in scene.GetRootGameObjects()) Register(root.transform);
        }

        public static void Register(Transform root)
        {
            if (!root) return;
            // Passing true includes inactive objects, so hidden panels are localized before they
            // are shown.
            foreach (UIText text in root.GetComponentsInChildren<UIText>(true)) Add(text, text.text);
            foreach (TextMesh label in root.GetComponentsInChildren<TextMesh>(true)) Add(label, label.text);
        }

        private static void Add(Component target, string source)
        {
            // The component is marked as known before the Loc check, so text rejected once is
            // never reconsidered, even if it changes later.
            if (!known.Add(target)) return; // avoid duplicate references if Register is run twice
            if (Loc.Static(source) == null) return; // gameplay-owned or unexpected text stays untouched

            Entry entry = new Entry { target = target, source = source, applied = source };
            entries.Add(entry);
            Apply(entry);
        }

        private static string Read(Component component)
        {
            if (component is UIText text) return text.text;
            if (component is TextMesh mesh) return mesh.text;
            return null;
        }

        private static void Write(Component component, string value)
        {
            if (component is UIText text) text.text = value;
            else if (component is TextMesh mesh) mesh.text = value;
        }

        private static void Apply(Entry entry)
        {
            if (!entry.target) return;
            // If gameplay owns this text now (e.g. it was replaced), never overwrite it.
            if (Read(entry.target) != entry.applied) return;

            // If Loc.Static no longer has a value for the source, the original text is written
            // back.
            entry.applied = Loc.Static(entry.source) ?? entry.source;
            Write(entry.target, entry.applied);
        }

        private static void Refresh()
        {
            // Unity's null check drops entries whose components were destroyed before they are
            // applied.
            entries.RemoveAll(e => !e.target);
            foreach (Entry entry in entries) Apply(entry);
        }
    }
}
