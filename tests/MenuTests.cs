/*
 * Runs the game's menus in a test scene. Each test clicks labels by their exact on-screen text,
 * presses keys, advances simulated time with Host.Wait, and reads the rendered screen back one
 * line at a time. Restart begins a new run that reads the saved preferences, so a value set before
 * Restart and read after it shows that the value was persisted. The tests check the main menu, the
 * settings sliders, the language switch, the achievements page, the rules book, the credits page
 * and the pause menu.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using CosmicIntern.Example;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace CosmicIntern.Tests
{
    public class MenuTests : SceneTest
    {
        /// <summary>
        /// Click matches the whole label, so the arrow and the two spaces are part of the match.
        /// </summary>
        const string Back = "←  BACK";

        /// <summary>
        /// Splitting at newlines makes Assert.Contains compare whole lines. "80%" passes only as a
        /// line of its own, not as part of a longer line.
        /// </summary>
        static string[] Lines => Screen.Split('\n');

        /// <summary>
        /// Inactive objects are searched too, so labels on hidden pages are found. Holding the Text
        /// component lets a later check see the same object after it is relabelled. First throws if
        /// no label matches.
        /// </summary>
        static Text TextOf(string text) =>
            Object.FindObjectsByType<Text>(FindObjectsInactive.Include).First(t => t.text == text);

        /// <summary>Drags a settings slider (620 wide, centred at x 1130) from the fraction <paramref name="from"/> of its track to <paramref name="to"/>.</summary>
        static void Slide(string row, float from, float to)
        {
            // The drag keeps to the row label's height, so the slider is taken to sit on the same
            // row as its label.
            float y = Where(row).y;
            // The track starts at 820 (1130 − 310). Dragging from 0.8 starts at 820 + 496 = 1316,
            // and dragging to 0.25 ends at 975.
            Host.Drag(820 + 620 * from, y, 820 + 620 * to, y);
        }

        [Fact]
        public void MainMenuShowsTitleAndControlsWhileTimeStandsStill()
        {
            Assert.Contains("THE INTERN", Lines);
            Assert.Contains("W A S D — move     E — interact     Esc — pause", Lines);

            // timeScale is 0 on the main menu, so a second of waiting must leave Time.time
            // unchanged.
            float time = Time.time;
            Host.Wait(1);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(time, Time.time);
            Assert.Equal("Main", GameMenus.Instance.CurrentPage);
        }

        [Fact]
        public void VolumeSlidersChangeTheSettingsAndAreReadBackInTheNextRun()
        {
            Click("SETTINGS");
            Host.Wait(0.2f);
            foreach (var row in new[] { "MASTER VOLUME", "MUSIC", "EFFECTS", "80%", "70%", "90%" })
                Assert.Contains(row, Lines);

            Slide("MASTER VOLUME", 0.8f, 0.25f);
            Slide("EFFECTS", 0.9f, 0.5f);
            Assert.Contains("25%", Lines);
            Assert.Contains("50%", Lines);
            Assert.Equal(0.25f, AudioPreferences.Master, 2);
            Assert.Equal(0.5f, AudioPreferences.Effects, 2);
            // The master setting drives AudioListener.volume directly.
            Assert.Equal(0.25f, AudioListener.volume, 2);

            Click(Back);
            Host.Wait(0.2f);
            Restart();
            Assert.Equal(0.25f, AudioListener.volume, 2);
            Click("SETTINGS");
            Host.Wait(0.2f);
            // Only the three slider readouts end in "%". In row order, master and effects keep
            // their new values and music keeps its default of 70 %.
            var values = Lines.Where(l => l.EndsWith("%")).ToArray();
            Assert.Equal(new[] { "25%", "70%", "50%" }, values);

            // The value must already be saved while the page is still open, because closing the
            // window is the last step before Restart.
            Slide("MASTER VOLUME", 0.25f, 0.5f);   // then the window closes, still on this page
            Host.Close();
            Restart();
            Assert.Equal(0.5f, AudioListener.volume, 2);
        }

        [Fact]
        public void LanguageRedrawsPageHudPauseButtonAndSceneLabelsAndIsKept()
        {
            var game = Play();
            // Taken before the language switch, so the same component is checked after it is
            // relabelled.
            Text intact = TextOf("INTACT");
            Press(Key.Escape);
            Host.Wait(0.2f);
            Click("SETTINGS");
            Host.Wait(0.2f);

            Click("РУССКИЙ");
            Host.Wait(0.2f);
            Assert.Contains("НАСТРОЙКИ", Lines);
            Assert.Contains("ОБЩАЯ ГРОМКОСТЬ", Lines);
            // Switching the language also relabels the HUD caption, the objective and scene
            // labels, not only the settings page.
            Assert.Equal("САМОУНИЧТОЖЕНИЕ", game.hud.timerCaption.text);
            Assert.Equal("Почините пульт 1: расставьте модули по гнёздам", game.hud.objectiveText.text);
            Assert.Equal("СУХОЙ", intact.text);

            // The pause button was hidden while the language changed, yet reads the new label.
            Click("←  НАЗАД");
            Host.Wait(0.2f);
            Click("ПРОДОЛЖИТЬ");
            Host.Wait(0.2f);
            Assert.Contains("II   ПАУЗА", Lines);

            // The language choice survives Restart. The scene is rebuilt, so the label is looked
            // up again under its Russian text.
            Restart();
            Assert.Contains("ИГРАТЬ", Lines);
            intact = TextOf("СУХОЙ");
            Click("НАСТРОЙКИ");
            Host.Wait(0.2f);
            Click("ENGLISH");
            Host.Wait(0.2f);
            Assert.Contains("SETTINGS", Lines);
            Assert.Equal("INTACT", intact.text);

            // Before the player's first choice, a Ukrainian system starts in Russian.
            File.Delete(prefs);
            // The UI culture is process-wide, so the finally block restores it even if Restart
            // throws. Without that, later tests would start in another language.
            var system = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo("uk-UA");
            try { Restart(); }
            finally { CultureInfo.CurrentUICulture = system; }
            Assert.Contains("ИГРАТЬ", Lines);
        }

        [Fact]
        public void AchievementsListSevenEntriesAndShowAnUnlockedOne()
        {
            Click("ACHIEVEMENTS");
            Host.Wait(0.2f);
            // The counter reads unlocked entries over the total of seven.
            Assert.Contains("0 / 7", Lines);
            foreach (var entry in AchievementStore.Entries)
            {
                Assert.Contains(entry.Title, Lines);
                Assert.Contains(entry.Description, Lines);
            }
            // Each entry's title Text is named after its id plus " title". Single throws if there
            // is not exactly one.
            Color TitleColor(string id) => Object.FindObjectsByType<Text>().Single(t => t.name == id + " title").color;
            var locked = TitleColor("precious");

            Click(Back);
            // Unlocked while the page is closed. Reopening the page must show the new state.
            AchievementStore.Unlock("precious");
            Host.Wait(0.2f);
            Click("ACHIEVEMENTS");
            Host.Wait(0.2f);
            Assert.Contains("1 / 7", Lines);
            Assert.NotEqual(locked, TitleColor("precious"));
            Assert.Equal(locked, TitleColor("chimney_sweep"));
        }

        [Fact]
        public void RulesBookTurnsPagesAndOpensEachMinigamesRules()
        {
            Click("RULES");
            Host.Wait(0.2f);
            Assert.Contains("CONTROLS   1 / 5", Lines);
            Press(Key.RightArrow);
            Assert.Contains("PANELS   2 / 5", Lines);
            Click("→");
            Assert.Contains("SYSTEMS   3 / 5", Lines);
            Click("←");
            Press(Key.LeftArrow);
            Press(Key.LeftArrow);
            Assert.Contains("MINIGAMES   5 / 5", Lines);
            // The minigames page lists one entry for each of the eleven SystemId values 0 to 10.
            string[] names = Enumerable.Range(0, 11).Select(n => Loc.SystemName((SystemId)n)).ToArray();
            Assert.All(names, name => Assert.Contains(name, Lines));

            Click("ACCELERATION");
            Host.Wait(0.2f);
            // The rules text's own line breaks appear on the screen as " / ", so the expected text
            // is rewritten the same way.
            Assert.Contains(Loc.T("mgrules.Acceleration").Replace("\n", " / "), Lines);
            Click("←  BACK TO MINIGAMES");
            Assert.Contains("MINIGAMES   5 / 5", Lines);
            Click("VENTILATION");
            Assert.Contains(Loc.T("mgrules.Ventilation").Replace("\n", " / "), Lines);
            // Both back buttons return to the minigames page rather than to the main menu.
            Click(Back);
            Assert.Contains("MINIGAMES   5 / 5", Lines);
            Press(Key.RightArrow);
            Assert.Contains("CONTROLS   1 / 5", Lines);
        }

        [Fact]
        public void CreditsPageNamesTheMakers()
        {
            Click("CREDITS");
            Host.Wait(0.2f);
            string credits = Lines.Single(l => l.Contains("Programming"));
            Assert.Contains("NovaFinch — Mira", credits);
            Assert.Contains("QuillRaven — Tomas", credits);
            // Checks that no raw localisation key is left in the credits line.
            Assert.DoesNotContain("credits.", credits);
        }

        [Fact]
        public void PauseStopsTheTimerAndLeadsBackToTheRunOrTheMainMenu()
        {
            var game = Play();
            Press(Key.Escape);
            Host.Wait(0.2f);
            foreach (var item in new[] { "PAUSE", "RESUME", "RULES", "SETTINGS", "EXIT TO MENU" })
                Assert.Contains(item, Lines);
            float remaining = game.timer.Remaining;
            Host.Wait(0.5f);
            // While paused, the countdown must not change at all.
            Assert.Equal(remaining, game.timer.Remaining);

            Press(Key.Escape);
            Host.Wait(0.5f);
            Assert.False(GameMenus.Instance.IsOpen);
            // After Escape resumes, at least 0.4 of the 0.5 waited seconds must have come off the
            // timer.
            Assert.True(game.timer.Remaining < remaining - 0.4f);

            Click("II   PAUSE");
            Host.Wait(0.2f);
            Assert.Contains("RESUME", Lines);
            Click("RESUME");
            Assert.False(GameMenus.Instance.IsOpen);
            // Losing window focus opens the pause menu by itself.
            Host.Focus(false);   // the window loses focus
            Host.Focus(true);
            Host.Wait(0.2f);
            Assert.Contains("RESUME", Lines);
            Click("RESUME");

            Press(Key.Escape);
            Host.Wait(0.2f);
            Click("EXIT TO MENU");
            Host.Wait(0.5f);
            // Exiting to the menu builds a new GameManager that has not started, with time frozen
            // again.
            Assert.NotSame(game, Find<GameManager>());
            Assert.Contains("THE INTERN", Lines);
            Assert.False(Find<GameManager>().Started);
            Assert.Equal(0f, Time.timeScale);

            Click("QUIT");
            // Host.Quit records the quit request, so the test can check it without ending the
            // process.
            Assert.True(Host.Quit);
        }
    }
}
