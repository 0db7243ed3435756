/*
 * Awake starts Run as a coroutine each time GameManager raises Began. Run first steers the captain
 * through autopilot and Steer toward the intern for a limited time. It then plays six lines
 * through Say, waits until the captain reaches or opens the last panel, and shows a live countdown
 * bubble before four more lines. Every wait also checks game.Ended, so ending the game cuts the
 * sequence short, and Running reports whether the sequence is in progress. Update hides the shared
 * bubbles each frame while cutscenes, menus, the panel window or minigames are showing.
 */
using System.Collections;
using UnityEngine;

namespace CosmicIntern
{
    // Drives the opening conversation aboard the ship: the captain walks up to
    // the intern, the two exchange scripted lines in order, and then, near the
    // last control panel, a line showing the remaining time is followed by the
    // captain's further lines.
    public sealed class IntroDialogue : MonoBehaviour
    {
        [Tooltip("Crew member playing the intern. Empty: the red-fish crew member nearest to the captain.")]
        public CrewMember intern;

        [Min(0.1f)] public float minLineSeconds = 2.5f;
        [Min(0.1f)] public float maxLineSeconds = 6f;
        [Min(1f), Tooltip("Reading speed used to scale each line between the min and max.")] public float charactersPerSecond = 14f;
        [Min(0.2f)] public float pauseBetweenLines = 0.35f;
        public float approachDistance = 2.2f;
        public float approachTimeout = 4f;
        public float panelTriggerDistance = 4f;
        public float panelMessageSeconds = 3f;

        public bool Running { get; private set; }

        private GameManager game;
        private SpeechBubbles bubbles;
        /// <summary>
        /// Remembers which side the last successful detour turned to, so the next search tries that
        /// side first and the path does not zigzag.
        /// </summary>
        private float steerSide = 1f;
        /// <summary>
        /// A reused buffer of eight hits; any casts beyond eight are not seen.
        /// </summary>
        private readonly RaycastHit2D[] hits = new RaycastHit2D[8];

        private void Awake()
        {
            game = GetComponent<GameManager>();
            bubbles = SpeechBubbles.Create(transform);
            game.Began += () => StartCoroutine(Run());
        }

        private void Update()
        {
            if (!bubbles) return;
            // Visibility is recomputed every frame, and minigames counts as closed when it is not
            // assigned.
            bubbles.SetVisible(!CutsceneDirector.Playing && !GameMenus.BlocksGameplay && game && !game.Ended
                && !game.panelWindow.IsOpen && (!game.minigames || !game.minigames.IsOpen));
        }

        /// <summary>
        /// Reading time is the length divided by speed, then clamped. At 14 chars/s, 42 characters
        /// give 3 s, 20 characters are raised to 2.5 s, and 120 characters are capped at 6 s.
        /// </summary>
        private float Duration(string line) => Mathf.Clamp(line.Length / charactersPerSecond, minLineSeconds, maxLineSeconds);

        private IEnumerator Run()
        {
            Running = true;
            yield return null;    // wait one frame before anyone is moved
            var captain = game.Player;

            // The intern is searched for only when none is assigned in the inspector.
            if (!intern) intern = FindIntern();
            var together = intern && captain;
            if (together)
            {
                intern.Follow(null);
                var elapsed = 0f;
                // The approach ends on timeout, on game end or within approachDistance, so the
                // captain may stop short after approachTimeout seconds.
                while (elapsed < approachTimeout && !game.Ended && Vector2.Distance(captain.transform.position, intern.transform.position) > approachDistance)
                {
                    captain.SetAutopilot(Steer(captain, intern.transform.position));
                    elapsed += Time.deltaTime;
                    yield return null;
                }
                // Autopilot is cleared whichever way the loop ended, which returns control to the
                // player.
                captain.ClearAutopilot();
                intern.Follow(captain.transform);
            }

            // A missing speaker becomes null, and Say skips null speakers without adding a pause,
            // so an absent intern or captain just drops their lines.
            var lines = new (Transform, string)[]
            {
                (captain ? captain.transform : null, "intro.captain1"),
                (intern ? intern.transform : null, "intro.intern1"),
                (intern ? intern.transform : null, "intro.intern2"),
                (captain ? captain.transform : null, "intro.captain2"),
                (intern ? intern.transform : null, "intro.intern3"),
                (intern ? intern.transform : null, "intro.intern4"),
            };
            // Yielding the nested enumerator makes Unity finish each line before starting the
            // next.
            foreach (var (who, key) in lines) yield return Say(who, key);
            if (intern) intern.StopFollowing();
            if (game.Ended) { Running = false; yield break; }

            // Near the last control panel: a line that keeps pace with the
            // countdown, then the captain's further lines.
            var panels = game.progress.panels;
            // The last entry of the progress array is used, and an empty array skips the panel
            // section.
            var panel = panels.Length > 0 ? panels[panels.Length - 1] : null;
            if (panel && captain)
            {
                // The wait ends when the captain is within panelTriggerDistance or when this same
                // panel's window is open.
                while (!game.Ended && Vector2.Distance(captain.transform.position, panel.transform.position) > panelTriggerDistance &&
                    !(game.panelWindow.IsOpen && game.panelWindow.Current == panel)) yield return null;
                var elapsed = 0f;
                while (elapsed < panelMessageSeconds && !game.Ended)
                {
                    var text = Loc.F("intro.panel3", GameHud.TimeLabel(game.timer.Remaining));
                    // elapsed is still zero only before the first yield, so the bubble is opened
                    // once and then only its text is refreshed each frame with the current
                    // remaining time.
                    if (elapsed == 0f) bubbles.Say(panel.transform, text, true, 0.9f);
                    else bubbles.SetText(text);
                    yield return null;
                    elapsed += Time.deltaTime;
                }
                bubbles.Hide();
                // These lines use captain.transform safely because this block runs only when a
                // captain exists.
                foreach (var key in new[] { "intro.captain3", "intro.captain4", "intro.captain5", "intro.captain6" })
                    yield return Say(captain.transform, key);
            }
            Running = false;
        }

