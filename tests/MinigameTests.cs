using System;
using System.Collections.Generic;
using System.Linq;
using CosmicIntern.Example;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace CosmicIntern.Tests
{
    /// <summary>
    /// The eleven repair minigames, each won with real input at its repair module, and the
    /// failure path they share.
    /// </summary>
    public class MinigameTests : SceneTest
    {
        GameManager game;

        [Fact]
        public void LightsWinByHittingEachSignalInTheGreenBand()
        {
            var lights = Open<LightingMinigame>(SystemId.Lights);
            var zone = lights.hitZone;
            Run(() =>
            {
                // The lowest signal on screen and its lane; pressed once it will be inside the band.
                var signal = lights.lanes.SelectMany((lane, i) => lane.GetComponentsInChildren<Image>()
                        .Where(s => s.transform != lane).Select(s => (i, y: s.rectTransform.anchoredPosition.y)))
                    .OrderBy(s => s.y).FirstOrDefault();
                float next = signal.y - lights.signalSpeed / 60f;
                return signal.y > 0 && Mathf.Abs(next - zone.anchoredPosition.y) < zone.sizeDelta.y / 2f - 6f
                    ? new[] { Key.Q, Key.W, Key.E, Key.R }[signal.i] : null;
            });
            AssertRepaired(SystemId.Lights);
        }

        [Fact]
        public void GravityWinByHoldingTheBallInTheMovingZone()
        {
            var gravity = Open<GravityMinigame>(SystemId.Gravity);
            Assert.Contains("HOLD IN THE ZONE / 3.0s", Screen);   // the rules book's three seconds
            Vector2 lastBall = gravity.ball.anchoredPosition, lastZone = gravity.safeZone.anchoredPosition;
            for (int frame = 0; frame < 900 && game.minigames.IsOpen; frame++)
            {
                Vector2 b = gravity.ball.anchoredPosition, z = gravity.safeZone.anchoredPosition;
                // Steer towards the zone, braking by the ball's speed relative to it.
                var push = (z - b) * 4f + (z - lastZone - (b - lastBall)) * 60f * 0.9f;
                lastBall = b; lastZone = z;
                EngineHost.SetKey(Key.D, push.x > 5f);
                EngineHost.SetKey(Key.A, push.x < -5f);
                EngineHost.SetKey(Key.W, push.y > 5f);
                EngineHost.SetKey(Key.S, push.y < -5f);
                EngineHost.Frame();
            }
            foreach (var key in new[] { Key.W, Key.A, Key.S, Key.D }) EngineHost.SetKey(key, false);
            AssertRepaired(SystemId.Gravity);
        }

        [Fact]
        public void MainDoorsWinByGuidingThePulseFromStartToExit()
        {
            Open<MainDoorMinigame>(SystemId.MainDoors);
            foreach (var key in new[] { Key.D, Key.W, Key.W, Key.D, Key.D, Key.W, Key.W, Key.D }) Press(key);
            Host.Wait(0.1f);
            AssertRepaired(SystemId.MainDoors);
        }

        [Fact]
        public void FireSuppressionWinByPressingEachFlashingCellsKey()
        {
            var fire = Open<FireSuppressionMinigame>(SystemId.FireSuppression);
            Run(() =>
            {
                var lit = fire.cellLabels.FirstOrDefault(l => l.text.EndsWith("FOAM"));
                return lit ? Enum.Parse<Key>(lit.text.Split('\n')[0]) : null;
            });
            AssertRepaired(SystemId.FireSuppression);
        }

        [Fact]
        public void PowerWinByKeepingTheLoadInTheGreenBand()
        {
            Open<ElectricityMinigame>(SystemId.Power);
            Press(Key.Q);
            Press(Key.W);
            Host.Wait(0.5f);
            Assert.Contains("LOAD 58", Screen);
            Host.Wait(0.6f);
            AssertRepaired(SystemId.Power);
        }

        [Fact]
        public void VentilationWinByClickingPipesIntoOneAirway()
        {
            Open<VentilationMinigame>(SystemId.Ventilation);
            foreach (var cell in new[] { 4, 5, 6, 10, 10, 11 }) Host.Click(683 + 78 * (cell % 4), 607 - 78 * (cell / 4));
            Assert.Contains("AIRFLOW RESTORED", Screen);
            Host.Wait(0.5f);
            AssertRepaired(SystemId.Ventilation);
        }

        [Fact]
        public void CoolingWinBySendingHotBlocksLeftAndColdOnesRight()
        {
            var cooling = Open<ReactorCoolingMinigame>(SystemId.Cooling);
            Run(() => cooling.element.gameObject.activeSelf && cooling.element.rectTransform.anchoredPosition.x == 0f
                ? cooling.elementLabel.text == "HOT" ? Key.A : Key.D : null);
            AssertRepaired(SystemId.Cooling);
        }

        [Fact]
        public void AccelerationWinByLockingEachEngineInsideItsZone()
        {
            var engines = Open<AccelerationMinigame>(SystemId.Acceleration);
            var last = engines.indicators.Select(i => i.anchoredPosition.y).ToArray();
            Run(() =>
            {
                int active = Array.FindIndex(engines.engineLabels, l => l.text.EndsWith("ACTIVE"));
                if (active < 0) return null;
                float y = engines.indicators[active].anchoredPosition.y, next = 2 * y - last[active];
                for (int i = 0; i < 4; i++) last[i] = engines.indicators[i].anchoredPosition.y;
                var zone = engines.zones[active];
                return Mathf.Abs(next - zone.anchoredPosition.y) < zone.sizeDelta.y / 2f - 8f ? new[] { Key.Q, Key.W, Key.E, Key.R }[active] : null;
            });
            AssertRepaired(SystemId.Acceleration);
        }

        [Fact]
        public void EscapePodsWinByLaunchingTenTimesInTheLitSector()
        {
            var pods = Open<EscapePodsMinigame>(SystemId.EscapePods, Key.Space);
            float last = 0f;
            Run(() =>
            {
                float needle = Mathf.Repeat(-pods.launchLine.localRotation.eulerAngles.z, 360f), step = Mathf.DeltaAngle(last, needle);
                last = needle;
                // The lit ticks (one, or two with the sector between them) mark the sector.
                var lit = Enumerable.Range(0, 12).Where(i => pods.radarTicks[i].rectTransform.sizeDelta == pods.targetTickSize).ToArray();
                float target = lit.Length == 2 ? lit[0] * 30f + Mathf.DeltaAngle(lit[0] * 30f, lit[1] * 30f) / 2f : lit[0] * 30f;
                return Mathf.Abs(step) < 5f && Mathf.Abs(Mathf.DeltaAngle(needle + step, target)) <= Mathf.Abs(step) / 2f + 0.01f ? Key.Space : null;
            });
            AssertRepaired(SystemId.EscapePods);
        }

        [Fact]
        public void SectionDetachWinBySlidingTheTilesBackInOrder()
        {
            var detach = Open<SectionDetachMinigame>(SystemId.MainSectionDetach);
            // The board as the tiles show it: cell = row * 3 + column, -1 the gap.
            var board = Enumerable.Repeat(-1, 9).ToArray();
            for (int tile = 0; tile < 8; tile++)
            {
                var at = detach.tiles[tile].GetComponent<RectTransform>().anchoredPosition;
                board[(1 - Mathf.RoundToInt(at.y / detach.cellSpacing)) * 3 + Mathf.RoundToInt(at.x / detach.cellSpacing) + 1] = tile;
            }
            var moves = Solve(board);
            // The first move by clicking the tile beside the gap, the rest with keys: the board
            // comes out in order only if each one moved its tile.
            var first = detach.tiles[moves[0].tile].GetComponent<RectTransform>();
            var corners = new Vector3[4];
            first.GetWorldCorners(corners);
            Host.Click((corners[0].x + corners[2].x) / 2, (corners[0].y + corners[2].y) / 2);
            foreach (var move in moves.Skip(1)) Press(move.key);
            Host.Wait(0.1f);
            AssertRepaired(SystemId.MainSectionDetach);
        }

        [Fact]
        public void CargoJettisonWinByClampingExactlyThirteenTonnes()
        {
            Open<CargoJettisonMinigame>(SystemId.CargoJettison);
            Assert.Contains("CLAMP LOAD: EXACTLY 13 T", Screen);
            Click("5 T");
            Click("8 T");
            Assert.Contains("5 + 8 = 13 / 13 T", Screen);
            Press(Key.Enter);
            Host.Wait(0.1f);
            AssertRepaired(SystemId.CargoJettison);
        }

        [Fact]
        public void AFailureCostsFiveSecondsAndRetriesUntilEscapeCloses()
        {
            var doors = Open<MainDoorMinigame>(SystemId.MainDoors, Key.None);
            float before = game.timer.Remaining;
            Press(Key.A);   // off the grid
            Assert.Contains("ERROR / -5s / RETRYING", Screen);
            Assert.Equal(before - 5f - 1f / 60f, game.timer.Remaining, 3);
            Assert.False(doors.Playing);

            Host.Wait(0.45f);
            Assert.Contains("TRY AGAIN / FAILURE: -5s", Screen);
            Press(Key.D);
            Assert.Contains("START > EXIT / 1 MOVES", Screen);

            Press(Key.Escape);
            Assert.False(game.minigames.IsOpen);
            Assert.DoesNotContain("ESC / CLOSE", Screen);
            Assert.True(game.systems.IsActive(SystemId.MainDoors));
        }

        /// <summary>
        /// Switches the fault on, stands the captain by its repair module, opens the minigame with
        /// E and starts it with a key (Key.None: a click on START).
        /// </summary>
        T Open<T>(SystemId id, Key start = Key.Enter) where T : ShipMinigame
        {
            game = Play();
            game.systems.Activate(id);
            var module = UnityEngine.Object.FindObjectsByType<RepairModule>().First(m => m.system == id);
            var captainBody = Find<PlayerMovement>().GetComponent<Rigidbody2D>();
            captainBody.position = captainBody.transform.position = module.transform.position - new Vector3(0f, 1f, 0f);
            Host.Wait(0.1f);
            Press(Key.E);
            Assert.True(game.minigames.WaitingForStart);
            Assert.Contains("START", Screen.Split('\n'));
            if (start == Key.None) Host.Click(800, 450); else Press(start);
            Assert.False(game.minigames.WaitingForStart);
            return Assert.IsType<T>(game.minigames.Active);
        }

        /// <summary>
        /// Plays frame by frame, as a player watching the screen: each frame the rule reads what it
        /// shows and names the key to press, if any; a press is followed by a frame with none.
        /// </summary>
        void Run(Func<Key?> rule, float seconds = 15f)
        {
            bool pressed = false;
            for (int frame = 0; frame < seconds * 60 && game.minigames.IsOpen; frame++)
            {
                var key = rule();
                if (key is Key k && !pressed) Press(k); else EngineHost.Frame();
                pressed = key != null && !pressed;
                Assert.DoesNotContain("ERROR", game.minigames.feedback.text);
            }
        }

        /// <summary>The fault is off, its notification shows and the window is closed.</summary>
        void AssertRepaired(SystemId id)
        {
            EngineHost.Frame();   // the HUD shows a notification from its next update
            Assert.False(game.minigames.IsOpen);
            Assert.False(game.systems.IsActive(id));
            Assert.Contains(Loc.T("off." + id), Screen.Split('\n'));
            Assert.DoesNotContain("ESC / CLOSE", Screen);
        }

        /// <summary>The shortest slide sequence that orders the board: each tile moved and its key.</summary>
        static List<(int tile, Key key)> Solve(int[] start)
        {
            var from = new Dictionary<string, (string state, int tile, Key key)> { [string.Join(",", start)] = (null, 0, Key.None) };
            var queue = new Queue<int[]>(new[] { start });
            const string solved = "0,1,2,3,4,5,6,7,-1";
            while (!from.ContainsKey(solved))
            {
                var board = queue.Dequeue();
                int gap = Array.IndexOf(board, -1);
                // The key slides the tile on that side of the gap into it: W the one below, S above, A right, D left.
                foreach (var (cell, key) in new[] { (gap + 3, Key.W), (gap - 3, Key.S), (gap + 1, Key.A), (gap - 1, Key.D) })
                {
                    if (cell < 0 || cell > 8 || (key == Key.A || key == Key.D) && cell / 3 != gap / 3) continue;
                    var next = (int[])board.Clone();
                    next[gap] = board[cell];
                    next[cell] = -1;
                    if (from.TryAdd(string.Join(",", next), (string.Join(",", board), board[cell], key))) queue.Enqueue(next);
                }
            }
            var moves = new List<(int, Key)>();
            for (var state = solved; from[state].state != null; state = from[state].state) moves.Insert(0, (from[state].tile, from[state].key));
            return moves;
        }
    }
}
