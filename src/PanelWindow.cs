/*
 * Shows one ControlPanel at a time in a full-screen UI window. Open subscribes Refresh to the
 * panel's Changed event and binds the module views; Close unsubscribes, cancels any drag and hides
 * the root. Refresh rebuilds the labels and slot views from the panel's state and reparents each
 * module view into the container of the slot the panel reports for it. Players run slots by key or
 * by execute button, and rearrange modules by dragging: BeginDrag, Drag and EndDrag share the
 * dragged view and its grab offset, and EndDrag asks the panel to swap modules before refreshing.
 * Frame stamps taken in Open and Close let this and other components ignore the key press that
 * changed the window.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace CosmicIntern
{
    /// <summary>
    /// Full-screen window that presents a control panel. Opened from the matching
    /// interactable, closed by Esc or the close button.
    /// </summary>
    public class PanelWindow : MonoBehaviour
    {
        public GameObject root;
        public RectTransform board;
        public RectTransform dragLayer;
        public Text title;
        public Text status;
        public Text diagnosticsCounter;
        public Button closeButton;
        public ModuleSlot[] slotViews;
        public CommandModuleView[] moduleViews;

        /// <summary>
        /// Frame on which Open ran, so the E press that opened the panel (E is also a slot key)
        /// is not handled again by Update on that frame.
        /// </summary>
        int openedFrame;
        /// <summary>
        /// The module view currently held by the pointer, or null. While it is set, Refresh leaves
        /// that view under the drag layer, and Close or EndDrag put it back.
        /// </summary>
        CommandModuleView dragged;
        /// <summary>
        /// Offset in drag-layer space from the pointer to the module at grab time, so the module
        /// keeps its grab point instead of snapping its pivot to the cursor.
        /// </summary>
        Vector2 dragOffset;
        /// <summary>
        /// Starts at -1 so ClosedThisFrame is false before the first Close.
        /// </summary>
        int closedFrame = -1;

        public ControlPanel Current { get; private set; }
        public bool IsOpen => Current != null;

        public CommandModuleView DraggedModule => dragged;

        /// <summary>
        /// Lets other components skip the Esc or E press that closed the window on this frame.
        /// </summary>
        public bool ClosedThisFrame => closedFrame == Time.frameCount;

        void Awake()
        {
            foreach (var view in moduleViews)
                view.Initialize(this);
            for (int i = 0; i < slotViews.Length; i++)
            {
                // Copies the loop variable so each listener captures its own slot index rather
                // than the final value of i.
                int index = i;
                if (slotViews[i].executeButton)
                    slotViews[i].executeButton.onClick.AddListener(() => Execute(index));
            }
            closeButton.onClick.AddListener(Close);
            root.SetActive(false);
        }

        public void Open(ControlPanel panel)
        {
            // Closing first unsubscribes any previously shown panel and cancels a drag before the
            // new panel is bound.
            Close();
            Current = panel;
            Current.Changed += Refresh;
            openedFrame = Time.frameCount;
            root.SetActive(true);
            // Four slots and four modules are assumed, so moduleViews and slotViews need at least
            // four entries.
            for (int i = 0; i < 4; i++)
                moduleViews[i].Bind(panel.ModuleAt(i));
            Refresh();
        }

        public void Close()
        {
            // A module still lifted when the window closes gets its raycasts and lift state back;
            // the next Refresh after an Open reparents it into its slot.
            if (dragged)
            {
                dragged.canvasGroup.blocksRaycasts = true;
                dragged.SetLifted(false);
                dragged = null;
            }
            foreach (var slot in slotViews) slot.SetDropHighlight(false);
            if (Current) Current.Changed -= Refresh;
            Current = null;
            root.SetActive(false);
            closedFrame = Time.frameCount;
        }

        void OnDestroy()
        {
            if (Current) Current.Changed -= Refresh;
        }

        void Update()
        {
            if (GameMenus.BlocksGameplay) return;
            if (!Current || Time.frameCount == openedFrame || Current.game.Ended) return;
            var keyboard = Keyboard.current;
            if (keyboard == null) return;
            if (keyboard.escapeKey.wasPressedThisFrame)
            {
                Close();
                return;
            }
            // The loop stops early if Current becomes null while a slot is being executed.
            for (int i = 0; i < 4 && Current; i++)
            {
                if (keyboard[ControlPanel.SlotKeys[i]].wasPressedThisFrame)
                    Execute(i);
            }
        }

        void Execute(int index)
        {
            if (GameMenus.BlocksGameplay) return;
            if (!Current || Current.game.Ended) return;
            // The slot holding the module currently being dragged cannot run; the player gets a
            // notice naming that slot's key instead.
            if (dragged && Current.ModuleAt(index) == dragged.Module)
            {
                Current.game.hud.Notify(Loc.F("notify.moduleRemoved", ControlPanel.SlotKeys[index]));
                return;
            }
            slotViews[index].Flash();
            Current.ExecuteSlot(index);
        }

        void Refresh()
        {
            if (!Current) return;
            title.text = Loc.F("panel.title", Current.panelNumber.ToString("00"));
            // Example: a repaired panel 3 shows the abortReady text, any other repaired panel
            // shows verified, and an unrepaired panel shows match.
            status.text = Loc.T(Current.Repaired
                ? (Current.panelNumber == 3 ? "panel.abortReady" : "panel.verified")
                : "panel.match");
            diagnosticsCounter.gameObject.SetActive(false);
            diagnosticsCounter.text = Loc.F("panel.diagnostics", Current.DiagnosticsRemaining);
            for (int i = 0; i < 4; i++)
                slotViews[i].Bind(Current.slots[i], Current.game.systems);
            foreach (var view in moduleViews)
            {
                view.Bind(view.Module);
                // Measure before reparenting whether the module is changing slot.
                bool moved = view != dragged
                    && view.Rect.parent != slotViews[Current.SlotOf(view.Module)].moduleContainer.transform;
                if (view != dragged)
                {
                    view.Rect.SetParent(slotViews[Current.SlotOf(view.Module)].moduleContainer.transform, false);
                    view.Rect.anchoredPosition = Vector2.zero;
                    view.Rect.localScale = Vector3.one;
                    // Seat is told whether the view changed container during this refresh, so it
                    // can react only when a module actually moved slot.
                    view.Seat(moved);
                }
            }
        }

        public void BeginDrag(CommandModuleView view, Vector2 screen)
        {
            // Dragging is refused on a repaired panel, after the game has ended, or while another
            // module is already being dragged.
            if (!Current || Current.Repaired || Current.game.Ended || dragged) return;
            dragged = view;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(dragLayer, screen, null, out var local);
            // Example: a module at (100, 50) grabbed with the pointer at (90, 40) gets offset (10,
            // 10), and Drag then places it at pointer + (10, 10).
            dragOffset = (Vector2)dragLayer.InverseTransformPoint(view.transform.position) - local;
            // Passing true keeps the module's on-screen position when it moves to the drag layer.
            view.Rect.SetParent(dragLayer, true);
            view.Rect.SetAsLastSibling();
            // The dragged module stops catching raycasts so pointer events reach the slots
            // underneath it.
            view.canvasGroup.blocksRaycasts = false;
            view.SetLifted(true);
            Drag(screen);
        }

        public void Drag(Vector2 screen)
        {
            if (!dragged) return;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(dragLayer, screen, null, out var local);
            dragged.Rect.anchoredPosition = local + dragOffset;
            // Every slot whose drop area contains the pointer is highlighted, and all others are
            // cleared.
            foreach (var slot in slotViews)
                slot.SetDropHighlight(RectTransformUtility.RectangleContainsScreenPoint(slot.dropArea, screen));
        }

        public void EndDrag(Vector2 screen)
        {
            if (!dragged || !Current) return;
            CommandModule module = dragged.Module;
            dragged.canvasGroup.blocksRaycasts = true;
            dragged.SetLifted(false);
            // Clearing dragged before Refresh lets that view be reparented into its slot again.
            dragged = null;
            foreach (var slot in slotViews) slot.SetDropHighlight(false);
            // Only the first slot containing the drop point gets the module. A drop outside every
            // slot swaps nothing, and Refresh returns the module to its old slot.
            for (int i = 0; i < 4; i++)
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(slotViews[i].dropArea, screen))
                {
                    // Swaps with whatever occupies the target; dropping onto the module's own slot
                    // changes nothing.
                    Current.SwapModules(Current.SlotOf(module), i);
                    break;
                }
            }
            Refresh();
        }
    }
}
