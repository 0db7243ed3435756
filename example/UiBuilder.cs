/*
 * Builds the scene's whole HUD from code and wires each new object into the fields of GameHud,
 * DirectionIndicator, PanelWindow, ModuleSlot, CommandModuleView and ShipMinigameRunner. Build
 * returns the top-level pieces in UiParts for the scene builder. UiKit.Begin must run first,
 * because every UiKit helper reads the blank sprite and font it loads. The helpers give each new
 * rect a centre anchor and pivot unless told otherwise, so a position is the offset of the rect's
 * centre from its parent's centre. The order in which pieces are created is their sibling order,
 * which decides what draws and takes clicks on top. The result screen, the windows' roots and the
 * minigame templates are left inactive when building ends.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CosmicIntern.Example
{
    /// <summary>What the HUD/UI part of the scene hands back to the scene builder.</summary>
    public sealed class UiParts
    {
        /// <summary>
        /// Lives on the canvas object itself, not on a child.
        /// </summary>
        public GameHud hud;
        public PanelWindow panelWindow;
        public ShipMinigameRunner minigames;
        /// <summary>
        /// Built with no target and its visual inactive.
        /// </summary>
        public DirectionIndicator indicatorTemplate;
    }

    /// <summary>
    /// Builds the HUD canvas of the game's scene: the GameHud with its texts and plates, the result
    /// screen, one DirectionIndicator template, the PanelWindow (four slots, four
    /// command module views) and the ShipMinigameRunner with one template per fault system.
    /// Everything is laid out on the 1600 x 1000 overlay (origin bottom-left, one unit a pixel).
    /// </summary>
    public static class UiBuilder
    {
        /// <summary>
        /// Plates are made with raycast off and alpha 0.78, so Host.Texts never treats a text
        /// behind one as covered.
        /// </summary>
        static readonly Color Plate = new Color(0f, 0f, 0f, 0.78f);
        static readonly Color Paper = new Color(0.96f, 0.95f, 0.91f);
        static readonly Color Amber = new Color(0.96f, 0.70f, 0.33f);
        static readonly Color Gold = new Color(0.91f, 0.68f, 0.39f);
        static readonly Color Alarm = new Color(1f, 0.36f, 0.29f);

        public static UiParts Build(Camera camera)
        {
            // Must come before any UiKit helper, which would otherwise use a null sprite and font.
            UiKit.Begin();
            var parts = new UiParts();

            var canvasObject = new GameObject("HUD Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
            var canvas = canvasObject.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 0;
            var scaler = canvasObject.GetComponent<CanvasScaler>();
            // Expand scales the canvas by min(width / 1600, height / 1000). The whole 1600 x 1000
            // reference area always fits, and on a 1600 x 1000 screen the scale is 1.
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1600, 1000);
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
            var canvasRect = (RectTransform)canvasObject.transform;

            // Sibling order = draw and raycast order: HUD plates, indicators, panel
            // window, minigame window, and the result screen over everything.
            var hud = BuildHud(canvasObject, canvasRect);
            parts.hud = hud;
            parts.indicatorTemplate = BuildIndicator(canvasRect, camera);
            parts.panelWindow = BuildPanelWindow(canvasRect);
            parts.minigames = BuildMinigames(canvasRect);
            // Built last so it is the final sibling. It needs the hud to store its objects in.
            BuildResult(canvasRect, hud);
            return parts;
        }

        // ------------------------------------------------------------------ HUD

        static GameHud BuildHud(GameObject canvasObject, RectTransform canvas)
        {
            // GameHud goes on the canvas object, so it stays with the canvas rather than any child
            // plate.
            var hud = canvasObject.AddComponent<GameHud>();
            // Anchor points passed to UiKit. With the centre pivot, a top-right anchor and
            // position (-138, -72) put the timer's centre at 1600 - 138 = 1462, 1000 - 72 = 928.
            var topRight = new Vector2(1f, 1f);
            var topLeft = new Vector2(0f, 1f);
            var topCentre = new Vector2(0.5f, 1f);
            var bottomCentre = new Vector2(0.5f, 0f);

            // Self-destruct timer, top right: centre (1462, 928), 236 x 108.
            var timer = UiKit.Img("Timer display", canvas, new Vector2(-138f, -72f), new Vector2(236f, 108f), Plate, false, topRight);
            hud.timerDisplay = timer;
            // Children of the timer are placed relative to its centre: the strip's centre is at y
            // 928 + 50 = 978.
            hud.alarmStrip = UiKit.Img("Alarm strip", timer.transform, new Vector2(0f, 50f), new Vector2(180f, 3f), Alarm);
            hud.timerCaption = UiKit.Txt("Timer caption", timer.transform, new Vector2(0f, 34f), new Vector2(210f, 22f), "SYSTEM STANDBY", 14, Gold);
            hud.timerText = UiKit.Txt("Timer text", timer.transform, new Vector2(0f, -2f), new Vector2(214f, 62f), "--:--", 48, Paper);
            UiKit.Img("Countdown track", timer.transform, new Vector2(0f, -40f), new Vector2(196f, 5f), new Color(1f, 1f, 1f, 0.14f));
            // Same rect as the track and created after it, so the fill draws on top.
            hud.timerFill = UiKit.Img("Countdown fill", timer.transform, new Vector2(0f, -40f), new Vector2(196f, 5f), Gold);

            // Mission card, top left: centre (190, 934), 340 x 96.
            var card = UiKit.Img("Mission card", canvas, new Vector2(190f, -66f), new Vector2(340f, 96f), Plate, false, topLeft);
            UiKit.Txt("Progress caption", card.transform, new Vector2(-10f, 30f), new Vector2(300f, 22f), "COMMAND CONNECTIONS", 14, Amber, TextAnchor.UpperLeft);
            hud.objectiveText = UiKit.Txt("Objective", card.transform, new Vector2(-10f, 0f), new Vector2(300f, 42f), "", 17, Paper, TextAnchor.UpperLeft);
            hud.progressPips = new Image[3];
            // Offsets -104, 0 and 104 from the card centre put the pips at x 86, 190 and 294.
            for (int i = 0; i < 3; i++)
                hud.progressPips[i] = UiKit.Img("Progress pip " + (i + 1), card.transform, new Vector2(-104f + i * 104f, -34f), new Vector2(92f, 6f), new Color(0.18f, 0.22f, 0.23f));

            // Fault list under the card; its top edge stays at y 878 and it grows downward.
            var faults = UiKit.Img("Fault plate", canvas, new Vector2(190f, -122f), new Vector2(340f, 68f), Plate, false, topLeft, new Vector2(0.5f, 1f));
            // Anchored to the plate's top centre, so the caption keeps its distance from the top
            // edge when the plate changes height.
            UiKit.Txt("Fault caption", faults.transform, new Vector2(-10f, -20f), new Vector2(300f, 22f), "ACTIVE FAULTS", 14, new Color(1f, 0.45f, 0.38f), TextAnchor.UpperLeft, topCentre);
            // Its top-edge pivot lets the list grow downward. The plate's RectTransform is handed
            // to the hud together with the text.
            hud.alertText = UiKit.Txt("Fault list", faults.transform, new Vector2(-10f, -38f), new Vector2(300f, 28f), "", 15, Paper, TextAnchor.UpperLeft, topCentre, new Vector2(0.5f, 1f));
            hud.alertPlate = faults.rectTransform;

            // Notification toast, top centre (GameHud places it 62 below the top edge).
            var note = UiKit.Img("Notification", canvas, new Vector2(0f, -62f), new Vector2(340f, 56f), Plate, false, topCentre, new Vector2(0.5f, 1f));
            // Host.Hidden treats a CanvasGroup alpha of 0.01 or less as hidden, so a faded-out
            // toast drops out of Screen output.
            hud.notificationGroup = note.gameObject.AddComponent<CanvasGroup>();
            hud.notificationText = UiKit.Txt("Notification text", note.transform, new Vector2(20f, 0f), new Vector2(244f, 36f), "", 18, Paper);
            hud.notificationPlate = note.rectTransform;

            // Interaction prompt, bottom centre: centre (800, 140), 560 x 50.
            var prompt = UiKit.Img("Prompt", canvas, new Vector2(0f, 140f), new Vector2(560f, 50f), Plate, false, bottomCentre);
            hud.promptText = UiKit.Txt("Prompt text", prompt.transform, Vector2.zero, new Vector2(540f, 40f), "", 15, Amber);
            hud.promptPlate = prompt.rectTransform;

            // Intro line (GameHud keeps it hidden).
            hud.introText = UiKit.Txt("Intro text", canvas, new Vector2(0f, 240f), new Vector2(1000f, 60f), "", 22, Paper, TextAnchor.MiddleCenter, bottomCentre);
            // Inactive objects are skipped by GetComponentsInChildren and FindObjectsByType, so
            // the intro text never shows in Screen output.
            hud.introText.gameObject.SetActive(false);
            return hud;
        }

        static void BuildResult(RectTransform canvas, GameHud hud)
        {
            // Full-screen scrim over everything, faded in through its CanvasGroup.
            var root = UiKit.Stretch("Result screen", canvas);
            var scrim = root.gameObject.AddComponent<Image>();
            scrim.sprite = UiKit.Blank;
            // Alpha 0.93 is below the 0.95 that Host.Texts needs to treat an image as covering, so
            // texts under this scrim still count as visible unless a CanvasGroup hides them.
            scrim.color = new Color(0f, 0f, 0f, 0.93f);
            scrim.raycastTarget = true;
            // Added with default settings (alpha 1).
            root.gameObject.AddComponent<CanvasGroup>();
            hud.resultRoot = root.gameObject;
            hud.resultTitle = UiKit.Txt("Result title", root, new Vector2(0f, 120f), new Vector2(900f, 80f), "", 50, Paper);
            hud.resultDetail = UiKit.Txt("Result detail", root, new Vector2(0f, -10f), new Vector2(760f, 110f), "", 19, new Color(0.78f, 0.78f, 0.76f));
            // Restart: centre (800, 340), 260 x 70.
            hud.restartButton = UiKit.Btn("Restart button", root, new Vector2(0f, -160f), new Vector2(260f, 70f), "RESTART", 24, new Color(1f, 1f, 1f, 0.10f), Paper);
            // The whole result screen, with the fields just wired, starts inactive.
            root.gameObject.SetActive(false);
        }

        // ------------------------------------------------------------------ indicator

        static DirectionIndicator BuildIndicator(RectTransform canvas, Camera camera)
        {
            // The container covers the canvas exactly, so an indicator's anchoredPosition is a
            // point in the canvas's local space, as DirectionIndicator computes it.
            var holder = UiKit.Stretch("Direction indicators", canvas);
            // The template sits at the canvas centre, 60 x 60.
            var rect = UiKit.Rect("Direction Indicator", holder, Vector2.zero, new Vector2(60f, 60f));
            var indicator = rect.gameObject.AddComponent<DirectionIndicator>();
            var visual = UiKit.Rect("Visual", rect, Vector2.zero, new Vector2(60f, 60f));
            var arrow = UiKit.Img("Arrow", visual, Vector2.zero, new Vector2(34f, 34f), new Color(0.45f, 0.95f, 1f));
            // A child of the arrow, 20 units above its centre, so it follows any move or turn of
            // the arrow.
            UiKit.Img("Arrow head", arrow.transform, new Vector2(0f, 20f), new Vector2(14f, 14f), new Color(0.45f, 0.95f, 1f));
            var label = UiKit.Txt("Label", visual, new Vector2(0f, -30f), new Vector2(260f, 28f), "", 16, Paper);
            indicator.arrow = arrow.rectTransform;
            indicator.labelRect = label.rectTransform;
            indicator.label = label;
            indicator.visual = visual.gameObject;
            indicator.canvas = canvas;
            indicator.worldCamera = camera;
            indicator.target = null;
            // Only the visual is deactivated; the object carrying the DirectionIndicator stays
            // active.
            visual.gameObject.SetActive(false);
            return indicator;
        }

        // ------------------------------------------------------------------ panel window

        static PanelWindow BuildPanelWindow(RectTransform canvas)
        {
            // PanelWindow lives on this host. The host stays active while the root below is
            // switched off.
            var host = UiKit.Stretch("Panel Window", canvas);
            var window = host.gameObject.AddComponent<PanelWindow>();

            var root = UiKit.Stretch("Panel window root", host);
            var scrim = root.gameObject.AddComponent<Image>();
            scrim.sprite = UiKit.Blank;
            scrim.color = new Color(0f, 0f, 0f, 0.6f);
            scrim.raycastTarget = true;   // blocks clicks into the world behind the window
            window.root = root.gameObject;

            // Board 1400 x 860 centred on the screen (100..1500 x 70..930).
            var board = UiKit.Img("Board", root, Vector2.zero, new Vector2(1400f, 860f), new Color(0.07f, 0.09f, 0.1f, 0.97f));
            window.board = board.rectTransform;
            window.title = UiKit.Txt("Title", board.transform, new Vector2(0f, 390f), new Vector2(800f, 50f), "RACK 01 / REORDER MODULES", 30, Paper);
            window.status = UiKit.Txt("Status", board.transform, new Vector2(0f, 342f), new Vector2(900f, 36f), "MATCH CARTRIDGES TO THEIR SOCKETS", 20, Amber);
            // Offset -560 from the board centre puts the counter at screen x 240.
            window.diagnosticsCounter = UiKit.Txt("Diagnostics", board.transform, new Vector2(-560f, 370f), new Vector2(220f, 40f), "", 16, Paper);
            // Close: centre (1420, 870), 120 x 80.
            window.closeButton = UiKit.Btn("Close button", board.transform, new Vector2(620f, 370f), new Vector2(120f, 80f), "ESC\nCLOSE", 20, new Color(0.3f, 0.12f, 0.1f), Paper);
            UiKit.Txt("Assembly caption", board.transform, new Vector2(0f, -395f), new Vector2(1000f, 36f), "MODULAR CONTROL ASSEMBLY", 18, new Color(0.7f, 0.74f, 0.72f));

            // The letters name the slots and label their key caps.
            string[] keys = { "Q", "W", "E", "R" };
            window.slotViews = new ModuleSlot[4];
            window.moduleViews = new CommandModuleView[4];
            for (int i = 0; i < 4; i++)
            {
                // Slot i: column centre x = 320 + 320 i on screen; 290 x 640 (y 130..770).
                var slotImage = UiKit.Img("Slot " + keys[i], board.transform, new Vector2(-480f + 320f * i, -50f), new Vector2(290f, 640f), new Color(0.1f, 0.13f, 0.15f));
                var slot = slotImage.gameObject.AddComponent<ModuleSlot>();
                // Key cap = execute button: centre (x, 710), 130 x 80.
                var key = UiKit.Btn("Key " + keys[i], slotImage.transform, new Vector2(0f, 260f), new Vector2(130f, 80f), keys[i], 34, slot.normalColor, Paper);
                slot.executeButton = key;
                slot.keyVisual = key.GetComponent<Image>();
                // The Label that Btn creates inside the key cap.
                slot.keyLabel = key.GetComponentInChildren<Text>();
                slot.expectedSystemLabel = UiKit.Txt("Expected system", slotImage.transform, new Vector2(0f, 195f), new Vector2(270f, 36f), "", 20, Amber);
                // Socket / drop area: centre (x, 370), 250 x 400 (y 170..570).
                var socket = UiKit.Img("Socket", slotImage.transform, new Vector2(0f, -80f), new Vector2(250f, 400f), new Color(0.03f, 0.04f, 0.05f));
                slot.dropArea = socket.rectTransform;
                var highlight = UiKit.Img("Drop highlight", socket.transform, Vector2.zero, new Vector2(250f, 400f), new Color(1f, 0.8f, 0.3f, 0.25f));
                // The highlight starts disabled, so it draws nothing until turned on.
                highlight.enabled = false;
                slot.dropHighlight = highlight;
                // Exactly the module view's 220 x 320, inside the 250 x 400 socket.
                var container = UiKit.Rect("Module container", socket.transform, Vector2.zero, new Vector2(220f, 320f));
                slot.moduleContainer = container;
                window.slotViews[i] = slot;
                // Module views are numbered 1 to 4 and start in the slots in order.
                window.moduleViews[i] = BuildModuleView(container, i + 1);
            }

            // Last child of the root, so a lifted module draws over the board; it covers the
            // screen with a centred pivot, like the canvas.
            window.dragLayer = UiKit.Stretch("Drag layer", root);
            // Hides the scrim, the board and the drag layer in one step.
            root.gameObject.SetActive(false);
            return window;
        }

        static CommandModuleView BuildModuleView(RectTransform container, int number)
        {
            // 220 x 320, centred in its socket (screen centre (slot x, 370)).
            var rect = UiKit.Rect("Command Module " + number, container, Vector2.zero, new Vector2(220f, 320f));
            var view = rect.gameObject.AddComponent<CommandModuleView>();
            // The module's own CanvasGroup, which PanelWindow and the view receive through
            // view.canvasGroup.
            view.canvasGroup = rect.gameObject.AddComponent<CanvasGroup>();
            // Created before the body and offset (2, -4), so it peeks out from under the body's
            // lower right.
            view.liftShadow = UiKit.Img("Lift shadow", rect, new Vector2(2f, -4f), new Vector2(220f, 320f), new Color(0f, 0f, 0f, 0.28f));
            // The body is the grab surface (raycast target); the view's drag handlers sit on its parent.
            var body = UiKit.Img("Body", rect, Vector2.zero, new Vector2(220f, 320f), view.unknownColor, true);
            view.body = body;
            view.physicalBody = body.rectTransform;
            // The plate starts fully transparent, with its Outline disabled.
            view.verificationPlate = UiKit.Img("Verification plate", body.transform, new Vector2(0f, -62f), new Vector2(204f, 110f), Color.clear);
            view.verificationOutline = view.verificationPlate.gameObject.AddComponent<Outline>();
            view.verificationOutline.enabled = false;
            // "00" pads the number: module 3 reads "CM / 03".
            view.numberLabel = UiKit.Txt("Number", body.transform, new Vector2(-20f, 122f), new Vector2(160f, 36f), "CM / " + number.ToString("00"), 20, Paper, TextAnchor.MiddleLeft);
            view.stateLamp = UiKit.Img("State lamp", body.transform, new Vector2(80f, 122f), new Vector2(26f, 26f), new Color(0.52f, 0.59f, 0.65f));
            view.dragLabel = UiKit.Txt("Drag label", body.transform, new Vector2(0f, 70f), new Vector2(200f, 30f), "", 16, Amber);
            view.targetLabel = UiKit.Txt("Target", body.transform, new Vector2(0f, -40f), new Vector2(196f, 48f), "UNIDENTIFIED", 20, Paper);
            view.stateLabel = UiKit.Txt("State", body.transform, new Vector2(0f, -88f), new Vector2(196f, 32f), "NOT TESTED", 16, Paper);
            view.scanButton = UiKit.Btn("Scan button", body.transform, new Vector2(0f, -134f), new Vector2(150f, 28f), "SCAN", 16, new Color(0.2f, 0.45f, 0.5f), Paper);
            // The scan button starts hidden.
            view.scanButton.gameObject.SetActive(false);
            return view;
        }

        // ------------------------------------------------------------------ minigames

        static ShipMinigameRunner BuildMinigames(RectTransform canvas)
        {
            var host = UiKit.Stretch("Ship Minigames", canvas);
            var runner = host.gameObject.AddComponent<ShipMinigameRunner>();
            // Added next to the runner on the same host.
            host.gameObject.AddComponent<MinigamePresentation>();   // phosphor material left null

            var root = UiKit.Stretch("Minigame window", host);
            var scrim = root.gameObject.AddComponent<Image>();
            scrim.sprite = UiKit.Blank;
            scrim.color = new Color(0f, 0f, 0f, 0.7f);
            // Catches clicks anywhere outside the frame, so they do not reach what lies behind.
            scrim.raycastTarget = true;
            runner.root = root.gameObject;

            // Window frame 1000 x 980 centred (300..1300 x 10..990).
            UiKit.Img("Frame", root, Vector2.zero, new Vector2(1000f, 980f), new Color(0.08f, 0.11f, 0.1f, 0.98f));
            runner.title = UiKit.Txt("Title", root, new Vector2(0f, 435f), new Vector2(700f, 60f), "", 34, Paper);
            // Close: centre (1235, 935), 110 x 70.
            runner.closeButton = UiKit.Btn("Close button", root, new Vector2(435f, 435f), new Vector2(110f, 70f), "ESC\nCLOSE", 18, new Color(0.3f, 0.12f, 0.1f), Paper);
            // The display and the content share one rect: 880 x 760 centred at (800, 490),
            // i.e. x 360..1240, y 110..870. The START screen covers exactly this rect.
            UiKit.Img("CRT display", root, new Vector2(0f, -10f), new Vector2(880f, 760f), new Color(0.01f, 0.07f, 0.035f));
            // Same position and size as the display image, so content laid out in it lines up with
            // the display.
            runner.content = UiKit.Rect("Content", root, new Vector2(0f, -10f), new Vector2(880f, 760f));
            runner.feedback = UiKit.Txt("Feedback", root, new Vector2(0f, -440f), new Vector2(860f, 50f), "", 22, Paper);
            // The window starts closed; the runner's host stays active.
            root.gameObject.SetActive(false);

            // Templates live under an inactive holder, so none of them wakes up in place.
            var holder = UiKit.Stretch("Minigame templates", host);
            holder.gameObject.SetActive(false);
            // MinigameTemplates builds under the inactive holder, and its result becomes the
            // runner's games.
            runner.games = MinigameTemplates.Build(holder);
            return runner;
        }
    }

    /// <summary>Small factory for the placeholder UI objects (blank art, no listeners).</summary>
    internal static class UiKit
    {
        /// <summary>
        /// Shared sprite for every image. It is null until Begin runs.
        /// </summary>
        internal static Sprite Blank;
        static Font font;

        internal static void Begin()
        {
            Blank = SceneBuilder.Blank();
            font = GameFont.Main;
        }

        static readonly Vector2 Centre = new Vector2(0.5f, 0.5f);

        internal static RectTransform Rect(string name, Transform parent, Vector2 position, Vector2 size, Vector2? anchor = null, Vector2? pivot = null)
        {
            var go = new GameObject(name, typeof(RectTransform));
            var rect = (RectTransform)go.transform;
            // Parenting with worldPositionStays false, before the layout values are set, makes
            // every value below relative to the parent.
            rect.SetParent(parent, false);
            // Anchor min and max are equal, so sizeDelta is the real size and anchoredPosition is
            // the pivot's offset from that anchor point.
            rect.anchorMin = rect.anchorMax = anchor ?? Centre;
            rect.pivot = pivot ?? Centre;
            rect.sizeDelta = size;
            rect.anchoredPosition = position;
            return rect;
        }

        /// <summary>A rect filling its parent, pivot in the centre.</summary>
        internal static RectTransform Stretch(string name, Transform parent)
        {
            // Filled before parenting. SetParent with false keeps the local anchors and offsets,
            // so the rect still fills its new parent.
            var rect = Filling((RectTransform)new GameObject(name, typeof(RectTransform)).transform);
            rect.SetParent(parent, false);
            return rect;
        }

        internal static Image Img(string name, Transform parent, Vector2 position, Vector2 size, Color color, bool raycast = false, Vector2? anchor = null, Vector2? pivot = null)
        {
            var image = Rect(name, parent, position, size, anchor, pivot).gameObject.AddComponent<Image>();
            image.sprite = Blank;
            image.color = color;
            // Images take no raycasts unless asked, so plates and decorations never block clicks.
            image.raycastTarget = raycast;
            return image;
        }

        internal static Text Txt(string name, Transform parent, Vector2 position, Vector2 size, string text, int fontSize, Color color, TextAnchor align = TextAnchor.MiddleCenter, Vector2? anchor = null, Vector2? pivot = null)
        {
            var label = Rect(name, parent, position, size, anchor, pivot).gameObject.AddComponent<Text>();
            label.font = font;
            label.text = text;
            label.fontSize = fontSize;
            label.color = color;
            label.alignment = align;
            // Texts never take raycasts, so a label never steals a click from the button or
            // surface under it.
            label.raycastTarget = false;
            return label;
        }

        /// <summary>Image (raycast target) + Button (targetGraphic = image) + a child Text filling it.</summary>
        internal static Button Btn(string name, Transform parent, Vector2 position, Vector2 size, string label, int fontSize, Color color, Color textColor, Vector2? anchor = null)
        {
            // The button's face takes raycasts, so it receives the clicks.
            var image = Img(name, parent, position, size, color, true, anchor);
            var button = image.gameObject.AddComponent<Button>();
            button.targetGraphic = image;
            // The size given to Txt is overridden by Filling, so the label always fills the button
            // whatever size was passed.
            Filling(Txt("Label", image.transform, Vector2.zero, size, label, fontSize, textColor));
            return button;
        }

        /// <summary>Stretches a part over its parent.</summary>
        internal static T Filling<T>(T part) where T : Component
        {
            var rect = (RectTransform)part.transform;
            // Anchors at the parent's corners with zero offsets make the rect exactly the parent's
            // rect.
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            return part;
        }
    }
}
