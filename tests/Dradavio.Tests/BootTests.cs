/*
 * Starts the game from cold and checks the boot sequence. Right after Game.Start the UIStartAni
 * logo exists and the title menu does not. After 300 frames the title is active, the logo is gone
 * or inactive, and the build version and the start music appear on screen.
 */
using Xunit;

namespace Dradavio.Tests
{
    public class BootTests
    {
        [Fact]
        public void LogoThenLoadingThenTitleMenuWithVersionAndMusic()
        {
            Game.Start();
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIStartAni>());
            Assert.Null(UnityEngine.Object.FindObjectOfType<UIStartGame>());
            Game.Frames(300);
            var title = UnityEngine.Object.FindObjectOfType<UIStartGame>();
            Assert.True(title.gameObject.activeInHierarchy);
            Assert.False(UnityEngine.Object.FindObjectOfType<UIStartAni>()?.gameObject.activeInHierarchy ?? false);
            Assert.Contains("Version " + GameVersion.BuildVer, Game.Screen);
            Assert.Contains("bgm_start", Game.Screen);
        }
    }
}
