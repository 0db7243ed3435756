using System;
using System.IO;
using System.Linq;
using CosmicIntern.Example;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace CosmicIntern.Tests
{
    [CollectionDefinition("engine", DisableParallelization = true)]
    public class EngineCollection { }

    /// <summary>
    /// Boots the example's scene on the stand-in with a fresh prefs file, and drives it with the
    /// example's own host calls.
    /// </summary>
    [Collection("engine")]
    public abstract class SceneTest : IDisposable
    {
        protected readonly string prefs = Path.GetTempFileName();

        protected SceneTest()
        {
            Host.Boot(prefs);
            Host.Wait(0.5f);
        }

        /// <summary>Fails a test in which a script threw (the stand-in reports each to standard error).</summary>
        public virtual void Dispose()
        {
            File.Delete(prefs);
            Assert.Equal(0, EngineHost.Exceptions);
        }

        /// <summary>What the screen shows, one text a line.</summary>
        protected static string Screen => string.Join("\n", Host.Texts().Select(t => t.text));

        protected static Vector2 Where(string text) => Host.Texts().First(t => t.text == text).centre;

        protected static void Click(string text)
        {
            var at = Where(text);
            Host.Click(at.x, at.y);
        }

        protected static void Press(Key key) => Host.Press(key);

        protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindAnyObjectByType<T>();

        /// <summary>Reboots as the next run of the program does, with the same prefs file.</summary>
        protected void Restart()
        {
            Host.Boot(prefs);
            Host.Wait(0.5f);
        }

        /// <summary>Clicks PLAY on the main menu and waits for the run to begin.</summary>
        protected static GameManager Play()
        {
            Click("PLAY");
            Host.Wait(0.5f);
            return Find<GameManager>();
        }
    }
}
