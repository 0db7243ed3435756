using UnityEngine;
using UnityEngine.UI;

namespace CosmicIntern.Example
{
    /// <summary>
    /// The eleven repair minigame templates, one per fault system. Each fills the runner's content
    /// rect (880 x 760, centred on screen point (800, 490)); its children are anchored at that
    /// centre. Instruction and status texts sit where MinigamePresentation places them
    /// (y +297 and -283); the game itself stays within y -225..+225.
    /// </summary>
    public static class MinigameTemplates
    {
        static readonly Color Neutral = new Color(0.16f, 0.25f, 0.34f);
        static readonly Color Good = new Color(0.2f, 0.85f, 0.55f);
        static readonly Color Bad = new Color(1f, 0.3f, 0.22f);
        static readonly Color Dark = new Color(0.03f, 0.12f, 0.07f);
        static readonly Color Paper = new Color(0.96f, 0.98f, 0.91f);

        public static MinigameBinding[] Build(Transform holder)
        {
            return new[]
            {
                Bind(SystemId.Lights, Lighting(holder)),
                Bind(SystemId.Gravity, Gravity(holder)),
                Bind(SystemId.MainDoors, MainDoors(holder)),
                Bind(SystemId.FireSuppression, FireSuppression(holder)),
                Bind(SystemId.Power, Electricity(holder)),
                Bind(SystemId.Ventilation, Ventilation(holder)),
                Bind(SystemId.Cooling, Cooling(holder)),
                Bind(SystemId.Acceleration, Acceleration(holder)),
                Bind(SystemId.EscapePods, EscapePods(holder)),
                Bind(SystemId.MainSectionDetach, SectionDetach(holder)),
                Bind(SystemId.CargoJettison, CargoJettison(holder)),
            };
        }

        static MinigameBinding Bind(SystemId system, ShipMinigame prefab) =>
            new MinigameBinding { system = system, prefab = prefab };

        /// <summary>The template root (filling the content rect) with its instruction and status texts.</summary>
        static T Root<T>(Transform holder, string name, string instruction) where T : ShipMinigame
        {
            var rect = UiKit.Stretch(name, holder);
            var game = rect.gameObject.AddComponent<T>();
            game.instruction = UiKit.Txt("Instruction", rect, new Vector2(0f, 297f), new Vector2(810f, 128f), instruction, 36, Paper);
            game.status = UiKit.Txt("Status", rect, new Vector2(0f, -283f), new Vector2(810f, 100f), "", 34, Paper);
            return game;
        }

        static Text ChildText(Transform parent, Vector2 size, string text, int fontSize)
        {
            return UiKit.Filling(UiKit.Txt("Label", parent, Vector2.zero, size, text, fontSize, Paper));
        }

        // Lights: four lanes (Q W E R) in a 440 x 320 track centred at screen (800, 460),
        // lanes at screen x 635, 745, 855, 965; signals fall to the hit line at screen y 340.
        static ShipMinigame Lighting(Transform holder)
        {
            var game = Root<LightingMinigame>(holder, "Lighting Minigame", "Q W E R / Hit each signal inside the green line.");
            var track = UiKit.Img("Track", game.transform, new Vector2(0f, -30f), new Vector2(440f, 320f), Dark);
            var bottom = new Vector2(0.5f, 0f);
            game.hitZone = UiKit.Img("Hit zone", track.transform, new Vector2(0f, game.hitY), new Vector2(440f, game.hitWindow), new Color(0.2f, 0.85f, 0.55f, 0.45f), false, bottom).rectTransform;
            game.lanes = new RectTransform[4];
            for (int i = 0; i < 4; i++)
                game.lanes[i] = UiKit.Img("Lane " + "QWER"[i], track.transform, new Vector2(-165f + 110f * i, 0f), new Vector2(90f, 320f), new Color(0.1f, 0.25f, 0.2f, 0.5f), false, bottom, bottom).rectTransform;
            var signal = UiKit.Img("Signal", track.transform, new Vector2(0f, game.spawnY), new Vector2(70f, 22f), new Color(0.5f, 1f, 0.95f), false, bottom);
            signal.gameObject.SetActive(false);
            game.signalPrefab = signal;
            return game;
        }

