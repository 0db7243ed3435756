/*
 * Runs a pipe-rotation puzzle on a 4x4 grid: each attempt picks a random layout, scrambles its
 * solved port masks by that layout's turn counts, and each cell click turns one tile a quarter
 * clockwise. After every turn a breadth-first search from the inlet tile looks for an open path to
 * the outlet. Once one is found, input stops, the reached tiles are redrawn in the success colour,
 * and Tick waits flowPreviewSeconds before calling Succeed. With a rotation budget, running out
 * unsolved calls Fail.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace CosmicIntern
{
    [Serializable]
    public class AirwayLayout
    {
        public int inletRow = 1, outletRow = 2;
        [Tooltip("Port bits: up 1, right 2, down 4, left 8. Row-major 4x4 solved grid.")]
        public int[] solvedPorts = { 5, 3, 5, 9, 10, 10, 12, 5, 3, 5, 3, 10, 5, 6, 5, 3 };
        /// <summary>
        /// Quarter turns applied to each solved tile at attempt start; both arrays need 16 entries
        /// in the same row-major order, because ResetAttempt reads indices 0 to 15 of each.
        /// </summary>
        public int[] initialRotations = { 0, 0, 0, 0, 1, 1, 3, 0, 0, 0, 2, 1, 0, 0, 0, 0 };
    }

    public class VentilationMinigame : ShipMinigame
    {
        /// <summary>
        /// Shifts every port bit one direction clockwise and wraps left back to up; for example 9
        /// (up and left) becomes (18 &amp; 15) | 1 = 3 (up and right).
        /// </summary>
        public static int Turn(int mask) => ((mask << 1) & 15) | (mask >> 3);
        public AirwayLayout[] layouts = { new AirwayLayout() };
        [Min(0)] [Tooltip("Maximum rotations per attempt. Zero means unlimited. The solving rotation is allowed.")]
        public int maxRotations = 0;
        public float cellSpacing = 78f, flowPreviewSeconds = .35f;
        /// <summary>
        /// Failing is only possible when a rotation budget is set.
        /// </summary>
        public override bool CanFail => maxRotations > 0;
        public Button[] cells;
        public RectTransform inlet, outlet;
        int[] ports;
        AirwayLayout layout;
        bool connected;
        float preview;
        int rotations;

        void Awake()
        {
            for (int i = 0; i < cells.Length; i++)
            {
                // The index is copied so each listener keeps its own cell; a for loop's variable
                // is shared, so capturing i would give every button the final value.
                int index = i;
                cells[i].onClick.AddListener(() => Rotate(index));
            }
        }

        protected override Key[] Keys => Array.Empty<Key>();

        protected override void ResetAttempt()
        {
            layout = layouts[UnityEngine.Random.Range(0, layouts.Length)];
            ports = (int[])layout.solvedPorts.Clone();
            connected = false; preview = 0f; rotations = 0;
            for (int i = 0; i < 16; i++)
            {
                for (int r = 0; r < layout.initialRotations[i]; r++) ports[i] = Turn(ports[i]);
                Draw(i, false);
            }
            // Markers sit left and right of the grid, one cellSpacing lower per row; with 78, row
            // 1 lands at y 39.
            inlet.anchoredPosition = new Vector2(-240f, 117f - layout.inletRow * cellSpacing);
            outlet.anchoredPosition = new Vector2(240f, 117f - layout.outletRow * cellSpacing);
            RefreshBudget();
        }

        public void Rotate(int index)
        {
            // Clicks are ignored after connecting, so the solved grid stays fixed during the flow
            // preview.
            if (!Playing || connected)
            {
                return;
            }
            ports[index] = Turn(ports[index]);
            Draw(index, false);
            rotations++;
            CheckConnection();
            // The connection check returns first, so a turn that solves the puzzle wins even when
            // it reaches the budget; with maxRotations 5, the fifth turn fails only if the path is
            // still open.
            if (connected)
            {
                return;
            }
            RefreshBudget();
            if (maxRotations > 0 && rotations >= maxRotations)
            {
                Fail();
            }
        }

        void RefreshBudget()
        {
            status.text = maxRotations > 0 ? Loc.F("vent.rotations", rotations, maxRotations) : Loc.T("vent.rotate");
        }

        void CheckConnection()
        {
            HashSet<int> reached = new HashSet<int>();
            Queue<int> queue = new Queue<int>();
            // The inlet feeds the leftmost tile of inletRow, which must have its left port (8)
            // open.
            int inletIndex = layout.inletRow * 4;
            if ((ports[inletIndex] & 8) == 0)
            {
                return;
            }
            queue.Enqueue(inletIndex);
            reached.Add(inletIndex);
            // Direction d matches port bit 1 << d, given as column and row steps for up, right,
            // down and left.
            int[] dc = { 0, 1, 0, -1 }, dr = { -1, 0, 1, 0};
            while (queue.Count > 0)
            {
                int current = queue.Dequeue();
                for (int direction = 0; direction < 4; direction++)
                {
                    if ((ports[current] & (1 << direction)) == 0)
                    {
                        continue;
                    }
                    int column = current % 4 + dc[direction], row = current / 4 + dr[direction];
                    if (column < 0 || column >= 4 || row < 0 || row >= 4)
                    {
                        continue;
                    }
                    int neighbour = row * 4 + column;
                    // A neighbour joins only if its opposite port ((d + 2) % 4) faces back, so
                    // both tiles must open toward each other; Add returns false for tiles already
                    // reached, which stops revisits.
                    if ((ports[neighbour] & (1 << ((direction + 2) % 4))) != 0 && reached.Add(neighbour))
                    {
                        queue.Enqueue(neighbour);
                    }
                }
            }
            // The outlet is the rightmost tile of outletRow and must both be reached and open to
            // the right (2).
            int outletIndex = layout.outletRow * 4 + 3;
            if (!reached.Contains(outletIndex) || (ports[outletIndex] & 2) == 0)
            {
                return;
            }
            connected = true;
            // Every tile reached from the inlet is drawn as flowing, including branches that do
            // not lead to the outlet.
            foreach (int index in reached)
            {
                Draw(index, true);
            }
            status.text = Loc.T("vent.restored"); status.color = Good;
        }

        void Draw(int index, bool flow)
        {
            // Each cell needs a child named Pipe whose first four children are the up, right, down
            // and left arms, shown per port bit.
            Transform pipe = cells[index].transform.Find("Pipe");
            for (int direction = 0; direction < 4; direction++)
            {
                pipe.GetChild(direction).gameObject.SetActive((ports[index] & (1 << direction)) != 0);
                pipe.GetChild(direction).GetComponent<Image>().color = flow ? Good : Color.cyan;
            }
        }

        protected override void Tick(float dt)
        {
            if (!connected)
            {
                return;
            }
            // Time accumulates only after connecting, so Succeed follows the solving click by
            // flowPreviewSeconds, 0.35 by default.
            preview += dt;
            if (preview >= flowPreviewSeconds)
            {
                Succeed();
            }
        }
    }
}
