using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CosmicIntern
{
    /// <summary>
    /// One rounded, readable font for every piece of text the player reads:
    /// the first installed candidate, else Unity's built-in font.
    /// </summary>
    public static class GameFont
    {
        static readonly string[] Candidates = { "Comic Sans MS", "Comic Sans", "Comic Neue", "Arial" };
        static Font main;

        public static Font Main
        {
            get
            {
                if (main) return main;
                // Creating an OS font can throw or return null on platforms without system fonts;
                // both cases fall back to the built-in font.
                try { main = Font.CreateDynamicFontFromOSFont(Candidates, 32); } catch { main = null; }
                if (!main) main = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
                return main;
            }
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void Init()
        {
            // Cleared on load so a font from an earlier play session is not reused when domain
            // reload is off.
            main = null;
            // Pick up every new text as a scene loads.
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            foreach (GameObject root in scene.GetRootGameObjects()) Apply(root.transform);
        }

        public static void Apply(Transform root)
        {
            // Includes inactive objects so hidden panels get the font before they are shown.
            foreach (Text text in root.GetComponentsInChildren<Text>(true))
                // Ship minigame texts keep their own font.
                if (!text.GetComponentInParent<ShipMinigameRunner>(true)) text.font = Main;
        }
    }
}
