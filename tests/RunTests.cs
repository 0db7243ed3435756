using System;
using System.Collections.Generic;
using System.Linq;
using CosmicIntern.Example;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace CosmicIntern.Tests
{
    /// <summary>
    /// The run: the panels, their slots and swaps, the abort, the faults with timers, the
    /// self-destruct timer and the five endings, played with keys and the mouse.
    /// </summary>
    public class RunTests : SceneTest
    {
        GameManager game;

        [Fact]
        public void PanelPromptsOpensWithEAndClosesByEscapeButtonOrLeaving()
        {
            Begin();
            Host.Hold(Host.Keys("D+W"), 0.6f);
            Host.Wait(0.2f);
            Assert.Contains("E  PANEL 1 / COMMAND MODULES", Lines);

            Press(Key.E);
            foreach (var text in new[] { "COMMAND RACK  /  01", "Q", "W", "E", "R", "LIGHTS", "GRAVITY", "MAIN DOORS",
                         "FIRE SUPPRESSION", "CM / 01", "CM / 02", "CM / 03", "CM / 04" })
                Assert.Contains(text, Lines);
            Press(Key.Escape);
            Assert.False(game.panelWindow.IsOpen);
            Assert.DoesNotContain("RESUME", Lines);   // the Escape that closed it opens no pause menu

            Host.Wait(0.1f);
            Press(Key.E);
            Click("ESC / CLOSE");
            Assert.False(game.panelWindow.IsOpen);

            Host.Wait(0.1f);
            Press(Key.E);
            Assert.True(game.panelWindow.IsOpen);
            game.Player.Body.position += new Vector2(-3f, 0f);
            Host.Wait(0.05f);
            Assert.DoesNotContain("COMMAND RACK  /  01", Lines);

            StandAt(1);
            Assert.DoesNotContain("E  PANEL 2 / COMMAND MODULES", Lines);
            Press(Key.E);
            Assert.False(game.panelWindow.IsOpen);
            Assert.Contains("No access — repair the previous panel first.", Lines);
        }

        [Fact]
        public void SlotRunsItsModuleAndAMisplacedOneSwitchesItsSystemOn()
        {
            Begin();
            OpenPanel(0);
            Host.Click(1280, 710);   // the R key cap: the lights module sits in the fire suppression socket
            Assert.True(game.systems.IsActive(SystemId.Lights));
            Assert.Contains("The lights are off!", Lines);
            Assert.True(game.progress.panels[0].ModuleAt(3).Identified);
            Assert.Equal(new[] { "LIGHTS", "MISMATCH" }, Column(1280, 330, 282));

            Press(Key.Escape);
            Host.Wait(0.05f);
            Assert.Contains("LIGHTS: OFF", Screen);

            Press(Key.E);
            DragModule(3, 0);
            Press(Key.Q);
            Assert.Contains("Q - LIGHTS / CORRECT SLOT", Lines);
            Assert.Equal(new[] { "LIGHTS", "CONNECTED" }, Column(320, 330, 282));
            Assert.Equal(new[] { SystemId.Lights }, game.systems.definitions.Where(d => d.active).Select(d => d.id));
        }

        [Fact]
        public void SwappingModulesRepairsEachPanelAndUnlocksTheNext()
        {
            Begin();
            OpenPanel(0);
            DragModule(0, 3);
            Assert.Equal(new[] { 1, 3, 2, 4 }, Enumerable.Range(0, 4).Select(i => game.progress.panels[0].ModuleAt(i).Id));
            Assert.Equal(new[] { "CM / 01" }, Column(300, 492));
            DragModule(1, 2);
            Assert.Contains("CONNECTIONS VERIFIED  /  NEXT RACK ONLINE", Lines);
            Assert.Contains("Panel 1 repaired — panel 2 is online.", Lines);
            Assert.Contains("Repair panel 2: put the modules in their sockets", Lines);

            Press(Key.Escape);
            OpenPanel(1);
            Assert.Contains("COMMAND RACK  /  02", Lines);
            DragModule(0, 3);
            DragModule(1, 2);
            Assert.Contains("Panel 2 repaired — panel 3 is online.", Lines);
            Assert.Contains("Repair panel 3: put the modules in their sockets", Lines);

            Press(Key.Escape);
            OpenPanel(2);
            DragModule(0, 3);
            DragModule(1, 2);
            Assert.Contains("INTERLOCK RELEASED  /  R — ABORT SELF DESTRUCT", Lines);
            Assert.Contains("All panels repaired — press R on panel 3!", Lines);
            Assert.Contains("Press R on panel 3 to abort the self-destruct", Lines);
            Assert.False(game.Ended);
        }

        [Fact]
        public void AbortIsLockedUntilAllPanelsAreRepairedThenSavesTheShip()
        {
            Begin();
            Repair(0);
            Repair(1);
            OpenPanel(2);
            DragModule(0, 3);   // the abort module into its R socket, panel 3 not yet repaired
            Press(Key.R);
            Assert.Contains("Abort locked. Rearrange all command panels, then press R on panel 3.", Lines);
            Assert.False(game.Ended);

            DragModule(1, 2);
            Press(Key.R);
            Assert.Equal(Ending.Saved, game.Ending);
            EndingPlaysOut(1, "Self-destruct aborted. The ship is intact.", "Self-destruct aborted", false);
        }

        [Fact]
        public void IgnoredPodsCargoAndDetachFaultsExpireWhenTheirStartWindowRunsOut()
        {
            Begin();
            game.progress.panels[2].Unlocked = true;
            OpenPanel(2);
            Press(Key.R);   // pods
            Press(Key.W);   // cargo
            Press(Key.E);   // section detach
            Press(Key.Escape);
            Host.Wait(1f);
            Assert.Contains("ESCAPE PODS: CANCEL IN 00:14", Screen);

            Assert.Contains("The pods pull away. The crew leaves without the captain.", Expire(SystemId.EscapePods));
            Assert.True(game.CrewEvacuated);
            Assert.Contains("The crew left in the escape pods.", Lines);
            Assert.Contains("CREW IN THE PODS", Screen);

            Assert.Contains("The clamps open — the cargo sinks into the deep.", Expire(SystemId.CargoJettison));
            Assert.True(game.CargoLost);
            Assert.Contains("The cargo is gone — it can't be recovered.", Lines);
            Assert.Contains("CARGO LOST", Screen);

            // The captain stands in the north room, outside the detaching section.
            Expire(SystemId.MainSectionDetach);
            Assert.Equal(Ending.CrewOnly, game.Ending);
            Assert.Equal("The command section detached", game.EndReason);
        }

        [Fact]
        public void SelfDestructCountsDownLosesTimeOnFailuresAndSinksTheShipAtZero()
        {
            game = Play();
            Assert.Contains("05:00", Lines);
            game.timer.RemoveSeconds(game.minigames.EffectiveFailurePenalty);
            Host.Wait(0.05f);
            Assert.Contains("04:55", Lines);

            // The captain is in the command section, but the doors are open.
            game.timer.RemoveSeconds(game.timer.Remaining - 0.3f);
            Host.Wait(0.2f);
            Assert.Contains("00:01", Lines);
            Host.Wait(0.2f);
            Assert.Equal(Ending.AllDead, game.Ending);
            Assert.Equal("The self-destruct went off", game.EndReason);
        }

        [Theory]
        [InlineData(2)]   // the pods leave, then the main doors' countdown detaches the section with the captain
        [InlineData(3)]   // the pods leave, then the oxygen runs out
        [InlineData(4)]   // the self-destruct goes off with the main doors sealed and the captain inside
        [InlineData(5)]   // the reactor overheats
        public void EachEndingPlaysItsSceneAchievementCreditsAndResultThenRestarts(int ending)
        {
            Begin();
            if (ending == 2 || ending == 3)
            {
                game.progress.panels[2].Unlocked = true;
                OpenPanel(2);
                Press(Key.R);
                Press(Key.Escape);
                Expire(SystemId.EscapePods);
            }
            if (ending == 2 || ending == 4)
            {
                OpenPanel(0);
                Press(Key.W);   // the main doors shut the captain in
                Press(Key.Escape);
                Assert.True(game.MainSectionSealed && game.CaptainInMainSection);
            }
            if (ending == 3 || ending == 5)
            {
                game.progress.panels[1].Unlocked = true;
                OpenPanel(1);
                Press(ending == 3 ? Key.E : Key.W);   // ventilation or cooling
                Press(Key.Escape);
            }
            switch (ending)
            {
                case 2:
                    Expire(SystemId.MainDoors);
                    EndingPlaysOut(2, "The crew is already in the pods. The command section leaves last.", "The command section detached", false);
                    break;
                case 3:
                    Expire(SystemId.Ventilation);
                    EndingPlaysOut(3, "The ship explodes with the captain aboard.", "The oxygen ran out", false);
                    break;
                case 4:
                    game.timer.RemoveSeconds(game.timer.Remaining - 0.1f);
                    EndingPlaysOut(4, "The command section detaches. The crew stays aboard.", "The self-destruct went off", false);
                    break;
                case 5:
                    Expire(SystemId.Cooling);
                    EndingPlaysOut(5, "The ship explodes with everyone aboard.", "The reactor overheated and exploded", false);
                    break;
            }
        }

        static readonly string[] Titles =
        {
            "", "The Deep Respects Only the Brave", "The Captain Leaves Last", "Looks Like Someone Got Laid Off",
            "My Crew Would Be Proud", "Wrong Key",
        };

        static readonly string[] Summaries =
        {
            "", "Self-destruct aborted. The ship is intact, the crew is aboard.",
            "The crew left in the pods, the captain in the command section.",
            "The crew left in the pods. The captain stayed with the ship.",
            "The captain left in the command section. The crew stayed aboard.",
            "The ship was lost with everyone aboard.",
        };

        /// <summary>
        /// From the moment the run ends: the ending's cutscene (hurried with Space) with its
        /// caption, then the achievement toast over the credits (hurried with Enter), the result
        /// screen, and RESTART straight into a new run.
        /// </summary>
        void EndingPlaysOut(int number, string caption, string reason, bool cargoLost)
        {
            Watch(() => game.Ended, 1f);
            Assert.Equal(number, game.EndingNumber);
            Assert.Equal(reason, game.EndReason);
            Press(Key.Space);
            var seen = Watch(() => CreditsRoll.Playing, 30f);
            Assert.Contains(caption, seen);
            Assert.Contains($"GAME COMPLETE  ·  ENDING {number} OF 5   «{Titles[number]}»", seen);
            Host.Wait(0.4f);
            Assert.Contains("Achievement unlocked", Lines);
            Assert.Contains(Titles[number], Lines);
            Assert.Contains("SPACE / ENTER — SKIP", Lines);
            Press(Key.Enter);
            Assert.False(CreditsRoll.Playing);
            Host.Wait(0.3f);
            Assert.Contains(Titles[number], Lines);
            Assert.Contains($"ENDING {number} OF 5 /  / {Summaries[number]} / {reason} / Cargo: {(cargoLost ? "LOST" : "SAFE")}", Lines);

            Click("RESTART");
            Host.Wait(0.5f);
            game = Find<GameManager>();
            Assert.True(game.Started && !game.Ended);
            Assert.Contains("05:00", Lines);
            Assert.DoesNotContain("PLAY", Lines);
        }

        // ------------------------------------------------------------------ helpers

        static readonly Vector2[] PanelStands = { new Vector2(-31f, 8f), new Vector2(-74f, 9f), new Vector2(-58f, 24f) };

        static List<string> Lines => Host.Texts().Select(t => t.text).ToList();

        /// <summary>Clicks PLAY and waits out the intro's walk to the intern.</summary>
        void Begin()
        {
            game = Play();
            Watch(() => !game.Player.AutopilotActive, 5f);
            Assert.False(game.Player.AutopilotActive);
        }

        void StandAt(int panel)
        {
            game.Player.Body.position = PanelStands[panel];
            Host.Wait(0.1f);
        }

        void OpenPanel(int panel)
        {
            StandAt(panel);
            Press(Key.E);
            Assert.True(game.panelWindow.IsOpen);
        }

        void Repair(int panel)
        {
            OpenPanel(panel);
            DragModule(0, 3);
            DragModule(1, 2);
            Assert.True(game.progress.panels[panel].Repaired);
            Press(Key.Escape);
        }

        /// <summary>Drags the module in one socket onto another (socket i: screen x = 320 + 320 i).</summary>
        static void DragModule(int from, int to) => Host.Drag(320 + 320 * from, 400, 320 + 320 * to, 400);

        /// <summary>The texts at screen x, from top to bottom at the given heights.</summary>
        static string[] Column(float x, params float[] ys) =>
            ys.Select(y => Host.Texts().First(t => Mathf.Abs(t.centre.x - x) < 1 && Mathf.Abs(t.centre.y - y) < 20).text).ToArray();

        /// <summary>
        /// Lets a fault's start window or countdown run down to its last moment and the game's own
        /// Update expire it; a cutscene it starts is hurried with Space. Returns what was shown.
        /// </summary>
        HashSet<string> Expire(SystemId id)
        {
            var fault = game.systems.Get(id);
            if (fault.startWindowSeconds > 0) fault.startWindowRemaining = 0.05f;
            else fault.countdown.Tick(fault.countdown.Remaining - 0.05f);
            var seen = Watch(() => CutsceneDirector.Playing || game.Ended, 1f);
            if (game.Ended || !CutsceneDirector.Playing) return seen;
            Press(Key.Space);
            seen.UnionWith(Watch(() => !CutsceneDirector.Playing, 30f));
            Host.Wait(0.05f);
            return seen;
        }

        /// <summary>Runs frames until done (at most the given time) and returns every text shown meanwhile.</summary>
        static HashSet<string> Watch(Func<bool> done, float seconds)
        {
            var seen = new HashSet<string>();
            for (int frame = 0; frame < seconds * 60 && !done(); frame++)
            {
                Host.Wait(1f / 60f);
                seen.UnionWith(Lines);
            }
            return seen;
        }
    }
}
