/*
 * Restyles a minigame's UI for readability: every Graphic gets the phosphor material, then each
 * Text is reset to no material, made bold, set to best-fit sizing and given a ReadableMinigameText
 * linked to its nearest ancestor Image. The instruction and status texts are then moved to fixed
 * places, and if a ShipMinigameRunner sits on this object its title and feedback texts get the
 * same helper.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CosmicIntern
{
    public sealed class MinigamePresentation : MonoBehaviour
    {
        public Material phosphor;

        public void Apply(ShipMinigame minigame)
        {
            foreach (Graphic g in minigame.GetComponentsInChildren<Graphic>(true)) g.material = phosphor;
            foreach (Text text in minigame.GetComponentsInChildren<Text>(true))
            {
                // Text is also a Graphic, so this undoes the phosphor material given to it by the
                // first loop.
                text.material = null; text.fontStyle = FontStyle.Bold;
                ReadableMinigameText readable = text.GetComponent<ReadableMinigameText>();
                if (!readable) readable = text.gameObject.AddComponent<ReadableMinigameText>();
                // The walk stops at the minigame root; the first Image found becomes the backdrop,
                // and if none is found the background is left as it was.
                for (Transform p = text.transform.parent; p && p != minigame.transform; p = p.parent)
                {
                    Image backdrop = p.GetComponent<Image>();
                    if (backdrop) { readable.background = backdrop; break; }
                }
                ReactorCoolingMinigame reactor = minigame as ReactorCoolingMinigame;
                // Only the reactor's hot and cold destination labels keep their own colour.
                if (reactor != null) readable.preserveColor = text == reactor.hotDestination || text == reactor.coldDestination;
                // Sets a minimum size of 32; best-fit can still shrink text to 24 but never above
                // that raised size.
                text.fontSize = Mathf.Max(32, text.fontSize);
                text.resizeTextForBestFit = true;
                text.resizeTextMinSize = 24;
                text.resizeTextMaxSize = text.fontSize;
            }
            // Place runs after the loop, so its font sizes and minimum size of 30 override those
            // set above for these two texts.
            if (minigame.instruction) Place(minigame.instruction, 297, 128, 36);
            if (minigame.status) Place(minigame.status, -283, 100, 34);

            ShipMinigameRunner runner = GetComponent<ShipMinigameRunner>();
            if (runner) foreach (Text text in new[] { runner.title, runner.feedback })
            {
                text.material = null;
                if (!text.GetComponent<ReadableMinigameText>()) text.gameObject.AddComponent<ReadableMinigameText>();
            }
        }

        private static void Place(Text text, float y, float height, int fontSize)
        {
            text.rectTransform.anchoredPosition = new Vector2(0, y);
            text.rectTransform.sizeDelta = new Vector2(810, height);
            text.fontSize = text.resizeTextMaxSize = fontSize;
            text.resizeTextMinSize = 30;
            text.alignment = TextAnchor.MiddleCenter;
        }
    }
}
