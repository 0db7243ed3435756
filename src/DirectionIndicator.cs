namespace CosmicIntern
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// World-space locator pointing at a repair module that still needs fixing, or - as a panel
    /// guide - at the next command panel.
    /// </summary>
    public class DirectionIndicator : MonoBehaviour
    {
        /// <summary>When set, guides to the next command panel instead of a repair module - one
        /// indicator object serves both meanings.</summary>
        [Tooltip("Guide to the next command panel instead of a repair module.")]
        public bool panelGuide;

        /// <summary>Within this player-to-panel distance the panel guide hides.</summary>
        [Tooltip("The panel guide hides once the captain is this close to the panel.")]
        public float guideHideDistance = 2.4f;

        /// <summary>
        /// The repair module pointed at. Left null, this indicator stays hidden unless it is a
        /// panel guide.
        /// </summary>
        public RepairModule target;

        /// <summary>Camera used to project the target into the UI plane.</summary>
        public Camera worldCamera;

        /// <summary>
        /// The Canvas's own RectTransform; every rect coordinate here is in its local space.
        /// </summary>
        public RectTransform canvas;

        /// <summary>Rotated to point toward the off-screen target.</summary>
        public RectTransform arrow;

        /// <summary>Separate child so its orientation is never inherited from the rotating arrow.</summary>
        public RectTransform labelRect;

        /// <summary>Shows the indicated target's name.</summary>
        public Text label;

        /// <summary>The object that shows/hides; typically a pivot holding <see cref="arrow"/> and <see cref="labelRect"/>.</summary>
        public GameObject visual;

        /// <summary>Margin (canvas units) that "on screen" requires.</summary>
        public float margin = 90f;

        /// <summary>
        /// Found lazily rather than wired in the inspector.
        /// </summary>
        private GameManager game;

        /// <summary>Whether the arrow is currently shown.</summary>
        public bool Visible
        {
            get { return this.visual.activeSelf; }
        }

        private void LateUpdate()
        {
            if (!this.game)
            {
                // Re-searched every frame until a GameManager exists, which handles late scene
                // setup.
                this.game = FindAnyObjectByType<GameManager>();
            }

            var wanted = default(Transform);
            var caption = string.Empty;
            if (this.panelGuide)
            {
                var panel = this.GuidePanel();
                // Compares 2D positions only, so z depth never affects the hide distance.
                if (panel && this.game.Player
                    && Vector2.Distance(this.game.Player.transform.position,
                        panel.transform.position) > this.guideHideDistance)
                {
                    wanted = panel.transform;
                    caption = Loc.F("guide.panel", panel.panelNumber);
                }
            }
            else if (this.target && this.target.systems.CanRepair(this.target.system)
                     && !this.target.systems.game.Ended)
            {
                wanted = this.target.transform;
                caption = this.target.systems.Label(this.target.system);
            }

            // The hidden state is set before any projection, so the code below only runs for a
            // live target.
            var active = wanted && this.game && !this.game.Ended && !this.game.InputBlocked;
            this.visual.SetActive(active);
            if (!active)
            {
                return;
            }

            // Project the target into the canvas's local space, where the edge clamp works.
            var screen = this.worldCamera.WorldToScreenPoint(wanted.position);
            // A null camera treats the canvas as screen-space overlay. The world camera is used
            // only to reach screen space.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(this.canvas, screen, null, out var local);
            // Half the canvas size inset by the margin gives the on-screen rectangle, centred on
            // the canvas origin.
            var limit = this.canvas.rect.size * 0.5f - Vector2.one * this.margin;
            var onScreen = Mathf.Abs(local.x) < limit.x && Mathf.Abs(local.y) < limit.y;

            // Anchored inside the canvas so it stays visible at the screen edge with no clipping.
            var anchored = local;
            if (!onScreen)
            {
                // Scales the vector uniformly until it touches the nearer limit, so the arrow
                // stays on the line from centre to target. The 0.001 floor prevents division by
                // zero on an axis.
                var scale = Mathf.Min(limit.x / Mathf.Max(0.001f, Mathf.Abs(local.x)),
                    limit.y / Mathf.Max(0.001f, Mathf.Abs(local.y)));
                anchored *= scale;
            }

            // Small vertical lift above an on-screen target.
            else
            {
                anchored.y += 44f;
            }

            ((RectTransform)this.transform).anchoredPosition = anchored;

            // Off screen the arrow points toward the target; on screen it points down at the
            // target it hovers above.
            var direction = onScreen ? Vector2.down : local;
            // The -90° offset is there because the arrow graphic points up at zero rotation, while
            // Atan2 measures from +x.
            this.arrow.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90f);
            // The label position is reset every frame so it does not follow the arrow's rotation.
            this.labelRect.anchoredPosition = new Vector2(0f, -30f);
            // Off screen the caption names the target. Over an on-screen target the label is
            // cleared.
            this.label.text = onScreen ? string.Empty : caption;
        }

        /// <summary>The lowest-numbered unrepaired command panel - or, once they are all repaired,
        /// the highest-numbered one.</summary>
        private ControlPanel GuidePanel()
        {
            if (!this.game || !this.game.Started || this.game.Ended)
            {
                return null;
            }

            ControlPanel pending = null;
            ControlPanel last = null;
            foreach (var panel in this.game.progress.panels)
            {
                if (!panel)
                {
                    continue;
                }

                // Tracks the highest number as the fallback once no panel is pending. Null entries
                // are skipped above.
                if (!last || panel.panelNumber > last.panelNumber)
                {
                    last = panel;
                }

                if (!panel.Repaired && (!pending || panel.panelNumber < pending.panelNumber))
                {
                    pending = panel;
                }
            }

            // Returns null only when the list has no live panels.
            return pending ? pending : last;
        }

        /// <summary>
        /// Clones the locator as a panel guide with amber styling.
        /// </summary>
        public static void CreatePanelGuide()
        {
            // Includes inactive objects, so a hidden indicator can still serve as the template.
            var source = FindAnyObjectByType<DirectionIndicator>(FindObjectsInactive.Include);
            if (!source)
            {
                return;
            }

            // Cloned under the same parent so it shares the source's canvas and wiring.
            var guide = Instantiate(source, source.transform.parent);
            guide.name = "Panel Guide";
            // Clearing the target matters, because the clone otherwise keeps the source's module.
            guide.target = null;
            guide.panelGuide = true;
            var warm = new Color(0.97f, 0.72f, 0.3f);
            // Includes inactive children, so every arrow image is recoloured, including currently
            // hidden ones.
            foreach (var image in guide.arrow.GetComponentsInChildren<Image>(true))
            {
                image.color = warm;
            }

            guide.label.color = warm;
        }
    }
}
