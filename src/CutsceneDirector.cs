/*
 * Plays queued cinematic shots over a frozen game. Each public entry point adds a coroutine to a
 * queue. One runner coroutine takes the shots in order and wraps each between Begin, which freezes
 * time, detaches the camera from following and shows the letterbox, and End, which brings the
 * camera back, restores time and fires any ending callback. Shots never set the camera position
 * directly. They steer cameraBase, and LateUpdate adds a sine-based shake to it every frame.
 * Effects from Spawn, Bubble and FlashLight go into one particle list that Update advances on
 * unscaled, fast-forwardable time, and Update also moves a detached command section by the
 * velocity and spin that SectionEscape sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

namespace CosmicIntern
{
    /// <summary>
    /// Short cutscenes played over the game scene, with no code:
    ///   takeoff of the pods, cargo falling into space, and the endings
    ///   (crew saved / command section escaping / ship exploding).
    /// 
    /// The director borrows the main camera’s transform, freezes the game (the caller
    /// first puts the game in its "ended" state for endings), and puts up cinematic letterboxing.
    /// For the section-escape endings the command section is detached: its objects are carried
    /// along, the hull art inside it is copied, and a <see cref="SpriteMask"/> hole cuts it out
    /// of the ship that stays behind.
    /// 
    /// Runs on <b>unscaled time</b> so the freeze (Time.timeScale = 0) does not stop it.
    /// Space / Enter speeds it up.
    /// </summary>
    public sealed class CutsceneDirector : MonoBehaviour
    {
        /// <summary>
        /// Full height of each black bar in canvas units, measured against the 1600×1000 reference
        /// resolution used in BuildUi; Letterbox scales it by a smoothstep of its argument.
        /// </summary>
        [Header("Presentation")]
        public float letterboxHeight = 110;
        /// <summary>
        /// Value copied into speed when Space or Enter is pressed; the Min(1) attribute keeps the
        /// inspector from setting a value that would slow a shot down.
        /// </summary>
        [Min(1)] public float fastForward = 5;
        /// <summary>
        /// Base order that every effect is sorted around: shards at −2, smoke at −3, bubbles at −1,
        /// and the layers of a blast from +0 to +4.
        /// </summary>
        [Tooltip("Sorting order of explosion and debris effects.")]
        public int effectsOrder = 32000;
        /// <summary>
        /// Added to the sorting orders of carried objects and hull copies (capped at 32000); the
        /// two section masks split their ranges at this value minus one.
        /// </summary>
        [Tooltip("Sorting offset for the detached command section copies.")]
        public int sectionOrderOffset = 20000;

        /// <summary>
        /// Shots waiting to play; requests made while a shot runs wait here instead of starting a
        /// second runner.
        /// </summary>
        readonly Queue<IEnumerator> queue = new Queue<IEnumerator>();
        /// <summary>
        /// Static so other code can test for a running shot without a reference; ResetStatics
        /// clears it at subsystem registration so a true value left from a previous play session
        /// does not carry over.
        /// </summary>
        public static bool Playing { get; private set; }
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics() => Playing = false;
        GameManager game;
        /// <summary>
        /// Non-null exactly while Run is working through the queue; Run sets it back to null when
        /// the queue empties.
        /// </summary>
        Coroutine runner;
        /// <summary>
        /// Multiplier applied through Dt to every timed loop; Begin and End reset it to 1, so a
        /// fast-forward lasts only for the shot in which the key was pressed.
        /// </summary>
        float speed = 1;
        /// <summary>
        /// Time scale to restore after a non-ending shot; Begin only overwrites it when the current
        /// scale is positive, so a shot started while time is already stopped restores the last
        /// positive value, which starts out as 1.
        /// </summary>
        float savedScale = 1;

        Camera cam;
        CameraFollow follow;
        /// <summary>
        /// Camera position before shake; shots move this, and LateUpdate writes it plus the shake
        /// offset to the camera.
        /// </summary>
        Vector3 cameraBase;
        /// <summary>
        /// Orthographic size saved in Begin; End zooms back to it when the game has not ended.
        /// </summary>
        float followSize = 8;
        /// <summary>
        /// Shake amplitude in world units; the sum of sines in LateUpdate can reach 1.5 times this
        /// value on each axis.
        /// </summary>
        float shake;

        RectTransform topBar, bottomBar;
        Text caption, hint, endingLabel;
        Image flash;
        Canvas hudCanvas;
        Transform fxRoot;

        readonly List<Particle> particles = new List<Particle>();
        Material unlit;
        Sprite soft, ring, square, shard;

        Transform section;          // the cut-off piece
        /// <summary>
        /// Set by SectionEscape and applied in Update: position in units per second and rotation in
        /// degrees per second, both on Dt time.
        /// </summary>
        Vector2 sectionVelocity;
        float sectionSpin;

        /// <summary>
        /// Callback from PlayEnding; End calls it once after time and the HUD are restored, then
        /// clears it.
        /// </summary>
        Action onAfterEnd;

        /// <summary>
        /// One live effect, either a sprite driven by velocity, drag, gravity, scale and color, or
        /// a point light that only fades. Life and age are seconds of Dt time. Spin is scaled by 60
        /// in Update, so spin 1 turns 60 degrees per second. A positive gravity adds upward
        /// velocity and a negative one pulls down. Drag decays velocity exponentially.
        /// </summary>
        class Particle
        {
            public SpriteRenderer renderer;
            public Vector2 velocity;
            public float life, age, spin, drag, gravity;
            public float scaleFrom, scaleTo;
            public Color from, to;
            public bool wobble;
            public Light2D light;
            public float lightIntensity;
        }

        /// <summary>
        /// Needs a GameManager on the same object. Builds the procedural sprites, the unlit
        /// material and the effects root once. If the URP unlit shader is not found, unlit stays
        /// null and Spawn leaves sprites on their default material.
        /// </summary>
        void Awake()
        {
            game = GetComponent<GameManager>();
            soft = ProceduralSprites.SoftCircle(64);
            ring = ProceduralSprites.Bubble(48);
            square = ProceduralSprites.Square();
            shard = ProceduralSprites.Shard(7);
            var shader = Shader.Find("Universal Render Pipeline/2D/Sprite-Unlit-Default");
            if (shader) unlit = new Material(shader) { name = "Cutscene FX (unlit)" };
            // Created as a scene root rather than under this object; HideShip, the hull copy loop
            // and the section hole all test against it to tell effects apart from ship art.
            fxRoot = new GameObject("Cutscene FX").transform;
            BuildUi();
        }

        /// <summary>
        /// If this object is destroyed mid-shot, unfreezes time at scale 1 instead of the saved
        /// scale and clears the static flag so other code does not stay blocked.
        /// </summary>
        void OnDestroy()
        { if (Playing) { Playing = false; Time.timeScale = 1; } }

        /// <summary>
        /// Unscaled so shots keep running at timeScale 0; every loop bounded by Dt becomes shorter
        /// by the fast-forward factor, e.g. a 3-second wait lasts 0.6 real seconds at speed 5.
        /// </summary>
        float Dt => Time.unscaledDeltaTime * speed;

        // ------------------------------------------------------------ entry points
        /// <summary>The crew launched in pods.</summary>
        public void PlayPodLaunch() => Enqueue(PodLaunch());

        /// <summary>A crate was released and falls away.</summary>
        public void PlayCargoLoss() => Enqueue(CargoLoss());

        /// <summary>One of the endings.</summary>
        public void PlayEnding(Ending ending, string reason, Action onDone)
            => Enqueue(EndingScene(ending, reason, onDone));

        void Enqueue(IEnumerator scene)
        {
            queue.Enqueue(scene);
            // Only one runner is started; later calls just queue, and Run picks them up in order.
            if (runner == null) runner = StartCoroutine(Run());
        }

        /// <summary>
        /// Each yield return of an IEnumerator runs it as a nested coroutine to completion, so a
        /// shot and its End always finish before the next queued shot gets its Begin.
        /// </summary>
        IEnumerator Run()
        {
            while (queue.Count > 0)
            {
                var scene = queue.Dequeue();
                Begin();
                yield return scene;
                yield return End();
            }
            runner = null;
        }

        /// <summary>
        /// Prepares the scene for a shot. Closes the panel window and minigames, disables
        /// CameraFollow so it does not fight the positions LateUpdate writes, and hides the HUD
        /// canvas. It then shows the letterbox layer. The bars are still at zero height, because
        /// End leaves them there and BuildUi creates them that way, so Intro can grow them.
        /// </summary>
        void Begin()
        {
            Playing = true;
            speed = 1;
            shake = 0;
            // Saved before freezing; see savedScale for why a zero scale is not stored.
            if (Time.timeScale > 0) savedScale = Time.timeScale;
            Time.timeScale = 0;
            game.panelWindow.Close();
            if (game.minigames) game.minigames.Close();

            // Camera.main is looked up again for every shot, so a camera replaced between shots is
            // still found.
            cam = Camera.main;
            follow = cam ? cam.GetComponent<CameraFollow>() : null;
            if (follow) follow.enabled = false;
            if (cam)
            {
                cameraBase = cam.transform.position;
                followSize = cam.orthographicSize;
            }

            // The HUD root canvas is found through the timer text; if either is missing no canvas
            // is hidden and none is re-enabled later.
            hudCanvas = game.hud && game.hud.timerText ? game.hud.timerText.canvas.rootCanvas : null;
            if (hudCanvas) hudCanvas.enabled = false;

            caption.text = "";
            endingLabel.text = "";
            hint.text = Loc.T("cut.skip");
            topBar.parent.gameObject.SetActive(true);
        }

        /// <summary>
        /// For a non-ending shot the camera glides back to the follow target over 0.7 seconds
        /// before following resumes. For an ending (game.Ended) the camera stays where the shot
        /// left it, and time returns to scale 1 instead of the saved scale. The order matters:
        /// Playing is cleared before onAfterEnd runs.
        /// </summary>
        IEnumerator End()
        {
            bool ended = game.Ended;
            if (!ended && cam && follow && follow.target)
                yield return CameraTo(follow.target.position, followSize, 0.7f);
            // Uses raw unscaled time, not Dt, so the bars always take 0.3 real seconds to close
            // even when the shot was fast-forwarded.
            for (float t = 0; t < 0.3f; t += Time.unscaledDeltaTime) { Letterbox(1 - t / 0.3f); yield return null; }
            Letterbox(0);
            topBar.parent.gameObject.SetActive(false);

            if (cam && !ended)
            {
                cam.orthographicSize = followSize;
                if (follow) follow.enabled = true;
            }
            if (hudCanvas) hudCanvas.enabled = true;
            Time.timeScale = ended ? 1 : savedScale;
            Playing = false;
            speed = 1;
            onAfterEnd?.Invoke();
            onAfterEnd = null;
        }

        // ------------------------------------------------------------ kernel
        void Update()
        {
            // Reads the keyboard only while a shot plays, but the particle loop below always runs,
            // so effects still alive when a shot ends finish their lifetimes afterwards.
            var k = Keyboard.current;
            if (Playing && k != null && (k.spaceKey.wasPressedThisFrame || k.enterKey.wasPressedThisFrame))
                speed = fastForward;

            float dt = Dt;
            // Walks backwards so RemoveAt does not skip the next record.
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                var p = particles[i];
                p.age += dt;
                if (p.light)                                // light flash: fade out, then disappear
                {
                    if (p.age >= p.life) { Destroy(p.light.gameObject); particles.RemoveAt(i); }
                    else { var fade = 1 - p.age / p.life; p.light.intensity = p.lightIntensity * fade * fade; }
                    continue;
                }
                // A renderer destroyed elsewhere also drops its record here.
                if (p.age >= p.life || !p.renderer)
                {
                    if (p.renderer) Destroy(p.renderer.gameObject);
                    particles.RemoveAt(i);
                    continue;
                }
                float f = p.age / p.life;
                // Gravity is applied before drag, then the position is integrated; with drag 0.5
                // the velocity halves about every 1.4 seconds (ln 2 / 0.5).
                p.velocity += Vector2.up * p.gravity * dt;
                p.velocity *= Mathf.Exp(-p.drag * dt);
                var t = p.renderer.transform;
                var pos = t.position + (Vector3)(p.velocity * dt);
                // The wobble is a per-frame nudge added to the stored position rather than an
                // offset from a fixed path, so the sideways drift accumulates.
                if (p.wobble) pos.x += Mathf.Sin((p.age + p.spin) * 6) * 0.01f;
                t.position = pos;
                t.Rotate(0, 0, p.spin * dt * 60);
                // Ease-out scale: 1 − (1 − f)² reaches 75% of the way at half the lifetime, while
                // color blends linearly.
                t.localScale = Vector3.one * Mathf.Lerp(p.scaleFrom, p.scaleTo, 1 - (1 - f) * (1 - f));
                p.renderer.color = Color.Lerp(p.from, p.to, f);
            }

            // The section moves here on every frame, independent of the shot coroutine, which only
            // changes its velocity and spin.
            if (section)
            {
                section.position += (Vector3)(sectionVelocity * dt);
                section.Rotate(0, 0, sectionSpin * dt);
            }
        }

        // camera shake built from several sines so it feels alive
        void LateUpdate()
        {
            // Only runs during a shot; afterwards the camera belongs to CameraFollow again. The
            // shake phase uses unscaled time, not Dt, so fast-forward does not speed up the shake
            // frequency.
            if (!Playing || !cam) return;
            float t = Time.unscaledTime * 38;
            var off = new Vector3(Mathf.Sin(t * 1.1f) + Mathf.Sin(t * 2.3f) * 0.5f,
                                  Mathf.Sin(t * 1.7f + 1) + Mathf.Sin(t * 2.9f) * 0.5f, 0) * shake;
            cam.transform.position = cameraBase + off;
        }

        // ------------------------------------------------------------ shot: pods leaving the hangar
        IEnumerator PodLaunch()
        {
            // Collects the active pods, aims the intro at their midpoint, or at a point offset
            // from the boarding point when there are none, and marks the evacuation launch
            // complete before the camera moves. Start positions are captured after the intro, so
            // each pod's path begins where it stands when the shot opens.
            var layout = game.layout;
            var pods = new List<Transform>();
            foreach (var t in layout.pods) if (t && t.gameObject.activeInHierarchy) pods.Add(t);
            var focus = layout.podBoardingPoint + new Vector2(5, 7);
            if (pods.Count > 0)
            {
                // aim at the middle of the pods
                focus = Vector2.zero;
                foreach (var pod in pods) focus += (Vector2)pod.position;
                focus /= pods.Count;
            }
            var dir = layout.podLaunchDirection.normalized;

            var evac = GetComponent<CrewEvacuation>();
            if (evac) evac.LaunchComplete();
            // Frames a spot 1.5 units behind the pods along the launch direction, so they fly away
            // from the camera's center.
            yield return Intro(Loc.T("cut.pods"), focus - dir * 1.5f, 8.5f);

            var starts = new List<Vector3>();
            foreach (var pod in pods) starts.Add(pod.position);

            GameAudio.PlayLaunch();

            var renderers = new List<SpriteRenderer>();
            // A pod without a child SpriteRenderer leaves a null entry here; its bubbles then use
            // sorting order 999.
            foreach (var pod in pods) renderers.Add(pod.GetComponentInChildren<SpriteRenderer>());

            float bubbleClock = 0;
            // Pods leave 0.3 seconds apart: each shakes for 0.6 seconds, then accelerates along
            // the launch direction. With e seconds past the shake the offset is 1.2e + 1.3e², e.g.
            // 2.5 units after 1 second.
            for (float t = 0; t < 3.6f; t += Dt)
            {
                bubbleClock += Dt;
                // One shared timer, so every launched pod emits a bubble on the same frames,
                // roughly every 35 ms.
                bool puff = bubbleClock > 0.035f;
                if (puff) bubbleClock = 0;

                for (int i = 0; i < pods.Count; i++)
                {
                    // Pod i starts 0.3i seconds after the first. With four pods the last one
                    // starts at 0.9 s, shakes until 1.5 s, then flies 2.1 s and covers 1.2·2.1 +
                    // 1.3·2.1² ≈ 8.3 units before the loop ends.
                    float local = t - i * 0.3f;
                    if (local < 0) continue;
                    var pos = starts[i];
                    // Jitter amplitude grows linearly from 0 to 0.06 over the shake phase.
                    if (local < 0.6f) pos += (Vector3)(UnityEngine.Random.insideUnitCircle * 0.06f * (local / 0.6f));
                    else
                    {
                        float e = local - 0.6f;
                        pos += (Vector3)(dir * (1.2f * e + 1.3f * e * e));
                        // The minus 90 degrees turns the atan2 angle of the launch direction into
                        // a rotation that points the sprite's up axis along it; the slerp eases
                        // toward it instead of snapping.
                        pods[i].rotation = Quaternion.Slerp(pods[i].rotation,
                            Quaternion.Euler(0, 0, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90), Dt * 2);
                        // Bubble spawned half a unit behind the pod and one order below its
                        // sprite, so it is drawn behind the pod.
                        if (puff) Bubble(pos - (Vector3)dir * 0.5f, renderers[i] ? renderers[i].sortingOrder - 1 : 999, 0.12f, 0.35f);
                    }
                    pods[i].position = pos;
                }
                // The average includes pods that have not launched yet, so the camera drifts
                // gradually as more pods leave.
                var avg = Vector3.zero;
                foreach (var pod in pods) avg += pod.position;
                if (pods.Count > 0)
                {
                    avg /= pods.Count;
                    cameraBase = Vector3.Lerp(cameraBase,
                        new Vector3(avg.x, avg.y, cameraBase.z) - (Vector3)(dir * 1.5f), Dt * 2);
                }
                yield return null;
            }
            // Pods are deactivated, not destroyed, once the shot finishes.
            foreach (var pod in pods) pod.gameObject.SetActive(false);
            yield return Wait(0.4f);
        }

        // ------------------------------------------------------------ shot: a crate tips out and tumbles away
        IEnumerator CargoLoss()
        {
            // Shows a copy of the cargo shaking, then dropping and dimming while the camera
            // follows, and destroys the copy at the end. When there is no crate the intro still
            // plays, followed by a 2-second wait.
            var crate = game.layout.cargo;
            GameObject clone = null;
            // Fallback framing point, used when there is no crate or its copy has no renderers,
            // since Bounds then reports zero size.
            var center = new Vector2(-46.3f, -25.7f);
            if (crate)
            {
                // never move the real crate: work on a copy
                clone = Instantiate(crate.gameObject, crate.parent);
                clone.name = "Cargo (released)";
                clone.SetActive(true);
                var b = Bounds(clone);
                if (b.size != Vector3.zero) center = b.center;
            }
            yield return Intro(Loc.T("cut.cargo"), center + Vector2.down * 1.5f, 7.5f);
            if (!clone) { yield return Wait(2); yield break; }

            var root = clone.transform;
            var start = root.position;
            var renderers = clone.GetComponentsInChildren<SpriteRenderer>();
            var colors = new Color[renderers.Length];
            // Original colors are kept so each frame's fade is computed from them, not from the
            // already-dimmed color of the previous frame.
            for (int i = 0; i < renderers.Length; i++) colors[i] = renderers[i].color;
            // One order above the first renderer so bubbles appear in front of the crate; 1100
            // when the copy has no sprites.
            int order = renderers.Length > 0 ? renderers[0].sortingOrder + 1 : 1100;

            // first it shakes, then it falls away, tumbling and fading
            for (float t = 0; t < 0.8f; t += Dt)
            {
                root.position = start + (Vector3)(UnityEngine.Random.insideUnitCircle * 0.08f);
                // A 30% chance per frame, so the number of bubbles depends on the frame rate.
                if (UnityEngine.Random.value < 0.3f) Bubble(center + UnityEngine.Random.insideUnitCircle * 1.6f, order, 0.1f, 0.3f);
                yield return null;
            }
            for (int i = 0; i < 18; i++) Bubble(center + UnityEngine.Random.insideUnitCircle * 1.4f, order, 0.12f, 0.4f);

            for (float t = 0; t < 3.4f; t += Dt)
            {
                float f = t / 3.4f;
                // The drop accelerates: after the full 3.4 s it is 0.7·3.4 + 0.55·3.4² ≈ 8.7 units
                // down, while the sideways term ends about 0.6 units to the right.
                float drop = 0.7f * t + 0.55f * t * t;
                root.position = start + new Vector3(Mathf.Sin(t * 1.4f) * 0.4f + t * 0.3f, -drop, 0);
                root.rotation = Quaternion.Euler(0, 0, Mathf.Sin(t * 0.9f) * 9 - t * 4);
                for (int i = 0; i < renderers.Length; i++)
                {
                    var c = colors[i];
                    // By the end RGB are at 25% and alpha is 1 − f², e.g. alpha 0.75 at f = 0.5;
                    // blue gets an extra 1.1 factor.
                    float dim = Mathf.Lerp(1, 0.25f, f);
                    renderers[i].color = new Color(c.r * dim, c.g * dim, c.b * dim * 1.1f, c.a * (1 - f * f));
                }
                if (UnityEngine.Random.value < 0.25f) Bubble((Vector2)root.position + UnityEngine.Random.insideUnitCircle * 1.2f, order, 0.08f, 0.25f);
                // The camera tracks the crate's displacement applied to its bounds center, plus
                // one unit up, rather than the root's pivot.
                var focus = center + (Vector2)(root.position - start);
                cameraBase = Vector3.Lerp(cameraBase, new Vector3(focus.x, focus.y + 1, cameraBase.z), Dt * 2);
                yield return null;
            }
            Destroy(clone);
            yield return Wait(0.3f);
        }

        // ------------------------------------------------------------ endings
        IEnumerator EndingScene(Ending ending, string reason, Action onDone)
        {
            // Stores the callback for End, writes the ending number and its localized name into
            // the top bar, then picks a shot. Saved gets the celebration, the two escape endings
            // get the section escape, and any other ending gets the explosion.
            onAfterEnd = onDone;
            int number = game.EndingNumber;
            endingLabel.text = Loc.F("ending.complete", number) + "   «" + Loc.T("ending." + number) + "»";

            switch (ending)
            {
                case Ending.Saved: yield return Celebration(); break;
                case Ending.EveryoneEscaped: case Ending.CaptainOnly:
                    // crewInPods is true only for EveryoneEscaped; it selects the captions in
                    // SectionEscape.
                    yield return SectionEscape(ending == Ending.EveryoneEscaped); break;
                default:
                {
                    // The match is on the localized text, so the caller must pass the exact string
                    // that Loc.T returns for the cooling reason.
                    bool reactor = reason == Loc.T("reason.Cooling");   // the cooling failure blows up from the hub
                    yield return Intro(reason + "…", game.layout.ringCenter, 30);
                    // CrewOnly selects the explodeCaptain caption; every other ending in this
                    // branch selects explodeAll.
                    caption.text = Loc.T(ending == Ending.CrewOnly ? "cut.explodeCaptain" : "cut.explodeAll");
                    yield return Explosion(reactor ? game.layout.hub : game.layout.ringCenter);
                    yield return Wait(1.2f);
                    break;
                }
            }
        }

        /// <summary>
        /// Brings the crew out of their pods, stops every Rigidbody2D in the scene and switches
        /// crew locomotion to celebrating. It then frames the player, or the hub when there is no
        /// player, and runs 4.2 seconds of confetti and bubbles.
        /// </summary>
        IEnumerator Celebration()
        {
            foreach (var crew in game.crew) if (crew) crew.ComeOutOfPod();
            foreach (var body in FindObjectsByType<Rigidbody2D>()) body.linearVelocity = Vector2.zero;
            foreach (var walk in FindObjectsByType<CrewLocomotion>()) walk.celebrating = true;

            var focus = game.Player ? (Vector2)game.Player.transform.position : game.layout.hub;
            yield return Intro(Loc.T("cut.saved"), focus, 7);

            // confetti falling, bubbles rising
            float confettiClock = 0;
            for (float t = 0; t < 4.2f; t += Dt)
            {
                confettiClock += Dt;
                if (confettiClock > 0.06f)
                {
                    confettiClock = 0;
                    var color = Color.HSVToRGB(UnityEngine.Random.value, 0.7f, 1);
                    // Confetti starts 6 units above the focus across an 18-unit spread, falls
                    // under gravity −1.2 with drag, spins, and fades to transparent over 3.5
                    // seconds.
                    Spawn(square, focus + new Vector2(UnityEngine.Random.Range(-9f, 9f), 6),
                        new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 0.5f)),
                        3.5f, 0.18f, 0.14f, color, new Color(color.r, color.g, color.b, 0), effectsOrder,
                        spin: UnityEngine.Random.Range(-6f, 6f), drag: 0.6f, gravity: -1.2f);
                    // Bubbles start 5 units below the focus and rise through the confetti, one
                    // order below it.
                    Bubble(focus + new Vector2(UnityEngine.Random.Range(-8f, 8f), -5), effectsOrder - 1, 0.1f, 0.3f);
                }
                yield return null;
            }
        }

        // ------------------------------------------------------------ endings: ship cut in two
        // The command section slides off along the hull line, the rest of the ship stays behind and explodes.
        IEnumerator SectionEscape(bool crewInPods)
        {
            // The intro frames the section, and only then is the detached copy built. A 1-second
            // cut burns along the straight line between the first and last outline points. The
            // section then accelerates away while the camera widens. The ring explodes behind it,
            // and the camera closes in on the section as it coasts.
            var layout = game.layout;
            var center = layout.SectionCenter;
            var dir = layout.detachDirection.normalized;

            yield return Intro(Loc.T(crewInPods ? "cut.detachLast" : "cut.detachAlone"), center, 12);

            section = BuildDetachedSection();

            // the cut: bubbles and flame along the hull line
            var cutTop = layout.mainSection[0];
            // Only the first and last outline points are used, so the cut effects follow the
            // straight line between them whatever shape the outline has in between.
            var cutBottom = layout.mainSection[layout.mainSection.Length - 1];
            for (float t = 0; t < 1f; t += Dt)
            {
                // Set every frame of the cut and cleared once it is done.
                shake = 0.08f;
                if (UnityEngine.Random.value < 0.6f)
                {
                    var p = Vector2.Lerp(cutTop, cutBottom, UnityEngine.Random.value);
                    Bubble(p, effectsOrder, 0.12f, 0.45f);
                    if (UnityEngine.Random.value < 0.25f)
                        Spawn(soft, p, Vector2.zero, 0.25f, 0.4f, 1.2f, new Color(1f, 0.25f, 0.15f, 0.9f), new Color(1f, 0.2f, 0.1f, 0), effectsOrder);
                }
                yield return null;
            }
            shake = 0;

            GameAudio.PlayLaunch();

            // the piece slides out, faster and faster, a bubble trail behind it
            for (float t = 0; t < 2.6f; t += Dt)
            {
                // Speed rises linearly from 0.5 to 9 units per second, so the section travels
                // about 2.6 × (0.5 + 9) / 2 ≈ 12.4 units during this phase.
                sectionVelocity = dir * Mathf.Lerp(0.5f, 9f, t / 2.6f);
                sectionSpin = Mathf.Sin(t * 1.3f) * 1.5f;
                // Bubbles appear within 5 units of a point 9 units behind the section's origin,
                // opposite its direction of travel.
                if (UnityEngine.Random.value < 0.5f) Bubble((Vector2)section.position - dir * 9 + UnityEngine.Random.insideUnitCircle * 5, effectsOrder, 0.1f, 0.4f);
                // The camera aims halfway between the ring and the section so both stay in frame
                // while it zooms out toward size 30.
                var focus = Vector2.Lerp(layout.ringCenter, (Vector2)section.position, 0.5f);
                cameraBase = Vector3.Lerp(cameraBase, new Vector3(focus.x, focus.y, cameraBase.z), Dt * 1.2f);
                cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, 30, Dt * 1.1f);
                yield return null;
            }

            // the rest of the ship explodes behind it
            sectionVelocity = dir * 6;
            // The section keeps drifting at 6 units per second throughout Explosion, which lasts
            // about 6.3 seconds of Dt, so it ends roughly 38 units further out.
            caption.text = Loc.T(crewInPods ? "cut.explodeEmpty" : "cut.explodeCrew");
            yield return Explosion(layout.ringCenter);

            // The coast is slowed to 2.5 units per second while the camera eases onto the section
            // and zooms in to size 13.
            sectionVelocity = dir * 2.5f;
            for (float t = 0; t < 2.8f; t += Dt)
            {
                cameraBase = Vector3.Lerp(cameraBase, new Vector3(section.position.x, section.position.y, cameraBase.z), Dt * 2.2f);
                cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, 13, Dt * 2);
                yield return null;
            }
        }

        // ------------------------------------------------------------ explosion
        IEnumerator Explosion(Vector2 origin)
        {
            // build-up: small blasts increasing, the screen trembles harder and harder
            float clock = 0;
            // Three seconds of build-up: a shake that grows as the square of progress and blasts
            // that come faster and reach further out. The flash then rises to full white in 0.12
            // s, and the ship is hidden behind it, so the swap is not seen. Debris, smoke,
            // secondary blasts and bubbles follow, then the flash and the shake fade.
            for (float t = 0; t < 3; t += Dt)
            {
                float f = t / 3;
                // Quadratic ramp: halfway through (f = 0.5) the shake is 0.05 + 0.85 × 0.25 ≈
                // 0.26.
                shake = Mathf.Lerp(0.05f, 0.9f, f * f);
                clock += Dt;
                // The interval between blasts narrows from 0.28 to 0.045 seconds as the build-up
                // goes on.
                if (clock > Mathf.Lerp(0.28f, 0.045f, f))
                {
                    clock = 0;
                    // The spread radius follows √f, so it widens early: at f = 0.25 it is already
                    // 16 of the final 26 units.
                    var p = RandomShipPoint(origin, Mathf.Lerp(6f, 26f, Mathf.Sqrt(f)));
                    Blast(p, Mathf.Lerp(2.5f, 6f, f) * UnityEngine.Random.Range(0.7f, 1.2f));
                }
                yield return null;
            }

            // the big one: white flash, ship hidden, light burst, mass of debris
            for (float t = 0; t < 0.12f; t += Dt) { flash.color = new Color(1, .96f, .88f, t / 0.12f); yield return null; }
            flash.color = new Color(1, .96f, .88f);
            // Called while the flash is fully opaque.
            HideShip();
            // A 45-unit orange light at intensity 4, fading over 2.5 seconds through the particle
            // loop.
            FlashLight(origin, 45, 4, 2.5f, new Color(1, 0.55f, 0.2f));

            for (int i = 0; i < 70; i++)
            {
                // Cycles through three debris colors by index; each shard fades toward a darker,
                // transparent tint.
                var color = i % 3 == 0 ? new Color(.35f, .12f, .14f) : i % 3 == 1 ? new Color(.55f, .38f, .33f) : new Color(.18f, .18f, .2f);
                // Normalized direction times a random speed, so shards leave at 4 to 16 units per
                // second and then fall under gravity −1.5.
                var v = UnityEngine.Random.insideUnitCircle.normalized * UnityEngine.Random.Range(4f, 16f);
                Spawn(shard, RandomShipPoint(origin, 18), v,
                    UnityEngine.Random.Range(3f, 5f), UnityEngine.Random.Range(0.6f, 1.8f), 0.9f,
                    color, new Color(color.r * .3f, color.g * .3f, color.b * .4f, 0), effectsOrder - 2,
                    spin: UnityEngine.Random.Range(-8f, 8f), drag: 0.7f, gravity: -1.5f);
            }
            // smoke column: slow, rising
            for (int i = 0; i < 16; i++)
                Spawn(soft, RandomShipPoint(origin, 16), UnityEngine.Random.insideUnitCircle * 2,
                    4.5f, 6, 16, new Color(.25f, .22f, .22f, .75f), new Color(.08f, .1f, .12f, 0), effectsOrder - 3,
                    drag: .4f, gravity: .6f);
            // secondary explosions around it
            for (int i = 0; i < 12; i++) Blast(RandomShipPoint(origin, 14), UnityEngine.Random.Range(5f, 9f));
            // Bubbles are drawn above the shards and the smoke.
            for (int i = 0; i < 60; i++) Bubble(RandomShipPoint(origin, 22), effectsOrder - 1, 0.15f, 0.6f);

            // the flash dies away, the tremor fades out
            for (float t = 0; t < 1.4f; t += Dt)
            {
                flash.color = new Color(1, .96f, .88f, 1 - t / 1.4f);
                // The shake first jumps to 1.1, above the build-up's peak, then eases down while
                // the white fades out.
                shake = Mathf.Lerp(1.1f, .1f, t / 1.4f);
                yield return null;
            }
            flash.color = Color.clear;
            for (float t = 0; t < 1.8f; t += Dt)
            {
                shake = Mathf.Lerp(.1f, 0, t / 1.8f);
                if (UnityEngine.Random.value < .5f) Bubble(RandomShipPoint(origin, 20), effectsOrder - 1, .1f, .4f);
                yield return null;
            }
            // Left at zero so the next shot starts without tremor.
            shake = 0;
        }

        /// <summary>
        /// Draws up to 12 random points within the radius and returns the first that the layout
        /// reports as ship floor. If none qualify, it returns a point within half the radius, which
        /// is not checked against the floor.
        /// </summary>
        Vector2 RandomShipPoint(Vector2 origin, float radius)
        {
            // try a few times to stay inside the hull
            for (int i = 0; i < 12; i++)
            {
                var p = origin + UnityEngine.Random.insideUnitCircle * radius;
                if (game.layout.OnShipFloor(p)) return p;
            }
            return origin + UnityEngine.Random.insideUnitCircle * radius * 0.5f;
        }

        /// <summary>
        /// Layers four glows from a single point: a white core that lasts 0.7 s, orange and red
        /// fireballs, and a grey smoke puff that rises for 2.6 s. It adds seven sparks and a light.
        /// The size is scaled by 1.6 first, so size 5 gives a core growing from scale 2.4 to 8 and
        /// a light of radius 17.6.
        /// </summary>
        void Blast(Vector2 p, float size)
        {
            size *= 1.6f;
            // Sorting orders from effectsOrder + 4 for the sparks down to effectsOrder for the
            // smoke keep the hottest layers on top.
            Spawn(soft, p, Vector2.zero, .7f, size * .3f, size, new Color(1, 1, .9f), new Color(1, .6f, .15f, 0), effectsOrder + 3);
            Spawn(soft, p, UnityEngine.Random.insideUnitCircle * .6f, 1.4f, size * .4f, size * 1.35f, new Color(1, .62f, .12f), new Color(.5f, .12f, .05f, 0), effectsOrder + 2, drag: .5f, gravity: .8f);
            Spawn(soft, p, UnityEngine.Random.insideUnitCircle * .8f, 1.1f, size * .3f, size * 1.1f, new Color(1f, .35f, .08f, 0.9f), new Color(.3f, .08f, .05f, 0), effectsOrder + 1, drag: .5f, gravity: .6f);
            Spawn(soft, p, UnityEngine.Random.insideUnitCircle * .4f, 2.6f, size * .5f, size * 1.8f, new Color(.28f, .24f, .23f, .75f), new Color(.1f, .12f, .14f, 0), effectsOrder, drag: .3f, gravity: .9f);
            for (int i = 0; i < 7; i++)
            {
                var v = UnityEngine.Random.insideUnitCircle.normalized * UnityEngine.Random.Range(6f, 14f);
                // The sparks shrink from 0.5 to 0.15 while strong drag (2) stops them quickly and
                // gravity −2 pulls them down.
                Spawn(soft, p, v, .7f, .5f, .15f, new Color(1f, .9f, .5f), new Color(1f, .3f, .05f, 0), effectsOrder + 4, drag: 2, gravity: -2);
            }
            FlashLight(p, size * 2.2f, 2.5f, 0.6f, new Color(1, 0.6f, 0.25f));
        }

        /// <summary>
        /// Lights are registered as particles so Update fades and destroys them; only life and
        /// lightIntensity matter for such records.
        /// </summary>
        void FlashLight(Vector2 p, float radius, float intensity, float life, Color color)
        {
            var light = new GameObject("fx light").AddComponent<Light2D>();
            light.transform.SetParent(fxRoot, false);
            light.transform.position = p;
            light.lightType = Light2D.LightType.Point;
            light.pointLightOuterRadius = radius;
            // The inner radius is 20% of the outer radius.
            light.pointLightInnerRadius = radius * 0.2f;
            light.color = color;
            light.intensity = intensity;
            particles.Add(new Particle { light = light, lightIntensity = intensity, life = life });
        }

        // ------------------------------------------------------------ section on its own
        // Builds the detached piece: the player, the control panels, the repair modules and
        // the lights inside the command section are carried along, the hull art overlapping
        // it is copied. Sprite masks show the copies inside the section and the rest outside.
        Transform BuildDetachedSection()
        {
            // Takes the axis-aligned bounds of the section outline and creates a root at their
            // center. Objects whose pivot lies inside the outline are carried into that root, and
            // overlapping hull sprites are copied into it. Two sprite masks, one fixed and one
            // moving, split the visible art between the stationary ship and the moving copy.
            var layout = game.layout;
            var outline = layout.mainSection;
            var min = outline[0];
            var max = outline[0];
            foreach (var p in outline) { min = Vector2.Min(min, p); max = Vector2.Max(max, p); }
            var bounds = new Rect(min, max - min);
            var center = bounds.center;

            var detached = new GameObject("Detached Command Section").transform;
            detached.position = center;

            // carried objects stop simulating and draw above the rest of the ship
            var moved = new HashSet<Transform>();
            // Skips null items, items already carried, and items whose pivot lies outside the
            // section, because the test uses only the position. Stops their physics so they move
            // only with the parent, raises their sorting above the ship, and reparents them with
            // world positions kept.
            void Carry(Transform item)
            {
                if (!item || moved.Contains(item) || !layout.InMainSection(item.position)) return;
                moved.Add(item);
                // DepthSort components are disabled, inactive ones included, before the sorting
                // orders are raised below.
                foreach (var depth in item.GetComponentsInChildren<DepthSort>(true)) depth.enabled = false;
                foreach (var body in item.GetComponentsInChildren<Rigidbody2D>())
                {
                    body.linearVelocity = Vector2.zero;
                    body.simulated = false;
                }
                // Sorting groups are raised, but renderers inside a group are left alone because
                // the group decides their order. For example 150 becomes 20150, while 15000 is
                // capped at 32000.
                foreach (var group in item.GetComponentsInChildren<SortingGroup>(true))
                    group.sortingOrder = Mathf.Min(32000, group.sortingOrder + sectionOrderOffset);
                foreach (var renderer in item.GetComponentsInChildren<Renderer>(true))
                    if (!renderer.gameObject.GetComponentInParent<SortingGroup>()) renderer.sortingOrder = Mathf.Min(32000, renderer.sortingOrder + sectionOrderOffset);
                item.SetParent(detached, true);
            }
            if (game.Player) Carry(game.Player.transform);
            // The carry order is player, panels, repair modules, then lights; items already
            // carried are skipped through the moved set.
            foreach (var panel in game.progress.panels) if (panel) Carry(panel.transform);
            foreach (var module in FindObjectsByType<RepairModule>()) Carry(module.transform);
            // Runs after the player, panels and modules are carried, so their world-space canvases
            // stay visible while every other world-space canvas is hidden.
            foreach (var canvas in FindObjectsByType<Canvas>())
                if (canvas.renderMode == RenderMode.WorldSpace && !canvas.transform.IsChildOf(detached)) canvas.enabled = false;
            foreach (var light in FindObjectsByType<Light2D>())
                if (light.lightType != Light2D.LightType.Global && !light.GetComponentInParent<RepairModule>() && !light.GetComponentInParent<ControlPanel>() && !light.GetComponentInParent<PlayerMovement>())
                    Carry(light.transform);

            // hull structure: copied, not moved
            foreach (var renderer in layout.shipArt ? layout.shipArt.GetComponentsInChildren<SpriteRenderer>() : FindObjectsByType<SpriteRenderer>())
            {
                // With no shipArt assigned, every SpriteRenderer in the scene is a candidate.
                // Disabled, sprite-less, inactive, already detached and effect renderers are
                // skipped.
                if (!renderer.enabled || !renderer.sprite || !renderer.gameObject.activeInHierarchy
                    || renderer.transform.IsChildOf(detached) || renderer.transform.IsChildOf(fxRoot)) continue;
                if (renderer.GetComponentInParent<CrewMember>()) continue;       // crew are not copied
                // The same −1000 threshold that HideShip uses, so these renderers are neither
                // copied nor masked.
                if (renderer.sortingOrder <= -1000) continue;
                var b = renderer.bounds;
                if (b.size.x > 150) continue;                                    // skip screen-wide overlays
                var copyBounds = new Rect((Vector2)b.min, (Vector2)b.size);
                // A coarse rectangle overlap test; the parts of a copy outside the outline are
                // hidden by the moving mask.
                if (!bounds.Overlaps(copyBounds)) continue;
                var copy = new GameObject(renderer.name + " (section)").transform;
                copy.SetPositionAndRotation(renderer.transform.position, renderer.transform.rotation);
                // The world scale becomes the local scale before reparenting; the new root has no
                // rotation and unit scale, and SetParent keeps world values, so the copy matches
                // the original.
                copy.localScale = renderer.transform.lossyScale;
                copy.SetParent(detached, true);
                var sprite = copy.gameObject.AddComponent<SpriteRenderer>();
                sprite.sprite = renderer.sprite;
                sprite.color = renderer.color;
                sprite.flipX = renderer.flipX;
                sprite.flipY = renderer.flipY;
                sprite.drawMode = renderer.drawMode;
                // Sliced and tiled sprites need their size copied; simple sprites take their size
                // from the scale.
                if (renderer.drawMode != SpriteDrawMode.Simple) sprite.size = renderer.size;
                sprite.sharedMaterial = renderer.sharedMaterial;
                sprite.sortingLayerID = renderer.sortingLayerID;
                sprite.sortingOrder = Mathf.Min(32000, renderer.sortingOrder + sectionOrderOffset);
                sprite.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
                // The original is switched to show only outside masks, so the fixed hole erases
                // the section's area from it.
                renderer.maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
            }

            var shape = ProceduralSprites.Polygon(outline, bounds, 384);       // filled section outline

            // Hole: stays where the section was, so the original art inside it is cut out of the ship.
            var hole = new GameObject("Command section hole").AddComponent<SpriteMask>();
            // Placed under the effects root, so it stays at the old section position. Its range
            // runs from −30000 to just below sectionOrderOffset, so it cuts the original art but
            // not the raised copies.
            hole.transform.SetParent(fxRoot, false);
            hole.transform.position = center;
            ConfigureMask(hole, shape, back: -30000, front: sectionOrderOffset - 1);

            // Mask: moves with the section, so the copies are only visible inside its outline.
            var mask = new GameObject("Command section mask").AddComponent<SpriteMask>();
            // The position is set before reparenting with world position kept, so the mask sits on
            // the section center and then moves with the root. Its range from sectionOrderOffset −
            // 1 up to 32767 covers the raised copies, which show only inside it.
            mask.transform.position = center;
            mask.transform.SetParent(detached, true);
            ConfigureMask(mask, shape, back: sectionOrderOffset - 1, front: 32767);
            return detached;
        }

        /// <summary>
        /// Limits a mask to a custom sorting range on the Default layer; pixels of the outline
        /// sprite with alpha above 0.5 count as inside. Renderers on other sorting layers are
        /// outside both ranges.
        /// </summary>
        static void ConfigureMask(SpriteMask mask, Sprite sprite, int back, int front)
        {
            mask.sprite = sprite;
            mask.alphaCutoff = 0.5f;
            mask.isCustomRangeActive = true;
            mask.backSortingLayerID = mask.frontSortingLayerID = SortingLayer.NameToID("Default");
            mask.backSortingOrder = back;
            mask.frontSortingOrder = front;
        }

        /// <summary>
        /// Disables every renderer except effects, the detached section, camera children and
        /// sprites at order −1000 or below. Hides world-space canvases and non-global lights
        /// outside the section and the effects root. When no section was built, nothing is kept
        /// back on section grounds.
        /// </summary>
        void HideShip()
        {
            foreach (var renderer in FindObjectsByType<Renderer>())
            {
                if (renderer.transform.IsChildOf(fxRoot)) continue;
                if (section && renderer.transform.IsChildOf(section)) continue;
                if (renderer is SpriteRenderer sr && sr.sortingOrder <= -1000) continue;
                if (cam && renderer.transform.IsChildOf(cam.transform)) continue;
                renderer.enabled = false;
            }
            foreach (var canvas in FindObjectsByType<Canvas>())
                if (canvas.renderMode == RenderMode.WorldSpace && (!section || !canvas.transform.IsChildOf(section)))
                    canvas.enabled = false;
            foreach (var light in FindObjectsByType<Light2D>())
                if (light.lightType != Light2D.LightType.Global && !light.transform.IsChildOf(fxRoot) && (!section || !light.transform.IsChildOf(section))) light.enabled = false;
        }

        // ------------------------------------------------------------ camera helpers
        IEnumerator Intro(string text, Vector2 focus, float size)
        {
            // Sets the caption and eases the camera from its current base to the focus and size
            // over one second of Dt. The bars reach full height at 0.35 s. Without a camera only
            // the letterbox and the timing run.
            caption.text = text;
            float fromSize = cam ? cam.orthographicSize : size;
            var from = cameraBase;
            for (float t = 0; t < 1; t += Dt)
            {
                float k = Smooth(t);
                // The bars open faster than the camera moves, reaching full height at 35% of the
                // second.
                Letterbox(Mathf.Clamp01(t / 0.35f));
                if (cam)
                {
                    cameraBase = Vector3.Lerp(from, new Vector3(focus.x, focus.y, from.z), k);
                    cam.orthographicSize = Mathf.Lerp(fromSize, size, k);
                }
                yield return null;
            }
            Letterbox(1);
        }

        /// <summary>
        /// Unlike Intro, it ends by snapping exactly to the target, so the last eased frame cannot
        /// leave a small gap; with no camera it ends at once.
        /// </summary>
        IEnumerator CameraTo(Vector2 focus, float size, float seconds)
        {
            if (!cam) yield break;
            var from = cameraBase;
            float fromSize = cam.orthographicSize;
            for (float t = 0; t < seconds; t += Dt)
            {
                float k = Smooth(t / seconds);
                cameraBase = Vector3.Lerp(from, new Vector3(focus.x, focus.y, from.z), k);
                cam.orthographicSize = Mathf.Lerp(fromSize, size, k);
                yield return null;
            }
            cameraBase = new Vector3(focus.x, focus.y, from.z);
            cam.orthographicSize = size;
        }

        IEnumerator Wait(float seconds)
        {
            // Counts Dt, so fast-forward shortens waits too.
            for (float t = 0; t < seconds; t += Dt) yield return null;
        }

        /// <summary>
        /// Smoothstep: the input is clamped to 0..1, and 3t² − 2t³ starts and ends flat, e.g. 0.25
        /// maps to 0.156.
        /// </summary>
        static float Smooth(float t)
        {
            t = Mathf.Clamp01(t);
            return t * t * (3 - 2 * t);
        }

        /// <summary>
        /// Union of all child renderer bounds; with no renderers it returns zero size at the
        /// object's position, which CargoLoss treats as "use the fallback center".
        /// </summary>
        static Bounds Bounds(GameObject go)
        {
            var all = go.GetComponentsInChildren<Renderer>();
            if (all.Length == 0) return new Bounds(go.transform.position, Vector3.zero);
            var b = all[0].bounds;
            foreach (var r in all) b.Encapsulate(r.bounds);
            return b;
        }

        /// <summary>
        /// A ring that rises at 1.2 to 2.6 units per second with a slight sideways drift. Gravity
        /// 0.8 speeds the rise up, the ring grows 30% and fades out over 1.2 to 2.2 seconds, and it
        /// wobbles.
        /// </summary>
        void Bubble(Vector2 p, int order, float sizeMin, float sizeMax)
        {
            float size = UnityEngine.Random.Range(sizeMin, sizeMax);
            Spawn(ring, p, new Vector2(UnityEngine.Random.Range(-0.3f, 0.3f), UnityEngine.Random.Range(1.2f, 2.6f)),
                UnityEngine.Random.Range(1.2f, 2.2f), size, size * 1.3f,
                new Color(0.85f, 0.95f, 1f, 0.85f), new Color(0.85f, 0.95f, 1f, 0), order,
                spin: UnityEngine.Random.value * 5, drag: 0.2f, gravity: 0.8f, wobble: true);
        }

        void Spawn(Sprite sprite, Vector2 p, Vector2 velocity, float life, float scaleFrom, float scaleTo,
            Color from, Color to, int order, float spin = 0, float drag = 0, float gravity = 0, bool wobble = false)
        {
            // Each effect gets its own object under the effects root, with a random initial
            // rotation so repeated sprites do not line up.
            var go = new GameObject("fx", typeof(SpriteRenderer));
            go.transform.SetParent(fxRoot, false);
            go.transform.position = p;
            go.transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.value * 360);
            var renderer = go.GetComponent<SpriteRenderer>();
            renderer.sprite = sprite;
            renderer.sortingOrder = order;
            renderer.color = from;
            if (unlit) renderer.sharedMaterial = unlit;                     // full glow independent of the 2D lights
            go.transform.localScale = Vector3.one * scaleFrom;
            particles.Add(new Particle
            {
                renderer = renderer, velocity = velocity, life = life, spin = spin,
                drag = drag, gravity = gravity, scaleFrom = scaleFrom, scaleTo = scaleTo,
                from = from, to = to, wobble = wobble
            });
        }

        // ------------------------------------------------------------ cutscene UI
        void BuildUi()
        {
            // Overlay canvas at sorting order 4500 that scales against 1600×1000 in Expand mode.
            // The root layer is switched off here and toggled by Begin and End through
            // topBar.parent.
            var go = new GameObject("Cutscene UI", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            go.transform.SetParent(transform, false);
            var canvas = go.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 4500;
            var scaler = go.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1600, 1000);
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;

            var root = Stretch("Layer", go.transform);
            // A full-screen image that stays transparent except during Explosion; it does not
            // block clicks.
            flash = Stretch("Flash", root).gameObject.AddComponent<Image>();
            flash.color = Color.clear;
            flash.raycastTarget = false;

            // y = 1 anchors the top bar to the top edge and y = 0 anchors the bottom bar to the
            // bottom edge; see Bar for how they grow.
            topBar = Bar("Top bar", root, 1);
            bottomBar = Bar("Bottom bar", root, 0);

            // The caption sits inside the bottom bar, and the hint and ending label share the top
            // bar, so all three only show while the bars are open.
            caption = Label(bottomBar, 30, TextAnchor.MiddleCenter, new Color(.95f, .94f, .89f));
            hint = Label(topBar, 16, TextAnchor.MiddleRight, new Color(.64f, .72f, .73f));
            hint.rectTransform.offsetMax = new Vector2(-40, 0);
            endingLabel = Label(topBar, 26, TextAnchor.MiddleLeft, new Color(.95f, .7f, .37f));
            // A wider right margin keeps the left-aligned ending label from running into the
            // right-aligned hint.
            endingLabel.rectTransform.offsetMax = new Vector2(-300, 0);

            root.gameObject.SetActive(false);
        }

        /// <summary>
        /// Sets both bars to the smoothstepped height and fades the three texts linearly with k,
        /// the hint to 80% at most. With the default 110, k = 0.5 gives bars 55 units tall.
        /// </summary>
        void Letterbox(float k)
        {
            float h = letterboxHeight * Smooth(k);
            topBar.sizeDelta = new Vector2(0, h);
            bottomBar.sizeDelta = new Vector2(0, h);
            caption.color = new Color(caption.color.r, caption.color.g, caption.color.b, k);
            hint.color = new Color(hint.color.r, hint.color.g, hint.color.b, k * .8f);
            endingLabel.color = new Color(endingLabel.color.r, endingLabel.color.g, endingLabel.color.b, k);
        }

        /// <summary>
        /// Fills the parent with zero offsets.
        /// </summary>
        static RectTransform Stretch(string name, Transform parent)
        {
            var rt = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rt.SetParent(parent, false);
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = rt.offsetMax = Vector2.zero;
            return rt;
        }

        /// <summary>
        /// The pivot sits on the anchored edge, so growing sizeDelta.y extends the bar inward from
        /// the screen edge. Width follows the anchors because sizeDelta.x is 0.
        /// </summary>
        static RectTransform Bar(string name, Transform parent, float y)
        {
            var rt = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rt.SetParent(parent, false);
            rt.anchorMin = new Vector2(0, y);
            rt.anchorMax = new Vector2(1, y);
            rt.pivot = new Vector2(0.5f, y);
            rt.sizeDelta = Vector2.zero;
            var image = rt.gameObject.AddComponent<Image>();
            image.color = Color.black;
            image.raycastTarget = false;
            return rt;
        }

        /// <summary>
        /// A stretched text inset 40 units on each side that shrinks to fit, down to 12 points,
        /// when the string is too long for the bar.
        /// </summary>
        static Text Label(RectTransform parent, int size, TextAnchor align, Color color)
        {
            var rt = Stretch("Text", parent);
            rt.offsetMin += new Vector2(40, 0);
            rt.offsetMax += new Vector2(-40, 0);
            var text = rt.gameObject.AddComponent<Text>();
            text.font = GameFont.Main;
            text.fontSize = size;
            text.alignment = align;
            text.color = color;
            text.raycastTarget = false;
            text.resizeTextForBestFit = true;
            text.resizeTextMinSize = 12;
            text.resizeTextMaxSize = size;
            return text;
        }
    }
}
