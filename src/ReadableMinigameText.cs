/*
 * Keeps a minigame label readable by choosing, every LateUpdate, dark or light text and a matching
 * outline from the brightness of its background. Awake adds an Outline if none is present. With
 * preserveColor, only the outline colour is set and the text colour is left as it is.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CosmicIntern
{
    [RequireComponent(typeof(Text))]
    public sealed class ReadableMinigameText : MonoBehaviour
    {
        public Image background;
        public bool preserveColor;
        Text label;
        Outline outline;

        void Awake()
        {
            label = GetComponent<Text>();
            outline = GetComponent<Outline>();
            // Reuses an existing Outline or adds one, so the colour logic always has one to set.
            if (!outline) outline = gameObject.AddComponent<Outline>();
            outline.effectDistance = new Vector2(1, -1);
            outline.useGraphicAlpha = true;
        }

        void LateUpdate()
        {
            // Clear any custom material and pick a text colour that contrasts with the background.
            label.material = null;
            if (preserveColor)
            {
                outline.effectColor = new Color(0, 0, 0, 0.75f);
                return;
            }
            // A missing or mostly transparent background falls back to a fixed dark green.
            Color fill = background && background.color.a > 0.5f ? background.color : new Color(0.015f, 0.05f, 0.025f);
            // When the background material has a _Mode property below 0.5, the fill is replaced by
            // a green tint scaled by the fill's brightest channel.
            if (background && background.material && background.material.HasProperty("_Mode")
                && background.material.GetFloat("_Mode") < 0.5f)
                fill = new Color(0.22f, 1, 0.42f) * fill.maxColorComponent;
            // Luminance uses Rec. 709 weights on linearised channels. White gives 1, and the
            // dark-green fallback gives well under the 0.22 cut, so it gets light text.
            float luminance = 0.2126f * Mathf.GammaToLinearSpace(fill.r)
                + 0.7152f * Mathf.GammaToLinearSpace(fill.g) + 0.0722f * Mathf.GammaToLinearSpace(fill.b);
            bool lightFill = luminance > 0.22f;
            label.color = lightFill ? new Color(0.025f, 0.04f, 0.035f) : new Color(0.96f, 0.98f, 0.91f);
            outline.effectColor = lightFill
                ? new Color(0.95f, 1, 0.93f, 0.13f)
                : new Color(0, 0.015f, 0.01f, 0.8f);
        }
    }
}