        // Gravity: a 320 x 320 field centred at screen (800, 480); steered with W A S D.
        static ShipMinigame Gravity(Transform holder)
        {
            var game = Root<GravityMinigame>(holder, "Gravity Minigame", "W A S D / Keep the sphere inside the green center.");
            game.stableSeconds = 3f;   // as the rules book's Gravity page says
            var field = UiKit.Img("Field", game.transform, new Vector2(0f, -10f), Vector2.one * game.fieldSize, Dark);
            game.boundary = field.rectTransform;
            game.safeZone = UiKit.Img("Safe zone", field.transform, Vector2.zero, Vector2.one * game.safeRadius * 2f, new Color(0.2f, 0.85f, 0.55f, 0.5f)).rectTransform;
            game.ball = UiKit.Img("Ball", field.transform, game.startPosition, Vector2.one * game.ballRadius * 2f, Color.white).rectTransform;
            return game;
        }

        // Main doors: 5 x 5 cells (78 x 78, 86 apart) centred at screen (800, 485); cell
        // i = y * 5 + x has its centre at (800 + (x - 2) * 86, 485 + (2 - y) * 86).
        static ShipMinigame MainDoors(Transform holder)
        {
            var game = Root<MainDoorMinigame>(holder, "Main Door Minigame", "W A S D / Guide the pulse to EXIT. Avoid red cells.");
            var grid = UiKit.Rect("Grid", game.transform, new Vector2(0f, -5f), new Vector2(430f, 430f));
            game.cells = new Image[25];
            for (int i = 0; i < 25; i++)
            {
                int x = i % 5, y = i / 5;
                var cell = UiKit.Img("Cell " + i, grid, new Vector2((x - 2) * 86f, (2 - y) * 86f), new Vector2(78f, 78f), Neutral);
                ChildText(cell.transform, new Vector2(78f, 78f), "", 20);
                game.cells[i] = cell;
            }
            // Drawn over the cells; MainDoorMinigame moves it to the current cell's position.
            game.pulse = UiKit.Img("Pulse", grid, game.cells[20].rectTransform.anchoredPosition, new Vector2(34f, 34f), new Color(1f, 1f, 1f, 0.9f)).rectTransform;
            return game;
        }

        // Fire suppression: 3 x 3 cells (112 x 112, 124 apart) centred at screen (710, 485), keys
        // Q W E / A S D / Z X C; three fuses at screen (1070, 600 / 490 / 380).
        static ShipMinigame FireSuppression(Transform holder)
        {
            var game = Root<FireSuppressionMinigame>(holder, "Fire Suppression Minigame", "");
            var grid = UiKit.Rect("Grid", game.transform, new Vector2(-90f, -5f), new Vector2(372f, 372f));
            string[] keys = { "Q", "W", "E", "A", "S", "D", "Z", "X", "C" };
            game.cells = new Image[9];
            game.cellLabels = new Text[9];
            for (int i = 0; i < 9; i++)
            {
                var cell = UiKit.Img("Cell " + keys[i], grid, new Vector2((i % 3 - 1) * 124f, (1 - i / 3) * 124f), new Vector2(112f, 112f), Neutral);
                game.cells[i] = cell;
                game.cellLabels[i] = ChildText(cell.transform, new Vector2(112f, 112f), keys[i], 28);
            }
            game.fuses = new Image[3];
            for (int i = 0; i < 3; i++)
            {
                var fuse = UiKit.Img("Fuse " + (i + 1), game.transform, new Vector2(270f, 110f - 110f * i), new Vector2(200f, 84f), Good);
                ChildText(fuse.transform, new Vector2(200f, 84f), "INTACT", 24);
                game.fuses[i] = fuse;
            }
            return game;
        }

        // Power: a 640-wide scale at screen y 620 and four channel toggles (Q W E R), 170 x 120,
        // centred at screen (515 / 705 / 895 / 1085, 410).
        static ShipMinigame Electricity(Transform holder)
        {
            var game = Root<ElectricityMinigame>(holder, "Electricity Minigame", "");
            UiKit.Txt("Scale label", game.transform, new Vector2(0f, 185f), new Vector2(700f, 40f), "LOW                  NORMAL                  OVERLOAD", 16, Paper);
            var scale = UiKit.Img("Scale", game.transform, new Vector2(0f, 130f), new Vector2(game.scaleWidth, 36f), Dark);
            game.lowZone = UiKit.Img("Brownout zone", scale.transform, Vector2.zero, new Vector2(64f, 36f), new Color(1f, 0.3f, 0.22f, 0.7f)).rectTransform;
            game.normalZone = UiKit.Img("Normal zone", scale.transform, Vector2.zero, new Vector2(64f, 36f), new Color(0.2f, 0.85f, 0.55f, 0.7f)).rectTransform;
            game.highZone = UiKit.Img("Overload zone", scale.transform, Vector2.zero, new Vector2(64f, 36f), new Color(1f, 0.3f, 0.22f, 0.7f)).rectTransform;
            game.indicator = UiKit.Img("Indicator", scale.transform, Vector2.zero, new Vector2(8f, 64f), Color.white).rectTransform;
            game.channels = new Button[4];
            for (int i = 0; i < 4; i++)
                game.channels[i] = UiKit.Btn("Channel " + "QWER"[i], game.transform, new Vector2(-285f + 190f * i, -80f), new Vector2(170f, 120f), "", 24, Neutral, Paper);
            return game;
        }

