/*
 * Serves all on-screen text in Russian or English from in-memory tables. Keyed text goes through
 * T, which picks one of the two columns of Table by language. F formats that text, and SystemName,
 * SystemState and SystemAction build those keys from a system id. Static works differently: it
 * takes a literal English label, looks it up in Statics, and in English mode lets EnglishOverrides
 * replace it. Every lookup reads Current, which settles the language once per play session;
 * assigning it saves the choice and raises Changed for subscribers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CosmicIntern
{
    /// <summary>
    /// Static lookup for all player-facing text in two languages. The language is resolved lazily,
    /// cached in a static field and saved through PlayerPrefs. Every text call reads Current, so
    /// the first text request resolves the language.
    /// </summary>
    public static class Loc
    {
        /// <summary>
        /// PlayerPrefs key where the setter stores the language as an int. The getter reads it back
        /// with -1 as the default, which means nothing has been saved yet. Renaming the key hides
        /// every earlier saved choice, so players fall back to the system-language guess.
        /// </summary>
        private const string PrefKey = "CosmicIntern.language";

        /// <summary>
        /// Null until the first read of Current, and null again after ResetEvents. Once set, it
        /// holds the session's language, and the getter stops consulting PlayerPrefs and
        /// Application.systemLanguage.
        /// </summary>
        private static Language? current;

        /// <summary>
        /// Raised only by the Current setter, after the new value is cached and saved, and only
        /// when it differs from the cached field. The lazy resolution in the getter never raises
        /// it. ResetEvents drops all handlers at the start of each play session.
        /// </summary>
        public static event Action Changed;

        public static Language Current
        {
            // A saved preference wins; without one, the system language decides. The detected
            // value is cached but not written to PlayerPrefs. Until the player assigns a language
            // through the setter, each new session detects it again, so a changed OS language
            // takes effect on the next launch.
            get
            {
                if (!current.HasValue)
                {
                    // The setter stores Language values as their integer value, so a saved 0 is a
                    // real choice and only the -1 default means "nothing saved".
                    int saved = PlayerPrefs.GetInt(PrefKey, -1);
                    // Any non-negative stored number is cast straight to Language with no range
                    // check. The stored ints therefore have to stay in step with the enum's
                    // underlying values; reordering Language would change the meaning of existing
                    // saves.
                    if (saved >= 0)
                    {
                        // A saved choice is used without looking at the system language, so an
                        // explicit pick outlives a later OS language change.
                        current = (Language)saved;
                    }
                    else
                    {
                        SystemLanguage system = Application.systemLanguage;
                        // Russian, Ukrainian and Belarusian system languages all map to the
                        // Russian text; every other value, Unknown included, gets English.
                        // Example: a device reporting SystemLanguage.Ukrainian, with nothing
                        // saved, reads Current as Language.Russian.
                        bool russianSpeaking = system == SystemLanguage.Russian
                            || system == SystemLanguage.Ukrainian
                            || system == SystemLanguage.Belarusian;
                        current = russianSpeaking ? Language.Russian : Language.English;
                    }
                }
                // current always holds a value here, because both branches above assign it.
                return current.Value;
            }
            set
            {
                // Compares with the cached field, not the resolved Current. If the language has
                // never been read, current is null and the comparison is false. In that case even
                // assigning the value detection would have produced still saves it and raises
                // Changed. After the first read, assigning the same language again does nothing:
                // no save and no event.
                if (current == value)
                {
                    return;
                }
                // The cache is updated before the event fires. Handlers that call T or Static
                // inside Changed therefore already get text in the new language.
                current = value;
                PlayerPrefs.SetInt(PrefKey, (int)value);
                // PlayerPrefs.Save writes at once instead of waiting for a normal application
                // quit, so the choice survives a crash or a forced close.
                PlayerPrefs.Save();
                // With no subscribers the null-conditional call skips the notification; the value
                // has still been cached and saved.
                Changed?.Invoke();
            }
        }

        /// <summary>
        /// T and Static use this to pick a language. Because it reads Current, the first text
        /// lookup of a session is what triggers language resolution.
        /// </summary>
        public static bool Russian
        {
            get { return Current == Language.Russian; }
        }

        /// <summary>
        /// Returns the Russian or English entry for key from Table. An unknown key is not an error:
        /// it logs a warning and returns the key itself. For example, T("menu.plya") puts the text
        /// menu.plya on screen, which makes a typo visible during play.
        /// </summary>
        public static string T(string key)
        {
            string[] texts;
            // Dictionary lookup; a null key makes TryGetValue throw ArgumentNullException rather
            // than reaching the missing-key path.
            if (Table.TryGetValue(key, out texts))
            {
                // Index 0 is Russian and index 1 is English. An array with fewer than two strings
                // throws IndexOutOfRangeException only when the English column is requested, so
                // such an entry can go unnoticed while testing in Russian.
                return Russian ? texts[0] : texts[1];
            }
            // Nothing records misses, so the same missing key logs a warning on every call, for
            // example every frame if it is drawn each frame.
            Debug.LogWarning("Missing localization key: " + key);
            return key;
        }

        /// <summary>
        /// Only checks that the key exists. It never reads Current, so it neither triggers language
        /// resolution nor logs anything. A caller can test an optional key with it before calling T
        /// and so avoid the missing-key warning.
        /// </summary>
        public static bool Has(string key)
        {
            return Table.ContainsKey(key);
        }

        /// <summary>
        /// Gets the template from T, then fills its placeholders with string.Format using the
        /// current culture. With English selected, F("hud.reorder", 2) gives "Repair panel 2: put
        /// the modules in their sockets". Too few arguments for the template's placeholders make
        /// string.Format throw FormatException; for example fire.status uses {0} to {3}, so it
        /// needs four. Extra arguments are ignored. A missing key formats to itself, since a key
        /// contains no braces.
        /// </summary>
        public static string F(string key, params object[] args)
        {
            return string.Format(T(key), args);
        }

        public static string SystemName(SystemId id)
        {
            // Builds "system." plus the id's ToString text, so an id whose ToString is MainDoors
            // reads the system.MainDoors entry. Renaming a SystemId member changes the key. The
            // matching Table entries must be renamed with it, or T returns the raw key and logs a
            // warning.
            return T("system." + id.ToString());
        }

        public static string SystemState(SystemId id)
        {
            // Same scheme with the "state." prefix. For example, an id whose ToString is
            // CargoJettison gives "IN PROGRESS" in English.
            return T("state." + id.ToString());
        }

        public static string SystemAction(SystemId id)
        {
            // Same scheme with the "act." prefix, giving the action label. For example, Lights
            // gives "TURN THE LIGHTS ON" in English.
            return T("act." + id.ToString());
        }

        /// <summary>
        /// Translates a literal English label rather than a key. The argument is trimmed only for
        /// the Statics lookup. If it is null, empty or not listed, the result is null in both
        /// languages, which tells the caller it is not a known label. A listed label returns its
        /// Russian value in Russian mode. In English mode it returns the EnglishOverrides
        /// replacement if there is one, otherwise the caller's original, untrimmed string.
        /// </summary>
        public static string Static(string english)
        {
            // Null and empty input return early, so Trim never runs on null and an empty string is
            // never looked up.
            if (string.IsNullOrEmpty(english))
            {
                return null;
            }
            // Trim strips only leading and trailing whitespace. Inner spacing and embedded
            // newlines must match a Statics key exactly, such as the space-padded
            // LOW/NORMAL/OVERLOAD scale or ESC followed by a newline and CLOSE. Example: "  SCAN"
            // followed by a newline trims to "SCAN", which is found.
            string trimmed = english.Trim();
            string russian;
            // Being listed in Statics gates both languages: an English label that had an override
            // but no Statics entry would never reach EnglishOverrides. Unlike T, a miss here logs
            // nothing.
            if (!Statics.TryGetValue(trimmed, out russian))
            {
                return null;
            }
            // The Russian result is the Statics value, without any whitespace the input carried. "
            // SCAN " returns the Russian entry for SCAN with no spaces around it.
            if (Russian)
            {
                return russian;
            }
            // Consulted only in English mode and only for labels already in Statics. For example,
            // "ACTIVE FAULTS" becomes "SYSTEMS NOT NORMAL", the same English as hud.alerts. In
            // Russian mode the same label returns its Statics value, which equals the Russian of
            // hud.alerts.
            string englishOverride;
            if (EnglishOverrides.TryGetValue(trimmed, out englishOverride))
            {
                return englishOverride;
            }
            // Returns the argument exactly as passed, so in English any padding the caller's
            // layout depends on is kept: "  SCAN " comes back unchanged.
            return english;
        }

        /// <summary>
        /// Runs at SubsystemRegistration, the earliest runtime-initialize stage, before any scene
        /// loads. When Enter Play Mode options skip the domain reload, static fields keep their
        /// values across editor play sessions. Clearing them here drops handlers left by objects
        /// from the previous session and forces the language to be resolved again.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetEvents()
        {
            // The event field can be assigned null directly because this code is inside the
            // declaring class.
            Changed = null;
            // With the cache cleared, the next session's first read goes back to PlayerPrefs. A
            // preference cleared or changed outside the setter is then picked up.
            current = null;
        }

        /// <summary>
        /// Each value is exactly two strings: Russian at index 0, English at index 1, matching T.
        /// Per-system keys are a prefix plus the id's ToString name (system., state., act., on.,
        /// off., and reason. for Ventilation and Cooling), so the names must match exactly.
        /// Templates with {n} are for F and must use the same placeholder numbers in both
        /// languages. Entries starting with a space, " / " or a newline carry their own separator
        /// for appending. Because the initializer uses the indexer, a duplicated key keeps its last
        /// value instead of throwing.
        /// </summary>
        private static readonly Dictionary<string, string[]> Table = new Dictionary<string, string[]>
        {
            ["system.Lights"] = new[] { "ОСВЕЩЕНИЕ", "LIGHTS" },
            ["state.Lights"] = new[] { "ВЫКЛ", "OFF" },
            ["act.Lights"] = new[] { "ВКЛЮЧИТЬ ОСВЕЩЕНИЕ", "TURN THE LIGHTS ON" },
            ["on.Lights"] = new[] { "Освещение выключено!", "The lights are off!" },
            ["off.Lights"] = new[] { "Освещение снова включено.", "The lights are back on." },
            ["system.Gravity"] = new[] { "ГРАВИТАЦИЯ", "GRAVITY" },
            ["state.Gravity"] = new[] { "ВКЛ", "ON" },
            ["act.Gravity"] = new[] { "ВЫКЛЮЧИТЬ ГРАВИТАЦИЮ", "TURN GRAVITY OFF" },
            ["on.Gravity"] = new[] { "Гравитационная система включена — направления сместились!", "Gravity system on — directions have shifted!" },
            ["off.Gravity"] = new[] { "Гравитационная система выключена.", "Gravity system off." },
            ["system.MainDoors"] = new[] { "ГЛАВНЫЕ ДВЕРИ", "MAIN DOORS" },
            ["state.MainDoors"] = new[] { "ЗАКРЫТЫ", "CLOSED" },
            ["act.MainDoors"] = new[] { "ОТКРЫТЬ ГЛАВНЫЕ ДВЕРИ", "OPEN THE MAIN DOORS" },
            ["on.MainDoors"] = new[] { "Главные двери закрылись! Откройте их за {0} с — иначе командный отсек отстыкуется: капитан улетит, а экипаж останется на корабле.", "The main doors shut! Open them within {0}s — or the command section detaches: the captain flies off and the crew stays aboard." },
            ["off.MainDoors"] = new[] { "Главные двери открыты.", "The main doors are open." },
            ["system.FireSuppression"] = new[] { "ПОЖАРОТУШЕНИЕ", "FIRE SUPPRESSION" },
            ["state.FireSuppression"] = new[] { "ВКЛ", "ON" },
            ["act.FireSuppression"] = new[] { "ВЫКЛЮЧИТЬ ПОЖАРОТУШЕНИЕ", "TURN FIRE SUPPRESSION OFF" },
            ["on.FireSuppression"] = new[] { "Пожаротушение включено — корабль в пене, скользко!", "Fire suppression on — the ship is full of foam, slippery!" },
            ["off.FireSuppression"] = new[] { "Пожаротушение выключено, пена оседает.", "Fire suppression off, the foam is settling." },
            ["system.Power"] = new[] { "ПИТАНИЕ", "POWER" },
            ["state.Power"] = new[] { "ВЫКЛ", "OFF" },
            ["act.Power"] = new[] { "ВКЛЮЧИТЬ ПИТАНИЕ", "TURN THE POWER ON" },
            ["on.Power"] = new[] { "Питание выключено!", "The power is off!" },
            ["off.Power"] = new[] { "Питание снова включено.", "The power is back on." },
            ["system.Ventilation"] = new[] { "ВЕНТИЛЯЦИЯ", "VENTILATION" },
            ["state.Ventilation"] = new[] { "ВЫКЛ", "OFF" },
            ["act.Ventilation"] = new[] { "ВКЛЮЧИТЬ ВЕНТИЛЯЦИЮ", "TURN VENTILATION ON" },
            ["on.Ventilation"] = new[] { "Вентиляция выключена — кислород на исходе!", "Ventilation off — oxygen is running out!" },
            ["off.Ventilation"] = new[] { "Вентиляция снова включена.", "Ventilation is back on." },
            ["system.Cooling"] = new[] { "ОХЛАЖДЕНИЕ", "COOLING" },
            ["state.Cooling"] = new[] { "ВЫКЛ", "OFF" },
            ["act.Cooling"] = new[] { "ВКЛЮЧИТЬ ОХЛАЖДЕНИЕ", "TURN COOLING ON" },
            ["on.Cooling"] = new[] { "Охлаждение реактора выключено — реактор перегревается!", "Reactor cooling off — the reactor is overheating!" },
            ["off.Cooling"] = new[] { "Охлаждение реактора снова включено.", "Reactor cooling is back on." },
            ["system.Acceleration"] = new[] { "УСКОРЕНИЕ", "ACCELERATION" },
            ["state.Acceleration"] = new[] { "ВКЛ", "ON" },
            ["act.Acceleration"] = new[] { "ВЫКЛЮЧИТЬ УСКОРЕНИЕ", "TURN ACCELERATION OFF" },
            ["on.Acceleration"] = new[] { "Ускорение включено — корабль сносит!", "Acceleration on — the ship is drifting!" },
            ["off.Acceleration"] = new[] { "Ускорение выключено.", "Acceleration off." },
            ["system.EscapePods"] = new[] { "СПАСАТЕЛЬНЫЕ КАПСУЛЫ", "ESCAPE PODS" },
            ["state.EscapePods"] = new[] { "ЗАПУСК", "LAUNCHING" },
            ["act.EscapePods"] = new[] { "ОТМЕНИТЬ ЗАПУСК КАПСУЛ", "CANCEL THE POD LAUNCH" },
            ["on.EscapePods"] = new[] { "Запущен отлёт спасательных капсул! Экипаж бежит к ним — отмените запуск за {0} с.", "Escape pod launch started! The crew is running to them — cancel it within {0}s." },
            ["off.EscapePods"] = new[] { "Запуск капсул отменён — экипаж возвращается.", "Pod launch cancelled — the crew is coming back." },
            ["system.MainSectionDetach"] = new[] { "ОТСТЫКОВКА ОТСЕКА", "SECTION DETACH" },
            ["state.MainSectionDetach"] = new[] { "ИДЁТ", "IN PROGRESS" },
            ["act.MainSectionDetach"] = new[] { "ОТМЕНИТЬ ОТСТЫКОВКУ", "CANCEL THE DETACH" },
            ["on.MainSectionDetach"] = new[] { "Запущена отстыковка командного отсека! Отмените её за {0} с.", "Command section detach started! Cancel it within {0}s." },
            ["off.MainSectionDetach"] = new[] { "Отстыковка отсека отменена.", "Section detach cancelled." },
            ["system.CargoJettison"] = new[] { "СБРОС ГРУЗА", "CARGO JETTISON" },
            ["state.CargoJettison"] = new[] { "ИДЁТ", "IN PROGRESS" },
            ["act.CargoJettison"] = new[] { "ОТМЕНИТЬ СБРОС ГРУЗА", "CANCEL THE JETTISON" },
            ["on.CargoJettison"] = new[] { "Запущен сброс груза! Отмените его за {0} с, иначе груз будет потерян.", "Cargo jettison started! Cancel it within {0}s or the cargo is lost." },
            ["off.CargoJettison"] = new[] { "Сброс груза отменён, груз на месте.", "Jettison cancelled, the cargo is safe." },
            ["system.AbortSelfDestruct"] = new[] { "ОТМЕНА САМОУНИЧТОЖЕНИЯ", "ABORT SELF DESTRUCT" },
            ["state.AbortSelfDestruct"] = new[] { "", "" },
            ["act.AbortSelfDestruct"] = new[] { "ОТМЕНИТЬ САМОУНИЧТОЖЕНИЕ", "ABORT THE SELF DESTRUCT" },
            ["game.title"] = new[] { "СТАЖЁР", "THE INTERN" },
            ["menu.play"] = new[] { "ИГРАТЬ", "PLAY" },
            ["menu.achievements"] = new[] { "АЧИВКИ", "ACHIEVEMENTS" },
            ["menu.settings"] = new[] { "НАСТРОЙКИ", "SETTINGS" },
            ["menu.credits"] = new[] { "АВТОРЫ", "CREDITS" },
            ["menu.quit"] = new[] { "ВЫХОД", "QUIT" },
            ["menu.back"] = new[] { "НАЗАД", "BACK" },
            ["menu.rules"] = new[] { "ПРАВИЛА", "RULES" },
            ["rules.title"] = new[] { "ПРАВИЛА", "RULES" },
            ["rules.page"] = new[] { "{0} / {1}", "{0} / {1}" },
            ["rules.t0"] = new[] { "УПРАВЛЕНИЕ", "CONTROLS" },
            ["rules.t1"] = new[] { "ПУЛЬТЫ", "PANELS" },
            ["rules.t2"] = new[] { "СИСТЕМЫ", "SYSTEMS" },
            ["rules.t3"] = new[] { "ОБРАТНЫЕ ОТСЧЁТЫ", "COUNTDOWNS" },
            ["rules.t4"] = new[] { "МИНИИГРЫ", "MINIGAMES" },
            ["rules.pick"] = new[] { "Выберите миниигру, чтобы прочитать её правила.", "Pick a minigame to read its rules." },
            ["rules.toList"] = new[] { "←  К СПИСКУ МИНИИГР", "←  BACK TO MINIGAMES" },
            ["rules.mgTag"] = new[] { "МИНИИГРА", "MINIGAME" },
            ["mgrules.Lights"] = new[] { "Сигналы падают по четырём дорожкам.\n\nНажимайте Q, W, E или R, когда сигнал своей дорожки находится в зелёной полосе. Нажатие мимо полосы или по пустой дорожке — ошибка, пропущенный сигнал — тоже.\n\nПоймайте все сигналы, чтобы включить освещение.", "Signals fall down four lanes.\n\nPress Q, W, E or R while that lane's signal is inside the green band. Pressing outside the band or on an empty lane is a mistake, and so is letting a signal pass.\n\nCatch every signal to turn the lights back on." },
            ["mgrules.Gravity"] = new[] { "W A S D толкают шар.\n\nДержите его внутри зелёной зоны — она движется по полю, а гравитационное поле толкает шар к краям и бьёт случайными толчками.\n\nПродержитесь в зоне 3 секунды: вне зоны прогресс убывает. Коснулись красной границы — ошибка.", "W A S D push the ball.\n\nKeep it inside the green zone — the zone moves around, and the gravity field pushes the ball outwards with random jolts.\n\nStay in the zone for 3 seconds; progress drains outside it. Touching the red border is a mistake." },
            ["mgrules.MainDoors"] = new[] { "Проведите импульс от СТАРТА до ВЫХОДА клавишами W A S D — по одной клетке за нажатие.\n\nКрасные клетки и край поля — ошибка.", "Guide the pulse from START to EXIT with W A S D — one cell per press.\n\nRed cells and the edge of the grid are mistakes." },
            ["mgrules.FireSuppression"] = new[] { "В ячейках по очереди вспыхивают форсунки с пеной.\n\nЖмите клавишу мигающей ячейки (Q W E / A S D / Z X C), пока не вышло время. Промах или неверная клавиша заливает предохранитель — после третьего попытка провалена.\n\nПерекройте нужное число форсунок.", "Foam nozzles flare up in the cells one by one.\n\nPress the key of the flashing cell (Q W E / A S D / Z X C) before time runs out. A miss or wrong key floods a fuse — the third flooded fuse fails the attempt.\n\nShut enough nozzles to win." },
            ["mgrules.Power"] = new[] { "Q W E R включают и выключают каналы питания; каждый канал добавляет или убирает нагрузку.\n\nДержите стрелку нагрузки в зелёной зоне 1 секунду. Красные зоны — просадка и перегрузка — это ошибка.", "Q W E R switch the power channels on and off; each channel adds or removes load.\n\nKeep the load needle in the green zone for 1 second. The red zones — brownout and overload — are mistakes." },
            ["mgrules.Ventilation"] = new[] { "Кликайте по трубам, чтобы поворачивать их.\n\nСоберите сплошной путь для воздуха от ВХОДА слева до ВЫХОДА справа. Когда поток пройдёт, вентиляция включится.", "Click the pipes to rotate them.\n\nBuild an unbroken air path from the INLET on the left to the OUTLET on the right. Once the air flows, ventilation is back on." },
            ["mgrules.Cooling"] = new[] { "Блоки едут по конвейеру сверху вниз и снизу вверх, с разной скоростью.\n\nГорячие отправляйте влево клавишей A, холодные — вправо клавишей D. Не успели или отправили не туда — ошибка.\n\nРассортируйте все блоки.", "Blocks ride the conveyor top-down and bottom-up, at different speeds.\n\nSend hot blocks left with A and cold ones right with D. Too slow or the wrong side is a mistake.\n\nSort every block." },
            ["mgrules.Acceleration"] = new[] { "Четыре полоски бегают по своим дорожкам вперёд и назад, каждая со своей скоростью.\n\nФиксируйте двигатели по порядку — Q, W, E, R: нажмите клавишу, когда полоска её дорожки внутри зелёной зоны. Не та клавиша или полоска вне зоны — ошибка.", "Four bars run back and forth along their tracks, each at its own speed.\n\nLock the engines in order — Q, W, E, R: press the key while that track's bar is inside its green zone. A wrong key or a bar outside the zone is a mistake." },
            ["mgrules.EscapePods"] = new[] { "Стрелка бежит по кругу.\n\nНажмите Пробел, когда она внутри зелёного сектора. После каждого попадания стрелка меняет направление и ускоряется, а сектор переносится в другое место.\n\nНужно 10 попаданий. Промах — ошибка.", "A needle runs around the dial.\n\nPress Space while it is inside the green sector. After every hit the needle reverses and speeds up, and the sector jumps elsewhere.\n\nYou need 10 hits. A miss is a mistake." },
            ["mgrules.MainSectionDetach"] = new[] { "Пятнашки 3 × 3.\n\nКликайте по плитке рядом с пустой клеткой или двигайте плитки клавишами W A S D. Расставьте плитки 1–8 по порядку — плитка на своём месте подсвечивается зелёным.", "A 3 × 3 sliding puzzle.\n\nClick a tile next to the empty cell or slide tiles with W A S D. Put tiles 1–8 in order — a tile in its place lights up green." },
            ["mgrules.CargoJettison"] = new[] { "Замки удержат только точную массу.\n\nВыберите контейнеры, массы которых в сумме дают ровно нужное число, и нажмите «Закрепить» или Enter. Неверная сумма — ошибка.", "The clamps hold only an exact mass.\n\nPick the containers whose masses add up to exactly the target, then press LOCK or Enter. A wrong total is a mistake." },
            ["rules.captain"] = new[] { "Вы — капитан. W A S D — ходить по кораблю, E — открыть пульт или модуль рядом. Esc — пауза, Пробел ускоряет катсцены.", "You are the captain. W A S D — walk around the ship, E — open a nearby panel or module. Esc — pause, Space speeds up cutscenes." },
            ["rules.arrow"] = new[] { "Красная стрелка ведёт к системе, которая не в норме. Жёлтая — к пульту, который нужно чинить следующим.", "The red arrow leads to a system that is not normal. The yellow one leads to the next panel to repair." },
            ["rules.intern"] = new[] { "Стажёр перепутал модули во всех трёх пультах — и запустил самоуничтожение. Отменить его можно только на пульте 3.", "The intern mixed up the modules in all three panels — and set off the self-destruct. It can only be aborted on panel 3." },
            ["rules.panel"] = new[] { "Чините пульты по порядку: 1, 2, 3. Следующий пульт откроется, когда предыдущий починен. Когда все готовы — нажмите R на пульте 3.", "Repair the panels in order: 1, 2, 3. The next one unlocks once the previous is repaired. When all are done, press R on panel 3." },
            ["rules.cartridge"] = new[] { "Каждый модуль управляет своей системой. Перетаскивайте модули мышью, пока подпись каждого гнезда не совпадёт с модулем.", "Each module controls its own system. Drag the modules with the mouse until every socket label matches its module." },
            ["rules.keys"] = new[] { "Q W E R запускают модуль в гнезде. Модуль не на своём месте меняет состояние своей системы — так вы узнаёте, что он делает.", "Q W E R run the module in that socket. A misplaced module changes the state of its system — that is how you learn what it does." },
            ["rules.module"] = new[] { "Неверная команда выключает или включает систему: гаснет свет, включается гравитация, корабль заливает пеной. Подойдите к модулю этой системы и нажмите E.", "A wrong command switches a system off or on: the lights go out, gravity turns on, the ship fills with foam. Walk to that system's module and press E." },
            ["rules.minigame"] = new[] { "Нажмите «НАЧАТЬ» и пройдите миниигру. Каждая неверно нажатая клавиша отнимает секунды у таймера самоуничтожения.", "Press START and win the minigame. Every wrong key press takes seconds off the self-destruct timer." },
            ["rules.life"] = new[] { "Вентиляция и охлаждение реактора — самые опасные: если не включить их вовремя, корабль погибнет.", "Ventilation and reactor cooling are the most dangerous: if they're not back on in time, the ship is lost." },
            ["rules.pods"] = new[] { "Капсулы: у вас 15 секунд, чтобы начать отмену запуска, иначе экипаж уплывёт без капитана.", "Pods: you have 15 seconds to start cancelling the launch, or the crew leaves without the captain." },
            ["rules.cargo"] = new[] { "Сброс груза: 15 секунд на то, чтобы начать отмену, иначе груз уйдёт на дно.", "Cargo jettison: 15 seconds to start cancelling it, or the cargo sinks." },
            ["rules.section"] = new[] { "Отстыковка командного отсека: 15 секунд, чтобы начать отмену. В игре 5 концовок.", "Command section detach: 15 seconds to start cancelling it. The game has 5 endings." },
            ["menu.controls"] = new[] { "W A S D — движение     E — действие     Esc — пауза", "W A S D — move     E — interact     Esc — pause" },
            ["menu.pause"] = new[] { "ПАУЗА", "PAUSE" },
            ["menu.resume"] = new[] { "ПРОДОЛЖИТЬ", "RESUME" },
            ["menu.toMain"] = new[] { "ВЫЙТИ В МЕНЮ", "EXIT TO MENU" },
            ["menu.pauseButton"] = new[] { "II   ПАУЗА", "II   PAUSE" },
            ["settings.title"] = new[] { "НАСТРОЙКИ", "SETTINGS" },
            ["settings.master"] = new[] { "ОБЩАЯ ГРОМКОСТЬ", "MASTER VOLUME" },
            ["settings.music"] = new[] { "МУЗЫКА", "MUSIC" },
            ["settings.effects"] = new[] { "ЭФФЕКТЫ", "EFFECTS" },
            ["settings.language"] = new[] { "ЯЗЫК", "LANGUAGE" },
            ["achievements.title"] = new[] { "АЧИВКИ", "ACHIEVEMENTS" },
            ["achievements.count"] = new[] { "{0} / {1}", "{0} / {1}" },
            ["achievements.toast"] = new[] { "Достижение получено", "Achievement unlocked" },
            ["credits.title"] = new[] { "АВТОРЫ", "CREDITS" },
            ["credits.skip"] = new[] { "ПРОБЕЛ / ENTER — ПРОПУСТИТЬ", "SPACE / ENTER — SKIP" },
            ["credits.design"] = new[] { "Геймдизайн, звук", "Game design, sound" },
            ["credits.code"] = new[] { "Программирование, рисунок", "Programming, art" },
            ["credits.music"] = new[] { "Музыка", "Music" },
            ["credits.person1"] = new[] { "NovaFinch — Мира", "NovaFinch — Mira" },
            ["credits.person2"] = new[] { "QuillRaven — Томас", "QuillRaven — Tomas" },
            ["credits.thanks"] = new[] { "Спасибо, что сыграли!", "Thanks for playing!" },
            ["ach.last_to_leave.title"] = new[] { "Капитан покидает корабль последним", "The Captain Leaves Last" },
            ["ach.last_to_leave.desc"] = new[] { "Экипаж спасся на капсулах, а капитан улетел в командном отсеке.", "The crew escaped in the pods and the captain left in the command section." },
            ["ach.downsized.title"] = new[] { "Кажется, кого-то сократили", "Looks Like Someone Got Laid Off" },
            ["ach.downsized.desc"] = new[] { "Спасся только экипаж.", "Only the crew survived." },
            ["ach.proud_crew.title"] = new[] { "Команда бы мной гордилась", "My Crew Would Be Proud" },
            ["ach.proud_crew.desc"] = new[] { "Спасся только капитан.", "Only the captain survived." },
            ["ach.brave_depths.title"] = new[] { "Только смелых уважает глубина", "The Deep Respects Only the Brave" },
            ["ach.brave_depths.desc"] = new[] { "Самоуничтожение отменено, все живы.", "Self-destruct aborted, everyone lived." },
            ["ach.wrong_key.title"] = new[] { "Не та клавиша", "Wrong Key" },
            ["ach.wrong_key.desc"] = new[] { "Погибли все.", "Everyone died." },
            ["ach.precious.title"] = new[] { "Моя прелесть", "My Precious" },
            ["ach.precious.desc"] = new[] { "Отменить сброс груза.", "Stop the cargo jettison." },
            ["ach.chimney_sweep.title"] = new[] { "Трубочист", "Chimney Sweep" },
            ["ach.chimney_sweep.desc"] = new[] { "Пройти по всем трубам кольца.", "Walk through every tube of the ring." },
            ["ending.complete"] = new[] { "ИГРА ПРОЙДЕНА  ·  КОНЦОВКА {0} ИЗ 5", "GAME COMPLETE  ·  ENDING {0} OF 5" },
            ["ending.1"] = new[] { "Только смелых уважает глубина", "The Deep Respects Only the Brave" },
            ["ending.2"] = new[] { "Капитан покидает корабль последним", "The Captain Leaves Last" },
            ["ending.3"] = new[] { "Кажется, кого-то сократили", "Looks Like Someone Got Laid Off" },
            ["ending.4"] = new[] { "Команда бы мной гордилась", "My Crew Would Be Proud" },
            ["ending.5"] = new[] { "Не та клавиша", "Wrong Key" },
            ["ending.summary.1"] = new[] { "Самоуничтожение отменено. Корабль цел, экипаж на борту.", "Self-destruct aborted. The ship is intact, the crew is aboard." },
            ["ending.summary.2"] = new[] { "Экипаж ушёл на капсулах, капитан — в командном отсеке.", "The crew left in the pods, the captain in the command section." },
            ["ending.summary.3"] = new[] { "Экипаж ушёл на капсулах. Капитан остался на корабле.", "The crew left in the pods. The captain stayed with the ship." },
            ["ending.summary.4"] = new[] { "Капитан ушёл в командном отсеке. Экипаж остался на корабле.", "The captain left in the command section. The crew stayed aboard." },
            ["ending.summary.5"] = new[] { "Корабль погиб вместе со всем экипажем.", "The ship was lost with everyone aboard." },
            ["hud.safe"] = new[] { "СТОП", "SAFE" },
            ["hud.powerOffline"] = new[] { "НЕТ ПИТАНИЯ", "POWER OFFLINE" },
            ["hud.standby"] = new[] { "СИСТЕМА В ОЖИДАНИИ", "SYSTEM STANDBY" },
            ["hud.cancelled"] = new[] { "ОТСЧЁТ ОСТАНОВЛЕН", "SEQUENCE STOPPED" },
            ["hud.selfDestruct"] = new[] { "САМОУНИЧТОЖЕНИЕ", "SELF DESTRUCT" },
            ["hud.task"] = new[] { "ЗАДАНИЕ", "TASK" },
            ["hud.alerts"] = new[] { "СИСТЕМЫ НЕ В НОРМЕ", "SYSTEMS NOT NORMAL" },
            ["hud.abortReady"] = new[] { "Нажмите R на пульте 3 — отмените самоуничтожение", "Press R on panel 3 to abort the self-destruct" },
            ["hud.reorder"] = new[] { "Почините пульт {0}: расставьте модули по гнёздам", "Repair panel {0}: put the modules in their sockets" },
            ["hud.cancelWithin"] = new[] { "ОТМЕНИТЕ ЗА", "CANCEL IN" },
            ["hud.cargoLost"] = new[] { "ГРУЗ ПОТЕРЯН", "CARGO LOST" },
            ["hud.crewGone"] = new[] { "ЭКИПАЖ В КАПСУЛАХ", "CREW IN THE PODS" },
            ["hud.noFaultsAbort"] = new[] { "ВСЕ СИСТЕМЫ В НОРМЕ / ПУЛЬТ 3: НАЖМИТЕ R", "ALL SYSTEMS NORMAL / PANEL 3: PRESS R" },
            ["hud.noFaultsReorder"] = new[] { "ВСЕ СИСТЕМЫ В НОРМЕ / ПУЛЬТ {0}: РАССТАВЬТЕ МОДУЛИ", "ALL SYSTEMS NORMAL / PANEL {0}: REORDER MODULES" },
            ["guide.panel"] = new[] { "ПУЛЬТ {0}", "PANEL {0}" },
            ["result.ending"] = new[] { "КОНЦОВКА {0} ИЗ 5", "ENDING {0} OF 5" },
            ["result.cargoLost"] = new[] { "Груз: ПОТЕРЯН", "Cargo: LOST" },
            ["result.cargoSecured"] = new[] { "Груз: НА МЕСТЕ", "Cargo: SAFE" },
            ["result.restart"] = new[] { "ЗАНОВО", "RESTART" },
            ["reason.cancelled"] = new[] { "Самоуничтожение отменено", "Self-destruct aborted" },
            ["reason.selfDestruct"] = new[] { "Сработало самоуничтожение", "The self-destruct went off" },
            ["reason.Ventilation"] = new[] { "Закончился кислород", "The oxygen ran out" },
            ["reason.Cooling"] = new[] { "Реактор перегрелся и взорвался", "The reactor overheated and exploded" },
            ["reason.detach"] = new[] { "Командный отсек отстыковался", "The command section detached" },
            ["reason.shipLost"] = new[] { "Корабль потерян", "The ship was lost" },
            ["notify.selfDestructStarted"] = new[] { "ЗАПУЩЕН ОБРАТНЫЙ ОТСЧЁТ САМОУНИЧТОЖЕНИЯ", "SELF DESTRUCT COUNTDOWN STARTED" },
            ["notify.abortInterlock"] = new[] { "Отмена заблокирована — сначала почините все три пульта.", "Abort locked — repair all three panels first." },
            ["notify.abortLocked"] = new[] { "Отмена заблокирована. Расставьте модули на всех пультах и нажмите R на пульте 3.", "Abort locked. Rearrange all command panels, then press R on panel 3." },
            ["notify.noAccess"] = new[] { "Нет доступа — сначала почините предыдущий пульт.", "No access — repair the previous panel first." },
            ["notify.correctSlot"] = new[] { " / ВЕРНОЕ ГНЕЗДО", " / CORRECT SLOT" },
            ["notify.wrongSlot"] = new[] { " / НЕВЕРНОЕ ГНЕЗДО", " / WRONG SLOT" },
            ["notify.diagnostic"] = new[] { "ДИАГНОСТИКА — МОДУЛЬ {0}: {1}", "DIAGNOSTIC PULSE - MODULE {0}: {1}" },
            ["notify.panelRepaired"] = new[] { "Пульт {0} починен — пульт {1} доступен.", "Panel {0} repaired — panel {1} is online." },
            ["notify.allPanels"] = new[] { "Все пульты починены — нажмите R на пульте 3!", "All panels repaired — press R on panel 3!" },
            ["notify.moduleRemoved"] = new[] { "ГНЕЗДО {0} / МОДУЛЬ ИЗВЛЕЧЁН", "SOCKET {0} / MODULE REMOVED" },
            ["notify.crewLeft"] = new[] { "Экипаж уплыл на спасательных капсулах.", "The crew left in the escape pods." },
            ["notify.cargoLost"] = new[] { "Груз сброшен — его уже не вернуть.", "The cargo is gone — it can't be recovered." },
            ["notify.minute"] = new[] { "ДО САМОУНИЧТОЖЕНИЯ ОСТАЛАСЬ МИНУТА!", "ONE MINUTE TO SELF DESTRUCT!" },
            ["cut.pods"] = new[] { "Капсулы отходят от корабля. Экипаж уплывает без капитана.", "The pods pull away. The crew leaves without the captain." },
            ["cut.cargo"] = new[] { "Замки раскрылись — груз уходит в глубину.", "The clamps open — the cargo sinks into the deep." },
            ["cut.detachAlone"] = new[] { "Командный отсек отстыковывается. Экипаж остаётся на корабле.", "The command section detaches. The crew stays aboard." },
            ["cut.detachLast"] = new[] { "Экипаж уже в капсулах. Командный отсек отходит последним.", "The crew is already in the pods. The command section leaves last." },
            ["cut.explodeCrew"] = new[] { "Корабль взрывается вместе с экипажем.", "The ship explodes with the crew aboard." },
            ["cut.explodeEmpty"] = new[] { "Опустевший корабль взрывается.", "The empty ship explodes." },
            ["cut.explodeCaptain"] = new[] { "Корабль взрывается вместе с капитаном.", "The ship explodes with the captain aboard." },
            ["cut.explodeAll"] = new[] { "Корабль взрывается вместе со всеми.", "The ship explodes with everyone aboard." },
            ["cut.saved"] = new[] { "Самоуничтожение отменено. Корабль цел.", "Self-destruct aborted. The ship is intact." },
            ["cut.skip"] = new[] { "ПРОБЕЛ — быстрее", "SPACE — faster" },
            ["intro.captain1"] = new[] { "Ты опять случайно включил сирену? Выключи немедленно!", "Did you set off the siren by accident again? Turn it off right now!" },
            ["intro.intern1"] = new[] { "Капитан, я не включал её.", "Captain, I didn't turn it on." },
            ["intro.intern2"] = new[] { "Я достал модули из панелей управления, почистил их, поставил на место — а теперь воет сирена.", "I took the modules out of the control panels, cleaned them, put them back — and now the siren's going off." },
            ["intro.captain2"] = new[] { "Какие панели? Ты же не трогал панель 3?", "What panels? You didn't touch panel 3, did you?" },
            ["intro.intern3"] = new[] { "Панель не трогал. Только модули под ней.", "I didn't touch the panel. Only the modules under it." },
            ["intro.intern4"] = new[] { "И ещё: мы вошли в зону аномалий, пришлось включить гравитационную систему.", "Also, we entered an anomaly zone, so I had to switch on the gravity system." },
            ["intro.panel3"] = new[] { "ЗАПУЩЕНА СИСТЕМА САМОУНИЧТОЖЕНИЯ\nОБРАТНЫЙ ОТСЧЁТ: {0}", "SELF DESTRUCT SYSTEM ENGAGED\nCOUNTDOWN: {0}" },
            ["intro.captain3"] = new[] { "Попробую выключить её……", "Let me try to turn it off……" },
            ["intro.captain4"] = new[] { "Почему не получается?…", "Why isn't it working?…" },
            ["intro.captain5"] = new[] { "Вторая панель тоже не работает? И первая?", "The second panel doesn't work either? And the first?" },
            ["intro.captain6"] = new[] { "Придётся починить их по порядку, с 1 по 3, чтобы понять, как именно перепутаны блоки.", "I'll have to repair them in order, 1 to 3, to work out how the blocks got mixed up." },
            ["prompt.panel"] = new[] { "E  ПУЛЬТ {0}{1}", "E  PANEL {0}{1}" },
            ["prompt.panelRepaired"] = new[] { " / ПОЧИНЕН", " / REPAIRED" },
            ["prompt.panelModules"] = new[] { " / КОМАНДНЫЕ МОДУЛИ", " / COMMAND MODULES" },
            ["prompt.panelNoAccess"] = new[] { " / НЕТ ДОСТУПА", " / NO ACCESS" },
            ["prompt.cargoLost"] = new[] { " / ГРУЗ ПОТЕРЯН", " / CARGO LOST" },
            ["prompt.crewGone"] = new[] { " / КАПСУЛЫ УШЛИ", " / PODS LAUNCHED" },
            ["prompt.systemOk"] = new[] { " / В НОРМЕ", " / NORMAL" },
            ["prompt.doorOpen"] = new[] { "ДВЕРЬ ОТКРЫТА", "DOOR OPEN" },
            ["prompt.doorClosed"] = new[] { "ДВЕРЬ ЗАКРЫТА", "DOOR CLOSED" },
            ["world.panel"] = new[] { "ПУЛЬТ {0}", "PANEL {0}" },
            ["world.offline"] = new[] { "НЕТ ДОСТУПА", "LOCKED" },
            ["world.repaired"] = new[] { "ПОЧИНЕН", "REPAIRED" },
            ["world.modules"] = new[] { "МОДУЛИ", "MODULES" },
            ["world.ok"] = new[] { "НОРМА", "NORMAL" },
            ["panel.title"] = new[] { "КОМАНДНЫЙ ПУЛЬТ  /  {0}", "COMMAND RACK  /  {0}" },
            ["panel.abortReady"] = new[] { "БЛОКИРОВКА СНЯТА  /  R — ОТМЕНИТЬ САМОУНИЧТОЖЕНИЕ", "INTERLOCK RELEASED  /  R — ABORT SELF DESTRUCT" },
            ["panel.verified"] = new[] { "ПОДКЛЮЧЕНИЯ ПРОВЕРЕНЫ  /  СЛЕДУЮЩИЙ ПУЛЬТ ДОСТУПЕН", "CONNECTIONS VERIFIED  /  NEXT RACK ONLINE" },
            ["panel.match"] = new[] { "РАССТАВЬТЕ КАРТРИДЖИ ПО ГНЁЗДАМ", "MATCH CARTRIDGES TO THEIR SOCKETS" },
            ["panel.diagnostics"] = new[] { "ДИАГНОСТИКА  /  {0}", "DIAGNOSTICS  /  {0}" },
            ["module.number"] = new[] { "КМ / {0}", "CM / {0}" },
            ["module.unidentified"] = new[] { "НЕ ОПОЗНАН", "UNIDENTIFIED" },
            ["module.connected"] = new[] { "ПОДКЛЮЧЁН", "CONNECTED" },
            ["module.mismatch"] = new[] { "НЕ НА МЕСТЕ", "MISMATCH" },
            ["module.notTested"] = new[] { "НЕ ПРОВЕРЕН", "NOT TESTED" },
            ["module.secured"] = new[] { "ЗАФИКСИРОВАН", "SECURED" },
            ["mg.escClose"] = new[] { "ESC — ЗАКРЫТЬ", "ESC TO CLOSE" },
            ["mg.failure"] = new[] { "    |    ОШИБКА: -{0}с", "    |    FAILURE: -{0}s" },
            ["mg.error"] = new[] { "ОШИБКА / -{0}с / ПОВТОР", "ERROR / -{0}s / RETRYING" },
            ["mg.tryAgain"] = new[] { "ЕЩЁ РАЗ / ОШИБКА: -{0}с", "TRY AGAIN / FAILURE: -{0}s" },
            ["mg.start"] = new[] { "НАЧАТЬ", "START" },
            ["mg.startHint"] = new[] { "ENTER / ПРОБЕЛ", "ENTER / SPACE" },
            ["detach.instruction"] = new[] { "Кликайте по плиткам или W A S D / Расставьте 1–8 по порядку, чтобы вернуть замки.", "Click tiles or W A S D / Order 1–8 to re-engage the locks." },
            ["detach.status"] = new[] { "ХОДЫ {0}", "MOVES {0}" },
            ["accel.wait"] = new[] { "{0} / ЖДИТЕ", "{0} / WAIT" },
            ["accel.active"] = new[] { "{0} / АКТИВЕН", "{0} / ACTIVE" },
            ["accel.locked"] = new[] { "{0} / ЗАФИКСИРОВАН", "{0} / LOCKED" },
            ["accel.status"] = new[] { "{0} / 4 ДВИГАТЕЛЕЙ ЗАФИКСИРОВАНО", "{0} / 4 ENGINES LOCKED" },
            ["cargo.instruction"] = new[] { "Замки удержат ровно заданную массу. Выберите контейнеры и закрепите их.", "The clamps hold an exact mass. Pick the containers and lock them." },
            ["cargo.target"] = new[] { "НА ЗАМКИ: РОВНО {0} Т", "CLAMP LOAD: EXACTLY {0} T" },
            ["cargo.confirm"] = new[] { "ЗАКРЕПИТЬ / ENTER", "LOCK / ENTER" },
            ["cargo.unit"] = new[] { " Т", " T" },
            ["cargo.selected"] = new[] { "\nВЫБРАН", "\nSELECTED" },
            ["power.instruction"] = new[] { "Q W E R / Переключайте каналы. Держите нагрузку в зелёной зоне {0} с.", "Q W E R / Toggle channels. Keep load in green for {0}s." },
            ["power.brownout"] = new[] { "ПРОСАДКА", "BROWNOUT" },
            ["power.overload"] = new[] { "ПЕРЕГРУЗКА", "OVERLOAD" },
            ["power.on"] = new[] { "ВКЛ", "ON" },
            ["power.off"] = new[] { "ВЫКЛ", "OFF" },
            ["power.status"] = new[] { "НАГРУЗКА {0} / СТАБИЛЬНО {1} / {2}с", "LOAD {0} / STABLE {1} / {2}s" },
            ["pods.instruction"] = new[] { "ПРОБЕЛ / Блокируйте {0} капсулы, когда стрелка в зелёном секторе.", "SPACE / Lock {0} pods while the needle is in the green sector." },
            ["pods.status"] = new[] { "{0} / {1} КАПСУЛ ЗАБЛОКИРОВАНО / ПРОБЕЛ", "{0} / {1} PODS LOCKED / SPACE" },
            ["fire.instruction"] = new[] { "Перекрывайте форсунки: жмите клавишу мигающей ячейки. Перекройте {0} / не залейте {1} предохранителя.", "Shut the nozzles: press the key of the flashing cell. Shut {0} / don't flood {1} fuses." },
            ["fire.intact"] = new[] { "СУХОЙ", "DRY" },
            ["fire.fire"] = new[] { "\nПЕНА", "\nFOAM" },
            ["fire.burnt"] = new[] { "\nЗАЛИТО", "\nFLOODED" },
            ["fire.fuseBurnt"] = new[] { "ЗАЛИТ", "FLOODED" },
            ["fire.status"] = new[] { "{0} / {1} ПЕРЕКРЫТО   |   {2} / {3} ПРЕДОХРАНИТЕЛЕЙ ЗАЛИТО", "{0} / {1} SHUT   |   {2} / {3} FUSES FLOODED" },
            ["gravity.instruction"] = new[] { "W A S D / Держите шар в зелёной зоне — она движется, а поле толкает шар.", "W A S D / Keep the ball in the green zone — it moves and the field pushes the ball." },
            ["gravity.hold"] = new[] { "ДЕРЖИТЕ В ЗОНЕ / {0}с", "HOLD IN THE ZONE / {0}s" },
            ["gravity.stable"] = new[] { "СТАБИЛЬНО {0} / {1}с", "STABLE {0} / {1}s" },
            ["doors.start"] = new[] { "СТАРТ", "START" },
            ["doors.exit"] = new[] { "ВЫХОД", "EXIT" },
            ["doors.status"] = new[] { "СТАРТ > ВЫХОД / {0} ХОДОВ", "START > EXIT / {0} MOVES" },
            ["cooling.sorted"] = new[] { "{0} / {1} РАССОРТИРОВАНО", "{0} / {1} SORTED" },
            ["cooling.hot"] = new[] { "ГОРЯЧ.", "HOT" },
            ["cooling.cold"] = new[] { "ХОЛОД.", "COLD" },
            ["vent.rotations"] = new[] { "ПОВОРОТЫ {0} / {1}", "ROTATIONS {0} / {1}" },
            ["vent.rotate"] = new[] { "ВРАЩАЙТЕ ТРУБЫ / ВХОД > ВЫХОД", "ROTATE PIPES / AIR IN > AIR OUT" },
            ["vent.restored"] = new[] { "ПОТОК ВОССТАНОВЛЕН", "AIRFLOW RESTORED" }
        };

        /// <summary>
        /// English replacements for a few Statics keys, applied by Static in English mode only.
        /// Each key here must also exist in Statics, because Static returns null before looking
        /// here otherwise; all three do. Two values equal the English of Table entries (TASK is
        /// hud.task, SYSTEMS NOT NORMAL is hud.alerts), so the same label reads the same whether it
        /// comes from Static or from T.
        /// </summary>
        private static readonly Dictionary<string, string> EnglishOverrides = new Dictionary<string, string>
        {
            ["MODULAR CONTROL ASSEMBLY"] = "PRESS A KEY TO RUN ITS MODULE",
            ["COMMAND CONNECTIONS"] = "TASK",
            ["ACTIVE FAULTS"] = "SYSTEMS NOT NORMAL"
        };

        /// <summary>
        /// Maps an English label to Russian text, keyed by the exact trimmed string callers pass to
        /// Static. Several values repeat Table entries: HOT and COLD match cooling.hot and
        /// cooling.cold, INTACT matches fire.intact, and the 1–8 puzzle line matches
        /// detach.instruction. Editing one without the other makes the two lookup paths disagree. A
        /// value need not be a word-for-word match of its key: JETTISON / ENTER maps to the Russian
        /// of cargo.confirm.
        /// </summary>
        private static readonly Dictionary<string, string> Statics = new Dictionary<string, string>
        {
            ["INTACT"] = "СУХОЙ",
            ["REPAIR"] = "РЕМОНТ",
            ["W A S D / Keep the sphere inside the green center."] = "W A S D / Держите шар в зелёной зоне.",
            ["W A S D / Guide the pulse to EXIT. Avoid red cells."] = "W A S D / Доведите импульс до ВЫХОДА. Избегайте красных клеток.",
            ["UNIDENTIFIED"] = "НЕ ОПОЗНАН",
            ["Select containers with the required total mass."] = "Замки удержат ровно заданную массу. Выберите контейнеры и закрепите их.",
            ["SYSTEM STANDBY"] = "СИСТЕМА В ОЖИДАНИИ",
            ["SHIP SAVED"] = "КОРАБЛЬ СПАСЁН",
            ["SHIP"] = "КОРАБЛЬ",
            ["SECTION DETACH / LOCK RELEASE"] = "ОТСТЫКОВКА / СНЯТИЕ ЗАМКОВ",
            ["SCAN"] = "СКАН",
            ["RESTORE"] = "ВОССТАНОВИТЬ",
            ["RESTART"] = "ЗАНОВО",
            ["RACK 01 / REORDER MODULES"] = "ПУЛЬТ 01 / РАССТАВЬТЕ МОДУЛИ",
            ["Q W E R / Hit each signal inside the green line."] = "Q W E R / Ловите каждый сигнал на зелёной линии.",
            ["PANEL"] = "ПУЛЬТ",
            ["NOT TESTED"] = "НЕ ПРОВЕРЕН",
            ["MODULAR CONTROL ASSEMBLY"] = "ПРИ НАЖАТИИ КЛАВИШИ ЗАПУСКАЕТСЯ СООТВЕТСТВУЮЩИЙ МОДУЛЬ",
            ["MATCH CARTRIDGES TO THEIR SOCKETS"] = "РАССТАВЬТЕ КАРТРИДЖИ ПО ГНЁЗДАМ",
            ["MAINTENANCE / REPAIR MODULES"] = "ТЕХОТСЕК / РЕМОНТНЫЕ МОДУЛИ",
            ["LOW                  NORMAL                  OVERLOAD"] = "НИЗКО                  НОРМА                  ПЕРЕГРУЗ",
            ["LIGHTS"] = "ОСВЕЩЕНИЕ",
            ["JETTISON / ENTER"] = "ЗАКРЕПИТЬ / ENTER",
            ["HOT"] = "ГОРЯЧ.",
            ["COLD"] = "ХОЛОД.",
            ["ESCAPE PODS / PREPARING"] = "КАПСУЛЫ / ПОДГОТОВКА",
            ["Click pipes to rotate / Connect AIR IN to AIR OUT."] = "Кликайте по трубам, чтобы вращать / Соедините ВХОД и ВЫХОД воздуха.",
            ["COMMAND CONNECTIONS"] = "ЗАДАНИЕ",
            ["CARGO JETTISON / STAND CLEAR"] = "СБРОС ГРУЗА / НЕ ПОДХОДИТЬ",
            ["CARGO BAY"] = "ГРУЗОВОЙ ОТСЕК",
            ["BAY / 01"] = "ОТСЕК / 01",
            ["BAY / 02"] = "ОТСЕК / 02",
            ["BAY / 03"] = "ОТСЕК / 03",
            ["BAY / 04"] = "ОТСЕК / 04",
            ["AIR IN >"] = "ВХОД >",
            ["> AIR OUT"] = "> ВЫХОД",
            ["ACTIVE FAULTS"] = "СИСТЕМЫ НЕ В НОРМЕ",
            ["A < HOT / emergency dump     |     COLD > D / reactor"] = "A < ГОРЯЧЕЕ / аварийный сброс     |     ХОЛОДНОЕ > D / реактор",
            ["A < HOT"] = "A < ГОРЯЧ.",
            ["COLD > D"] = "ХОЛОД. > D",
            ["03 / ESCAPE PODS"] = "03 / КАПСУЛЫ",
            ["02 / LIFE SUPPORT"] = "02 / ЖИЗНЕОБЕСПЕЧЕНИЕ",
            ["01 / ENGINEERING"] = "01 / ИНЖЕНЕРНЫЙ",
            ["Lock engines in order: Q, W, E, R / inside green zones."] = "Фиксируйте двигатели по порядку: Q, W, E, R / в зелёных зонах.",
            ["ACTIVE FAULTS / TIMERS"] = "СИСТЕМЫ НЕ В НОРМЕ / ТАЙМЕРЫ",
            ["ESC\nCLOSE"] = "ESC\nВЫХОД",
            ["Click tiles or W A S D / Order 1–8 to re-engage the locks."] = "Кликайте по плиткам или W A S D / Расставьте 1–8 по порядку, чтобы вернуть замки.",
            ["CONTROL\nSOCKET"] = "ГНЕЗДО\nУПРАВЛЕНИЯ",
            ["A < HOT\nEMERGENCY DUMP"] = "A < ГОРЯЧЕЕ\nАВАРИЙНЫЙ СБРОС",
            ["COLD > D\nBACK TO REACTOR"] = "ХОЛОДНОЕ > D\nОБРАТНО В РЕАКТОР"
        };
    }
}
