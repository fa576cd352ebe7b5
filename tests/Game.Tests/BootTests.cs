/*
 * Runs the title screen and checks that after five frames it shows Loading with the volume below
 * one, and sixty frames later the Hub is loaded at full volume.
 */
using UnityEngine;
using UnityEngine.Internal;
using Xunit;

namespace Game.Tests {
	public class BootTests : GameTest {
		[Fact]
		public void TitleScreenFadesOutShowsLoadingAndLoadsTheHub() {
			Start("TitleScreen");
			Do("frames 5");
			Assert.Contains("\"Loading...\"", Screen);
			Assert.True(AudioListener.volume < 1);
			Do("frames 60");
			Assert.Equal("Hub", Application.loadedLevelName);
			Assert.DoesNotContain("Loading", Screen);
			Assert.Equal(1, AudioListener.volume, 3);
		}
	}
}
