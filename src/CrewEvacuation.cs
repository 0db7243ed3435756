/*
 * Moves the crew in response to the escape-pod system. Activation sends each member still aboard
 * to a spot around the pod boarding point, repair recalls members who are evacuating or boarded,
 * and LaunchComplete makes the remaining aboard members leave. It must sit on the same object as
 * the GameManager it reads.
 */
using UnityEngine;

namespace CosmicIntern
{
    /// Escape pod launch handling and the crew's evacuation.
    public sealed class CrewEvacuation : MonoBehaviour
    {
        [Tooltip("Spread of the crew around the boarding point.")]
        public float boardingSpread = 0.7f;
        GameManager game;

        void Start()
        {
            game = GetComponent<GameManager>();
            game.systems.Activated += OnActivated;
            game.systems.Repaired += OnRepaired;
        }
        void OnDestroy()
        {
            // Skips unsubscribing when the manager or its systems are already gone.
            if (!game || !game.systems) return;
            game.systems.Activated -= OnActivated;
            game.systems.Repaired -= OnRepaired;
        }

        void OnActivated(SystemId id)
        {
            if (id != SystemId.EscapePods) return;
            var layout = game.layout;
            for (int i = 0; i < game.crew.Count; i++)
            {
                var member = game.crew[i];
                // Crew that have left are skipped; Evacuate itself ignores those already in a pod.
                if (!member || !member.Aboard) continue;
                // Stepping by 2.4 radians keeps neighboring members apart, and even indices stand
                // at half the spread. Member 0 goes 0.35 right of the point, and member 1 goes to
                // about (-0.52, 0.47).
                var angle = i * 2.4f;
                var spot = layout.podBoardingPoint + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * boardingSpread * (i % 2 == 0 ? 0.5f : 1f);
                member.Evacuate(layout.Route(member.transform.position, layout.podRoom, spot));
            }
        }

        /// Escape pods aborted: break off the boarding and recall.
        void OnRepaired(SystemId id)
        {
            if (id != SystemId.EscapePods) return;
            foreach (var member in game.crew)
                if (member && (member.State == CrewState.Evacuating || member.State == CrewState.Boarded))
                    member.ReturnFromPods();
            game.hud.Notify(Loc.T("off.EscapePods"));
        }

        public void LaunchComplete()
        {
            foreach (var member in game.crew) if (member && member.Aboard) member.Leave();
        }
    }
}
