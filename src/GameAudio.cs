/*
 * Drives the game's sound from one component that sits beside the GameManager. Awake builds six
 * non-spatial child AudioSources and subscribes to the game's Began, Finished and system Activated
 * events, which start or stop the siren and music. Update then polls game state each frame to
 * pause with the menu, ease music toward a target volume, cut each siren after sirenSeconds,
 * follow the player's body speed for footsteps and fire the final-minute alarm once. The static
 * PlayLaunch and PlayAchievement reach the live component through Instance and do nothing while it
 * is unset.
 */
using UnityEngine;

namespace CosmicIntern
{
    /// <summary>
    /// Sound manager. Music and effects are kept simple: a main theme that begins
    /// with the self-destruct timer; a siren at game start and whenever the player
    /// knocks out a system; footsteps while the captain walks; a second warning
    /// as the last minute runs out. When a clip is left empty the manager stays quiet.
    /// </summary>
    public sealed class GameAudio : MonoBehaviour
    {
        [Tooltip("Main theme: starts with the self-destruct timer.")]
        public AudioClip music;
        [Tooltip("Siren: game start and every system the player knocks out.")]
        public AudioClip siren;
        [Tooltip("Looped while the captain walks.")]
        public AudioClip footsteps;
        [Tooltip("Siren looped through the last minute of the self-destruct timer (the music stops).")]
        public AudioClip minuteWarning;
        [Tooltip("Escape pods / command section leaving the ship.")]
        public AudioClip launch;
        public AudioClip achievement;

        [Min(0.01f)] public float musicFadeSeconds = 0.5f;
        [Min(1f)] [Tooltip("The siren clip is long; each alarm plays this many seconds and fades out.")]
        public float sirenSeconds = 6f;
        [Range(0f, 1f)] public float musicVolume = 0.7f;
        [Range(0f, 1f)] public float sirenVolume = 0.8f;
        [Range(0f, 1f)] public float footstepVolume = 0.6f;
        [Range(0f, 1f)] public float effectVolume = 1f;
        [Min(0f)] public float walkSpeedThreshold = 0.6f;

        public static GameAudio Instance { get; private set; }

        GameManager game;
        AudioSource musicSource, sirenSource, stepSource, effectSource, finalSource, uiSource;
        float musicFade, musicTarget;
        /// <summary>
        /// Starting above 60 means the first timer reading at or below 60 counts as a crossing,
        /// even if the timer starts inside the last minute.
        /// </summary>
        float lastRemaining = float.MaxValue;
        bool warned;
        /// <summary>
        /// A large start age makes the siren volume Clamp01(6 - 100) = 0 with the default
        /// sirenSeconds until PlaySiren resets it.
        /// </summary>
        float sirenAge = 100f;
        bool menuPaused;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics() => Instance = null;

        void Awake()
        {
            // Set unconditionally, so a second GameAudio replaces the first as Instance.
            Instance = this;
            // Needs a GameManager on this same GameObject with its systems assigned by now, since
            // both are dereferenced below without checks.
            game = GetComponent<GameManager>();
            musicSource = Source("Music", loop: true);
            sirenSource = Source("Siren", loop: false);
            stepSource = Source("Footsteps", loop: true);
            effectSource = Source("Effects", loop: false);
            finalSource = Source("Final minute siren", loop: true);
            uiSource = Source("Interface", loop: false);
            musicSource.clip = music;
            stepSource.clip = footsteps;
            sirenSource.clip = siren;
            finalSource.clip = minuteWarning;
            game.Began += OnBegan;
            game.Finished += OnFinished;
            game.systems.Activated += OnSystemActivated;
        }

        /// <summary>
        /// Each channel gets its own child object so its volume and pause state are independent.
        /// spatialBlend 0 makes it 2D, and ignoreListenerPause keeps it running through
        /// AudioListener.pause, so pausing is handled in Update instead.
        /// </summary>
        AudioSource Source(string name, bool loop)
        {
            GameObject holder = new GameObject($"Audio / {name}");
            holder.transform.SetParent(transform, false);
            AudioSource source = holder.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.loop = loop;
            source.spatialBlend = 0f;
            source.ignoreListenerPause = true;
            return source;
        }

        void OnDestroy()
        {
            if (Instance == this) Instance = null;
            // The GameManager may already be destroyed during teardown, and Unity's null check
            // catches that.
            if (!game) return;
            game.Began -= OnBegan;
            game.Finished -= OnFinished;
            if (game.systems) game.systems.Activated -= OnSystemActivated;
        }

