using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CosmicIntern
{
    /// <summary>
    /// The game's whole interface: the start scene shows the main menu over
    /// the sea, and during play the same overlay opens with Escape or the
    /// top-centre pause button, freezing time while it is open. It builds its
    /// own UI on Awake, so the scene needs no arranged button objects.
    /// </summary>
    [DefaultExecutionOrder(-200)]
    public sealed class GameMenus : MonoBehaviour
    {
        static readonly Vector2 CharacterHome = new Vector2(-400, -140);
        static readonly Color Paper = new Color(0.96f, 0.95f, 0.91f);
        static readonly Color Muted = new Color(0.55f, 0.58f, 0.6f);
        static readonly Color Amber = new Color(0.96f, 0.70f, 0.33f);

        public static GameMenus Instance { get; private set; }

        /// <summary>
        /// Tells a freshly loaded scene to start gameplay on its Start, with
        /// no menu over it.
        /// </summary>
        public static bool StartNextSceneInGameplay;

        /// <summary>
        /// True for every script that must hold still: while a menu is open,
        /// and for the frame it is dismissed, so the Escape key that closes it
        /// cannot also toggle the panel or cartridge window of an open run.
        /// </summary>
        public static bool BlocksGameplay => Instance && (Instance.IsOpen || Time.frameCount == Instance.dismissedFrame);

        [Tooltip("Crew visual prefab drawn on the main menu (the intern).")]
        public GameObject menuCharacter;

        [Header("Sounds")]
        [Tooltip("Played when a menu item is hovered or selected with the keyboard.")]
        public AudioClip hoverSound;

        /// <summary>
        /// Underwater bubbles looped while a menu page is open.
        /// </summary>
        [Tooltip("Underwater bubbles looped while a menu page is open.")]
        public AudioClip bubblesSound;

        AudioSource hoverSource;
        AudioSource bubblesSource;
        int hoverMutedUntilFrame;

        /// <summary>Illustrations shown on the rules pages.</summary>
        [Header("Rules illustrations")]
        public GameObject ruleCaptain;
        public Sprite ruleArrow, rulePanel, ruleCartridge, ruleKeys, ruleLights, ruleGravity, ruleCooling, rulePod, ruleCargo, ruleSection;
        [Tooltip("Module pictures for the minigame rules pages.")]
        public ModuleArtCatalog moduleArt;

        /// <summary>The minigame whose rules page is open.</summary>
        SystemId shownMinigame;

        public GameManager game;
        public Button pauseButton;

        GameObject overlay;
        MenuSea sea;
        Image shade;
        RectTransform page;
        RectTransform character;
        Canvas canvas;

        public bool IsOpen => overlay && overlay.activeSelf;
        public string CurrentPage { get; private set; }

        /// <summary>
        /// Statics outlive a play session in the editor when domain reload is off, so they are
        /// reset before any scene loads.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics()
        {
            Instance = null;
            StartNextSceneInGameplay = false;
        }

        void Awake()
        {
            // The last GameMenus to wake becomes Instance; OnDestroy clears it only when it still
            // points at this one.
            Instance = this;
            if (!game)
                game = FindAnyObjectByType<GameManager>();
            BuildShell();

            hoverSource = gameObject.AddComponent<AudioSource>();
            hoverSource.playOnAwake = false;
            hoverSource.ignoreListenerPause = true;

            bubblesSource = gameObject.AddComponent<AudioSource>();
            bubblesSource.playOnAwake = false;
            bubblesSource.loop = true;
            bubblesSource.ignoreListenerPause = true;
            bubblesSource.clip = bubblesSound;

            AchievementToast.Create(transform, achievementIcons);
            AudioPreferences.Apply();

            // Every audio source in the scene, inactive ones too, gets an AudioChannel.
            foreach (AudioSource source in FindObjectsByType<AudioSource>(FindObjectsInactive.Include))
                if (!source.GetComponent<AudioChannel>())
                    source.gameObject.AddComponent<AudioChannel>();

            Loc.Changed += Relocalize;
        }

        void Start()
        {
            // Consumed once: the flag is cleared before StartGame so a later reload of the scene
            // does not skip the menu again.
            if (StartNextSceneInGameplay)
            {
                StartNextSceneInGameplay = false;
                StartGame();
                return;
            }
            ShowMain();
        }

        void Update()
        {
            bool cutscene = CutsceneDirector.Playing || CreditsRoll.Playing;
            bool bubbles = IsOpen && bubblesSound;
            if (bubbles && !bubblesSource.isPlaying)
                bubblesSource.Play();
            else if (!bubbles && bubblesSource.isPlaying)
                bubblesSource.Stop();
            // Volume is reassigned every frame so a change in the effects setting reaches the
            // looping bubbles at once.
            bubblesSource.volume = bubblesVolume * AudioPreferences.Effects;

            // The pause button is HUD for a running game, so it stays away
            // while any menu page is open, a cutscene owns the screen, or the
            // run already ended.
            pauseButton.gameObject.SetActive(!IsOpen && !cutscene && (!game || !game.Ended));

            // The main-menu character bobs and sways while the menu is open.
            if (character && CurrentPage == "Main")
                character.anchoredPosition = CharacterHome + Vector2.up * Mathf.Sin(Time.unscaledTime * 1.3f) * 14f;
            if (character)
                character.localRotation = Quaternion.Euler(0f, 0f, Mathf.Sin(Time.unscaledTime * 0.9f) * 3f);

            // Arrow keys flip the rules pages.
            if (IsOpen && CurrentPage == "Rules" && Keyboard.current != null)
            {
                // Adding RulesPages - 1 before the modulo keeps the left step non-negative: from
                // page 0 it gives (0 + 4) % 5 = 4, the last page.
                if (Keyboard.current.rightArrowKey.wasPressedThisFrame) { rulesPage = (rulesPage + 1) % RulesPages; DrawRules(); }
                else if (Keyboard.current.leftArrowKey.wasPressedThisFrame) { rulesPage = (rulesPage + RulesPages - 1) % RulesPages; DrawRules(); }
            }
            // Escape is ignored while a cutscene or the credits roll plays, so those keep the key;
            // with no keyboard the pattern fails and nothing below runs.
            if (cutscene || Keyboard.current is not { escapeKey: { wasPressedThisFrame: true } })
                return;

            if (IsOpen)
            {
                // Escape does nothing on the main page, resumes from the pause page and goes back elsewhere.
                if (CurrentPage == "Main")
                    return;
                if (CurrentPage == "Pause")
                    Resume();
                else
                    Back();
            }
            // Escape never pauses a finished run, nor steps over another popup:
            // the minigame window handles it (closing) in that case.
            else if (!game.Ended && !game.panelWindow.IsOpen && !game.minigames.IsOpen
                     && !game.panelWindow.ClosedThisFrame && !game.minigames.ClosedThisFrame)
                ShowPause();
        }

        /// <summary>True in a run with the game counting: menus, cutscenes and a finished run all override.</summary>
        bool Interruptible => inRun && !IsOpen && game && !game.Ended && !CutsceneDirector.Playing && !CreditsRoll.Playing;

        // Losing focus or being minimized pauses a running game.
        void OnApplicationFocus(bool focus) { if (!focus && Interruptible) ShowPause(); }
        void OnApplicationPause(bool value) { if (value && Interruptible) ShowPause(); }

        void OnApplicationQuit()
        {
            AudioPreferences.Save();
        }

        void OnDestroy()
        {
            Loc.Changed -= Relocalize;
            // Restores the time scale and cursor if this object goes away while a page still has
            // the game frozen.
            ReleasePause();
            if (Instance == this)
                Instance = null;
        }

        float previousScale = 1f;

        /// <summary>
        /// Guarded by paused so a second page opened on top of the first never overwrites the saved
        /// time scale and cursor with the frozen values; otherwise leaving the menu would keep time
        /// at zero.
        /// </summary>
        void Freeze()
        {
            if (paused)
                return;
            // The scale is saved rather than assumed to be 1, so a run that was already slowed or
            // sped up comes back at that same scale.
            previousScale = Time.timeScale;
            previousCursor = Cursor.visible;
            previousLock = Cursor.lockState;
            Time.timeScale = 0f;
            paused = true;
            // The pointer stays visible and free while a menu is open.
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        bool paused;
        bool inRun;
        bool previousCursor;
        CursorLockMode previousLock;

        // The frame an overlay is dismissed on, so gameplay that checks
        // BlocksGameplay only after the overlay itself (Update order across
        // scripts is not guaranteed) still blocks that same Escape key.
        int dismissedFrame = -1;

        /// <summary>
        /// Restores the time scale and cursor saved when the menu froze the game.
        /// </summary>
        public void ReleasePause()
        {
            // Safe to call any number of times: only the first call after a Freeze restores
            // anything, which lets Resume, ReturnToMain, Quit and OnDestroy all call it.
            if (!paused)
                return;
            Time.timeScale = previousScale;
            paused = false;
            Cursor.lockState = previousLock;
            Cursor.visible = previousCursor;
        }

        public void StartGame()
        {
            inRun = true;
            Resume();
            if (game)
                game.Begin();
        }

        public void Resume()
        {
            AudioPreferences.Save();
            ReleasePause();
            overlay.SetActive(false);
            CurrentPage = "Game";
            // Stamps this frame for BlocksGameplay, so the Escape that closed the pause page
            // cannot be read again by gameplay scripts that update after this one.
            dismissedFrame = Time.frameCount;
            if (EventSystem.current)
                EventSystem.current.SetSelectedGameObject(null);
        }

        public void ReturnToMain()
        {
            AudioPreferences.Save();
            ReleasePause();
            StartNextSceneInGameplay = false;
            // Reloading the active scene by its path restarts everything; StartNextSceneInGameplay
            // is cleared first so the reloaded scene's Start shows the main menu instead of
            // starting a run.
            SceneManager.LoadScene(SceneManager.GetActiveScene().path);
        }

        public void Quit()
        {
            AudioPreferences.Save();
            ReleasePause();
            Application.Quit();
        }

        void Back()
        {
            AudioPreferences.Save();
            // The minigame rules page returns to the list, which is rules page index 4, the last
            // of the five pages.
            if (CurrentPage == "MinigameRule")
            {
                // From a minigame page it returns to the minigame list, not
                // to the game: the page was opened from the rules pages.
                rulesPage = RulesPages - 1;
                DrawRules();
                return;
            }
            // Outside a run there is no pause page, so Back from a sub-page returns to the main
            // menu instead.
            if (inRun)
                ShowPause();
            else
                ShowMain();
        }

        // Redraws the pause button label and the open page in the new language.
        void Relocalize()
        {
            Text label = pauseButton ? pauseButton.GetComponentInChildren<Text>(true) : null;
            if (label)
                label.text = Loc.T("menu.pauseButton");
            // A closed overlay has nothing to redraw; the open page is rebuilt from scratch with
            // the new texts.
            if (!IsOpen)
                return;
            switch (CurrentPage)
            {
                case "Main": ShowMain(); break;
                case "Pause": ShowPause(); break;
                case "Settings": ShowSettings(); break;
                case "Achievements": ShowAchievements(); break;
                case "Credits": ShowCredits(); break;
                case "Rules": DrawRules(); break;
                case "MinigameRule": ShowMinigameRule(shownMinigame); break;
            }
        }

        void Page(string id, float shadeAlpha = 1f)
        {
            // Every page goes through Freeze, so opening any page, even from the main menu, stops
            // time and frees the cursor.
            Freeze();
            overlay.SetActive(true);
            CurrentPage = id;
            shade.color = new Color(0, 0, 0, shadeAlpha);
            // The sea is hidden behind the pause page.
            sea.gameObject.SetActive(id != "Pause");
            if (EventSystem.current)
                EventSystem.current.SetSelectedGameObject(null);
            // Children are deactivated before Destroy because Destroy only takes effect at the end
            // of the frame; until then the old buttons would still draw and take input alongside
            // the new ones.
            for (int i = page.childCount - 1; i >= 0; i--)
            {
                GameObject child = page.GetChild(i).gameObject;
                child.SetActive(false);
                Destroy(child);
            }
            character = null;
            // Buttons built this frame are not hovered by the player yet.
            hoverMutedUntilFrame = Time.frameCount + 1;
        }

        public void PlayHover()
        {
            // Buttons come and go with the pages: a coincidental highlight while
            // a page is being assembled is not a hover the player made.
            if (!hoverSound || Time.frameCount <= hoverMutedUntilFrame)
                return;
            hoverSource.PlayOneShot(hoverSound, hoverVolume * AudioPreferences.Effects);
        }

        public void ShowMain()
        {
            Page("Main");

            character = Character(page, menuCharacter, CharacterHome, 400);

            Heading(Loc.T("game.title"), new Vector2(330, 320), 130, 520, TextAnchor.MiddleCenter);
            string[] items = { "menu.play", "menu.achievements", "menu.rules", "menu.credits", "menu.settings", "menu.quit" };
            UnityAction[] actions = { () => { StartGame(); }, () => ShowAchievements(), () => ShowRules(), () => ShowCredits(), () => ShowSettings(), () => Quit() };
            Button first = null;
            for (int i = 0; i < items.Length; i++)
            {
                Button button = Item(Loc.T(items[i]), new Vector2(330, 160 - i * 86), 60, actions[i], TextAnchor.MiddleCenter, 560);
                // Keeps the first built button, Play, as the one selected for keyboard and
                // gamepad.
                first ??= button;
            }
            Label(page, "Controls", new Vector2(0, -450), new Vector2(1500, 40), Loc.T("menu.controls"), 22, Muted, TextAnchor.MiddleCenter);
            Select(first);
        }

        public void ShowPause()
        {
            // The pause only exists inside a run: nothing to resume at the start scene.
            if (!inRun)
                return;

            Page("Pause", 0.9f);

            Heading(Loc.T("menu.pause"), new Vector2(0, 300), 120, 560, TextAnchor.MiddleCenter, true);
            Button resume = Item(Loc.T("menu.resume"), new Vector2(0, 130), 66, () => Resume(), TextAnchor.MiddleCenter, 800);
            Item(Loc.T("menu.rules"), new Vector2(0, 30), 66, () => ShowRules(), TextAnchor.MiddleCenter, 800);
            Item(Loc.T("menu.settings"), new Vector2(0, -70), 66, () => ShowSettings(), TextAnchor.MiddleCenter, 800);
            Item(Loc.T("menu.toMain"), new Vector2(0, -170), 66, () => ReturnToMain(), TextAnchor.MiddleCenter, 800);
            Select(resume);
        }

        public void ShowSettings()
        {
            // Sub-pages in a run keep a little of the game visible at 0.94 shade; from the start
            // scene they are fully opaque.
            Page("Settings", inRun ? 0.94f : 1f);
            Heading(Loc.T("settings.title"), new Vector2(-230, 370), 100, 900, TextAnchor.MiddleLeft, false, true);

            VolumeRow(Loc.T("settings.master"), "master", AudioPreferences.Master, 190);
            VolumeRow(Loc.T("settings.music"), "music", AudioPreferences.Music, 70);
            VolumeRow(Loc.T("settings.effects"), "effects", AudioPreferences.Effects, -50);

            Label(page, "Language", new Vector2(-440, -190), new Vector2(560, 60), Loc.T("settings.language"), 48, Paper, TextAnchor.MiddleLeft);
            LanguageItem("РУССКИЙ", Language.Russian, new Vector2(120, -190));
            LanguageItem("ENGLISH", Language.English, new Vector2(460, -190));

            Select(BackItem());
        }

        // The current language is marked in amber with an underline.
        void LanguageItem(string title, Language language, Vector2 position)
        {
            bool current = Loc.Current == language;
            Button button = Item(title, position, 48,
                () => { Loc.Current = language; AudioPreferences.Save(); }, TextAnchor.MiddleCenter, 300);
            if (current)
            {
                button.GetComponent<Text>().color = Amber;
                Line(page, position + new Vector2(0, -34), 220, 4, Amber, 0);
            }
        }

        // The handle takes the page's own design, a ring with a dot in it, and
        // the fill follows it in amber; hovering or dragging brightens the ring
        // through the slider's usual highlight colour.
        void VolumeRow(string title, string key, float value, float y)
        {
            Label(page, title, new Vector2(-440, y), new Vector2(560, 60), title, 48, Paper, TextAnchor.MiddleLeft);
            // The percentage is the volume in 0..1 rounded to whole percent, so 0.355 shows as
            // 36%.
            Text number = Label(page, title + " value", new Vector2(700, y), new Vector2(120, 50), Mathf.RoundToInt(value * 100) + "%", 30, Muted, TextAnchor.MiddleRight);

            RectTransform area = Rect("Volume " + key, page, new Vector2(330, y), new Vector2(620, 48));
            area.gameObject.AddComponent<Image>().color = Color.clear;
            Line(area, Vector2.zero, 620, 6, Paper, 0);
            // Fill and handle each sit in their own area, the classic slider way.
            Image fill = Line(Rect("Fill area", area, Vector2.zero, new Vector2(620, 6)), Vector2.zero, 620, 6, Amber, 0);
            RectTransform slots = Rect("Handle area", area, Vector2.zero, new Vector2(620, 48));
            // The handle starts with zero height and gets its final size below, after the slider
            // has placed it.
            Image ring = Rect("Handle", slots, Vector2.zero, new Vector2(44, 0)).gameObject.AddComponent<Image>();
            ring.sprite = RingSprite();
            ring.color = Paper;
            Image dot = Rect("Knob", ring.transform, Vector2.zero, new Vector2(26, 26)).gameObject.AddComponent<Image>();
            dot.sprite = DiscSprite();
            dot.color = Color.black;
            dot.raycastTarget = false;

            Slider slider = area.gameObject.AddComponent<Slider>();
            slider.fillRect = fill.rectTransform;
            slider.handleRect = ring.rectTransform;
            slider.targetGraphic = ring;
            slider.minValue = 0;
            slider.maxValue = 1;
            // The value is set before the listener is added, so building the row does not write
            // the setting back or play a change.
            slider.value = value;
            // The fill stretches with the value; the handle keeps its fixed width.
            fill.rectTransform.sizeDelta = Vector2.zero;
            // Within the handle area the height of -4 makes the ring 4 units shorter than the
            // 48-unit row, 44 wide and 44 tall.
            ring.rectTransform.sizeDelta = new Vector2(44, -4);
            ColorBlock colors = slider.colors;
            colors.highlightedColor = Amber;
            colors.selectedColor = Amber;
            slider.colors = colors;
            slider.onValueChanged.AddListener(v =>
            {
                AudioPreferences.Set(key, v);
                number.text = Mathf.RoundToInt(v * 100) + "%";
            });
        }

        public void ShowAchievements()
        {
            // Entries are read before Page so the count label and the list below come from the
            // same array.
            AchievementStore.Entry[] entries = AchievementStore.Entries;
            Page("Achievements", inRun ? 0.94f : 1f);
            Heading(Loc.T("achievements.title"), new Vector2(-300, 400), 100, 760, TextAnchor.MiddleLeft, false, true);
            Label(page, "Count", new Vector2(560, 400), new Vector2(300, 60), Loc.F("achievements.count", AchievementStore.UnlockedCount, entries.Length), 40, Amber, TextAnchor.MiddleRight);

            for (int i = 0; i < entries.Length; i++)
            {
                AchievementStore.Entry entry = entries[i];
                bool unlocked = AchievementStore.IsUnlocked(entry.id);
                // Rows are 104 units apart from y = 250 downward, so the seventh entry sits at 250
                // - 6 * 104 = -374.
                float y = 250 - i * 104;

                // Locked achievements show their icon dimmed.
                Image icon = Rect("Icon " + entry.id, page, new Vector2(-600, y), new Vector2(116, 88)).gameObject.AddComponent<Image>();
                // An icon index past the end of achievementIcons gives no sprite, and the icon is
                // then disabled instead of drawing a white box.
                icon.sprite = entry.icon < achievementIcons.Length ? achievementIcons[entry.icon] : null;
                icon.preserveAspect = true;
                icon.color = unlocked ? Color.white : new Color(0.5f, 0.5f, 0.5f, 0.35f);
                icon.enabled = icon.sprite;
                icon.raycastTarget = false;

                Label(page, entry.id + " title", new Vector2(40, y + 20), new Vector2(1160, 44), entry.Title, 36, unlocked ? Paper : Muted, TextAnchor.MiddleLeft);
                Label(page, entry.id + " desc", new Vector2(40, y - 22), new Vector2(1160, 34), entry.Description, 24, unlocked ? new Color(0.8f, 0.8f, 0.78f) : new Color(0.42f, 0.45f, 0.47f), TextAnchor.MiddleLeft);
            }
            Select(BackItem());
        }

        public void ShowCredits()
        {
            Page("Credits", inRun ? 0.94f : 1f);
            Heading(Loc.T("credits.title"), new Vector2(-300, 400), 100, 760, TextAnchor.MiddleLeft, false, true);
            Text roll = Label(page, "Credits", new Vector2(0, -60), new Vector2(1400, 640), CreditsRoll.Text(false), 30, Paper, TextAnchor.MiddleCenter);
            // The roll keeps rich text on and is drawn at its own size.
            roll.supportRichText = true;
            roll.resizeTextForBestFit = false;
            Select(BackItem());
        }

        /// <summary>
        /// Five-page rules book opened from the menus; the last page lists the
        /// minigames. Paged with the arrow keys or the arrow buttons.
        /// </summary>
        public void ShowRules()
        {
            rulesPage = 0;
            DrawRules();
        }

        void DrawRules()
        {
            Page("Rules", 1f);
            Heading(Loc.T("rules.title"), new Vector2(-300, 400), 100, 760, TextAnchor.MiddleLeft, false, true);
            Label(page, "Page", new Vector2(520, 400), new Vector2(420, 60), Loc.T("rules.t" + rulesPage) + "   " + Loc.F("rules.page", rulesPage + 1, RulesPages), 34, Amber, TextAnchor.MiddleRight);

            var rows = new List<(object illustration, string textKey)>();
            // The minigame list is drawn only on the last page; the switch below adds no rows for
            // that page.
            if (rulesPage == RulesPages - 1)
                DrawMinigameList();
            switch (rulesPage)
            {
                case 0:
                    rows.Add((ruleCaptain, "rules.captain"));
                    rows.Add((ruleArrow, "rules.arrow"));
                    rows.Add((menuCharacter, "rules.intern"));
                    break;
                case 1:
                    rows.Add((rulePanel, "rules.panel"));
                    rows.Add((ruleCartridge, "rules.cartridge"));
                    rows.Add(("QWER", "rules.keys"));
                    break;
                case 2:
                    rows.Add((ruleLights, "rules.module"));
                    rows.Add((ruleGravity, "rules.minigame"));
                    rows.Add((ruleCooling, "rules.life"));
                    break;
                case 3:
                    rows.Add((rulePod, "rules.pods"));
                    rows.Add((ruleCargo, "rules.cargo"));
                    rows.Add((ruleSection, "rules.section"));
                    break;
            }
            for (int i = 0; i < rows.Count; i++)
            {
                // Rows sit 200 units apart starting at y = 200, so three rows cover 200, 0 and
                // -200.
                float y = 200 - i * 200;
                switch (rows[i].illustration)
                {
                    // The when guards skip a destroyed or unassigned prefab or sprite, so a
                    // missing illustration leaves only the text row.
                    case GameObject prefab when prefab:
                        Character(page, prefab, new Vector2(-570, y - 70), 110);
                        break;
                    // A string entry draws one key cap per character, 54 units apart.
                    case string keys:
                        for (int k = 0; k < keys.Length; k++)
                        {
                            Image key = Rect("Key " + keys[k], page, new Vector2(-651 + k * 54, y), new Vector2(48, 48)).gameObject.AddComponent<Image>();
                            key.sprite = UiSprites.Rounded;
                            key.type = Image.Type.Sliced;
                            key.pixelsPerUnitMultiplier = 6;
                            key.color = Paper;
                            key.raycastTarget = false;
                            Label(key.transform, "Letter", Vector2.zero, new Vector2(44, 44), keys[k].ToString(), 30, Color.black, TextAnchor.MiddleCenter);
                        }
                        break;
                    case Sprite art when art:
                        Image picture = Rect("Art", page, new Vector2(-570, y), new Vector2(220, 170)).gameObject.AddComponent<Image>();
                        picture.sprite = art;
                        picture.preserveAspect = true;
                        picture.raycastTarget = false;
                        if (art == ruleArrow)
                        {
                            // The arrow is tinted red, shrunk and turned around.
                            picture.color = new Color(1f, 0.3f, 0.25f);
                            picture.rectTransform.sizeDelta = new Vector2(90, 90);
                            picture.rectTransform.localRotation = Quaternion.Euler(0, 0, 180);
                        }
                        break;
                }
                Label(page, rows[i].textKey, new Vector2(90, y), new Vector2(1060, 170), Loc.T(rows[i].textKey), 30, Paper);
            }

            Item("←", new Vector2(-90, -440), 60, () => { rulesPage = (rulesPage + RulesPages - 1) % RulesPages; DrawRules(); }, TextAnchor.MiddleCenter, 120);
            Button forward = Item("→", new Vector2(90, -440), 60, () => { rulesPage = (rulesPage + 1) % RulesPages; DrawRules(); }, TextAnchor.MiddleCenter, 120);
            BackItem();
            Select(forward);
        }

        /// <summary>The eleven modules on the last rules page, each opening its own rules page.</summary>
        void DrawMinigameList()
        {
            Label(page, "Pick", new Vector2(0f, 285), new Vector2(1300, 44), Loc.T("rules.pick"), 28, Muted, TextAnchor.MiddleCenter);
            // Indices 0 to 10 are cast straight to SystemId, so the list depends on those eleven
            // values being the modules in order.
            for (int n = 0; n <= 10; n++)
            {
                SystemId id = (SystemId)n;
                // The first six modules (0..5) fill the left column and the rest the right; n % 6
                // restarts the rows at y = 200, so module 6 sits beside module 0.
                float x = n < 6 ? -380f : 380f, y = 200 - n % 6 * 100;
                Image icon = Rect("Icon " + id, page, new Vector2(x - 250, y), new Vector2(96, 78)).gameObject.AddComponent<Image>();
                icon.sprite = ModuleSprite(id);
                icon.preserveAspect = true;
                icon.raycastTarget = false;
                icon.enabled = icon.sprite;
                Item(Loc.SystemName(id), new Vector2(x + 60, y), 36, () => ShowMinigameRule(id), TextAnchor.MiddleLeft, 540);
            }
        }

        /// <summary>
        /// The module's picture from the art catalog, or null when there is none.
        /// </summary>
        Sprite ModuleSprite(SystemId id)
        {
            ModuleArtCatalog.Entry e = moduleArt ? moduleArt.Find(id) : null;
            return e == null ? null : e.sprite;
        }

        int rulesPage;
        const int RulesPages = 5;

        /// <summary>
        /// One minigame's own rules page: its module's picture and how to
        /// handle it.
        /// </summary>
        public void ShowMinigameRule(SystemId id)
        {
            // Kept so Relocalize can rebuild the same minigame page.
            shownMinigame = id;
            Page("MinigameRule", 1f);
            Heading(Loc.SystemName(id), new Vector2(-200, 400), 80, 960, TextAnchor.MiddleLeft, false, true);
            Label(page, "Tag", new Vector2(560, 400), new Vector2(300, 60), Loc.T("rules.mgTag"), 34, Amber, TextAnchor.MiddleRight);

            Image art = Rect("Module", page, new Vector2(-470, 20), new Vector2(380, 330)).gameObject.AddComponent<Image>();
            art.sprite = ModuleSprite(id);
            art.preserveAspect = true;
            art.raycastTarget = false;
            art.enabled = art.sprite;

            Label(page, "Rules", new Vector2(230, 20), new Vector2(880, 520), Loc.T("mgrules." + id), 32, Paper);

            // Jumps straight to the list page, index 4, like Back does from here.
            Button toList = Item(Loc.T("rules.toList"), new Vector2(-420, -440), 40, () => { rulesPage = RulesPages - 1; DrawRules(); }, TextAnchor.MiddleLeft, 700);
            BackItem();
            Select(toList);
        }

        Button BackItem() => Item("←  " + Loc.T("menu.back"), new Vector2(620, -440), 44, () => Back(), TextAnchor.MiddleRight, 360);

        void BuildShell()
        {
            // An event system is made only when the scene has none, so an existing one keeps its
            // own input module.
            if (!EventSystem.current)
                new GameObject("Menu Event System", typeof(EventSystem), typeof(InputSystemUIInputModule));

            GameObject canvasObject = new GameObject("Menu Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
            canvasObject.transform.SetParent(transform, false);
            canvas = canvasObject.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // A high sorting order keeps the menu and pause button above other overlay canvases.
            canvas.sortingOrder = 5000;
            CanvasScaler scaler = canvasObject.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1600, 1000);
            // The 1600 by 1000 reference with Expand keeps the whole layout on screen at any
            // aspect; the page rect is the same 1600 by 1000.
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;

            pauseButton = PauseButton(canvasObject.transform);

            overlay = Stretch("Menu overlay", canvasObject.transform).gameObject;
            shade = overlay.AddComponent<Image>();
            shade.color = Color.black;
            // The shade blocks clicks from reaching the game under an open menu.
            shade.raycastTarget = true;
            sea = MenuSea.Create(overlay.transform);
            page = Rect("Page", overlay.transform, Vector2.zero, new Vector2(1600, 1000));
            page.gameObject.AddComponent<CanvasGroup>();
            page.gameObject.AddComponent<PopupEase>().duration = 0.18f;
            overlay.SetActive(false);
        }

        Button PauseButton(Transform parent)
        {
            // A small dark rounded pill at the top centre of the screen.
            Image fill = Rect("Pause", parent, new Vector2(0, -32), new Vector2(166, 42)).gameObject.AddComponent<Image>();
            fill.sprite = UiSprites.Rounded;
            fill.type = Image.Type.Sliced;
            fill.pixelsPerUnitMultiplier = 4;
            fill.color = new Color(0f, 0f, 0f, 0.75f);
            // Anchored to the top centre, so the y of -32 is measured down from the top edge.
            fill.rectTransform.anchorMin = fill.rectTransform.anchorMax = new Vector2(0.5f, 1);
            Button button = fill.gameObject.AddComponent<Button>();
            button.targetGraphic = fill;
            button.onClick.AddListener(() => ShowPause());
            Label(fill.transform, "Label", Vector2.zero, new Vector2(150, 36), Loc.T("menu.pauseButton"), 22, Paper, TextAnchor.MiddleCenter);
            return button;
        }

        void Heading(string text, Vector2 position, int size, float width, TextAnchor align, bool doubleLine = false, bool wavy = false)
        {
            Text heading = Label(page, "Heading", position, new Vector2(width, size * 1.2f), text, size, Paper, align);
            heading.fontStyle = FontStyle.Bold;
            // The heading underline stops at the text instead of reaching the cards' edge.
            float lineWidth = Mathf.Min(width, heading.preferredWidth + 60);
            float lineX = align == TextAnchor.MiddleLeft ? position.x - width * 0.5f + lineWidth * 0.5f - 10 : position.x;
            float lineY = position.y - size * 0.62f;
            if (wavy)
                Wave(page, new Vector2(lineX, lineY), lineWidth * 1.15f);
            else
                Line(page, new Vector2(lineX, lineY), lineWidth, 6, Paper, -1.2f);
            if (doubleLine)
                Line(page, new Vector2(lineX + 20, lineY - 16), lineWidth * 0.92f, 5, Paper, 0.8f);
        }

        Button Item(string title, Vector2 position, int size, UnityAction action, TextAnchor align, float width)
        {
            // The text itself is the item: raycast target catches the pointer,
            // MenuHoverSound ticks on hover, and amber confirms the selection.
            Text text = Label(page, title, position, new Vector2(width, size * 1.25f), title, size, Paper, align);
            // Label turns raycasting off; items turn it back on, since the text is the only
            // graphic that can be clicked.
            text.raycastTarget = true;
            text.resizeTextForBestFit = true;
            Button button = text.gameObject.AddComponent<Button>();
            button.targetGraphic = text;
            button.onClick.AddListener(action);
            text.gameObject.AddComponent<MenuHoverSound>();
            ColorBlock colors = button.colors;
            // White is the neutral tint, so the Paper colour of the text shows unchanged until
            // highlighted.
            colors.normalColor = Color.white;
            colors.highlightedColor = Amber;
            colors.selectedColor = Amber;
            colors.pressedColor = new Color(0.8f, 0.55f, 0.25f);
            colors.fadeDuration = 0.06f;
            button.colors = colors;
            return button;
        }

        static void Select(Button button)
        {
            if (button && EventSystem.current)
                EventSystem.current.SetSelectedGameObject(button.gameObject);
        }

        /// <summary>
        /// Draws the prefab's sprite renderers as UI images on the page, in
        /// sorting order and keeping their layout, scaled so 1 unit is
        /// pixelsPerUnit pixels.
        /// </summary>
        RectTransform Character(Transform parent, GameObject prefab, Vector2 position, float pixelsPerUnit)
        {
            if (!prefab)
                return null;
            RectTransform root = Rect(prefab.name, parent, position, Vector2.zero);
            var renderers = new List<SpriteRenderer>(prefab.GetComponentsInChildren<SpriteRenderer>(true));
            renderers.Sort((a, b) => a.sortingOrder.CompareTo(b.sortingOrder));
            foreach (SpriteRenderer renderer in renderers)
            {
                if (!renderer.sprite)
                    continue;
                Sprite sprite = renderer.sprite;
                Transform source = renderer.transform;
                // The renderer's position relative to the prefab root, in units, times
                // pixelsPerUnit gives its place on the page; at 400 a part 0.5 units up sits 200
                // units up.
                Image image = Rect(renderer.name, root, prefab.transform.InverseTransformPoint(source.position) * pixelsPerUnit,
                    sprite.rect.size / sprite.pixelsPerUnit * pixelsPerUnit).gameObject.AddComponent<Image>();
                image.sprite = sprite;
                image.raycastTarget = false;
                // The pivot is moved to the sprite's own pivot so rotation and placement match the
                // renderer.
                image.rectTransform.pivot = new Vector2(sprite.pivot.x / sprite.rect.width, sprite.pivot.y / sprite.rect.height);
                image.rectTransform.localRotation = source.localRotation;
                image.rectTransform.localScale = new Vector3(
                    Mathf.Sign(source.lossyScale.x), Mathf.Sign(source.lossyScale.y), 1);
            }
            return root;
        }

        /// <summary> Creates a named rect. </summary>

        static RectTransform Rect(string name, Transform parent, Vector2 pos, Vector2 size)
        {
            RectTransform value = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            value.SetParent(parent, false);
            value.anchorMax = value.anchorMin = value.pivot = Vector2.one * 0.5f;
            value.anchoredPosition = pos;
            value.sizeDelta = size;
            return value;
        }

        static RectTransform Stretch(string name, Transform parent)
        {
            RectTransform value = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            value.SetParent(parent, false);
            value.anchorMin = Vector2.zero;
            value.anchorMax = Vector2.one;
            value.offsetMin = value.offsetMax = Vector2.zero;
            return value;
        }

        static Image Line(Transform parent, Vector2 pos, float width, float thickness, Color color, float angle)
        {
            Image value = Rect("Line", parent, pos, new Vector2(width, thickness)).gameObject.AddComponent<Image>();
            value.color = color;
            value.raycastTarget = false;
            value.rectTransform.localRotation = Quaternion.Euler(0, 0, angle);
            return value;
        }

        static void Wave(Transform parent, Vector2 center, float width)
        {
            // Short angled bars reading as a sine stroke under the heading.
            const int segments = 18;
            for (int i = 0; i < segments; i++)
            {
                // The width is split into 18 equal pieces from -width/2 to +width/2.
                float t0 = -width * 0.5f + width * i / segments, t1 = -width * 0.5f + width * (i + 1) / segments;
                float y0 = Mathf.Sin(i * 0.9f) * 9f, y1 = Mathf.Sin((i + 1) * 0.9f) * 9f;
                Vector2 a = new Vector2(t0, y0), b = new Vector2(t1, y1);
                // Each bar is drawn 3 units longer than its piece so neighbouring bars overlap
                // instead of leaving gaps at the bends.
                Line(parent, center + (a + b) * 0.5f, Vector2.Distance(a, b) + 3f, 6, Paper, Mathf.Atan2(y1 - y0, t1 - t0) * Mathf.Rad2Deg);
            }
        }

        static Text Label(Transform parent, string name, Vector2 pos, Vector2 size, string value, int fontSize, Color color, TextAnchor align = TextAnchor.MiddleLeft)
        {
            Text text = Rect(name, parent, pos, size).gameObject.AddComponent<Text>();
            text.font = Font;
            text.fontSize = fontSize;
            text.text = value;
            text.color = color;
            text.alignment = align;
            text.raycastTarget = false;
            // Best fit shrinks a text that does not fit its box, down to half
            // its size (at least 12), and never grows it past the given size.
            text.resizeTextForBestFit = true;
            // With a 60 font size best fit goes down to 30; with a 20 font size the floor of 12
            // applies instead of 10.
            text.resizeTextMinSize = Mathf.Max(12, fontSize / 2);
            text.resizeTextMaxSize = fontSize;
            return text;
        }

        static Font Font => GameFont.Main;


        [Range(0f, 1f)]
        public float hoverVolume = 0.3f;
        [Range(0f, 1f)]
        public float bubblesVolume = 0.6f;

        // Achievement icons, in AchievementStore.Entries icon order.
        [Tooltip("Achievement icons in AchievementStore.Entries icon order (PlaceholderArt/Achivements/1..7).")]
        public Sprite[] achievementIcons = Array.Empty<Sprite>();

        // Ring and dot shapes for slider handles, made on first use and shared.
        static Sprite ring, disc;

        /// <summary>
        /// Made once and reused; the ?: rebuilds the sprite only if it was destroyed or never made.
        /// </summary>
        static Sprite RingSprite() => ring ? ring : ring = Circle(64, 0.62f);

        static Sprite DiscSprite() => disc ? disc : disc = Circle(64, 0f);

        static Sprite Circle(int size, float hole)
        {
            Texture2D texture = new Texture2D(size, size, TextureFormat.RGBA32, false)
            {
                wrapMode = TextureWrapMode.Clamp, name = "Menu circle"
            };
            var colors = new Color[size * size];
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                {
                    float d = new Vector2(x + 0.5f - size * 0.5f, y + 0.5f - size * 0.5f).magnitude / (size * 0.5f);
                    // Alpha falls from 1 to 0 across about one pixel at the outer edge, and for a
                    // ring also at the hole edge, which is at 0.62 of the radius; hole 0 gives a
                    // solid disc.
                    float a = Mathf.Clamp01((1 - d) * size * 0.5f) * (hole > 0 ? Mathf.Clamp01((d - hole) * size * 0.5f) : 1);
                    colors[y * size + x] = new Color(1, 1, 1, a);
                }

            texture.SetPixels(colors);
            // Apply with makeNoLongerReadable true frees the CPU copy, so the pixels of these
            // textures cannot be read back afterwards.
            texture.Apply(false, true);
            return Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), 100);
        }
    }
}