        // Ventilation: 4 x 4 pipe buttons (72 x 72, 78 apart); cell i = row * 4 + column has its
        // centre at screen (683 + 78 column, 607 - 78 row).
        static ShipMinigame Ventilation(Transform holder)
        {
            var game = Root<VentilationMinigame>(holder, "Ventilation Minigame", "Click pipes to rotate / Connect AIR IN to AIR OUT.");
            UiKit.Img("Grid", game.transform, Vector2.zero, new Vector2(320f, 320f), Dark);
            game.cells = new Button[16];
            for (int i = 0; i < 16; i++)
            {
                int column = i % 4, row = i / 4;
                var image = UiKit.Img("Cell " + i, game.transform, new Vector2((column - 1.5f) * game.cellSpacing, (1.5f - row) * game.cellSpacing), new Vector2(72f, 72f), Neutral, true);
                var button = image.gameObject.AddComponent<Button>();
                button.targetGraphic = image;
                // "Pipe" with the up, right, down and left arms as its first four children.
                var pipe = UiKit.Rect("Pipe", image.transform, Vector2.zero, new Vector2(72f, 72f));
                UiKit.Img("Up", pipe, new Vector2(0f, 18f), new Vector2(12f, 36f), Color.cyan);
                UiKit.Img("Right", pipe, new Vector2(18f, 0f), new Vector2(36f, 12f), Color.cyan);
                UiKit.Img("Down", pipe, new Vector2(0f, -18f), new Vector2(12f, 36f), Color.cyan);
                UiKit.Img("Left", pipe, new Vector2(-18f, 0f), new Vector2(36f, 12f), Color.cyan);
                game.cells[i] = button;
            }
            var inlet = UiKit.Img("Air in", game.transform, new Vector2(-240f, 39f), new Vector2(110f, 44f), new Color(0.1f, 0.3f, 0.35f));
            ChildText(inlet.transform, new Vector2(110f, 44f), "AIR IN >", 20);
            game.inlet = inlet.rectTransform;
            var outlet = UiKit.Img("Air out", game.transform, new Vector2(240f, -39f), new Vector2(110f, 44f), new Color(0.1f, 0.3f, 0.35f));
            ChildText(outlet.transform, new Vector2(110f, 44f), "> AIR OUT", 20);
            game.outlet = outlet.rectTransform;
            return game;
        }

        // Cooling: elements run along a rail at screen x 800; A sends hot ones left, D cold ones right.
        static ShipMinigame Cooling(Transform holder)
        {
            var game = Root<ReactorCoolingMinigame>(holder, "Reactor Cooling Minigame", "A < HOT / emergency dump     |     COLD > D / reactor");
            game.hotDestination = UiKit.Txt("Hot destination", game.transform, new Vector2(-290f, 0f), new Vector2(220f, 110f), "A < HOT\nEMERGENCY DUMP", 22, game.hotColor);
            game.coldDestination = UiKit.Txt("Cold destination", game.transform, new Vector2(290f, 0f), new Vector2(220f, 110f), "COLD > D\nBACK TO REACTOR", 22, game.coldColor);
            UiKit.Img("Rail", game.transform, new Vector2(0f, -7f), new Vector2(150f, 320f), Dark);
            var element = UiKit.Img("Element", game.transform, new Vector2(0f, game.spawnY), new Vector2(140f, 64f), game.hotColor);
            game.element = element;
            game.hotIcon = UiKit.Img("Hot icon", element.transform, new Vector2(-56f, 0f), new Vector2(18f, 18f), Color.black).gameObject;
            game.coldIcon = UiKit.Img("Cold icon", element.transform, new Vector2(56f, 0f), new Vector2(18f, 18f), Color.black).gameObject;
            game.elementLabel = UiKit.Txt("Element label", element.transform, Vector2.zero, new Vector2(92f, 56f), "HOT", 22, Color.black);
            element.gameObject.SetActive(false);
            return game;
        }

