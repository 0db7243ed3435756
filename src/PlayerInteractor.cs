/*
 * Each frame, picks the interactable the captain would trigger and triggers it when E is pressed.
 * Selection is skipped, and Nearest cleared, while menus block gameplay, after the game ends,
 * while a minigame is open or closed this frame, or when the panel window closed this frame, so a
 * single key press is not reused. While a panel is open, the window is closed instead when the
 * captain moves beyond panelBreakDistance or presses Esc. Candidates come from a circle overlap
 * and are filtered by each interactable's reach and by closed doors on the line to the hit
 * collider.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace CosmicIntern
{
    /// <summary>
    /// Finds the nearest reachable interactable around the captain; pressing E triggers it.
    /// </summary>
    public class PlayerInteractor : MonoBehaviour
    {
        public GameManager game;
        public float interactionRadius = 1.8f;
        public float panelBreakDistance = 2.8f;
        public LayerMask interactionMask = ~0;

        public Interactable Nearest { get; private set; }

        void Update()
        {
            if (GameMenus.BlocksGameplay)
            {
                Nearest = null;
                return;
            }
            if (game.Ended || game.panelWindow.ClosedThisFrame)
            {
                Nearest = null;
                return;
            }
            // An open minigame owns input, so nothing else is picked meanwhile.
            if (game.minigames && (game.minigames.IsOpen || game.minigames.ClosedThisFrame))
            {
                Nearest = null;
                return;
            }
            // An open panel closes when the captain walks away or presses Esc.
            if (game.panelWindow.IsOpen)
            {
                if (Vector2.Distance(transform.position, game.panelWindow.Current.transform.position)
                        > panelBreakDistance
                    || Keyboard.current?.escapeKey.wasPressedThisFrame == true)
                    game.panelWindow.Close();
                Nearest = null;
                return;
            }
            Nearest = null;
            float best = float.MaxValue;
            var hits = Physics2D.OverlapCircleAll(transform.position, interactionRadius, interactionMask);
            foreach (var hit in hits)
            {
                var candidate = hit.GetComponentInParent<Interactable>();
                if (!candidate) continue;
                var closest = hit.ClosestPoint(transform.position);
                // A Reach of zero or less adds no limit beyond interactionRadius; otherwise it is
                // measured to the collider's closest point, not its centre.
                if (candidate.Reach > 0 && Vector2.Distance(transform.position, closest) > candidate.Reach)
                    continue;
                if (BehindClosedDoor(closest)) continue;
                // Each point of Priority lowers the score by 0.15. A RepairModule with Priority 10
                // at distance 1.5 scores 0 and beats a priority-0 object at 1.0.
                float distance = Vector2.Distance(transform.position, candidate.transform.position)
                    - candidate.Priority * 0.15f;
                if (distance >= best) continue;
                best = distance;
                Nearest = candidate;
            }
            if (Keyboard.current?.eKey.wasPressedThisFrame == true && Nearest)
                Nearest.Interact(this);
        }

        /// <summary>
        /// Reused buffer for the door linecast; only the first 16 hits are examined.
        /// </summary>
        readonly RaycastHit2D[] blockers = new RaycastHit2D[16];

        bool BehindClosedDoor(Vector2 point)
        {
            Vector2 start = transform.position;
            // NoFilter makes the linecast report hits on every layer, independent of
            // interactionMask.
            int count = Physics2D.Linecast(start, point, new ContactFilter2D().NoFilter(), blockers);
            for (int i = 0; i < count; i++)
            {
                var door = blockers[i].collider.GetComponentInParent<Door>();
                // A door blocks only while it is closed and the hit is its own barrier collider
                // with that collider enabled.
                if (door && door.Closed && blockers[i].collider == door.barrier && door.barrier.enabled)
                    return true;
            }
            return false;
        }
    }
}
