/*
 * Moves a crew member through its Rigidbody2D each physics step according to CrewState: Panic
 * loops the waypoint array, Evacuating and Returning walk a list of points, and Following trails a
 * leader transform. Public calls switch the state. Arrive ends a walked route by boarding, which
 * hides renderers and colliders, or by going back to panic. The walked list records points reached
 * while evacuating or following, and reversing it gives the way back. Scripted states make the
 * body kinematic, and the original body type is restored on re-entering Panic.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CosmicIntern
{
    // One crew member. In panic it runs a loop of waypoints and turns back when
    // something blocks its way. It can also be sent to the escape pods, made to
    // follow a leader, or walked back along the path it came; during those scripted
    // states its rigidbody is kinematic.
    [RequireComponent(typeof(Rigidbody2D))]
    public class CrewMember : MonoBehaviour
    {
        public GameManager game;
        public Animator animator;
        public Transform[] waypoints;
        public float panicSpeed = 2.4f;
        [Tooltip("Speed while running to or back from the escape pods.")]
        public float evacuationSpeed = 3.4f;
        [Tooltip("Speed and distance while following the captain (intro dialogue).")]
        public float followSpeed = 5.6f;
        [Tooltip("Speed and distance while following the captain (intro dialogue).")]
        public float followDistance = 1.6f;
        public float changeDirectionEvery = 2f;

        /// <summary>External velocity passed on as drift while walking.</summary>
        [HideInInspector] public Vector2 externalVelocity;
        /// <summary>Drift boost passed on together with the external velocity.</summary>
        [HideInInspector] public float followingDriftBoost;

        public CrewState State { get; private set; }

        /// <summary>False once this member has left.</summary>
        public bool Aboard => State != CrewState.Gone;

        Rigidbody2D body;
        RigidbodyType2D originalBodyType;
        /// <summary>
        /// Index into waypoints; routeDirection is +1 or -1 and sets which way the loop is run.
        /// </summary>
        int destination;
        int routeDirection = 1;
        /// <summary>
        /// Seconds in a row that the forward cast has found a blocking hit.
        /// </summary>
        float blockedFor;
        bool runningRoute;
        /// <summary>
        /// route is consumed from the front as points are reached; walked holds breadcrumbs for the
        /// return; trail holds leader positions not yet reached.
        /// </summary>
        readonly List<Vector2> route = new List<Vector2>();
        readonly List<Vector2> walked = new List<Vector2>();
        readonly List<Vector2> trail = new List<Vector2>();
        /// <summary>
        /// Fixed buffer, so Cast reports at most 12 hits.
        /// </summary>
        readonly RaycastHit2D[] obstacles = new RaycastHit2D[12];
        Transform leader;
        /// <summary>
        /// Only renderers this member disabled itself, so showing it again leaves renderers that
        /// were already off still off.
        /// </summary>
        readonly List<Renderer> hidden = new List<Renderer>();

        void Awake()
        {
            body = GetComponent<Rigidbody2D>();
            // Captured before any state switches to Kinematic, so Arrive and ComeOutOfPod can
            // restore it.
            originalBodyType = body.bodyType;
        }

        void Start()
        {
            // Crew never collide with any pilot or with one another; only objects that exist at
            // Start are covered.
            var own = GetComponent<Collider2D>();
            foreach (PlayerMovement pilot in Object.FindObjectsByType<PlayerMovement>(FindObjectsSortMode.None))
                Physics2D.IgnoreCollision(own, pilot.GetComponent<Collider2D>());
            foreach (CrewMember member in Object.FindObjectsByType<CrewMember>(FindObjectsSortMode.None))
                if (member != this) Physics2D.IgnoreCollision(own, member.GetComponent<Collider2D>());
        }

        // --- State changes ---

        public void Evacuate(List<Vector2> path)
        {
            // Breadcrumbs restart at the current position, so a later return ends here.
            if (State == CrewState.Gone || State == CrewState.Boarded) return;
            walked.Clear();
            walked.Add(body.position);
            route.Clear();
            route.AddRange(path);
            State = CrewState.Evacuating;
            body.bodyType = RigidbodyType2D.Kinematic;
        }

        public void ReturnFromPods()
        {
            if (State != CrewState.Evacuating && State != CrewState.Boarded) return;
            if (State == CrewState.Boarded) SetVisible(true);
            route.Clear();
            // Reverses the breadcrumbs, e.g. walked [start, a, b] becomes route [b, a, start].
            for (int i = walked.Count - 1; i >= 0; i--) route.Add(walked[i]);
            State = CrewState.Returning;
            body.bodyType = RigidbodyType2D.Kinematic;
        }

        public void Follow(Transform target)
        {
            if (State == CrewState.Gone || State == CrewState.Boarded) return;
            // A repeated Follow keeps the existing breadcrumbs, so the return still leads to where
            // following first began.
            if (State != CrewState.Following)
            {
                walked.Clear();
                walked.Add(body.position);
            }
            leader = target;
            trail.Clear();
            State = CrewState.Following;
            body.bodyType = RigidbodyType2D.Kinematic;
        }

        public void StopFollowing()
        {
            if (State != CrewState.Following) return;
            leader = null;
            trail.Clear();
            route.Clear();
            // The body stays kinematic here; Arrive restores its original type at the end of the
            // return.
            for (int i = walked.Count - 1; i >= 0; i--) route.Add(walked[i]);
            State = CrewState.Returning;
        }

        public void Leave()
        {
            // Works from any state; the deactivated object stops receiving FixedUpdate.
            State = CrewState.Gone;
            gameObject.SetActive(false);
        }

        // Shows a boarded member again and puts it back into panic.
        public void ComeOutOfPod()
        {
            if (State != CrewState.Boarded) return;
            SetVisible(true);
            State = CrewState.Panic;
            runningRoute = false;
            body.bodyType = originalBodyType;
        }

        void SetVisible(bool visible)
        {
            // Hiding records which renderers were on, while colliders are all switched, including
            // ones that were already disabled.
            if (!visible)
            {
                hidden.Clear();
                foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
                    if (r.enabled)
                    {
                        r.enabled = false;
                        hidden.Add(r);
                    }
            }
            else
            {
                foreach (Renderer r in hidden)
                    if (r) r.enabled = true;
                hidden.Clear();
            }
            foreach (Collider2D c in GetComponentsInChildren<Collider2D>(true))
                c.enabled = visible;
        }

        void FixedUpdate()
        {
            if (State == CrewState.Evacuating || State == CrewState.Returning)
            { FollowRoute(); return; }
            if (State == CrewState.Following) { FollowLeader(); return; }
            if (State != CrewState.Panic)
            { body.linearVelocity = Vector2.zero; animator.SetBool("Moving", false); return; }
            // Without an assigned game the round never counts as running and the member stands
            // still.
            bool roundRunning = game && game.Started && !game.Ended;
            animator.SetBool("Panic", roundRunning);
            if (!roundRunning || waypoints == null || waypoints.Length == 0)
            { Move(Vector2.zero); runningRoute = false; return; }
            // On entering the loop, heads for the nearest existing waypoint; missing entries are
            // skipped.
            if (!runningRoute)
            {
                float nearest = float.MaxValue;
                for (int i = 0; i < waypoints.Length; i++)
                    if (waypoints[i] && Vector2.Distance(body.position, waypoints[i].position) < nearest)
                    { nearest = Vector2.Distance(body.position, waypoints[i].position); destination = i; }
                runningRoute = true;
            }
            if (!waypoints[destination]) { Move(Vector2.zero); return; }
            // Adding Length keeps the index non-negative going backwards, e.g. (0 - 1 + 5) % 5 =
            // 4.
            if (Vector2.Distance(body.position, waypoints[destination].position) < 0.3f)
                destination = (destination + routeDirection + waypoints.Length) % waypoints.Length;
            var direction = ((Vector2)waypoints[destination].position - body.position).normalized;
            var filter = new ContactFilter2D { useTriggers = false };
            // Looks 0.45 ahead; hits on other crew or pilots do not count as blocked.
            int count = body.Cast(direction, filter, obstacles, 0.45f);
            var blocked = false;
            for (int i = 0; i < count; i++)
                if (!obstacles[i].collider.GetComponentInParent<CrewMember>() &&
                    !obstacles[i].collider.GetComponentInParent<PlayerMovement>())
                    blocked = true;
            blockedFor = blocked ? blockedFor + Time.fixedDeltaTime : 0f;
            // After more than 0.4 s blocked the loop reverses, e.g. heading to 3 of 5 with +1
            // becomes -1 with destination 2.
            if (blockedFor > 0.4f)
            {
                routeDirection = -routeDirection;
                destination = (destination + routeDirection + waypoints.Length) % waypoints.Length;
                blockedFor = 0f;
            }
            // While blocked, no walking velocity is requested, but Move still applies drift.
            Move(blocked ? Vector2.zero : direction * panicSpeed);
        }

        // Walks the planned route point by point; while evacuating, every point
        // reached is remembered so the way back can be retraced.
        void FollowRoute()
        {
            animator.SetBool("Panic", true);
            if (game && game.Ended) { body.linearVelocity = Vector2.zero; animator.SetBool("Moving", false); return; }
            // Drops every point already within 0.15 in one step; during evacuation each one is
            // added to the breadcrumbs.
            while (route.Count > 0 && Vector2.Distance(body.position, route[0]) < 0.15f)
            {
                if (State == CrewState.Evacuating) walked.Add(route[0]);
                route.RemoveAt(0);
            }
            if (route.Count == 0) { Arrive(); return; }
            float step = evacuationSpeed * Time.fixedDeltaTime;
            Vector2 next = Vector2.MoveTowards(body.position, route[0], step);
            // Velocity chosen so one physics step lands exactly on the MoveTowards result and
            // never overshoots the point.
            body.linearVelocity = (next - body.position) / Time.fixedDeltaTime;
            animator.SetBool("Moving", true);
        }

        // Trails the captain at a steady distance, keeping a short trail history so
        // they round corners through the same doors the captain used rather than
        // cutting through walls. Used during the intro dialogue sequence.
        void FollowLeader()
        {
            animator.SetBool("Panic", false);
            if (!leader || (game && game.Ended))
            { body.linearVelocity = Vector2.zero; animator.SetBool("Moving", false); return; }
            var target = (Vector2)leader.position;
            // A new trail point is added only once the leader has moved more than 0.35 from the
            // last one.
            if (trail.Count == 0 || Vector2.Distance(trail[trail.Count - 1], target) > 0.35f)
                trail.Add(target);
            while (trail.Count > 0 && Vector2.Distance(body.position, trail[0]) < 0.2f)
            {
                walked.Add(trail[0]);
                trail.RemoveAt(0);
            }
            // Stops within followDistance of the leader in a straight line, even if trail points
            // remain for later.
            if (Vector2.Distance(body.position, target) <= followDistance || trail.Count == 0)
            { body.linearVelocity = Vector2.zero; animator.SetBool("Moving", false); return; }
            Vector2 next = Vector2.MoveTowards(body.position, trail[0],
                followSpeed * Time.fixedDeltaTime);
            body.linearVelocity = (next - body.position) / Time.fixedDeltaTime;
            animator.SetBool("Moving", true);
        }

        void Arrive()
        {
            body.linearVelocity = Vector2.zero;
            animator.SetBool("Moving", false);
            // An evacuation ends hidden in the pods; a return ends back in panic, with the
            // waypoint search redone.
            if (State == CrewState.Evacuating) { State = CrewState.Boarded; SetVisible(false); }
            else
            { State = CrewState.Panic; runningRoute = false; body.bodyType = originalBodyType; }
        }

        void Move(Vector2 walking)
        {
            // Walking is combined with externalVelocity and followingDriftBoost by
            // ShipMotionEffects.ApplyDrift, and everything is zeroed once the round has ended.
            body.linearVelocity = game && game.Ended ? Vector2.zero :
                ShipMotionEffects.ApplyDrift(walking, externalVelocity, followingDriftBoost);
            // Counts as moving above sqrMagnitude 0.08, a speed of about 0.28.
            animator.SetBool("Moving", body.linearVelocity.sqrMagnitude > 0.08f);
        }
    }
}
