/*
 * Counts how many distinct tubes of the layout the player has stood in, flagging each tube index
 * once, and unlocks the "chimney_sweep" achievement when every tube has been visited.
 */
using UnityEngine;

namespace CosmicIntern
{
    public sealed class TubeTracker : MonoBehaviour
    {
        GameManager game;
        bool[] visited;

        public int VisitedCount { get; private set; }

        void Start()
        {
            game = GetComponent<GameManager>();
            visited = new bool[game.layout.tubeAngles.Length];
        }

        void Update()
        {
            if (!game || !game.Player || game.Ended || visited.Length == 0)
            {
                return;
            }
            int current = game.layout.TubeAt(game.Player.transform.position);
            // A negative index is treated as no tube, and revisits are ignored, so the count only
            // grows on a first visit.
            if (current < 0 || visited[current])
            {
                return;
            }
            visited[current] = true;
            if (++VisitedCount == visited.Length)
            {
                AchievementStore.Unlock("chimney_sweep");
            }
        }
    }
}