        void OnBegan()
        {
            PlaySiren();
            if (music)
            {
                // The music starts silent and Update raises it toward musicTarget over
                // musicFadeSeconds.
                musicFade = 0f;
                musicTarget = 1f;
                musicSource.Play();
            }
        }

        void OnFinished()
        {
            // Update fades the music out and then stops it. Footsteps are paused rather than
            // stopped.
            musicTarget = 0f;
            sirenSource.Stop();
            finalSource.Stop();
            stepSource.Pause();
        }

        void OnSystemActivated(SystemId id) => PlaySiren();

        void PlaySiren()
        {
            if (!siren) return;
            // Stopping first restarts the clip from its beginning, so a knockout during a running
            // siren gives a full-length alarm again.
            sirenSource.Stop();
            sirenSource.Play();
            sirenAge = 0f;
        }

        public static void PlayLaunch()
        {
            if (Instance && Instance.launch) Instance.effectSource.PlayOneShot(Instance.launch);
        }

        public static void PlayAchievement()
        {
            // Uses uiSource, which the menu pause in Update skips, so the sound still plays over
            // the menu.
            if (Instance && Instance.achievement) Instance.uiSource.PlayOneShot(Instance.achievement, AudioPreferences.Effects);
        }

        void Update()
        {
            // Pause with the rest of the game (the sound manager always ticks).
            bool inMenu = GameMenus.Instance && GameMenus.Instance.IsOpen && game.Started && !game.Ended;
            // inMenu is true only while a game is running, so the menu never pauses audio before
            // the start or after the end.
            if (inMenu != menuPaused)
            {
                menuPaused = inMenu;
                foreach (AudioSource source in new[] { musicSource, sirenSource, finalSource, stepSource, effectSource })
                    if (inMenu) source.Pause(); else source.UnPause();
            }
            // While paused, the fade, siren age and minute check all freeze, because they advance
            // on unscaled time.
            if (menuPaused) return;

            // Music fade
            musicFade = Mathf.MoveTowards(musicFade, musicTarget, Time.unscaledDeltaTime / musicFadeSeconds);
            // Stops the source once it has fully faded out. With a 0.5 s fade, the level falls
            // from 1 to 0 in half a second.
            if (musicTarget == 0f && musicFade == 0f && musicSource.isPlaying) musicSource.Stop();
            float effects = AudioPreferences.Effects;
            musicSource.volume = musicVolume * AudioPreferences.Music * musicFade;

            // Siren rings out then fades: the clip itself is longer than one alarm.
            sirenAge += Time.unscaledDeltaTime;
            // With sirenSeconds 6 the siren is at full volume until age 5 and then fades linearly.
            // At age 5.5 the factor is Clamp01(0.5) = 0.5.
            sirenSource.volume = sirenVolume * effects * Mathf.Clamp01(sirenSeconds - sirenAge);
            if (sirenSource.isPlaying && sirenAge > sirenSeconds) sirenSource.Stop();

            // The final-minute siren has no fade and loops until the game finishes.
            finalSource.volume = sirenVolume * effects;
            stepSource.volume = footstepVolume * effects;
            effectSource.volume = effectVolume * effects;

            // Footsteps while the captain is moving.
            bool walking = footsteps && game.Player
                && !game.Ended && Time.timeScale > 0f && !game.InputBlocked && game.Player.Body
                && game.Player.Body.linearVelocity.magnitude > walkSpeedThreshold;
            // Pause rather than Stop, so the footsteps resume mid-clip when walking starts again.
            if (walking && !stepSource.isPlaying) stepSource.Play();
            else if (!walking && stepSource.isPlaying) stepSource.Pause();

            // Siren for the last minute of the self-destruct timer, music goes quiet.
            if (game.timer.Running && !game.Ended)
            {
                float remaining = game.timer.Remaining;
                // Fires on the first downward crossing of 60 seconds, and only once because warned
                // is never reset.
                if (!warned && lastRemaining > 60f && remaining <= 60f)
                {
                    warned = true;
                    if (minuteWarning) finalSource.Play();
                    musicTarget = 0f;
                    game.hud.Warn(Loc.T("notify.minute"), game.hud.urgentNotificationDuration);
                }
                lastRemaining = remaining;
            }
        }
    }
}