        // Acceleration: four 60 x 280 tracks (Q W E R) at screen x 560 / 720 / 880 / 1040, from
        // y 340 to 620; engine labels below them at y 300.
        static ShipMinigame Acceleration(Transform holder)
        {
            var game = Root<AccelerationMinigame>(holder, "Acceleration Minigame", "Lock engines in order: Q, W, E, R / inside green zones.");
            var bottom = new Vector2(0.5f, 0f);
            game.indicators = new RectTransform[4];
            game.zones = new RectTransform[4];
            game.engineLabels = new Text[4];
            for (int i = 0; i < 4; i++)
            {
                float x = -240f + 160f * i;
                var track = UiKit.Img("Engine " + "QWER"[i], game.transform, new Vector2(x, -10f), new Vector2(60f, game.trackHeight), Dark);
                game.zones[i] = UiKit.Img("Zone", track.transform, new Vector2(0f, game.zoneCenters[i] * game.trackHeight), new Vector2(60f, game.zoneSizes[i] * game.trackHeight), new Color(0.2f, 0.85f, 0.55f, 0.6f), false, bottom).rectTransform;
                game.indicators[i] = UiKit.Img("Indicator", track.transform, Vector2.zero, new Vector2(84f, 10f), Color.white, false, bottom).rectTransform;
                game.engineLabels[i] = UiKit.Txt("Engine label " + "QWER"[i], game.transform, new Vector2(x, -190f), new Vector2(150f, 40f), "", 18, Paper);
            }
            return game;
        }

        // Escape pods: a 400 x 400 radar centred at screen (800, 475) with twelve ticks and a
        // needle; launched with Space.
        static ShipMinigame EscapePods(Transform holder)
        {
            var game = Root<EscapePodsMinigame>(holder, "Escape Pods Minigame", "");
            var radar = UiKit.Img("Radar", game.transform, new Vector2(0f, -15f), new Vector2(400f, 400f), Dark);
            game.radarTicks = new Image[12];
            for (int i = 0; i < 12; i++)
            {
                float angle = i * 30f;
                var position = new Vector2(Mathf.Sin(angle * Mathf.Deg2Rad), Mathf.Cos(angle * Mathf.Deg2Rad)) * 170f;
                var tick = UiKit.Img("Tick " + i, radar.transform, position, game.idleTickSize, game.idleColor);
                tick.rectTransform.localRotation = Quaternion.Euler(0f, 0f, -angle);
                game.radarTicks[i] = tick;
            }
            // Pivot at its foot, so it turns about the radar centre.
            game.launchLine = UiKit.Img("Launch line", radar.transform, Vector2.zero, new Vector2(6f, 160f), Color.white, false, null, new Vector2(0.5f, 0f)).rectTransform;
            return game;
        }

        // Section detach: eight 108 x 108 tiles on a 3 x 3 board; board cell c has its centre at
        // screen (800 + (c % 3 - 1) * 118, 480 + (1 - c / 3) * 118).
        static ShipMinigame SectionDetach(Transform holder)
        {
            var game = Root<SectionDetachMinigame>(holder, "Section Detach Minigame", "Click tiles or W A S D / Order 1–8 to re-engage the locks.");
            var board = UiKit.Img("Board", game.transform, new Vector2(0f, -10f), new Vector2(364f, 364f), Dark);
            game.tiles = new Button[8];
            for (int i = 0; i < 8; i++)
            {
                var position = new Vector2((i % 3 - 1) * game.cellSpacing, (1 - i / 3) * game.cellSpacing);
                game.tiles[i] = UiKit.Btn("Tile " + (i + 1), board.transform, position, new Vector2(108f, 108f), (i + 1).ToString(), 40, Neutral, Paper);
            }
            return game;
        }

        // Cargo jettison: five containers (136 x 120) at screen (500 / 650 / 800 / 950 / 1100, 520),
        // the target mass above them and the confirm button (360 x 80) at screen (800, 360).
        static ShipMinigame CargoJettison(Transform holder)
        {
            var game = Root<CargoJettisonMinigame>(holder, "Cargo Jettison Minigame", "Select containers with the required total mass.");
            game.targetLabel = UiKit.Txt("Target mass", game.transform, new Vector2(0f, 170f), new Vector2(700f, 44f), "", 26, Paper);
            game.containers = new Button[5];
            for (int i = 0; i < 5; i++)
                game.containers[i] = UiKit.Btn("Container " + (i + 1), game.transform, new Vector2(-300f + 150f * i, 30f), new Vector2(136f, 120f), "", 22, Neutral, Paper);
            game.confirm = UiKit.Btn("Confirm", game.transform, new Vector2(0f, -130f), new Vector2(360f, 80f), "JETTISON / ENTER", 26, new Color(0.35f, 0.2f, 0.1f), Paper);
            return game;
        }
    }
}
