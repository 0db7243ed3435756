// Builds the game's one scene (what Assets/Scenes/Ship.unity would hold) in C#: the world and the
// game logic objects with their serialized fields set. The HUD and the panel / minigame windows
// come from UiBuilder; this file wires the references between the two parts. Art and sound are
// blank placeholders (a 4 x 4 blank sprite, a silent one-second clip).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace CosmicIntern.Example
{
    /// <summary>
    /// Build is the single entry point: it creates each object with Node, SpriteAt and LightAt,
    /// fills the serialized fields by hand rather than looking anything up, and links the pieces in
    /// an order that matters. The layout must exist before ShipWalls reads it, the modules before
    /// their direction indicators are wired, and the camera before UiBuilder receives it. The only
    /// state kept between calls is the cached input-actions text.
    /// </summary>
    public static class SceneBuilder
    {
        public const string ScenePath = "Assets/Scenes/Ship.unity";

        // ShipLayout's default rooms (see ShipLayout.rooms): everything below is placed inside them.
        static readonly Vector2 HubRoom = new Vector2(-55f, 6.2f);
        static readonly Vector2 NorthRoom = new Vector2(-55f, 25f);
        static readonly Vector2 SouthRoom = new Vector2(-55f, -12.5f);
        static readonly Vector2 PortRoom = new Vector2(-74f, 6.3f);
        static readonly Vector2 CommandRoom = new Vector2(-36f, 6.4f);

        /// <summary>
        /// The captain spawns here in the command room; the camera starts at the same x and y, 10
        /// units back on z, so its first frame is already centred on the captain.
        /// </summary>
        static readonly Vector2 CaptainStart = new Vector2(-34f, 6.4f);
        /// <summary>The main doors sit across the passage at the command room's left edge.</summary>
        static readonly Vector2 DoorPosition = new Vector2(-44.5f, 6.6f);
        /// <summary>
        /// The barrier collider and the door art both use this height, so what is drawn matches
        /// what blocks. Centred at y 6.6, the span runs from 3.2 to 10.0, which covers the passage
        /// outline from y 4 to 9.2.
        /// </summary>
        const float DoorHeight = 6.8f;

        /// <summary>Every fault system in SystemId order (AbortSelfDestruct is a win trigger, not a fault).</summary>
        static readonly SystemId[] FaultSystems =
        {
            SystemId.Lights, SystemId.Gravity, SystemId.MainDoors, SystemId.FireSuppression,
            SystemId.Power, SystemId.Ventilation, SystemId.Cooling, SystemId.Acceleration,
            SystemId.EscapePods, SystemId.MainSectionDetach, SystemId.CargoJettison,
        };

        /// <summary>
        /// Where each repair module stands. The main doors' control is inside the command section
        /// next to the doors, so a captain locked in by them can reach it; the rest are spread over
        /// the ship's rooms (each line names its room).
        /// </summary>
        static Vector2 ModulePosition(SystemId id)
        {
            // Build only passes ids from FaultSystems, and every one of them has a case here, so
            // Build never reaches the default branch.
            switch (id)
            {
                case SystemId.Lights: return new Vector2(-36f, 11.5f);            // Command
                case SystemId.Gravity: return new Vector2(-31f, 3.5f);            // Command
                case SystemId.MainDoors: return new Vector2(-41.5f, 8.3f);        // Command, inside the doors
                case SystemId.FireSuppression: return new Vector2(-58.5f, -10f);  // South
                case SystemId.Power: return new Vector2(-78f, 3f);                // Port
                case SystemId.Ventilation: return new Vector2(-59f, 22f);         // North
                case SystemId.Cooling: return new Vector2(-51.5f, 9.5f);          // Hub (the reactor)
                case SystemId.Acceleration: return new Vector2(-70f, 3f);         // Port
                case SystemId.EscapePods: return new Vector2(-50.5f, 23.5f);      // North, the pod room
                // By the command passage, just outside the doors (above the way through): closed, they
                // hide it from a captain inside.
                case SystemId.MainSectionDetach: return new Vector2(-45.8f, 8.4f);
                case SystemId.CargoJettison: return new Vector2(-51.5f, -16.5f);  // South, above the crate
                default: return HubRoom;
            }
        }

        /// <summary>
        /// Holds the input-actions file text after its first read. It stays null until
        /// InputActionsJson is called.
        /// </summary>
        static string inputActionsJson;

        /// <summary>
        /// Builds the whole scene in one pass. It should be called once, because every object,
        /// light, clip and sprite is newly created on each call.
        /// </summary>
        public static void Build()
        {
            // ---------------------------------------------------------------- camera
            var cameraObject = new GameObject("Main Camera", typeof(Camera), typeof(AudioListener), typeof(CameraFollow));
            // Tagged MainCamera so that Unity's Camera.main lookup finds it.
            cameraObject.tag = "MainCamera";
            cameraObject.transform.position = new Vector3(CaptainStart.x, CaptainStart.y, -10f);
            var camera = cameraObject.GetComponent<Camera>();
            camera.orthographicSize = 8f;
            var follow = cameraObject.GetComponent<CameraFollow>();

            // ---------------------------------------------------------------- game logic
            var gameObject = new GameObject("Game");
            // All seven logic components share the one "Game" object, and each reference between
            // them is assigned explicitly in the lines below.
            var game = gameObject.AddComponent<GameManager>();
            var timer = gameObject.AddComponent<SelfDestructTimer>();
            var progress = gameObject.AddComponent<GameProgressController>();
            var systems = gameObject.AddComponent<ShipSystemsController>();
            var layout = gameObject.AddComponent<ShipLayout>();
            var audio = gameObject.AddComponent<GameAudio>();
            var intro = gameObject.AddComponent<IntroDialogue>();

            game.timer = timer;
            game.progress = progress;
            game.systems = systems;
            game.layout = layout;

            timer.game = game;
            // The self-destruct countdown is 300 seconds.
            timer.duration = 300f;

            systems.game = game;
            // Definitions follow FaultSystems order. Any argument Fault is not given keeps its
            // default: 0 emergency seconds, the Lose outcome and a 0 start window. So Lights gets
            // (0, Lose, 0), while Main doors gets (40, DetachMainSection, 0).
            systems.definitions = new[]
            {
                Fault(SystemId.Lights, "Lights"),
                Fault(SystemId.Gravity, "Gravity"),
                Fault(SystemId.MainDoors, "Main doors", emergency: 40f, outcome: ExpiryOutcome.DetachMainSection),
                Fault(SystemId.FireSuppression, "Fire suppression"),
                Fault(SystemId.Power, "Power"),
                Fault(SystemId.Ventilation, "Ventilation", emergency: 60f, outcome: ExpiryOutcome.Lose),
                Fault(SystemId.Cooling, "Cooling", emergency: 60f, outcome: ExpiryOutcome.Lose),
                Fault(SystemId.Acceleration, "Acceleration"),
                Fault(SystemId.EscapePods, "Escape pods", outcome: ExpiryOutcome.CrewEvacuates, window: 15f),
                Fault(SystemId.MainSectionDetach, "Section detach", outcome: ExpiryOutcome.DetachMainSection, window: 15f),
                Fault(SystemId.CargoJettison, "Cargo jettison", outcome: ExpiryOutcome.LoseCargo, window: 15f),
            };

            // Each clip is a separate silent clip with its own name, so the audio slots can be
            // told apart in the hierarchy.
            audio.music = Silent("Main theme");
            audio.siren = Silent("Siren");
            audio.footsteps = Silent("Footsteps");
            audio.minuteWarning = Silent("Final minute siren");
            audio.launch = Silent("Launch");
            audio.achievement = Silent("Achievement");

            // ---------------------------------------------------------------- ship art and exterior
            var shipArt = new GameObject("Ship Art").transform;
            // All deck sprites use sorting order 0. The command deck gets a slightly lighter grey
            // than the other decks.
            SpriteAt(shipArt, "Hub deck", HubRoom, new Vector2(12.6f, 12.6f), new Color(0.22f, 0.27f, 0.3f), 0);
            SpriteAt(shipArt, "North deck", NorthRoom, new Vector2(17f, 17f), new Color(0.22f, 0.27f, 0.3f), 0);
            SpriteAt(shipArt, "South deck", SouthRoom, new Vector2(17f, 17f), new Color(0.22f, 0.27f, 0.3f), 0);
            SpriteAt(shipArt, "Port deck", PortRoom, new Vector2(17f, 17f), new Color(0.22f, 0.27f, 0.3f), 0);
            SpriteAt(shipArt, "Command deck", CommandRoom, new Vector2(16f, 16f), new Color(0.24f, 0.29f, 0.33f), 0);
            SpriteAt(shipArt, "Command passage", new Vector2(-46f, 6.35f), new Vector2(6f, 2.4f), new Color(0.2f, 0.24f, 0.27f), 0);
            layout.shipArt = shipArt;

            var exterior = new GameObject("Ship Exterior").transform;
            // The crate node and its art share a position. The contents (order 51) draw above the
            // crate (order 50) and are handed to ShipVisualEffects later as cargoContents.
            var cargo = Node("Cargo Crate", exterior, new Vector2(-46.3f, -25.7f));
            SpriteAt(cargo.transform, "Crate", new Vector2(-46.3f, -25.7f), new Vector2(3f, 2.2f), new Color(0.55f, 0.42f, 0.25f), 50);
            var cargoContents = Node("Contents", cargo.transform, new Vector2(-46.3f, -25.5f));
            SpriteAt(cargoContents.transform, "Contents art", new Vector2(-46.3f, -25.5f), new Vector2(2.2f, 1.4f), new Color(0.9f, 0.8f, 0.4f), 51);
            layout.cargo = cargo.transform;

            var pods = new List<Transform>();
            // Three pods sit above the north room. layout.pods keeps the same order as this array.
            var podSpots = new[] { new Vector2(-54f, 34.2f), new Vector2(-52f, 34.6f), new Vector2(-50f, 34.2f) };
            for (int i = 0; i < podSpots.Length; i++)
            {
                var pod = Node("Escape Pod " + (i + 1), exterior, podSpots[i]);
                SpriteAt(pod.transform, "Pod art", podSpots[i], new Vector2(1.4f, 2f), new Color(0.85f, 0.88f, 0.9f), 50);
                pods.Add(pod.transform);
            }
            layout.pods = pods.ToArray();

            // ---------------------------------------------------------------- module art
            var catalog = new ModuleArtCatalog { name = "Module Art Catalog" };
            var entries = new List<ModuleArtCatalog.Entry>();
            foreach (var id in FaultSystems)
                entries.Add(new ModuleArtCatalog.Entry { system = id, sprite = Blank(), emission = Blank() });
            catalog.entries = entries.ToArray();

            // ---------------------------------------------------------------- control panels
            var panelRoot = new GameObject("Control Panels").transform;
            // Three panels with four slots each give twelve slots: all eleven fault systems, plus
            // AbortSelfDestruct on panel 3's R slot. That makes panel 3's module ids 9 to 12.
            var panels = new[]
            {
                Panel(panelRoot, 1, new Vector2(-31f, 9f), game,        // Command room
                    SystemId.Lights, SystemId.Gravity, SystemId.MainDoors, SystemId.FireSuppression),
                Panel(panelRoot, 2, new Vector2(-74f, 10f), game,       // Port room
                    SystemId.Power, SystemId.Ventilation, SystemId.Cooling, SystemId.Acceleration),
                Panel(panelRoot, 3, new Vector2(-58f, 25f), game,       // North room
                    SystemId.EscapePods, SystemId.MainSectionDetach, SystemId.CargoJettison, SystemId.AbortSelfDestruct),
            };
            progress.panels = panels;

            // ---------------------------------------------------------------- repair modules
            var moduleRoot = new GameObject("Repair Modules").transform;
            var modules = new List<RepairModule>();
            // Modules are created in FaultSystems order, so modules[0] is the Lights module, which
            // later receives the indicator template itself.
            foreach (var id in FaultSystems)
                modules.Add(Module(moduleRoot, id, ModulePosition(id), systems, catalog));

            // ---------------------------------------------------------------- main doors
            var doorObject = Node("Main Doors", null, DoorPosition);
            var door = doorObject.AddComponent<Door>();
            door.systems = systems;
            var barrierObject = Node("Barrier", doorObject.transform, DoorPosition);
            var barrier = barrierObject.AddComponent<BoxCollider2D>();
            // Spans the whole passage into the command section (its outline is x -44, y 4 to 9.2).
            barrier.size = new Vector2(0.6f, DoorHeight);
            door.barrier = barrier;
            door.visual = SpriteAt(doorObject.transform, "Door art", DoorPosition, new Vector2(0.6f, DoorHeight), Color.white, 60);
            // ShipWalls reads the layout's ring, rooms and main-section outline as they stand
            // here; nothing earlier in Build assigns them.
            ShipWalls(layout);

            // ---------------------------------------------------------------- captain
            var captainObject = Node("Captain", null, CaptainStart);
            var movement = captainObject.AddComponent<PlayerMovement>();
            // Ensure reuses a Rigidbody2D if adding PlayerMovement already brought one, so the
            // captain never carries two. A gravity scale of 0 keeps the top-down body from
            // falling.
            var captainBody = Ensure<Rigidbody2D>(captainObject);
            captainBody.gravityScale = 0f;
            var captainCollider = captainObject.AddComponent<CircleCollider2D>();
            captainCollider.radius = 0.35f;
            movement.game = game;
            // The action asset is parsed from the JSON file beside the program. File.ReadAllText
            // throws if that file is absent, which stops Build at this point.
            movement.inputActions = InputActionAsset.FromJson(InputActionsJson());
            movement.animator = captainObject.AddComponent<Animator>();
            var interactor = captainObject.AddComponent<PlayerInteractor>();
            interactor.game = game;
            captainObject.AddComponent<DepthSort>();
            Ensure<SortingGroup>(captainObject);
            // A single look is passed in, so the figure has one body (child 5) and its limbs share
            // that colour.
            Figure(captainObject.transform, "Visual", new[] { new Color(0.95f, 0.75f, 0.3f) });
            var playerLight = LightAt(captainObject.transform, "Player Light", CaptainStart, 3f, 1f, new Color(1f, 0.95f, 0.85f));
            // The player light starts switched off. ShipVisualEffects receives it as playerLight
            // further down.
            playerLight.enabled = false;
            follow.target = captainObject.transform;

            // ---------------------------------------------------------------- crew
            var crewRoot = new GameObject("Crew").transform;
            var waypointRoot = new GameObject("Crew Waypoints").transform;
            // Variant 0 is the intern, standing a few steps from the captain in the command room.
            var intern = Crew(crewRoot, waypointRoot, "Intern", 0, new Vector2(-36.5f, 4.6f), game, new[]
            {
                new Vector2(-39f, 6f), new Vector2(-37f, 3.2f), new Vector2(-34f, 3.2f),
                new Vector2(-33f, 8.2f), new Vector2(-37f, 9.5f),
            });
            Crew(crewRoot, waypointRoot, "Crew Hub", 1, new Vector2(-55f, 3.2f), game, new[]
            {
                new Vector2(-58f, 6.2f), new Vector2(-55f, 9.2f), new Vector2(-52f, 6.2f), new Vector2(-55f, 3.2f),
            });
            Crew(crewRoot, waypointRoot, "Crew Port", 2, new Vector2(-77f, 6.3f), game, new[]
            {
                new Vector2(-77f, 6.3f), new Vector2(-74f, 8f), new Vector2(-71f, 6.3f), new Vector2(-74f, 4.8f),
            });
            Crew(crewRoot, waypointRoot, "Crew South", 3, new Vector2(-55f, -9.5f), game, new[]
            {
                new Vector2(-58f, -13f), new Vector2(-55f, -9.5f), new Vector2(-52f, -12f), new Vector2(-55f, -15f),
            });
            intro.intern = intern;

            // ---------------------------------------------------------------- lighting and effects
            var lighting = new GameObject("Lighting").transform;
            // LightAt always creates a point light, so the radius of 0 here only matters until the
            // next line turns it into a global light.
            var globalLight = LightAt(lighting, "Global Light 2D", HubRoom, 0f, 1f, Color.white);
            globalLight.lightType = Light2D.LightType.Global;
            var cabinLights = new List<Light2D>();
            // One cabin light per room centre: radius 9, inner radius 1.8 (20%), intensity 0.48.
            // UnderwaterLighting receives these in this same order.
            foreach (var (name, center) in new[] { ("Hub", HubRoom), ("North", NorthRoom), ("South", SouthRoom), ("Port", PortRoom), ("Command", CommandRoom) })
                cabinLights.Add(LightAt(lighting, "Cabin Light " + name, center, 9f, 0.48f, new Color(0.5f, 0.8f, 1f)));

            var effectsObject = new GameObject("Ship Effects");
            var motion = effectsObject.AddComponent<ShipMotionEffects>();
            motion.systems = systems;
            motion.player = movement;
            motion.streakMaterial = new Material(Shader.Find("Sprites/Default")) { name = "Acceleration streaks" };

            var visuals = effectsObject.AddComponent<ShipVisualEffects>();
            visuals.systems = systems;
            visuals.globalLight = globalLight;
            visuals.playerLight = playerLight;
            visuals.lightsFaultIntensity = 0.12f;
            visuals.powerFaultIntensity = 0.05f;
            // The foam sprite covers the 16 x 16 command deck and uses sorting order 99, so it
            // draws above the ship art. It starts inactive.
            var foam = Node("Foam Overlay", effectsObject.transform, CommandRoom);
            SpriteAt(foam.transform, "Foam art", CommandRoom, new Vector2(16f, 16f), new Color(0.9f, 0.92f, 0.93f, 0.4f), 99);
            foam.SetActive(false);
            visuals.foam = foam;
            // Each Warning call writes its lamp renderers straight into the matching
            // ShipVisualEffects array through the out parameter.
            visuals.escapePodWarning = Warning(effectsObject.transform, "Escape pod warning",
                new[] { new Vector2(-53.5f, 29.5f), new Vector2(-51.3f, 29.5f) }, out visuals.podIndicators);
            visuals.sectionDetachWarning = Warning(effectsObject.transform, "Section detach warning",
                new[] { new Vector2(-43.8f, 9.6f), new Vector2(-43.8f, 3.6f) }, out visuals.detachIndicators);
            visuals.cargoWarning = Warning(effectsObject.transform, "Cargo warning",
                new[] { new Vector2(-50f, -18f), new Vector2(-53f, -18f) }, out visuals.cargoIndicators);
            visuals.cargoContents = cargoContents;

            var underwater = effectsObject.AddComponent<UnderwaterLighting>();
            underwater.systems = systems;
            underwater.cabinLights = cabinLights.ToArray();

            // ---------------------------------------------------------------- menus
            var menusObject = new GameObject("Menus");
            var menus = menusObject.AddComponent<GameMenus>();
            menus.game = game;
            menus.hoverSound = Silent("Menu hover");
            menus.bubblesSound = Silent("Menu bubbles");
            menus.moduleArt = catalog;
            // Prefab-like figures the menu draws as UI images; kept inactive so they are not in play.
            var menuIntern = Figure(menusObject.transform, "Intern (menu figure)", new[] { new Color(0.85f, 0.3f, 0.25f) }).gameObject;
            menuIntern.SetActive(false);
            menus.menuCharacter = menuIntern;
            var ruleCaptain = Figure(menusObject.transform, "Captain (rules figure)", new[] { new Color(0.95f, 0.75f, 0.3f) }).gameObject;
            ruleCaptain.SetActive(false);
            menus.ruleCaptain = ruleCaptain;
            menus.ruleArrow = Blank();
            menus.rulePanel = Blank();
            menus.ruleCartridge = Blank();
            menus.ruleKeys = Blank();
            menus.ruleLights = Blank();
            menus.ruleGravity = Blank();
            menus.ruleCooling = Blank();
            menus.rulePod = Blank();
            menus.ruleCargo = Blank();
            menus.ruleSection = Blank();
            // Seven icons are created, each a separate Blank sprite.
            var icons = new Sprite[7];
            for (int i = 0; i < icons.Length; i++) icons[i] = Blank();
            menus.achievementIcons = icons;

            // ---------------------------------------------------------------- HUD (UiBuilder) and the links between the parts
            var ui = UiBuilder.Build(camera);
            game.hud = ui.hud;
            game.panelWindow = ui.panelWindow;
            game.minigames = ui.minigames;
            progress.hud = ui.hud;
            ui.hud.game = game;
            ui.hud.player = interactor;
            ui.minigames.game = game;

            // One indicator a module: the template points at the first, its copies at the others
            // (the HUD copies one more as the panel guide).
            var template = ui.indicatorTemplate;
            // This produces eleven indicators, one per module. The first module takes the template
            // object itself; the other ten are copies placed under the template's parent, and each
            // copy's target is set to its module.
            foreach (var module in modules)
            {
                var indicator = module == modules[0] ? template : UnityEngine.Object.Instantiate(template, template.transform.parent);
                indicator.name = "Direction Indicator " + module.system;
                indicator.target = module;
            }
        }

        // ==================================================================== builders

        static SystemDefinition Fault(SystemId id, string label, float emergency = 0f,
            ExpiryOutcome outcome = ExpiryOutcome.Lose, float window = 0f)
        {
            // Packs the arguments into a SystemDefinition with no further logic, so the defaults
            // in Fault's signature become the values stored in the scene.
            return new SystemDefinition
            {
                id = id,
                displayName = label,
                emergencySeconds = emergency,
                expiryOutcome = outcome,
                startWindowSeconds = window,
            };
        }

        /// <summary>A control panel with four slots expecting the given systems on Q W E R and its
        /// four modules (ids 4(n-1)+1 .. 4n, one per expected system).</summary>
        static ControlPanel Panel(Transform parent, int number, Vector2 position, GameManager game, params SystemId[] expected)
        {
            // expected must hold at least four ids, or the loop below throws. Module ids come from
            // (number - 1) * 4 + i + 1: for panel 2, slot E (i = 2), that is 4 + 2 + 1 = 7, and
            // the expected system there is Cooling.
            var go = Node("Control Panel " + number, parent, position);
            var panel = go.AddComponent<ControlPanel>();
            panel.game = game;
            panel.panelNumber = number;
            panel.slots = new PanelSlot[4];
            panel.moduleDefinitions = new CommandModule[4];
            for (int i = 0; i < 4; i++)
            {
                panel.slots[i] = new PanelSlot { expectedSystem = expected[i] };
                panel.moduleDefinitions[i] = new CommandModule((number - 1) * 4 + i + 1, expected[i]);
            }
            // The click and trigger box (1.6 x 1) is a little shorter than the panel art (1.6 x
            // 1.2) drawn at the same point.
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(1.6f, 1f);
            go.AddComponent<DepthSort>();
            Ensure<SortingGroup>(go);
            SpriteAt(go.transform, "Panel art", position, new Vector2(1.6f, 1.2f), new Color(0.4f, 0.45f, 0.5f), 0);

            // The panel and module builders share StatusParts, so both get the same lamp offset,
            // label and glow.
            var status = go.AddComponent<WorldStatusView>();
            status.panel = panel;
            StatusParts(go, position, status);
            return panel;
        }

        static RepairModule Module(Transform parent, SystemId id, Vector2 position, ShipSystemsController systems, ModuleArtCatalog catalog)
        {
            var go = Node("Repair Module " + id, parent, position);
            var module = go.AddComponent<RepairModule>();
            module.systems = systems;
            module.system = id;
            // The module's box is 1.2 x 0.9 world units, centred on its position.
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(1.2f, 0.9f);
            go.AddComponent<DepthSort>();
            Ensure<SortingGroup>(go);

            var art = go.AddComponent<ModuleArtwork>();
            art.catalog = catalog;
            // A size of 0.04 matches the blank sprite's own size, so Dress gives a scale of 0.04 /
            // 0.04 = 1. The artwork and emission sprites are drawn at their native size.
            art.artwork = SpriteAt(go.transform, "Artwork", position, new Vector2(0.04f, 0.04f), Color.white, 0);
            art.emission = SpriteAt(go.transform, "Emission", position, new Vector2(0.04f, 0.04f), Color.white, 1);
            art.lampLight = LightAt(go.transform, "Lamp Light", position + new Vector2(0f, 0.3f), 1.5f, 0.38f, new Color(1f, 0.8f, 0.35f));
            // The alarm light starts at intensity 0 and switched off; only the amber lamp light is
            // lit when the scene starts.
            art.alarmLight = LightAt(go.transform, "Alarm Light", position + new Vector2(0f, 0.6f), 3f, 0f, new Color(1f, 0.025f, 0.01f));
            art.alarmLight.enabled = false;
            art.fallbackSprite = Blank();

            var status = go.AddComponent<WorldStatusView>();
            status.module = module;
            StatusParts(go, position, status);
            return module;
        }

        /// <summary>The status lamp (with its glow) and the hidden world label of a panel or module.</summary>
        static void StatusParts(GameObject owner, Vector2 position, WorldStatusView status)
        {
            // The lamp takes the colour already held in status.offline. It sits at offset (0.45,
            // 0.4) from the owner, the same offset as the glow light below.
            status.lamp = SpriteAt(owner.transform, "Status Lamp", position + new Vector2(0.45f, 0.4f), new Vector2(0.16f, 0.16f), status.offline, 2);
            var labelObject = Node("Status Label", owner.transform, position + new Vector2(0f, 1.1f));
            var label = labelObject.AddComponent<TextMesh>();
            // The renderer is added only if adding the TextMesh did not already supply one, so the
            // label never ends up with two.
            if (!labelObject.GetComponent<MeshRenderer>()) labelObject.AddComponent<MeshRenderer>();
            status.label = label;
            status.showLabel = false;

            var glow = owner.AddComponent<StatusIndicatorLight>();
            glow.indicator = status.lamp;
            // The glow light starts in the same offline colour as the lamp it is paired with.
            glow.indicatorLight = LightAt(owner.transform, "Status Light", position + new Vector2(0.45f, 0.4f), 1.2f, 0.3f, status.offline);
        }

        static CrewMember Crew(Transform parent, Transform waypointRoot, string name, int variant, Vector2 start,
            GameManager game, Vector2[] loop)
        {
            // The crew member's body works like the captain's: Ensure avoids a duplicate
            // Rigidbody2D, and a gravity scale of 0 keeps it from falling.
            var go = Node(name, parent, start);
            var member = go.AddComponent<CrewMember>();
            var body = Ensure<Rigidbody2D>(go);
            body.gravityScale = 0f;
            var collider = go.AddComponent<CircleCollider2D>();
            collider.radius = 0.3f;
            member.game = game;
            member.animator = go.AddComponent<Animator>();
            go.AddComponent<DepthSort>();
            Ensure<SortingGroup>(go);

            // Waypoints stay put in the room; they are not children of the walking crew member.
            var route = Node(name + " route", waypointRoot, loop[0]).transform;
            var points = new Transform[loop.Length];
            for (int i = 0; i < loop.Length; i++)
                points[i] = Node("Waypoint " + (i + 1), route, loop[i]).transform;
            member.waypoints = points;

            // The visual: variant looks (only the chosen one active) and five animated limbs.
            var looks = new[]
            {
                new Color(0.85f, 0.3f, 0.25f), new Color(0.3f, 0.6f, 0.85f),
                new Color(0.4f, 0.75f, 0.4f), new Color(0.8f, 0.7f, 0.3f),
            };
            // Figure builds its children in a fixed order: limbs at 0 to 4, then one body per look
            // from index 5. The GetChild indices below rely on that order.
            var visual = Figure(go.transform, "Visual", looks, variant);
            var locomotion = visual.gameObject.AddComponent<CrewLocomotion>();
            locomotion.leftArm = visual.GetChild(0);
            locomotion.rightArm = visual.GetChild(1);
            locomotion.leftLeg = visual.GetChild(2);
            locomotion.rightLeg = visual.GetChild(3);
            locomotion.helmet = visual.GetChild(4);
            // Offsets the limb animation phase by variant: variant 3 starts 0.69 into the cycle,
            // so the crew do not swing in step.
            locomotion.phaseOffset = variant * 0.23f;
            var appearance = visual.gameObject.AddComponent<CrewAppearance>();
            appearance.variants = new GameObject[looks.Length];
            // Bodies are children 5 to 8, one per colour in looks. Only the body for the chosen
            // variant was left active by Figure.
            for (int i = 0; i < looks.Length; i++) appearance.variants[i] = visual.GetChild(5 + i).gameObject;
            appearance.variant = variant;
            return member;
        }

        /// <summary>
        /// A plain figure of sprite renderers, no scripts: arms, legs and helmet (children 0 to 4),
        /// then a body per look, of which only the shown one is active; the limbs wear its colour.
        /// </summary>
        static Transform Figure(Transform parent, string name, Color[] looks, int shown = 0)
        {
            // SetParent keeps local values, so the figure's root sits 0.45 units above its owner's
            // pivot.
            var root = new GameObject(name).transform;
            root.SetParent(parent, false);
            root.localPosition = new Vector3(0f, 0.45f, 0f);
            // The sorting orders give a simple depth: left limbs (9) behind the body (10), right
            // limbs (11) in front of it, and the helmet (12) on top. shown must be a valid index
            // into looks.
            LocalSprite(root, "Left Arm", new Vector3(-0.32f, 0.05f, 0f), new Vector2(0.14f, 0.45f), looks[shown], 9);
            LocalSprite(root, "Right Arm", new Vector3(0.32f, 0.05f, 0f), new Vector2(0.14f, 0.45f), looks[shown], 11);
            LocalSprite(root, "Left Leg", new Vector3(-0.14f, -0.5f, 0f), new Vector2(0.16f, 0.4f), looks[shown], 9);
            LocalSprite(root, "Right Leg", new Vector3(0.14f, -0.5f, 0f), new Vector2(0.16f, 0.4f), looks[shown], 11);
            LocalSprite(root, "Helmet", new Vector3(0f, 0.55f, 0f), new Vector2(0.55f, 0.5f), new Color(0.8f, 0.9f, 1f, 0.7f), 12);
            for (int i = 0; i < looks.Length; i++)
                LocalSprite(root, "Look " + i, Vector3.zero, new Vector2(0.6f, 0.8f), looks[i], 10).gameObject.SetActive(i == shown);
            return root;
        }

        /// <summary>
        /// Walls the whole ship along its floor (ShipLayout.OnShipFloor): the ship is cut into
        /// half-unit cells, and each run of blocked cells along a row is one
        /// box, carried on through the rows above while they repeat it (few colliders, since every
        /// physics query visits them all). Floor just outside the command section's outline is
        /// blocked too, except at its doorway (the edge from its last point back to its first),
        /// so the doors stay its one way out.
        /// </summary>
        static void ShipWalls(ShipLayout layout)
        {
            const float cell = 0.5f;
            var walls = new GameObject("Ship Walls").transform;
            // Starts from the square that bounds the ring and widens it to include every room
            // rectangle. The lower corner is then pulled back one cell.
            var min = layout.ringCenter - Vector2.one * (layout.ringRadius + layout.ringHalfWidth);
            var max = layout.ringCenter + Vector2.one * (layout.ringRadius + layout.ringHalfWidth);
            foreach (var room in layout.rooms)
            {
                min = Vector2.Min(min, room.center - room.halfSize);
                max = Vector2.Max(max, room.center + room.halfSize);
            }
            min -= Vector2.one * cell;
            // Adding 2 to each count makes the grid reach at least one cell beyond max on each
            // axis.
            int columns = Mathf.CeilToInt((max.x - min.x) / cell) + 2, rows = Mathf.CeilToInt((max.y - min.y) / cell) + 2;
            var section = layout.mainSection;
            // The doorway is the outline's closing edge, from its last point back to its first.
            Vector2 doorTop = section[0], doorBottom = section[section.Length - 1];
            bool Blocked(Vector2 p)
            {
                // The checks run in order: off the floor is blocked, inside the section is open,
                // within one cell of the doorway is open, and any other cell is blocked if one of
                // its four half-cell neighbours lies inside the section.
                if (!layout.OnShipFloor(p)) return true;
                if (layout.InMainSection(p)) return false;
                // Projects p onto the doorway segment and clamps the result to its ends. A cell
                // past either end is therefore measured to the nearest endpoint.
                var along = Mathf.Clamp01(Vector2.Dot(p - doorBottom, doorTop - doorBottom) / (doorTop - doorBottom).sqrMagnitude);
                if (Vector2.Distance(p, Vector2.Lerp(doorBottom, doorTop, along)) <= cell) return false;
                foreach (var step in new[] { Vector2.left, Vector2.right, Vector2.up, Vector2.down })
                    if (layout.InMainSection(p + step * cell)) return true;
                return false;
            }
            // Runs still open, by their first and last column, with the row they began on.
            var open = new Dictionary<(int, int), int>();
            void Close((int first, int last) run, int top)
            {
                // For example, run (3, 6) opened at row 10 and closed at row 14 gives a size of
                // (4, 4) * 0.5 = (2, 2). Its centre is min + (1.5, 5) + (1, 1).
                var size = new Vector2(run.last - run.first + 1, top - open[run]) * cell;
                var wall = Node("Wall " + walls.childCount, walls, min + new Vector2(run.first, open[run]) * cell + size * 0.5f);
                wall.AddComponent<BoxCollider2D>().size = size;
                open.Remove(run);
            }
            // The extra pass at y == rows skips the scan (the inner condition fails), so its runs
            // set is empty and every run still open gets closed.
            for (int y = 0; y <= rows; y++)
            {
                var runs = new HashSet<(int, int)>();
                for (int x = 0; y < rows && x < columns; x++)
                {
                    if (!Blocked(min + new Vector2(x + 0.5f, y + 0.5f) * cell)) continue;
                    var first = x;
                    while (x + 1 < columns && Blocked(min + new Vector2(x + 1.5f, y + 0.5f) * cell)) x++;
                    runs.Add((first, x));
                }
                // A run continues only if the same first and last columns repeat in this row. A
                // change at either end closes the box and opens a new one.
                foreach (var run in new List<(int, int)>(open.Keys))
                    if (!runs.Contains(run)) Close(run, y);
                foreach (var run in runs)
                    if (!open.ContainsKey(run)) open[run] = y;
            }
        }

        /// <summary>A hidden warning object (ShipVisualEffects shows it) with pulsing indicator lamps.</summary>
        static GameObject Warning(Transform parent, string name, Vector2[] lamps, out SpriteRenderer[] indicators)
        {
            // The warning object sits at the first lamp's position and starts inactive. Its lamps
            // use sorting order 70.
            var go = Node(name, parent, lamps[0]);
            indicators = new SpriteRenderer[lamps.Length];
            for (int i = 0; i < lamps.Length; i++)
                indicators[i] = SpriteAt(go.transform, "Indicator " + (i + 1), lamps[i], new Vector2(0.3f, 0.3f), Color.white, 70);
            go.SetActive(false);
            return go;
        }

        // ==================================================================== small helpers

        /// <summary>An empty object placed at a world position under a parent (or at the root).</summary>
        static GameObject Node(string name, Transform parent, Vector2 position)
        {
            var go = new GameObject(name);
            // SetParent is called before the world position is set, so the given point holds
            // whatever the parent's own transform is. A null parent leaves the object at the scene
            // root.
            if (parent) go.transform.SetParent(parent, false);
            go.transform.position = new Vector3(position.x, position.y, 0f);
            return go;
        }

        /// <summary>A blank sprite renderer at a world position, scaled to the given size in world units.</summary>
        static SpriteRenderer SpriteAt(Transform parent, string name, Vector2 position, Vector2 size, Color color, int order)
        {
            // The node is placed at a world position first; Dress then adds the renderer and
            // scales it.
            return Dress(Node(name, parent, position), size, color, order);
        }

        /// <summary>A blank sprite renderer at a local position under its parent.</summary>
        static SpriteRenderer LocalSprite(Transform parent, string name, Vector3 localPosition, Vector2 size, Color color, int order)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            // Unlike SpriteAt, the position here is relative to the parent, so the part moves with
            // it (as the figure limbs do).
            go.transform.localPosition = localPosition;
            return Dress(go, size, color, order);
        }

        static SpriteRenderer Dress(GameObject go, Vector2 size, Color color, int order)
        {
            var renderer = go.AddComponent<SpriteRenderer>();
            renderer.sprite = Blank();
            renderer.color = color;
            renderer.sortingOrder = order;
            // The blank sprite is 4 pixels at 100 pixels a unit: 0.04 units.
            go.transform.localScale = new Vector3(size.x / 0.04f, size.y / 0.04f, 1f);
            return renderer;
        }

        /// <summary>A point light at a world position (the caller may switch it to a global light).</summary>
        static Light2D LightAt(Transform parent, string name, Vector2 position, float radius, float intensity, Color color)
        {
            var go = Node(name, parent, position);
            var light = go.AddComponent<Light2D>();
            light.lightType = Light2D.LightType.Point;
            light.pointLightOuterRadius = radius;
            // The inner radius is always a fifth of the outer one: radius 3 gives 0.6.
            light.pointLightInnerRadius = radius * 0.2f;
            light.intensity = intensity;
            light.color = color;
            return light;
        }

        static T Ensure<T>(GameObject go) where T : Component
        {
            var existing = go.GetComponent<T>();
            // Returns the component already present if there is one, otherwise adds it, so a
            // component brought in by an earlier one is not added twice.
            return existing ? existing : go.AddComponent<T>();
        }

        /// <summary>Blank placeholder art: a 4 x 4 blank texture as a sprite (100 pixels a unit).</summary>
        internal static Sprite Blank()
        {
            // Each call creates a new texture and sprite. With the centre pivot, every sprite is
            // centred on its object's position, and 4 pixels at 100 pixels a unit makes it 0.04
            // units across.
            var texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
            return UnityEngine.Sprite.Create(texture, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 100f);
        }

        /// <summary>Placeholder sound: a silent one-second clip.</summary>
        static AudioClip Silent(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

        /// <summary>src/CosmicIntern.inputactions, which the build copies beside the program.</summary>
        static string InputActionsJson() =>
            inputActionsJson ??= File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "CosmicIntern.inputactions"));
    }
}
