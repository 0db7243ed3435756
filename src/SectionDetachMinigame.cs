/*
 * Keeps the 3x3 puzzle in board, with cells numbered row by row from the top left, and tracks the
 * gap cell in empty. ResetAttempt builds the solved layout and shuffles it by moving the gap.
 * Click and HandleKey move a tile into the gap through Move, which counts the move and checks for
 * success or for the move limit. Tick only animates each tile toward the position of its cell, so
 * board decides the layout.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace CosmicIntern
{
    /// <summary>
    /// Sliding-tile puzzle: restore the eight tiles to order. The board is shuffled with
    /// legal moves, so it is always solvable.
    /// </summary>
    public class SectionDetachMinigame : ShipMinigame
    {
        /// <summary>0-7 are the numbered tiles, -1 is the single gap.</summary>
        readonly int[] board = new int[9];
        [Tooltip("Eight tiles; tile i shows the number i + 1.")]
        public UnityEngine.UI.Button[] tiles = new UnityEngine.UI.Button[8];
        [Min(4), Tooltip("Random legal moves applied to the solved board.")] public int shuffleMoves = 10;
        public float cellSpacing = 118f;
        [Min(1f)] public float slideSpeed = 1400f;
        [Min(0), Tooltip("Maximum moves per attempt. Zero means unlimited.")] public int maxMoves;

        public override bool CanFail => maxMoves > 0;

        protected override Key[] Keys { get; } =
            { Key.W, Key.A, Key.S, Key.D, Key.UpArrow, Key.LeftArrow, Key.DownArrow, Key.RightArrow };

        int empty;
        int moves;

        void Awake()
        {
            for (int i = 0; i < tiles.Length; i++)
            {
                int tile = i;
                tiles[i].onClick.AddListener(() => Click(tile));
            }
        }

        protected override void ResetAttempt()
        {
            instruction.text = Loc.T("detach.instruction");
            // Solved layout: cell i holds tile i, and the gap is in the bottom-right cell 8.
            for (int i = 0; i < 8; i++) board[i] = i;
            board[8] = -1;
            empty = 8;
            moves = 0;

            // Shuffle without undoing the previous move, and never leave the board solved.
            int previous = -1;
            // The loop keeps going past shuffleMoves while the board is still solved; i only
            // advances on accepted moves.
            for (int i = 0; i < shuffleMoves || Solved();)
            {
                int neighbour = Neighbour(empty, Random.Range(0, 4));
                // Off-board moves and moves that undo the previous one are redrawn without
                // counting.
                if (neighbour < 0 || neighbour == previous) continue;
                // Records the cell the gap is leaving, so the next move cannot bring it straight
                // back.
                previous = empty;
                Swap(neighbour);
                i++;
            }

            for (int cell = 0; cell < 9; cell++)
                if (board[cell] >= 0)
                    tiles[board[cell]].GetComponent<RectTransform>().anchoredPosition = CellPosition(cell);
            Refresh();
        }

        static int Neighbour(int cell, int direction)
        {
            // Directions are 0 up, 1 right, 2 down, 3 left. Example: cell 5 is column 2, row 1,
            // and moving right gives column 3, so -1.
            int column = cell % 3, row = cell / 3;
            if (direction == 0) row--;
            else if (direction == 1) column++;
            else if (direction == 2) row++;
            else column--;
            return column < 0 || column > 2 || row < 0 || row > 2 ? -1 : row * 3 + column;
        }

        /// <summary>
        /// Cell 4 is the centre (0, 0), cell 0 is (-spacing, spacing), and y decreases as the row
        /// increases.
        /// </summary>
        Vector2 CellPosition(int cell) =>
            new Vector2((cell % 3 - 1) * cellSpacing, (1 - cell / 3) * cellSpacing);

        /// <summary>
        /// Moves the tile in cell into the gap; callers pass only cells next to the gap.
        /// </summary>
        void Swap(int cell)
        {
            board[empty] = board[cell];
            board[cell] = -1;
            empty = cell;
        }

        bool Solved()
        {
            for (int i = 0; i < 8; i++)
                if (board[i] != i) return false;
            return true;
        }

        /// <summary>Clicking a tile moves it only if the gap is directly beside it.</summary>
        public void Click(int tile)
        {
            if (!Playing) return;
            // Finds the cell holding the clicked tile; it moves only if that cell neighbours the
            // gap.
            int cell = System.Array.IndexOf(board, tile);
            for (int direction = 0; direction < 4; direction++)
                if (Neighbour(empty, direction) == cell) { Move(cell); return; }
        }

        /// <summary>Keys slide the tile beside the gap in the pressed direction.</summary>
        protected override void HandleKey(Key key)
        {
            // Up picks the cell below the gap (direction 2), so that tile slides up into the gap;
            // each key moves a tile in its own direction.
            int direction = key == Key.UpArrow || key == Key.W ? 2
                : key == Key.DownArrow || key == Key.S ? 0
                : key == Key.LeftArrow || key == Key.A ? 1 : 3;
            int cell = Neighbour(empty, direction);
            if (cell >= 0) Move(cell);
        }

        void Move(int cell)
        {
            Swap(cell);
            moves++;
            Refresh();
            // A move that solves the board succeeds even on the last allowed move; the limit only
            // fails unsolved boards.
            if (Solved()) Succeed();
            else if (maxMoves > 0 && moves >= maxMoves) Fail();
        }

        protected override void Tick(float dt)
        {
            for (int i = 0; i < 9; i++)
            {
                if (board[i] < 0) continue;
                var rect = tiles[board[i]].GetComponent<RectTransform>();
                rect.anchoredPosition = Vector2.MoveTowards(rect.anchoredPosition, CellPosition(i), slideSpeed * dt);
            }
        }

        void Refresh()
        {
            for (int i = 0; i < 9; i++)
            {
                if (board[i] < 0) continue;
                // Tiles sitting in their home cell use the Good colour.
                tiles[board[i]].GetComponent<Image>().color = board[i] == i ? Good : Neutral;
            }
            // Example: 3 moves with maxMoves 20 shows "3 / 20"; with no limit, only the count is
            // shown.
            status.text = Loc.F("detach.status", moves + (maxMoves > 0 ? " / " + maxMoves : ""));
        }
    }
}
