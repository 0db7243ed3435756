/*
 * Draws one command module inside a panel window and turns pointer input on it into drag calls on
 * that window. Initialize must run before Bind, because Bind and the scan button both read the
 * owner's current panel. Bind copies the module's state into labels and colors once. Update then
 * animates every frame from the cached slot result and from the lift, hover and seating flags that
 * SetLifted, Seat and the pointer handlers set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CosmicIntern
{
    public class CommandModuleView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public Text numberLabel, targetLabel, stateLabel, dragLabel;
        public Image body, stateLamp;
        public Color correctIndicator = new Color(0.24f, 0.88f, 0.45f), incorrectIndicator = new Color(1f, 0.23f, 0.18f);
        public Color unknownColor = new Color(0.16f, 0.24f, 0.31f), identifiedColor = new Color(0.13f, 0.35f, 0.36f), scanColor = new Color(0.25f, 0.8f, 0.85f);
        public float scanFlashDuration = 0.35f;
        public Color misplacedColor = new Color(0.42f, 0.28f, 0.12f);
        public bool illustratedBody;
        public RectTransform physicalBody;
        public Image liftShadow;
        public Image verificationPlate;
        public Outline verificationOutline;
        public Button scanButton;
        public CanvasGroup canvasGroup;
        /// <summary>
        /// Runs from 0 to 1 as a set-down animation, where 1 means fully at rest and 0 means just
        /// dropped.
        /// </summary>
        float seating = 1f;
        PanelWindow window;
        float scanUntil;
        bool correctSlot, lifted, hovered;
        public CommandModule Module { get; private set; }
        public RectTransform Rect => (RectTransform)transform;
        /// <summary>
        /// Releasing the module restarts seating from 0, so it drops back into place.
        /// </summary>
        public void SetLifted(bool value) { lifted = value; if (!value) seating = 0; }
        public void Seat(bool animate) { lifted = false; hovered = false; seating = animate ? 0f : 1f; }
        public void OnPointerEnter(PointerEventData e) { hovered = true; }
        public void OnPointerExit(PointerEventData e) { hovered = false; }
        public void Initialize(PanelWindow owner)
        {
            window = owner;
            // The flash starts only when the current panel accepts the scan, so a refused scan
            // leaves the body color alone.
            scanButton.onClick.AddListener(() => { if (window.Current && window.Current.Scan(Module)) scanUntil = Time.unscaledTime + scanFlashDuration; });
        }
        public void Bind(CommandModule module)
        {
            Module = module;
            // Bind caches this value and Update reads it every frame, so after a swap the view
            // must be bound again to show the new slot result.
            correctSlot = window.Current.IsCorrectSlot(window.Current.SlotOf(module));
            numberLabel.text = Loc.F("module.number", module.Id.ToString("00")); targetLabel.text = module.Identified ? window.Current.game.systems.Label(module.TargetSystem) : Loc.T("module.unidentified");
            stateLabel.text = Loc.T(module.Identified ? correctSlot ? "module.connected" : "module.mismatch" : "module.notTested");
            var indicator = correctSlot ? correctIndicator : incorrectIndicator;
            stateLamp.color = module.Identified ? indicator : new Color(.52f, .59f, .65f);
            // The plate is the indicator color darkened to 40 percent at 0.96 alpha. An
            // unidentified module gets a clear plate and dark label text.
            if (verificationPlate) { verificationPlate.color = module.Identified ? new Color(indicator.r*0.4f, indicator.g*0.4f, indicator.b*0.4f, 0.96f) : Color.clear; targetLabel.color = module.Identified ? Color.white : new Color(.065f,.077f,.081f); stateLabel.color = module.Identified ? indicator : new Color(.25f,.24f,.22f); }
            if (verificationOutline) { verificationOutline.enabled = module.Identified; verificationOutline.effectColor = indicator; }
            // The scan button stays hidden; it could only be used on an unidentified module while
            // charges remain.
            scanButton.gameObject.SetActive(false); scanButton.interactable = !module.Identified && window.Current.DiagnosticsRemaining > 0;
            dragLabel.text = window.Current.Repaired ? Loc.T("module.secured") : "";
        }
        void Update()
        {
            if (Module == null) return;
            // Priority order: an illustrated body stays white, then an active scan flash, then
            // unknown, then correct or misplaced.
            body.color = illustratedBody ? Color.white : Time.unscaledTime < scanUntil ? scanColor : !Module.Identified ? unknownColor : correctSlot ? identifiedColor : misplacedColor;
            if (physicalBody)
            {
                seating = Mathf.MoveTowards(seating, 1f, Time.unscaledDeltaTime / 0.22f);
                // This is one minus smoothstep. Seating 0 gives ease 1, which lifts the body 19
                // units and scales it to 1.045. Seating 0.5 gives 0.5, or 9.5 units up. Seating 1
                // gives 0, at rest. Seating goes from 0 to 1 in 0.22 seconds.
                float ease = 1f - seating * seating * (3f - 2f * seating);
                bool interactive = window && window.Current && !window.Current.Repaired;
                // The 3-unit hover lift applies only while the panel is not repaired, because a
                // repaired panel refuses swaps.
                float target = lifted ? 17f : ease * 19f + (hovered && interactive ? 3f : 0f);
                // This smoothing does not depend on frame rate. At 60 fps each frame closes about
                // a third of the remaining gap.
                physicalBody.anchoredPosition = Vector2.Lerp(physicalBody.anchoredPosition, Vector2.up * target, 1f - Mathf.Exp(-24f * Time.unscaledDeltaTime));
                physicalBody.localScale = Vector3.one * (lifted ? 1.055f : 1f + ease * 0.045f);
                physicalBody.localRotation = Quaternion.Euler(0f, 0f, lifted ? -2.5f : 0f);
                if (liftShadow) { liftShadow.color = new Color(0,0,0,lifted ? 0.65f : 0.28f); liftShadow.rectTransform.anchoredPosition = new Vector2(lifted ? 9f : 2f,lifted ? -13f : -4f); }
            }
        }
        public void OnBeginDrag(PointerEventData e)
        {
            if (e.button != PointerEventData.InputButton.Left) return;
            // Drag is called right after BeginDrag so the window places the module under the
            // pointer on the first frame.
            window.BeginDrag(this, e.pressPosition); window.Drag(e.position);
        }
        public void OnDrag(PointerEventData e) { window.Drag(e.position); }
        public void OnEndDrag(PointerEventData e) { window.EndDrag(e.position); }
    }
}
