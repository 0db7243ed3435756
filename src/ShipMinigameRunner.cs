/*
 * Hosts one repair mini-game at a time inside a UI window. Open picks the prefab bound to a
 * module's system, instantiates it under content, and covers it with a generated start screen;
 * StartAttempt (the button, Enter or Space) engages the fault and begins the attempt. A success
 * closes the window and then repairs the system, while a failure deducts a time penalty and
 * schedules a retry through a coroutine. Close destroys the instance, unsubscribes its events,
 * cancels any pending retry and records the frame. Update closes the window when the game ends,
 * the fault stops being repairable, or Escape is pressed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace CosmicIntern
{
    public class ShipMinigameRunner : MonoBehaviour
    {
        public MinigameBinding[] games = new MinigameBinding[0];
        public GameManager game;
        public GameObject root;
        public RectTransform content;
        public Text title, feedback;
        public Button closeButton;
        [Min(0)] public float failurePenaltySeconds = 5;
        [Min(.05f)] public float retryDelay = .4f;
        public ShipMinigame Active { get; private set; }
        public RepairModule Module { get; private set; }
        public bool IsOpen => Active != null;
        /// <summary>
        /// The active mini-game's own value is used only when it sets overrideFailureSettings, and
        /// the result is clamped at 0, so an override of -2 gives no penalty.
        /// </summary>
        public float EffectiveFailurePenalty =>
            Mathf.Max(0, Active && Active.overrideFailureSettings ?
                Active.failurePenaltySeconds : failurePenaltySeconds);
        /// <summary>
        /// Chosen the same way as the penalty but floored at 0.05 seconds, so a configured delay of
        /// 0 still waits 0.05 s.
        /// </summary>
        public float EffectiveRetryDelay =>
            Mathf.Max(.05f, Active && Active.overrideFailureSettings ?
                Active.retryDelay : retryDelay);
        /// <summary>
        /// Frame number of the last Close, -1 before any close, so ClosedThisFrame is true only
        /// during the frame in which Close ran.
        /// </summary>
        int closedFrame = -1;
        public bool ClosedThisFrame => closedFrame == Time.frameCount;
        /// <summary>
        /// Handle of the pending Retry coroutine, kept so Close can stop it before the mini-game
        /// instance is destroyed.
        /// </summary>
        Coroutine retry;
        // Start screen shown over the minigame display until the player presses Start.
        RectTransform startOverlay;
        Text startLabel, startHint, startRules;
        /// <summary>
        /// True only while a mini-game is open and its start overlay is showing; StartAttempt and
        /// Update use it so the start input is accepted once per open.
        /// </summary>
        public bool WaitingForStart =>
            IsOpen && startOverlay && startOverlay.gameObject.activeSelf;
        void Awake()
        {
            // The window starts hidden, and the overlay built here is reused for every mini-game
            // that is opened.
            root.SetActive(false);
            closeButton.onClick.AddListener(Close);
            BuildStartOverlay();
            if (title)
            {
                title.resizeTextForBestFit = true;
                title.resizeTextMinSize = 12;
                // The maximum is never below the minimum of 12, even when the title's font size is
                // smaller.
                title.resizeTextMaxSize = Mathf.Max(12, title.fontSize);
            }
        }
        public bool Open(RepairModule module)
        {
            // Returns false without touching the window if the game is over or the fault is
            // inactive or its system already gone.
            if (game.Ended || !module.systems.CanRepair(module.system)) return false;
            // Takes the first binding for this system that has a prefab assigned; bindings without
            // a prefab are skipped.
            var entry = System.Array.Find(games, b => b.system == module.system && b.prefab);
            if (entry == null) return false;
            // Closing first tears down any previous mini-game, so only one instance and one pair
            // of event subscriptions exist at a time.
            Close();
            game.panelWindow.Close();
            Module = module;
            if (UnityEngine.EventSystems.EventSystem.current)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
            root.SetActive(true);
            // Moved to last sibling so the window draws above the other UI under the same parent.
            root.transform.SetAsLastSibling();
            title.text = Loc.SystemAction(module.system);
            Active = Instantiate(entry.prefab, content);
            Localizer.Register(Active.transform);
            // Apply the optional presentation set to the mini-game.
            var presentation = GetComponent<MinigamePresentation>();
            if (presentation) presentation.Apply(Active);
            // Restate how to close the window on every open.
            feedback.text = Loc.T("mg.escClose") +
                (Active.CanFail
                     ? Loc.F("mg.failure", EffectiveFailurePenalty.ToString("0.#"))
                     : "");
            feedback.color = Color.white;
            // These handlers are removed again in Close before the instance is destroyed.
            Active.AttemptSucceeded += Success;
            Active.AttemptFailed += Failure;
            ShowStart();
            return true;
        }
        // Dismiss the start screen and run the mini-game; the fault only begins now.
        public void StartAttempt()
        {
            // Ignored unless the start screen is showing, the game is still running and no menu
            // blocks play.
            if (!WaitingForStart || game.Ended || GameMenus.BlocksGameplay) return;
            startOverlay.gameObject.SetActive(false);
            // Drop UI focus so Space/Enter go to the mini-game's own controls, not this button.
            if (UnityEngine.EventSystems.EventSystem.current)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
            // Engaging happens only here, so time spent looking at the start screen still drains
            // the fault's start window.
            if (Module) Module.systems.Engage(Module.system);
            Active.BeginAttempt();
        }
        void Update()
        {
            if (GameMenus.BlocksGameplay) return;
            if (!IsOpen) return;
            var keyboard = Keyboard.current;
            // Closes as soon as the game ends, the module is destroyed, or its fault is no longer
            // repairable, so a stale mini-game never stays open.
            if (game.Ended || !Module || !Module.systems.CanRepair(Module.system) ||
                keyboard?.escapeKey.wasPressedThisFrame == true)
            { Close(); return; }
            // Enter or Space starts the mini-game from the start screen.
            if (WaitingForStart && keyboard != null &&
                (keyboard.enterKey.wasPressedThisFrame || keyboard.numpadEnterKey.wasPressedThisFrame ||
                 keyboard.spaceKey.wasPressedThisFrame))
                StartAttempt();
        }
        void ShowStart()
        {
            startLabel.text = Loc.T("mg.start");
            startHint.text = Loc.T("mg.startHint");
            // Prepare runs before the rules text is read from the mini-game's instruction label.
            Active.Prepare();
            startRules.text = Active.instruction ? Active.instruction.text : "";
            // When a display frame is set, cover it exactly so the start screen lives inside it;
            // without one it falls back to the whole window.
            var displayFrame = FindChild(root.transform, "CRT display") as RectTransform;
            if (displayFrame)
            {
                var corners = new Vector3[4];
                displayFrame.GetWorldCorners(corners);   // bottom-left, top-left, top-right, bottom-right
                // Both corners are converted into content's local space; with the overlay's
                // default centred anchors and pivot, corners at (-300,-200) and (300,200) give
                // position (0,0) and size (600,400).
                var bl = (Vector2)content.InverseTransformPoint(corners[0]);
                var tr = (Vector2)content.InverseTransformPoint(corners[2]);
                startOverlay.anchoredPosition = (bl + tr) * 0.5f;
                startOverlay.sizeDelta = tr - bl;
            }
            else
            {
                startOverlay.anchoredPosition = Vector2.zero;
                startOverlay.sizeDelta = content.rect.size;
            }
            // The mini-game was instantiated under content after the overlay was built, so moving
            // the overlay last puts it back on top.
            startOverlay.SetAsLastSibling();
            startOverlay.gameObject.SetActive(true);
        }
        // Depth-first search for a child anywhere in a hierarchy.
        static Transform FindChild(Transform parent, string name)
        {
            // Depth-first pre-order: the first match found is returned, and null when no
            // descendant has the name.
            foreach (Transform child in parent)
            {
                if (child.name == name) return child;
                var deeper = FindChild(child, name);
                if (deeper) return deeper;
            }
            return null;
        }
        // Build the start screen inside the content area; hidden by default.
        void BuildStartOverlay()
        {
            // Uses the engine's built-in legacy runtime font, so the overlay needs no asset
            // reference.
            var font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            startOverlay = new GameObject("Start screen",
                typeof(RectTransform)).GetComponent<RectTransform>();
            startOverlay.SetParent(content, false);
            startOverlay.gameObject.AddComponent<Image>().color = new Color(0.01f, 0.07f, 0.035f, 1);
            // Big start button — the way to begin the mini-game (Space/Enter also works).
            var btn = new GameObject("Start button",
                typeof(RectTransform)).GetComponent<RectTransform>();
            btn.SetParent(startOverlay, false);
            btn.sizeDelta = new Vector2(380, 130);
            btn.anchoredPosition = new Vector2(0, -40);
            var btnImage = btn.gameObject.AddComponent<Image>();
            btnImage.color = new Color(0.22f, 1, 0.45f);
            var startButton = btn.gameObject.AddComponent<Button>();
            startButton.targetGraphic = btnImage;
            startButton.onClick.AddListener(StartAttempt);
            // Taking the button out of keyboard navigation keeps Enter and Space handled only by
            // Update.
            startButton.navigation = new Navigation { mode = Navigation.Mode.None };
            var colors = startButton.colors;
            colors.highlightedColor = new Color(.85f, 1, .90f);
            colors.pressedColor = new Color(.6f, .8f, .65f);
            startButton.colors = colors;
            startLabel = MakeText(btn, font, 62, new Color(0.02f, 0.1f, 0.05f),
                Vector2.zero, new Vector2(370, 120));
            startLabel.fontStyle = FontStyle.Bold;
            startHint = MakeText(startOverlay, font, 34, new Color(0.55f, 1, 0.7f),
                new Vector2(0, -150), new Vector2(700, 50));
            startRules = MakeText(startOverlay, font, 40, new Color(0.75f, 1, 0.8f),
                new Vector2(0, 170), new Vector2(820, 200));
            startRules.fontStyle = FontStyle.Bold;
            // Hidden until ShowStart positions and reveals it.
            startOverlay.gameObject.SetActive(false);
        }
        static Text MakeText(Transform parent, Font font, int size, Color color,
            Vector2 position, Vector2 box)
        {
            var r = new GameObject("Text", typeof(RectTransform)).GetComponent<RectTransform>();
            r.SetParent(parent, false);
            r.anchoredPosition = position;
            r.sizeDelta = box;
            var t = r.gameObject.AddComponent<Text>();
            t.font = font; t.fontSize = size; t.color = color;
            t.alignment = TextAnchor.MiddleCenter;   // screens and the button read centred
            // Labels ignore raycasts so clicks on the button label still reach the button
            // underneath.
            t.raycastTarget = false;
            t.resizeTextForBestFit = true;
            // Best fit can shrink the text down to 14 but never grows it past the requested size.
            t.resizeTextMinSize = 14; t.resizeTextMaxSize = size;
            return t;
        }
        void Success()
        {
            // Module is captured before Close clears it, and the window is already closed when
            // Repair raises its events.
            var module = Module; Close(); if (!game.Ended && module) module.systems.Repair(module.system);
        }
        void Failure()
        {
            feedback.color = new Color(1, .3f, .22f);
            feedback.text = Loc.F("mg.error", EffectiveFailurePenalty.ToString("0.#"));
            // The penalty is deducted on every failure; a retry is scheduled only if the window is
            // still open and the game has not ended.
            game.timer.RemoveSeconds(EffectiveFailurePenalty);
            if (IsOpen && !game.Ended) retry = StartCoroutine(Retry());
        }
        IEnumerator Retry()
        {
            // The handle is cleared once the wait ends, and the window and game state are
            // rechecked because either may have changed during the delay.
            yield return new WaitForSeconds(EffectiveRetryDelay); retry = null;
            if (!IsOpen || game.Ended) yield break;
            feedback.color = Color.white;
            feedback.text = Loc.F("mg.tryAgain", EffectiveFailurePenalty.ToString("0.#"));
            Active.BeginAttempt();
        }
        public void Close()
        {
            if (retry != null) StopCoroutine(retry);
            retry = null;
            if (Active)
            {
                Active.AttemptSucceeded -= Success; Active.AttemptFailed -= Failure;
                // Deactivating first hides the instance at once, since Destroy only takes effect
                // at the end of the frame.
                Active.StopAttempt(); Active.gameObject.SetActive(false); Destroy(Active.gameObject);
            }
            if (startOverlay) startOverlay.gameObject.SetActive(false);
            Active = null; Module = null;
            closedFrame = Time.frameCount;
            if (root) root.SetActive(false);
        }
        /// <summary>
        /// Disabling the runner closes any open mini-game and stops its retry.
        /// </summary>
        void OnDisable() { Close(); }
        void OnDestroy() { if (closeButton) closeButton.onClick.RemoveListener(Close); }
    }
}
