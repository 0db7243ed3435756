using System.IO;
using UnityEngine;
using Xunit;

namespace CosmicIntern.Tests
{
    [Collection("engine")]
    public class AchievementStoreTests
    {
        [Fact]
        public void UnlockIsSavedReadBackFromTheFileAndAnnouncedOnce()
        {
            var prefs = Path.GetTempFileName();
            EngineHost.SetPrefsFile(prefs);
            var announced = 0;
            AchievementStore.Unlocked += entry => announced++;

            AchievementStore.Unlock("precious");
            AchievementStore.Unlock("precious");
            EngineHost.SetPrefsFile(prefs);

            Assert.True(AchievementStore.IsUnlocked("precious"));
            Assert.Equal(1, AchievementStore.UnlockedCount);
            Assert.Equal(1, announced);
            File.Delete(prefs);
        }
    }
}
