/*
 * Follows the launch scene on the clock: half faded in at 0.5 seconds, fully in at 1.2, still
 * active at 3.0, and replaced by the main scene by 3.1.
 */
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LaunchTests
    {
        [Fact]
        public void LaunchFadesInThenLoadsMainScene()
        {
            Play.Boot();
            Play.Run("wait 0.5");
            Assert.Contains("Launch (0, 0) alpha=0.50", Play.Run("show"));
            Play.Run("wait 0.7");
            Assert.Equal(1f, Object.FindObjectOfType<CanvasGroup>().alpha);
            Play.Run("wait 1.8");
            Assert.Equal("launch", Player.ActiveScene);
            Play.Run("wait 0.1");
            Assert.Equal("mainScene", Player.ActiveScene);
            Assert.DoesNotContain("Launch", Play.Run("show"));
        }
    }
}
