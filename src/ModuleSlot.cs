/*
 * Shows a panel slot's keyboard key and expected system label, and tints the key visual while a
 * flash is running. Flash sets an end time, and Update recolours every frame from unscaled time,
 * so a flash lasts flashDuration seconds even while paused and then falls back to normalColor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CosmicIntern
{
    public class ModuleSlot : MonoBehaviour
    {
        public Text keyLabel;
        public Text expectedSystemLabel;
        public Image keyVisual;
        public Button executeButton;
        public Image dropHighlight;
        public RectTransform dropArea;
        public RectTransform moduleContainer;
        public Color normalColor = new Color(.13f, .24f, .34f);
        public Color pressedColor = new Color(.95f, .65f, .22f);
        public float flashDuration = .2f;
        private float pressedUntil;

        public void SetDropHighlight(bool value) { if (dropHighlight) dropHighlight.enabled = value; }

        public void Bind(PanelSlot slot, ShipSystemsController systems)
        {
            keyLabel.text = slot.KeyboardKey.ToString();
            expectedSystemLabel.text = systems.Label(slot.expectedSystem);
        }

        public void Flash()
        {
            pressedUntil = Time.unscaledTime + flashDuration;
            // Setting the colour here shows the flash at once rather than waiting for the next
            // Update.
            keyVisual.color = pressedColor;
        }

        private void Update()
        {
            keyVisual.color = Time.unscaledTime < pressedUntil ? pressedColor : normalColor;
        }
    }
}
