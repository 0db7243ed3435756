using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CosmicIntern
{
    /// <summary>Tracks the match: timer, repairs, win/lose and restart.</summary>
    public class GameManager : MonoBehaviour
    {
        public SelfDestructTimer timer;
        public GameProgressController progress;
        public ShipSystemsController systems;
        public PanelWindow panelWindow;
        public ShipMinigameRunner minigames;
        public ShipLayout layout;
        public CutsceneDirector director;
        public GameHud hud;

        public bool Started { get; private set; }
        public bool Ended { get; private set; }
        /// <summary>True once the cargo has been lost.</summary>
        public bool CargoLost { get; private set; }
        /// <summary>True once the crew has launched the emergency pod.</summary>
        public bool CrewEvacuated { get; private set; }
        /// <summary>How the run ended once it is over.</summary>
        public Ending Ending { get; private set; }
        public bool Won => Ending == Ending.Saved;
        /// <summary>True if the captain survived this run, whatever else went down with the ship.</summary>
        public bool CaptainSurvived => Ending == Ending.Saved || Ending == Ending.EveryoneEscaped || Ending == Ending.CaptainOnly;
        public string EndReason { get; private set; }
        /// <summary>Number (1-5) of the ending this run reached.</summary>
        public int EndingNumber => Ending switch
        {
            Ending.Saved => 1,
            Ending.EveryoneEscaped => 2,
            Ending.CrewOnly => 3,
            Ending.CaptainOnly => 4,
            _ => 5
        };
        public PlayerMovement Player { get; private set; }

        /// <summary>
        /// Any open menu, cutscene, credits, panel, minigame or player autopilot blocks input.
        /// Minigames and Player may be absent, so they are null-checked.
        /// </summary>
        public bool InputBlocked => GameMenus.BlocksGameplay || CutsceneDirector.Playing || CreditsRoll.Playing
            || panelWindow.IsOpen
            || (minigames != null && minigames.IsOpen)
            || (Player && Player.AutopilotActive);

        private void Awake()
        {
            // Missing helpers are added to this object. This runs in Awake, so they exist before
            // any Begin or ending call uses layout or director.
            if (!layout) layout = Ensure<ShipLayout>();
            if (!director) director = Ensure<CutsceneDirector>();
            Ensure<CrewEvacuation>();
            Ensure<ShipFoam>();
            Ensure<TubeTracker>();
            Ensure<IntroDialogue>();
            Ensure<GameAudio>();
            Player = FindAnyObjectByType<PlayerMovement>();
            // The crew list is filled once from the objects present at Awake. Crew spawned later
            // are not in it.
            crew.AddRange(FindObjectsByType<CrewMember>());
        }

        private T Ensure<T>() where T : Component
        {
            var c = GetComponent<T>();
            return c ? c : gameObject.AddComponent<T>();
        }

        /// <summary>True while the captain is somewhere in the main section.</summary>
        public bool CaptainInMainSection => Player && layout.InMainSection(Player.transform.position);

        /// <summary>True once the main doors are locked or the main section has been detached.</summary>
        public bool MainSectionSealed => systems.IsActive(SystemId.MainDoors) || systems.IsActive(SystemId.MainSectionDetach);

        public event System.Action Began;
        public event System.Action Finished;
        public readonly List<CrewMember> crew = new List<CrewMember>();

        public void Begin()
        {
            // Begin runs at most once per scene load. Restart reloads the scene to play again.
            if (Started || Ended) return;
            Started = true;
            timer.Begin();
            hud.Notify(Loc.T("notify.selfDestructStarted"));
            Began?.Invoke();
        }

        public void MarkCargoLost()
        {
            if (CargoLost) return;
            CargoLost = true;
            hud.Notify(Loc.T("notify.cargoLost"));
            director.PlayCargoLoss();
        }

        public void EvacuateCrew()
        {
            // Ignored after the round ends, so a late pod launch cannot turn a finished AllDead
            // into CrewOnly.
            if (CrewEvacuated || Ended) return;
            CrewEvacuated = true;
            hud.Notify(Loc.T("notify.crewLeft"));
            director.PlayPodLaunch();
        }

        /// <summary>Stop the self-destruct once every repair is done. This wins regardless of the other choices.</summary>
        public void Win()
        {
            // Does nothing until every repair is done, so calling early never ends the round.
            if (!progress.AllRepaired) return;
            Finish(Ending.Saved, Loc.T("reason.cancelled"));
        }

        /// <summary>The countdown ended. The captain survives if the main section is sealed and the captain is inside it.</summary>
        public void SelfDestructExpired()
        {
            // Both conditions are needed. With the doors sealed but the captain outside, or the
            // captain inside an unsealed section, the round falls through to Lose.
            if (MainSectionSealed && CaptainInMainSection)
            {
                DetachMainSection(Loc.T("reason.selfDestruct"));
                return;
            }
            Lose(Loc.T("reason.selfDestruct"));
        }

        /// <summary>Detach the main section; the captain survives only if inside it.</summary>
        public void DetachMainSection(string reason)
        {
            // The crew's fate was fixed earlier by EvacuateCrew. For example, if the pod launched
            // and the captain is inside, the ending is EveryoneEscaped (ending 2), and without the
            // pod it is CaptainOnly (ending 4).
            if (CaptainInMainSection)
                Finish(CrewEvacuated ? Ending.EveryoneEscaped : Ending.CaptainOnly, reason);
            else
                Lose(reason);
        }

        /// <summary>The captain is still aboard when the ship goes under.</summary>
        public void Lose(string reason)
        {
            // The captain always dies here. Only the pod decides between CrewOnly (3) and AllDead
            // (5).
            Finish(CrewEvacuated ? Ending.CrewOnly : Ending.AllDead, reason);
        }

        /// <summary>
        /// Single exit for every ending. The Ended guard makes the first caller win, so a later
        /// Win, Lose or detach after the round is over changes nothing.
        /// </summary>
        private void Finish(Ending ending, string reason)
        {
            if (Ended) return;
            Ended = true;
            Ending = ending;
            EndReason = reason;
            // Timers and countdowns stop before the ending plays, so no second expiry can reach
            // SelfDestructExpired while the cutscene runs.
            timer.Stop();
            systems.StopCountdowns();
            panelWindow.Close();
            if (minigames) minigames.Close();
            progress.SetResult(Won);
            Finished?.Invoke();
            // The achievement and credits wait for the ending cutscene's callback, so they never
            // appear over the ending itself.
            director.PlayEnding(ending, reason, () =>
            {
                UnlockEndingAchievement();
                CreditsRoll.Play(transform, hud.ShowResult);
            });
        }

        private void UnlockEndingAchievement()
        {
            switch (Ending)
            {
                case Ending.Saved:          AchievementStore.Unlock("brave_depths"); break;
                case Ending.EveryoneEscaped: AchievementStore.Unlock("last_to_leave"); break;
                case Ending.CrewOnly:       AchievementStore.Unlock("downsized"); break;
                case Ending.CaptainOnly:    AchievementStore.Unlock("proud_crew"); break;
                case Ending.AllDead:        AchievementStore.Unlock("wrong_key"); break;
            }
        }

        public void Restart()
        {
            GameMenus.StartNextSceneInGameplay = true;
            if (GameMenus.Instance) GameMenus.Instance.ReleasePause();
            // Resets time scale because a pause may have left it at zero, and that value would
            // carry into the reloaded scene.
            Time.timeScale = 1f;
            // Loads by path so the current scene restarts even when it is not in the build index
            // order.
            SceneManager.LoadScene(SceneManager.GetActiveScene().path);
        }
    }
}
