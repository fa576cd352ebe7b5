/*
 * Exercises the framework's controllers in the Hub and TitleScreen scenes: notifications and
 * blocks, variables and their conditions, signals and pausing, and the string tables. Each test
 * starts a scene, steps frames with Do, then reads the drawn Screen text, the Log or the
 * controllers' state. The localization test changes the process culture and puts it back in a
 * finally block, so later tests keep the machine's culture.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	public class FrameworkBasicsTests : GameTest {
		[Fact]
		public void NotificationOptionRunsItsCallbackClosesAndReleasesTheWaitingLevelLoad() {
			Start("Hub");
			Do("frames 2");
			bool confirmed = false;
			GUIController.get.ShowNotification("Save the game?", Notification.OKButton("Save", () => confirmed = true), Notification.OKButton("Later"));
			// The notification is shown before the load is asked for, so the load waits on it:
			// sixty frames later the Hub is still loaded and the controller is waiting for the
			// user.
			LevelLoader.get.Load("TitleScreen");
			Do("frames 60");
			Assert.Contains("\"Save the game?\"", Screen);
			Assert.True(GUIController.get.waitingForUser);
			Assert.Equal("Hub", Application.loadedLevelName);

			// The click runs the Save callback at once, but the TitleScreen load only goes ahead
			// after the notification has closed, which the forty frames allow for.
			Assert.Equal(string.Empty, Do("click Save"));
			Assert.True(confirmed);
			Do("frames 40");
			Assert.False(GUIController.get.IsNotificationInStack());
			Assert.Equal("TitleScreen", Application.loadedLevelName);
		}

		[Fact]
		public void BlocksAndFadingNotificationsShowAndGo() {
			Start("Hub");
			Do("frames 2");
			GUIController.GUIBlock block = GUIController.get.ShowBlock(b => GUI.Label(new Rect(10, 10, 200, 20), "Score 12"));
			// The block redraws its label through the callback on every GUI pass and stays until
			// CloseBlock. The fading notification is still drawn after ten frames and is gone
			// after a hundred.
			GUIController.get.ShowFadingNotification("Well done", new Rect(100, 100, 300, 40), 1);
			Do("frames 10");
			Assert.Contains("\"Score 12\"", Screen);
			Assert.Contains("\"Well done\"", Screen);
			Do("frames 90");
			Assert.DoesNotContain("Well done", Screen);
			GUIController.get.CloseBlock(block);
			Do("frames 3");
			Assert.DoesNotContain("Score 12", Screen);
			Assert.False(GUIController.get.IsBlockOnTopOfStack(block));
			// One block is still counted after this one closes, so the test checks for that one
			// remaining block rather than an empty stack.
			Assert.Equal(1, GUIController.get.noOfBlocksInStack);
			Assert.False(GUIController.get.AreOnlyBlocksOpen(new List<GUIController.GUIBlock> { block }));
		}

		[Fact]
		public void VariablesTellSubscribersAndConditionsEvaluate() {
			Start("Hub");
			List<string> told = new List<string>();
			// Whole-variable subscribers get the values before and after the change, and prefix
			// subscribers also get the variable's name. Traced: SetVariable gives 0>3;
			// ModifyVariable adds 4 within 0..5, so 7 is held to 5 (3>5); SetVariable with no
			// value sets Inventory_Key to 1; ClearVariable takes Coins back to 0.
			InfoController.get.SubscribeToVariable("Coins", (before, after) => told.Add(before + ">" + after));
			InfoController.get.SubscribeToPartialVariable("Inventory_", (v, before, after) => told.Add(v + ":" + after));
			InfoController.get.SetVariable("Coins", 3);
			InfoController.get.ModifyVariable("Coins", 4, 0, 5);
			InfoController.get.SetVariable("Inventory_Key");
			InfoController.get.ClearVariable("Coins");
			Assert.Equal(new[] { "0>3", "3>5", "Inventory_Key:1", "5>0" }, told);
			PartialVariableChanged gone = (v, before, after) => told.Add("gone");
			InfoController.get.SubscribeToPartialVariable("Score", gone);
			InfoController.get.UnsubscribeFromVariable("Score", gone);
			InfoController.get.SetVariable("HighScore", 9);
			Assert.Equal(9f, InfoController.get.GetVariable("HighScore"));
			// Setting HighScore after the handler was removed adds nothing, so the list keeps its
			// four entries.
			Assert.Equal(4, told.Count);
			// A cleared variable is no longer set but is still known, which is where IsVariableSet
			// and HasVariable part.
			Assert.False(InfoController.get.IsVariableSet("Coins"));
			Assert.True(InfoController.get.HasVariable("Coins"));

			InfoController.get.SetVariable("Level", 2);
			VariableCondition c = new VariableCondition { variable = "Level", value = 2 };
			// The array is indexed by each kind's integer value, so it must follow the order and
			// length of VARIABLE_CONDITION. The condition is compared with a bool, so it is turned
			// into one.
			bool[] expected = { true, true, false, false, false, true, true, true };
			foreach (VARIABLE_CONDITION kind in System.Enum.GetValues(typeof(VARIABLE_CONDITION))) {
				c.condition = kind;
				Assert.True(expected[(int)kind] == c, kind.ToString());
			}
			// A variable that was never set still satisfies IF_NOT.
			c.variable = "Unset";
			c.condition = VARIABLE_CONDITION.IF_NOT;
			Assert.True(c);
		}

		[Fact]
		public void SignalsReachSubscribersAndPauseStopsTime() {
			Start("Hub");
			List<string> heard = new List<string>();
			GameController.get.signalEvent += s => heard.Add(s);
			GameController.get.pauseEvent += () => heard.Add("paused");
			GameController.get.unpauseEvent += () => heard.Add("unpaused");
			GameController.get.SendSignal("DoorOpened");
			// The empty signal never shows up in heard, so it does not reach the subscribers.
			GameController.get.SendSignal(string.Empty);
			Assert.True(GameController.get.SignalSentThisFrame("DoorOpened"));
			// Ten paused frames leave Time.time where it was, and it moves on one frame after
			// unpausing. By then SignalSentThisFrame no longer reports the earlier signal.
			GameController.get.PauseGame();
			float at = Time.time;
			Do("frames 10");
			Assert.Equal(at, Time.time);
			GameController.get.UnpauseGame();
			Do("frames 1");
			Assert.True(Time.time > at);
			Assert.Equal(new[] { "DoorOpened", "paused", "unpaused" }, heard);
			Assert.False(GameController.get.SignalSentThisFrame("DoorOpened"));
		}

		[Fact]
		public void StringsComeFromTheTableOfTheCurrentLanguageAndMissingKeysAreMarked() {
			// On a Greek system, before the game sets its own language
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("el-GR");
			try {
				// Register takes the language from the el-GR culture, then starting the
				// TitleScreen sets Danish.
				Host.Prefabs.Register();
				Assert.Equal("Greek", LocalizationController.currentLanguage);
			} finally {
				CultureInfo.CurrentCulture = culture;
			}

			Start("TitleScreen");
			Do("frames 2");
			Assert.Equal("Danish", LocalizationController.currentLanguage);
			Assert.Equal("Loading", Local.STR["Loading"]);
			// A missing key gives back a marked string and logs a warning instead of throwing.
			// Setting the language to Greek again makes the lookups use that table.
			Assert.Equal("_MISSING (noSuchKey)_", Local.STR["noSuchKey"]);
			Assert.Contains("Warning: \"noSuchKey\" not found in STR table", Log);
			LocalizationController.currentLanguage = "Greek";
			Assert.Equal("Greek", LocalizationController.currentLanguage);
			Assert.Equal("OK", Local.STR["ok"]);
		}
	}
}
