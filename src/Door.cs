namespace CosmicIntern
{
    using UnityEngine;

    /// <summary>
    /// The MAIN DOORS system: its status drives a physically impassable barrier across the exit,
    /// with a visible closed/open indicator - the world reacts to the repair, not just the panel.
    /// </summary>
    public class Door : Interactable
    {
        /// <summary>Shared status store the doors read their state from.</summary>
        public ShipSystemsController systems;

        /// <summary>The invisible barrier; enabled only while the doors are closed (active).</summary>
        public Collider2D barrier;

        /// <summary>The entrance sprite; tinted closed/open so the repair reads in the world.</summary>
        public SpriteRenderer visual;

        /// <summary>The doors' emergency control module.</summary>
        public RepairModule emergencyControl;
        [Min(.05F)] public float travelSeconds=.65F;
        public float closedHalfOffset=.75F;
        public float openHalfOffset=2.15F;

        /// <summary>Sliding door leaves; when both are set, their motion replaces the colour tint.</summary>
        public Transform leftLeaf;
        public Transform rightLeaf;
        public Color openColor = new Color(0.12f, 0.7f, 0.55f, 0.3f);
        public Color closedColor = new Color(0.9f, 0.22f, 0.25f, 1f);
        /// <summary>
        /// Runs 0 (open) to 1 (closed) and drives both the barrier and the visuals.
        /// </summary>
        private float closure;

        public bool Closed
        {
            get { return this.systems && this.systems.IsActive(SystemId.MainDoors); }
        }

        /// <summary>
        /// Fixed interaction priority of the doors.
        /// </summary>
        public override int Priority
        {
            get { return -2; }
        }

        public override string Prompt
        {
            get { return Loc.T(this.Closed ? "prompt.doorClosed" : "prompt.doorOpen"); }
        }

        /// <summary>Interacting with the doors themselves does nothing.</summary>
        public override void Interact(PlayerInteractor player)
        {
        }

        private void OnEnable()
        {
            // Enabling always starts the doors fully open, then animates toward their state.
            this.closure=0F; this.ApplyPose();
        }

        private void Update()
        {
            if (!this.systems)
            {
                return;
            }

            // One full open-close sweep takes travelSeconds. The 0.05 floor keeps the step finite
            // if the Min attribute is bypassed.
            this.closure=Mathf.MoveTowards(this.closure,this.Closed?1F:0F,Time.deltaTime/Mathf.Max(.05F,this.travelSeconds));
            this.ApplyPose();
        }

        /// <summary>Applies collision and visual geometry from the same closure value, eased for the leaves.</summary>
        private void ApplyPose()
        {
            if (this.barrier)
            {
                // Blocks only once the doors are more than 80% closed, and reopens a passage early
                // while they open.
                this.barrier.enabled=this.closure>.8F;
            }
            if(this.leftLeaf&&this.rightLeaf)
            {
                // Smoothstep easing gives the leaves slow starts and stops. Collision uses the raw
                // closure.
                var eased=this.closure*this.closure*(3F-2F*this.closure);
                // With the defaults, each leaf sits 2.15 units from centre when open and 0.75 when
                // closed.
                var offset=Mathf.Lerp(this.openHalfOffset,this.closedHalfOffset,eased);
                this.leftLeaf.localPosition=new Vector3(-offset,0,0);
                this.rightLeaf.localPosition=new Vector3(offset,0,0);
                // With leaves present, the tint sprite is hidden and never used.
                if(this.visual){this.visual.enabled=false;}
            }
            else if (this.visual)
            {
                // Tint follows the raw closure linearly.
                this.visual.color = Color.Lerp(this.openColor, this.closedColor, this.closure);
            }
        }
    }
}