        private IEnumerator Say(Transform who, string key)
        {
            // With no speaker or an ended game, Say returns at once, showing nothing and adding no
            // pause.
            if (!who || game.Ended) yield break;
            var line = Loc.T(key);
            bubbles.Say(who, line, false, -1f);
            var elapsed = 0f;
            // The line stays up for its Duration, followed by a silent pauseBetweenLines gap, and
            // both waits stop early on game end.
            while (elapsed < Duration(line) && !game.Ended) { yield return null; elapsed += Time.deltaTime; }
            bubbles.Hide();
            elapsed = 0f;
            while (elapsed < pauseBetweenLines && !game.Ended) { yield return null; elapsed += Time.deltaTime; }
        }

        private CrewMember FindIntern()
        {
            CrewMember best = null;
            var bestDistance = float.MaxValue;
            foreach (var member in game.crew)
            {
                if (!member) continue;
                var look = member.GetComponentInChildren<CrewAppearance>();
                // Members whose CrewAppearance variant is not 0 are skipped, while members with no
                // CrewAppearance still qualify.
                if (look && look.variant != 0) continue;
                // With no player every distance is 0, and because the comparison is strict, the
                // first qualifying member is chosen.
                var distance = game.Player ? Vector2.Distance(member.transform.position, game.Player.transform.position) : 0f;
                if (distance < bestDistance) { bestDistance = distance; best = member; }
            }
            return best;
        }

        // Heads toward the target, turning up to 105 degrees to either side to
        // get around anything that is not crew or the captain.
        private Vector2 Steer(PlayerMovement captain, Vector2 target)
        {
            var body = captain.Body;
            var forward = (target - body.position).normalized;
            var filter = new ContactFilter2D { useTriggers = false };
            // With steerSide 1 the directions are tried in the order 0, 35, −35, 70, −70, 105,
            // −105 degrees. Each one is cast 1.1 units ahead of the captain's body.
            foreach (var angle in new[] { 0f, 35f, 70f, 105f })
            {
                var tries = angle == 0f ? 1 : 2;
                for (var side = 0; side < tries; side++)
                {
                    var degrees = angle * (side == 0 ? steerSide : -steerSide);
                    var move = (Vector2)(Quaternion.Euler(0f, 0f, degrees) * forward);
                    var count = body.Cast(move, filter, hits, 1.1f);
                    var blocked = false;
                    for (var i = 0; i < count; i++)
                    {
                        var c = hits[i].collider;
                        // Hits on crew and on any PlayerMovement, including the captain's own
                        // colliders, never block a direction.
                        if (!c.GetComponentInParent<CrewMember>() && !c.GetComponentInParent<PlayerMovement>()) { blocked = true; break; }
                    }
                    if (!blocked)
                    {
                        // A detour that succeeds on the second side flips steerSide, so that side
                        // becomes the one tried first next time.
                        if (angle != 0f) steerSide = side == 0 ? steerSide : -steerSide;
                        return move;
                    }
                }
            }
            // When every direction is blocked, the straight-line direction is returned anyway.
            return forward;
        }
    }
}
