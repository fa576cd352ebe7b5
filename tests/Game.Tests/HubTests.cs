/*
 * Drives the Hub scene through the host's text commands, as a player would. Each test starts a
 * scene, runs frames, and clicks buttons by label or objects by the screen position that At reads
 * from the host's screen dump. It then checks the loaded level, the screen text, and the badge
 * state kept by PlayerHandler and the Badge components. GoToBoard is the shared path to the badge
 * board used by three of the tests.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	public class HubTests : GameTest {
		// Where the screen shows an object, to click it as a player would
		string At(string name) {
			// The name goes into the pattern unescaped, and group 1 captures the two integers
			// after "at", e.g. "(object) BadgePoster  at 300 200" yields "300 200", ready to
			// follow "clickat ".
			Match m = Regex.Match(Screen, @"\(object\) " + name + @"  at (\d+ \d+)");
			// On failure the whole screen dump goes into the message, so a missing object shows
			// what was there instead.
			Assert.True(m.Success, name + " is not on the screen:\n" + Screen);
			return m.Groups[1].Value;
		}

		Badge BadgeOf(playerAchivement a) {
			// Single throws unless exactly one Badge in the scene has this achievement type.
			return Object.FindObjectsOfType<Badge>().Single(b => b.achivementType == a);
		}

		void GoToBoard() {
			// At runs while the argument array is built, before any of these four commands, so the
			// poster's position is read from the screen as it stood beforehand; "frames 80" leaves
			// time for the camera move.
			Do("frames 3", "click Cancel", "clickat " + At("BadgePoster"), "frames 80");
		}

		[Fact]
		public void TheHubOpensWithTheLobbyTheBackButtonGoesToTheTitleScreenAndTheDoorToTheTheatre() {
			Start("TitleScreen");
			// About 70 frames on the title screen are enough for it to hand over to the Hub by
			// itself.
			Do("frames 70");
			Assert.Equal("Hub", Application.loadedLevelName);
			Assert.Contains("\"Village games\"", Screen);
			Do("click Back to the title screen", "frames 3");
			Assert.Equal("TitleScreen", Application.loadedLevelName);
			Do("frames 70");
			Assert.Equal("Hub", Application.loadedLevelName);

			Do("clickat " + At("TheatreDoor"), "frames 3");
			Assert.Equal("Theater", Application.loadedLevelName);
			Assert.DoesNotContain("Village games", Screen);
			Assert.Contains("\"Script 1\"", Screen);

			// the theatre's quit comes back to the Hub, whose lobby opens again, and so does the village door
			Do("frames 2", "click Theatre/GUI/cancel", "frames 70");
			Assert.Equal("Hub", Application.loadedLevelName);
			Assert.Contains("\"Village games\"", Screen);
			// The lobby is closed first so that its reappearance after the village door is caused
			// by the door alone.
			Do("click Cancel", "frames 3");
			Assert.DoesNotContain("Village games", Screen);
			Do("clickat " + At("VillageDoor"), "frames 3");
			Assert.Contains("\"Village games\"", Screen);
		}

		[Fact]
		public void ThePosterMovesTheCameraToTheBoardWhereBadgesTellTheirStatusAndBackReturns() {
			Start("Hub");
			Vector3 start = Camera.main.transform.position;
			GoToBoard();
			Assert.True((Camera.main.transform.position - new Vector3(0, 9, 5.05f)).magnitude < 0.01f);
			// "mouse" only hovers, which shows the badge's name with its locked state and its
			// description.
			Do("mouse " + At("BadgeCriticalThinkingOne"), "frames 2");
			Assert.Contains("\"Talk to One Master - Locked\"", Screen);
			Assert.Contains("Talk to a competitive actor on their own.", Screen);
			Do("click Back", "frames 80");
			Assert.True((Camera.main.transform.position - start).magnitude < 0.01f);
			Assert.DoesNotContain("Talk to One Master", Screen);
		}

		[Fact]
		public void TheTeacherCodeUnlocksABadgeForTheSignedInPlayerForTheNextRun() {
			Start("Hub", "Anna");
			GoToBoard();
			// A wrong code is tried first: it must leave the badge locked and show the refusal.
			Do("clickat " + At("BadgeCreativeThinkingFour"), "frames 3", "type guess", "click Accept", "frames 3");
			Assert.Contains("\"That code is not right\"", Screen);
			Assert.False(PlayerHandler.get.HasAchivementBeenUnlocked(playerAchivement.CreativeThinkingFour));

			Do("type teacherBadge", "click Accept", "frames 3");
			Assert.Contains("\"You unlocked the badge: Working Together\"", Screen);
			Assert.True(PlayerHandler.get.HasAchivementBeenUnlocked(playerAchivement.CreativeThinkingFour));
			Do("click Back", "mouse " + At("BadgeCreativeThinkingFour"), "frames 2");
			Assert.Contains("\"Working Together - Unlocked\"", Screen);

			// Starting again with the same player checks that the unlock outlived the first
			// session, and that it unlocked only that one badge.
			Start("Hub", "Anna");
			Do("frames 3");
			Assert.True(BadgeOf(playerAchivement.CreativeThinkingFour).unlocked);
			Assert.False(BadgeOf(playerAchivement.CreativeThinkingThree).unlocked);
		}

		[Fact]
		public void SignedOutTheCodeUnlocksNothingAndOnlyTeacherBadgesAskForIt() {
			Start("Hub");
			GoToBoard();
			// A badge that is not a teacher badge opens no code prompt.
			Do("clickat " + At("BadgeEmotionalOne"), "frames 3");
			Assert.DoesNotContain("teacher's code", Screen);
			// Signed out, even the right code unlocks nothing, because no player is logged in to
			// keep it.
			Do("clickat " + At("BadgeCreativeThinkingThree"), "frames 3", "type teacherBadge", "click Accept", "frames 3");
			Assert.DoesNotContain("You unlocked", Screen);
			Assert.False(PlayerHandler.get.isPlayerLoggedIn);
			Assert.False(BadgeOf(playerAchivement.CreativeThinkingThree).unlocked);
		}
	}
}
