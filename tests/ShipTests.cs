/*
 * Plays the ship scene and checks how it reacts to the captain, to ship faults and to time. Faults
 * are switched directly through game.systems.Activate and Repair. Time advances through Host.Wait
 * and Hold, which simulate frames. Place teleports the captain's rigidbody and clears its
 * velocity. Objects are found by type or by name, and sounds are checked by counting the clips
 * recorded in each AudioSource's played list. The tests cover walking, doors, crew rounds and
 * evacuation, the intro dialogue, achievements, music and effects volumes, fault visuals and the
 * direction arrows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CosmicIntern.Example;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace CosmicIntern.Tests
{
    /// <summary>The ship around the captain: walking, doors, crew, intro, achievements, sound, effects.</summary>
    public class ShipTests : SceneTest
    {
        static PlayerMovement Captain => Find<PlayerMovement>();
        /// <summary>
        /// Reads the rigidbody rather than the transform, so positions set or moved by physics are
        /// seen straight away.
        /// </summary>
        static Vector2 At => Captain.Body.position;

        static void Place(Vector2 at)
        {
            // Velocity is cleared so that earlier momentum does not carry the captain away from
            // the new spot.
            Captain.Body.position = at;
            Captain.Body.linearVelocity = Vector2.zero;
        }

        static void Hold(Key key, float seconds) => Host.Hold(new[] { key }, seconds);

        static void WaitUntil(Func<bool> done, float seconds)
        {
            // Advances in 1/60 s frames and stops as soon as the condition holds. For example, 2 s
            // allows up to 120 frames. The final assert reports a timeout with the number of
            // seconds waited.
            for (var frames = (int)(seconds * 60); frames > 0 && !done(); frames--) Host.Wait(1 / 60f);
            Assert.True(done(), "still waiting after " + seconds + " s");
        }

        static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsByType<T>();
        static RepairModule Module(SystemId id) => All<RepairModule>().First(m => m.system == id);
        /// <summary>
        /// Audio objects are named "Audio / " plus the source name. First throws if there is none.
        /// </summary>
        static AudioSource Source(string name) => All<AudioSource>().First(s => s.name == "Audio / " + name);
        /// <summary>
        /// Counts how many times a clip of that name was started on the source, including clips
        /// that have already ended.
        /// </summary>
        static int Count(AudioSource source, string clip) => source.played.Count(c => c.name == clip);

        [Fact]
        public void CaptainWalksWithTheKeysAndFaultsTurnSlipAndDriftTheWalk()
        {
            var game = Play();
            Host.Wait(0.4f);
            Assert.False(Captain.AutopilotActive);   // the intro's walk up to the intern is over
            // Covers all four diagonals with both WASD and the arrow keys. Each axis must move
            // more than 0.5 in the expected sign.
            foreach (var (keys, way) in new[] { ("W+D", new Vector2(1, 1)), ("S+A", new Vector2(-1, -1)),
                ("UpArrow+LeftArrow", new Vector2(-1, 1)), ("DownArrow+RightArrow", new Vector2(1, -1)) })
            {
                var from = At;
                Host.Hold(Host.Keys(keys), 0.25f);
                Host.Wait(0.1f);
                var moved = At - from;
                Assert.True(moved.x * way.x > 0.5f && moved.y * way.y > 0.5f, keys + " moved the captain by " + moved);
            }
            Host.Wait(0.3f);
            Assert.True(Vector2.Distance(Camera.main.transform.position, At) < 0.3f, "the camera stayed behind");

            game.systems.Activate(SystemId.Gravity);
            var start = At;
            Hold(Key.W, 0.25f);
            // The Gravity fault turns the controls: W moves the captain by more than 0.8 along +x
            // in 0.25 s, with y staying within 0.05.
            Assert.True(At.x - start.x > 0.8f && Mathf.Abs(At.y - start.y) < 0.05f, "W under gravity moved by " + (At - start));
            game.systems.Repair(SystemId.Gravity);
            Host.Wait(0.1f);

            game.systems.Activate(SystemId.FireSuppression);
            Hold(Key.A, 0.5f);
            // The start point is taken after A is released, so only the glide on the foam is
            // measured: more than 0.6 to the left in 0.4 s.
            start = At;
            Host.Wait(0.4f);
            Assert.True(start.x - At.x > 0.6f, "on foam the captain glided " + (At - start));
            game.systems.Repair(SystemId.FireSuppression);
            Host.Wait(0.3f);

            game.systems.Activate(SystemId.Acceleration);
            start = At;
            Host.Wait(0.8f);
            // With no key held, Acceleration pushes the captain toward −x. The crew receive the
            // same push as an externalVelocity below −1.
            Assert.True(start.x - At.x > 0.4f && Mathf.Abs(At.y - start.y) < 0.05f, "acceleration drifted the captain by " + (At - start));
            Assert.All(game.crew, member => Assert.True(member.externalVelocity.x < -1f));

            // Walls stand along the floor's edge outside the command section too, and stop the drift.
            var layout = game.layout;
            Place(layout.rooms[2].center);   // the south room
            // Three seconds lets the drift reach the wall. The captain must then stay still for
            // 0.5 s while still on the floor.
            Host.Wait(3f);
            var stop = At;
            Host.Wait(0.5f);
            Assert.True(At == stop && layout.OnShipFloor(At), "the drift carried the captain to " + At);
            game.systems.Repair(SystemId.Acceleration);
            Hold(Key.S, 3f);
            // After the repair, holding S for 3 s must keep the captain on the floor, within 8
            // units below the room centre.
            Assert.True(layout.OnShipFloor(At) && At.y > layout.rooms[2].center.y - 8f, "S walked the captain off the floor to " + At);
        }

        [Fact]
        public void ClosedMainDoorsStopTheCaptainAndHideWhatIsBehindThem()
        {
            // The section detach module stands in the passage just outside the doors.
            var game = Play();
            var doorX = Find<Door>().transform.position.x;
            // Starts east of the doors (x greater than doorX), next to the detach module.
            Place(new Vector2(-43f, 7f));
            game.systems.Activate(SystemId.MainSectionDetach);
            game.systems.Activate(SystemId.MainDoors);
            // The doors need time to close before the walk west is tried.
            Host.Wait(0.7f);
            Hold(Key.A, 0.5f);
            Assert.True(At.x > doorX, "walked through the closed doors to " + At);
            // With the doors closed, the module behind them shows no prompt, and E opens no
            // minigame.
            Assert.DoesNotContain("E  CANCEL THE DETACH", Screen);
            Press(Key.E);
            Host.Wait(0.05f);
            Assert.False(game.minigames.IsOpen);

            game.systems.Repair(SystemId.MainDoors);
            Host.Wait(0.7f);
            Assert.Contains("E  CANCEL THE DETACH", Screen);
            Press(Key.E);
            Host.Wait(0.05f);
            Assert.Equal(SystemId.MainSectionDetach, game.minigames.Module.system);
            // Escape closes the detach minigame before the walk through the now open doors.
            Press(Key.Escape);
            Host.Wait(0.1f);
            Hold(Key.A, 0.6f);
            Assert.True(At.x < doorX, "the open doors stopped the captain at " + At);
        }

        [Fact]
        public void CrewRunTheirRoundsBoardThePodsComeBackAndLeaveWithTheLaunch()
        {
            // Taken before Play, to show that the crew wait at their first waypoint until the run
            // starts.
            var port = Find<GameManager>().crew.First(m => m.name == "Crew Port");
            var loop = port.waypoints.Select(w => (Vector2)w.position).ToArray();
            Assert.Equal(loop[0], (Vector2)port.transform.position);   // still before the run
            var game = Play();
            WaitUntil(() => Vector2.Distance(port.transform.position, loop[1]) < 0.3f, 2f);
            Host.Wait(0.2f);
            // After reaching loop[1], the member must be well on its way toward loop[2].
            Assert.True(Vector2.Distance(port.transform.position, loop[2]) < Vector2.Distance(loop[1], loop[2]) - 0.3f);

            var crew = game.crew.ToList();
            foreach (var member in crew) member.evacuationSpeed = 34f;   // ten times as fast: the same routes in a second
            game.systems.Activate(SystemId.EscapePods);
            var layout = game.layout;
            // The expected path runs along rooms[3]'s route to the hub, then the hub, then
            // rooms[1]'s route walked outward from the hub.
            var route = layout.rooms[3].toHub.Append(layout.hub).Concat(layout.rooms[1].toHub.Reverse()).ToList();
            // Waits up to 120 frames (2 s). Each route point is removed once the port member
            // passes within 0.2 of it, so an empty list means every point was visited, in any
            // order.
            for (var frames = 0; frames < 120 && crew.Any(m => m.State != CrewState.Boarded); frames++)
            {
                Host.Wait(1 / 60f);
                route.RemoveAll(p => Vector2.Distance(port.transform.position, p) < 0.2f);
            }
            Assert.Empty(route);   // the port member came by its room's route, the hub and the pod room's
            Assert.All(crew, m => Assert.Equal(CrewState.Boarded, m.State));
            Assert.All(crew, m => Assert.True(Vector2.Distance(m.transform.position, layout.podBoardingPoint) < 1f));
            // Boarded crew are hidden by disabling all their sprites.
            Assert.All(crew, m => Assert.All(m.GetComponentsInChildren<SpriteRenderer>(), r => Assert.False(r.enabled)));

            // Out of the pod, a member starts its round again from the waypoint nearest to it, not
            // from the one it was heading for (loop[2]) when it left.
            port.transform.position = loop[0];
            port.ComeOutOfPod();
            Host.Wait(0.2f);
            // Moving upward from loop[0] is what the test checks. A move toward loop[2] would not
            // pass.
            Assert.True(port.transform.position.y > loop[0].y + 0.1f, "heading on from " + port.transform.position);

            game.systems.Repair(SystemId.EscapePods);
            Host.Wait(0.5f);
            // After the repair, the member already out of its pod panics, and the members still
            // inside return.
            Assert.All(crew, m => Assert.Equal(m == port ? CrewState.Panic : CrewState.Returning, m.State));
            Assert.Contains(port.GetComponentsInChildren<SpriteRenderer>(), r => r.enabled);
            Assert.True(Vector2.Distance(port.transform.position, layout.podBoardingPoint) > 10f, "still at " + port.transform.position);

            game.systems.Activate(SystemId.EscapePods);
            // Shortening the launch window makes it run out within the next 0.1 s, which counts
            // the crew as evacuated.
            game.systems.Get(SystemId.EscapePods).startWindowRemaining = 0.05f;
            Host.Wait(0.1f);
            Assert.True(game.CrewEvacuated);
            Assert.All(crew, m => Assert.False(m.Aboard || m.gameObject.activeSelf));
            var pod = layout.pods[0];
            var dock = pod.position;
            Press(Key.Space);
            Host.Wait(0.6f);
            Assert.True(pod.position.y - dock.y > 1f, "the pod stayed at " + pod.position);
            // Space launches the pod. It must rise more than 1 and play the Launch effect exactly
            // once.
            Assert.Equal(1, Count(Source("Effects"), "Launch"));
        }

        [Fact]
        public void IntroWalksUpToTheInternTalksAndGoesOnAtPanelThree()
        {
            var intro = Find<IntroDialogue>();
            intro.minLineSeconds = intro.maxLineSeconds = 0.15f;   // lines of a few frames keep the test short
            intro.pauseBetweenLines = 0.1f;
            intro.panelMessageSeconds = 0.3f;
            var intern = intro.intern;
            // Maps intro keys to their localised lines, with line breaks written as " / " the way
            // the screen shows them.
            string[] Lines(params string[] keys) => keys.Select(k => Loc.T("intro." + k).Replace("\n", " / ")).ToArray();
            var talk = Lines("captain1", "intern1", "intern2", "captain2", "intern3", "intern4");
            var later = Lines("captain3", "captain4", "captain5", "captain6");
            var said = new List<string>();
            // Polls for up to 200 frames. A line is recorded only when it differs from the last
            // one recorded, so a line shown for many frames counts once.
            void Listen(Func<bool> done)
            {
                for (var frames = 200; frames > 0 && !done(); frames--)
                {
                    Host.Wait(1 / 60f);
                    var line = Host.Texts().Select(t => t.text).FirstOrDefault(t => talk.Contains(t) || later.Contains(t) || t.StartsWith("SELF DESTRUCT SYSTEM"));
                    if (line != null && (said.Count == 0 || said[^1] != line)) said.Add(line);
                }
            }
            Click("PLAY");
            Host.Wait(1 / 60f);
            // Pressing PLAY starts the autopilot walk toward the intern.
            Assert.True(Captain.AutopilotActive);
            Listen(() => !Captain.AutopilotActive);
            Assert.True(Vector2.Distance(At, intern.transform.position) <= intro.approachDistance);
            Assert.Equal(CrewState.Following, intern.State);
            var home = intern.transform.position;
            // The player walks during the talk, and the following intern must move more than 1 to
            // the right with them.
            Hold(Key.D, 0.3f);
            Listen(() => intern.State != CrewState.Following);
            Assert.Equal(talk, said);
            Assert.True(intern.transform.position.x - home.x > 1f, "the intern stayed at " + intern.transform.position);
            Assert.Equal(CrewState.Returning, intern.State);
            // When the talk ends, the intern walks back and switches to Panic within 1 s of
            // reaching home.
            WaitUntil(() => intern.State == CrewState.Panic, 1f);
            Assert.True(Vector2.Distance(intern.transform.position, home) < 0.3f);

            said.Clear();
            // Standing 3 below the third panel triggers the rest of the intro.
            Place((Vector2)Find<GameManager>().progress.panels[2].transform.position + new Vector2(0f, -3f));
            Listen(() => !intro.Running);
            // The first recorded line is the countdown message. Only its prefix is checked,
            // because the remaining time changes.
            Assert.StartsWith("SELF DESTRUCT SYSTEM ENGAGED / COUNTDOWN: 04:5", said[0]);
            Assert.Equal(later, said.Skip(1));
        }

        /// <summary>Cancels a cargo jettison as a player does: its minigame at the cargo module, 5 t + 8 t on the clamps.</summary>
        static void CancelJettison(GameManager game)
        {
            game.systems.Activate(SystemId.CargoJettison);
            // Standing 1.2 above the module puts the captain in reach for E.
            Place((Vector2)Module(SystemId.CargoJettison).transform.position + new Vector2(0f, 1.2f));
            Host.Wait(0.05f);
            Press(Key.E);
            Host.Wait(0.05f);
            // Completes the minigame in the player's order: start, load 5 t and 8 t, then lock.
            foreach (var item in new[] { "START", "5 T", "8 T", "LOCK / ENTER" }) Click(item);
            Host.Wait(0.4f);   // the toast slides in
            Assert.False(game.systems.IsActive(SystemId.CargoJettison));
        }

        [Fact]
        public void PlayUnlocksPreciousAndChimneySweepOnceAndTheyStayUnlocked()
        {
            CancelJettison(Play());
            Assert.Contains("My Precious", Screen);
            // The first cancel unlocks My Precious and plays the Achievement sound once.
            Assert.Equal(1, Count(Source("Interface"), "Achievement"));

            Restart();
            var game = Play();
            CancelJettison(game);
            // In a new run, repeating the cancel must not show another unlock toast.
            Assert.DoesNotContain("Achievement unlocked", Screen);
            var layout = game.layout;
            foreach (var angle in layout.tubeAngles)   // stands in each segment of the glass tube ring in turn
            {
                // Converts each segment angle to a point on the ring. For example, 90° gives
                // ringCenter + (0, ringRadius).
                Place(layout.ringCenter + new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad)) * layout.ringRadius);
                Host.Wait(0.05f);
            }
            Host.Wait(0.3f);
            Assert.Contains("Chimney Sweep", Screen);
            // Still one Achievement sound in this run, so only Chimney Sweep sounded, not My
            // Precious again.
            Assert.Equal(1, Count(Source("Interface"), "Achievement"));

            Restart();
            Click("ACHIEVEMENTS");
            // Both unlocks survive the restart and show as 2 / 7.
            Assert.Contains("2 / 7", Screen.Split('\n'));
        }

        [Fact]
        public void MusicSirensAndStepsFollowTheRun()
        {
            var music = Source("Music");
            var siren = Source("Siren");
            Assert.False(music.isPlaying);
            var game = Play();
            Assert.True(music.isPlaying && music.clip.name == "Main theme");
            // The siren sounds once when the run starts and again for each fault, as the count of
            // 2 after Lights shows.
            Assert.Equal(1, Count(siren, "Siren"));
            game.systems.Activate(SystemId.Lights);
            Host.Wait(0.05f);
            Assert.True(siren.isPlaying && Count(siren, "Siren") == 2);

            var steps = Source("Footsteps");
            EngineHost.SetKey(Key.D, true);
            Host.Wait(0.2f);
            // The footsteps play only while the captain is moving and stop soon after the key is
            // released.
            Assert.True(steps.isPlaying);
            EngineHost.SetKey(Key.D, false);
            Host.Wait(0.2f);
            Assert.False(steps.isPlaying);

            // Leaves 60.2 s on the timer. After 0.8 s it is below a minute, and the final-minute
            // siren takes over from the music.
            game.timer.RemoveSeconds(game.timer.Remaining - 60.2f);
            Host.Wait(0.8f);
            var final = Source("Final minute siren");
            Assert.True(final.isPlaying && final.clip.name == "Final minute siren" && !music.isPlaying);
            Assert.Contains("ONE MINUTE TO SELF DESTRUCT!", Screen);
        }

        [Fact]
        public void MenusTickAndBubblePauseTheGameSoundsAndSetTheVolumes()
        {
            var menuSources = Find<GameMenus>().GetComponents<AudioSource>();
            var bubbles = menuSources.First(s => s.clip && s.clip.name == "Menu bubbles");
            // GameMenus carries two sources: the looping bubbles and the hover tick.
            var hover = menuSources.First(s => s != bubbles);
            Assert.True(bubbles.isPlaying);
            EngineHost.MovePointer(new Vector2(100f, 500f));   // off the items, wherever the last run left it
            Host.Wait(0.05f);
            var ticks = Count(hover, "Menu hover");
            EngineHost.MovePointer(Where("SETTINGS"));
            Host.Wait(0.05f);
            // Moving onto SETTINGS plays exactly one more hover tick.
            Assert.Equal(ticks + 1, Count(hover, "Menu hover"));

            Play();
            Assert.False(bubbles.isPlaying);
            EngineHost.SetKey(Key.D, true);
            Host.Wait(0.2f);
            var gameSounds = new[] { "Music", "Siren", "Footsteps" }.Select(Source).ToArray();
            Assert.All(gameSounds, s => Assert.True(s.isPlaying, s.name));
            Press(Key.Escape);
            Host.Wait(0.3f);   // the page pops in
            // Pausing silences every game sound and brings the menu bubbles back.
            Assert.All(gameSounds, s => Assert.False(s.isPlaying, s.name));
            Assert.True(bubbles.isPlaying);

            Click("SETTINGS");
            Host.Wait(0.3f);
            // The rows' sliders span x 820 to 1440: master 25 %, music 50 %, effects 75 %.
            Host.Click(975, Where("MASTER VOLUME").y);
            Host.Click(1130, Where("MUSIC").y);
            Host.Click(1285, Where("EFFECTS").y);
            // The bubbles use the effects setting times their own 0.6.
            Assert.Equal(0.6f * 0.75f, bubbles.volume, 3);
            Click("←  BACK");
            Host.Wait(0.3f);
            Click("RESUME");
            Host.Wait(0.1f);
            EngineHost.SetKey(Key.D, false);
            Assert.All(gameSounds, s => Assert.True(s.isPlaying, s.name));
            Assert.Equal(0.25f, AudioListener.volume, 3);
            // Music plays at its own 0.7 times the music setting. The footsteps use 0.6 times the
            // effects setting. Master is applied only through AudioListener.volume.
            Assert.Equal(0.7f * 0.5f, Source("Music").volume, 3);
            Assert.Equal(0.6f * 0.75f, Source("Footsteps").volume, 3);
            Assert.Equal(0.75f, Source("Effects").volume, 3);
        }

        [Fact]
        public void FaultsDimTheLightsFoamTheDeckStreakTheViewPulseTheWarningsAndLightTheModules()
        {
            var systems = Play().systems;
            var effects = Find<ShipVisualEffects>();
            Assert.Equal(1f, effects.globalLight.intensity);
            Assert.False(effects.playerLight.enabled || effects.foam.activeSelf);
            systems.Activate(SystemId.Lights);
            Host.Wait(0.05f);
            // The Lights fault dims the global light to 0.12 and turns on a player light of radius
            // 3. Power dims it further, to 0.05 with radius 2.2.
            Assert.Equal(0.12f, effects.globalLight.intensity);
            Assert.True(effects.playerLight.enabled && effects.playerLight.pointLightOuterRadius == 3f);
            systems.Activate(SystemId.Power);
            Host.Wait(0.05f);
            Assert.Equal(0.05f, effects.globalLight.intensity);
            Assert.Equal(2.2f, effects.playerLight.pointLightOuterRadius);
            systems.Activate(SystemId.FireSuppression);
            Host.Wait(0.05f);
            Assert.True(effects.foam.activeSelf);
            // Two streak bands sit under the camera and are enabled only by the Acceleration
            // fault.
            var streaks = Camera.main.GetComponentsInChildren<MeshRenderer>(true);
            Assert.Equal(2, streaks.Length);
            Assert.All(streaks, band => Assert.False(band.enabled));
            systems.Activate(SystemId.Acceleration);
            Host.Wait(0.05f);
            Assert.All(streaks, band => Assert.True(band.enabled));

            var warnings = new[] { (id: SystemId.EscapePods, warning: effects.escapePodWarning, lamp: effects.podIndicators[0]),
                (id: SystemId.MainSectionDetach, warning: effects.sectionDetachWarning, lamp: effects.detachIndicators[0]),
                (id: SystemId.CargoJettison, warning: effects.cargoWarning, lamp: effects.cargoIndicators[0]) };
            foreach (var (id, warning, _) in warnings)
            {
                Assert.False(warning.activeSelf);
                systems.Activate(id);
            }
            Host.Wait(0.05f);
            // Two lamp colours sampled 0.1 s apart must differ, which shows the lamps are pulsing.
            var before = warnings.Select(w => w.lamp.color).ToArray();
            Host.Wait(0.1f);
            for (var i = 0; i < warnings.Length; i++)
                Assert.True(warnings[i].warning.activeSelf && !warnings[i].lamp.color.Equals(before[i]), "no pulse for " + warnings[i].id);

            foreach (var module in All<RepairModule>())
            {
                var on = systems.IsActive(module.system);
                var status = module.GetComponent<WorldStatusView>();
                // Each module's alarm light, status lamp and indicator light follow whether its
                // own system is at fault.
                Assert.Equal(on, module.GetComponent<ModuleArtwork>().alarmLight.enabled);
                Assert.Equal(on ? status.fault : status.repaired, status.lamp.color);
                Assert.Equal(status.lamp.color, module.GetComponent<StatusIndicatorLight>().indicatorLight.color);
            }

            // Repairing every defined system must bring every visual back to its fault-free state.
            foreach (var definition in systems.definitions) systems.Repair(definition.id);
            Host.Wait(0.05f);
            Assert.Equal(1f, effects.globalLight.intensity);
            Assert.False(effects.playerLight.enabled || effects.foam.activeSelf);
            Assert.All(streaks, band => Assert.False(band.enabled));
            Assert.All(warnings, w => Assert.False(w.warning.activeSelf));
            Assert.All(All<ModuleArtwork>(), art => Assert.False(art.alarmLight.enabled));
        }

        [Fact]
        public void ArrowsPointAtFaultyModulesAndTheNextPanel()
        {
            // An arrow's local up is its pointing direction. A dot product above 0.99 means it is
            // within about 8° of the target direction.
            Vector2 Pointing(DirectionIndicator indicator) => indicator.arrow.localRotation * Vector3.up;
            Vector2 Towards(Transform target) => ((Vector2)(target.position - Camera.main.transform.position)).normalized;
            var game = Play();
            var arrows = All<DirectionIndicator>();
            var guide = arrows.Single(a => a.panelGuide);
            var power = arrows.Single(a => a.target && a.target.system == SystemId.Power);
            // Without faults, only the panel guide is visible.
            Assert.All(arrows.Where(a => !a.panelGuide), a => Assert.False(a.Visible));
            game.systems.Activate(SystemId.Power);
            Host.Wait(0.05f);
            Assert.All(arrows.Where(a => !a.panelGuide), a => Assert.Equal(a == power, a.Visible));
            Assert.True(Vector2.Dot(Pointing(power), Towards(power.target.transform)) > 0.99f);
            Assert.Equal(game.systems.Label(SystemId.Power), power.label.text);

            Place(new Vector2(-70f, 6.3f));   // in the port room: the power module on screen, panel 1 far off
            Host.Wait(0.6f);
            Assert.True(Vector2.Dot(Pointing(guide), Towards(game.progress.panels[0].transform)) > 0.99f);
            Assert.Equal("PANEL 1", guide.label.text);
            // With the power module on screen, its arrow points straight down rather than along
            // the line from the camera.
            Assert.True(Vector2.Dot(Pointing(power), Vector2.down) > 0.99f);
            game.systems.Repair(SystemId.Power);
            Host.Wait(0.05f);
            // Repairing the fault hides its arrow.
            Assert.False(power.Visible);
        }
    }
}
