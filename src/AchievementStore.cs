/*
 * Holds the fixed list of achievements and records each unlock in PlayerPrefs as one integer key
 * per id, set to 1. Unlock saves at once and raises Unlocked only for a known id that was not
 * unlocked before. Titles and descriptions are looked up through Loc each time they are read.
 */
using System;
using UnityEngine;

namespace CosmicIntern
{
    public static class AchievementStore
    {
        public sealed class Entry
        {
            public readonly string id;
            /// <summary>
            /// Index into the sprite array of AchievementToast; an index out of range shows no
            /// icon.
            /// </summary>
            public readonly int icon;
            public string Title { get { return Loc.T("ach." + id + ".title"); } }
            public string Description { get { return Loc.T("ach." + id + ".desc"); } }
            public Entry(string id, int icon) { this.id = id; this.icon = icon; }
        }

        public static readonly Entry[] Entries = {
            new Entry("last_to_leave", 0),
            new Entry("downsized", 1),
            new Entry("proud_crew", 2),
            new Entry("brave_depths", 3),
            new Entry("wrong_key", 4),
            new Entry("precious", 5),
            new Entry("chimney_sweep", 6)
        };

        public static event Action<Entry> Unlocked;

        public static bool IsUnlocked(string id)
        {
            return PlayerPrefs.GetInt("CosmicIntern.achievement." + id, 0) == 1;
        }

        public static int UnlockedCount
        {
            // Reads PlayerPrefs once per entry on every access, and counts only ids present in
            // Entries.
            get { int count = 0; foreach (Entry entry in Entries) if (IsUnlocked(entry.id)) count++; return count; }
        }

        public static void Unlock(string id)
        {
            // An id that is already unlocked returns early, so no second event fires; an unknown
            // id is ignored without writing anything.
            if (IsUnlocked(id)) return;
            Entry entry = Array.Find(Entries, candidate => candidate.id == id);
            if (entry == null) return;
            PlayerPrefs.SetInt("CosmicIntern.achievement." + id, 1);
            PlayerPrefs.Save();
            Unlocked?.Invoke(entry);
        }

        /// <summary>
        /// Clears subscribers when subsystems register, so handlers from an earlier play session do
        /// not carry over when the domain is not reloaded.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetEvents() { Unlocked = null; }
    }
}
