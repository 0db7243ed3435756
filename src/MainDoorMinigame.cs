/*
 * Runs a 5x5 maze minigame: W, A, S and D move a marker from a start cell toward an exit cell, and
 * stepping off the grid or onto a blocked cell fails the attempt. Cells are indexed row by row,
 * index = y * 5 + x, with W decreasing y. Each attempt picks a random layout and paints and labels
 * the cells, and Refresh moves the pulse marker and updates the move counter after every step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

namespace CosmicIntern
{
    [System.Serializable]
    public class DoorMaze
    {
        /// <summary>
        /// Cell 20 is column 0 of row 4 and cell 4 is column 4 of row 0, so the default layout runs
        /// from one corner to the opposite corner.
        /// </summary>
        public int start = 20, exit = 4;
        public int[] blocked = { 0, 1, 2, 5, 6, 7, 9, 10, 14, 15, 17, 18, 19, 22, 23, 24 };
    }

    public class MainDoorMinigame : ShipMinigame
    {
        public DoorMaze[] layouts =
        {
            new DoorMaze()
        };

        [Tooltip("Maximum safe moves per attempt. Zero means unlimited. Reaching EXIT on the last move succeeds.")]
        [Min(0)] public int maxMoves;
        public Image[] cells;
        public RectTransform pulse;
        private DoorMaze layout;
        private int position;
        private int moves;

        protected override Key[] Keys =>
            new[] { Key.W, Key.A, Key.S, Key.D };

        protected override void ResetAttempt()
        {
            layout = layouts[Random.Range(0, layouts.Length)];
            position = layout.start;
            moves = 0;
            // The loop assumes cells holds at least 25 images, one per grid index.
            for (int i = 0; i < 25; i++)
            {
                bool blocked = System.Array.IndexOf(layout.blocked, i) >= 0;
                cells[i].color = blocked ? Bad : Neutral;
                cells[i].GetComponentInChildren<Text>().text =
                    i == layout.start ? Loc.T("doors.start") : i == layout.exit ? Loc.T("doors.exit") : blocked ? "X" : "";
            }
            cells[layout.exit].color = Good;
            Refresh();
        }

        protected override void HandleKey(Key key)
        {
            int x = position % 5, y = position / 5;
            if (key == Key.W) y--;
            if (key == Key.S) y++;
            if (key == Key.A) x--;
            if (key == Key.D) x++;
            int next = y * 5 + x;
            // x and y are range-checked separately because the flat index would wrap: from cell 4,
            // D gives x = 5 and next = 5, which is a real cell on the next row.
            if (x < 0 || x >= 5 || y < 0 || y >= 5 || System.Array.IndexOf(layout.blocked, next) >= 0) { Fail(); return; }
            position = next;
            moves++;
            Refresh();
            // The exit is tested before the move limit, so with maxMoves 6 a sixth move that lands
            // on the exit still succeeds.
            if (position == layout.exit) Succeed();
            else if (maxMoves > 0 && moves >= maxMoves) Fail();
        }

        private void Refresh()
        {
            pulse.anchoredPosition = cells[position].rectTransform.anchoredPosition;
            // The count reads like "3 / 8" when a limit is set and just "3" when maxMoves is 0.
            status.text = Loc.F("doors.status", moves + (maxMoves > 0 ? " / " + maxMoves : ""));
        }
    }
}
