/*
 * Loads a player's suggestion-system level and completed badges, checks the badges for completion,
 * and picks the next micro-objectives to suggest. Start builds the level from text resources
 * through LoadPlayerLevel, then mirrors completed badges into PlayerPrefs keys formed from
 * playerName and number. Each badge names an evaluator ScriptableObject type that is created anew
 * for every check, and the evaluators receive that same name-and-number prefix in AlreadyCompleted
 * and Check. The check methods unlock newly completed badges and record them, GiveSuggestions
 * picks one weighted suggestion per objective type, and SavePlayerData stores the level number for
 * the next session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


public class SuggestionSystemPlayerManager : MonoBehaviour {

	/// <summary>
	/// Folder for the badge lists of players who are not logged in; LoadCompletedBadges reads
	/// playerName + number + ".txt" from here, one badge name per line.
	/// </summary>
	public string playerDataPath = "./data/Suggestion System/Player Data/";
	public string playerName;
	/// <summary>
	/// Joined to playerName to form the prefix of every PlayerPrefs key and of every evaluator
	/// call; Start sets it to 0.
	/// </summary>
	public int number;
	public DateTime lastLoginTime;
	public PlayerLevel currentLevel;
	/// <summary>
	/// Level read by LoadPlayerLevel; SavePlayerData writes back either this value or this value +
	/// 1.
	/// </summary>
	private int levelNumber;
	private SuggestionSystemPlayerModel _playerModel;


  public SuggestionSystemPlayerModel PlayerModel{
    get { return _playerModel; }
  }

	private void Start () {
		currentLevel = new PlayerLevel();
		_playerModel = new SuggestionSystemPlayerModel();

		// Players who are not logged in all share the name "Tester", so they share the same keys
		// and the same local file.
		playerName = PlayerHandler.get.isPlayerLoggedIn ? PlayerHandler.get.player.playerName : "Tester";
		number = 0;

		// Order matters here: LoadPlayerLevel reads the stored level key before
		// LoadCompletedBadges clears all PlayerPrefs.
		LoadPlayerLevel();
		LoadCompletedBadges();
	}

	public void LoadCompletedBadges () {
		bool loggedIn = PlayerHandler.get.isPlayerLoggedIn;

		// Clears every PlayerPrefs entry and then rebuilds only the badge flags from the current
		// source, so flags left by another player or by an earlier session don't carry over; the
		// level key is also gone until SavePlayerData writes it again.
		PlayerPrefs.DeleteAll();

		if (loggedIn) {
			TheatreBadgeHandler badgeHandler = gameObject.GetComponent<TheatreBadgeHandler>();
			foreach (playerAchivement achivement in badgeHandler.GetUnlockedAchievements()) {
				// Each key is the name, the number and the achievement's string form, with the
				// value 1.
				PlayerPrefs.SetInt(playerName + "" + number + achivement, 1);
			}
		} else {
			string playerDataFile = playerDataPath + playerName + number + ".txt";
			// When there is no file, no badge flags are set.
			TextReader badgePlayerData = File.Exists(playerDataFile) ? File.OpenText(playerDataFile) : null;
			
			if (badgePlayerData != null) {
				string completedBadgeName = null;
				while ((completedBadgeName = badgePlayerData.ReadLine()) != null) {
					Debug.Log("Loading badge " + completedBadgeName + " from local data.");
					PlayerPrefs.SetInt(playerName + "" + number + completedBadgeName, 1);
				}
				badgePlayerData.Close();
			} 
		}

	}

	/// <summary>
	/// Works like CheckForAllCompletedBadges but ignores badges whose evaluator reports "FinalObj":
	/// they are never checked or unlocked and can't make the result false, and the chosen final
	/// objective is left out of the generated list. Returns true when every other badge passes,
	/// which includes a level with no badges.
	/// </summary>
	public bool CheckForNonFinalObjBadges () {
		TheatreBadgeHandler badgeHandler = gameObject.GetComponent<TheatreBadgeHandler>();
		bool allCompleted = true;
		List<string> generatedObjectives = new List<string>();
		// Only chosen objectives that were achieved at least once are passed to the evaluators,
		// and only while adaptation is active.
		if (gameObject.GetComponent<TheatreAdaptationHandler>().IsUsingAdaptation) {
			if (MicroObjectiveHandler.instance.ChosenRoleObjective != null
			    && MicroObjectiveHandler.instance.ChosenRoleObjective.timesAchieved > 0) {
				generatedObjectives.Add (MicroObjectiveHandler.instance.ChosenRoleObjective.objectiveName);
			}
			if (MicroObjectiveHandler.instance.ChosenMediationObjective != null
			    && MicroObjectiveHandler.instance.ChosenMediationObjective.timesAchieved > 0) {
				generatedObjectives.Add (MicroObjectiveHandler.instance.ChosenMediationObjective.objectiveName);
			}
		}
		foreach (SuggestionSystemBadge theBadge in currentLevel.badges) {

			// scriptPath is a ScriptableObject type name; a new evaluator is created for each
			// badge on every call.
			SugestionSystemEventEvaluator eval = (SugestionSystemEventEvaluator)ScriptableObject.CreateInstance(theBadge.scriptPath);
			bool alreadyCompleted = eval.AlreadyCompleted (playerName + number);
			// The && short-circuits, so Check is never called for final-objective badges.
			bool completed = eval.TypeOfSuggestion() != "FinalObj" && eval.Check (generatedObjectives, _playerModel, playerName + number);
			if (eval.TypeOfSuggestion() != "FinalObj") {
				if (!completed) {
					allCompleted = false;
				} else if (!alreadyCompleted) {
					badgeHandler.UnlockAchievement (eval.GetPlayerAchievement ());
					gameObject.GetComponent<SuggestionSystemWatcher> ().writer.WriteBadgeWon (theBadge.badgeName);
					Debug.Log (theBadge.badgeName + " got completed for the first time!");
				}
				Debug.Log ("Badge " + theBadge.badgeName + " is completed? " + completed);
			}
		}
		return allCompleted;
	}

	/// <summary>
	/// Checks every badge of the level, passing in all three achieved chosen objectives, and
	/// unlocks and records the badges completed for the first time; returns false as soon as any
	/// badge's Check has failed, after looking at all of them.
	/// </summary>
	public bool CheckForAllCompletedBadges() {
		TheatreBadgeHandler badgeHandler = gameObject.GetComponent<TheatreBadgeHandler>();
		bool allCompleted = true;
		List<string> generatedObjectives = new List<string>();
		if (gameObject.GetComponent<TheatreAdaptationHandler>().IsUsingAdaptation) {
			if (MicroObjectiveHandler.instance.ChosenRoleObjective != null
			    && MicroObjectiveHandler.instance.ChosenRoleObjective.timesAchieved > 0) {
				generatedObjectives.Add (MicroObjectiveHandler.instance.ChosenRoleObjective.objectiveName);
			}
			if (MicroObjectiveHandler.instance.ChosenMediationObjective != null
			    && MicroObjectiveHandler.instance.ChosenMediationObjective.timesAchieved > 0) {
				generatedObjectives.Add (MicroObjectiveHandler.instance.ChosenMediationObjective.objectiveName);
			}
			if (MicroObjectiveHandler.instance.ChosenFinalObjective != null 
			    && MicroObjectiveHandler.instance.ChosenFinalObjective.timesAchieved > 0) {
				generatedObjectives.Add (MicroObjectiveHandler.instance.ChosenFinalObjective.objectiveName);
			}

		}
		foreach (SuggestionSystemBadge theBadge in currentLevel.badges) {
			SugestionSystemEventEvaluator eval = (SugestionSystemEventEvaluator)ScriptableObject.CreateInstance(theBadge.scriptPath);
			bool alreadyCompleted = eval.AlreadyCompleted (playerName + number);
			bool completed = eval.Check (generatedObjectives, _playerModel, playerName + number);
			if (!completed) {
				allCompleted = false;
			} else if (!alreadyCompleted) {
				badgeHandler.UnlockAchievement (eval.GetPlayerAchievement ());
				gameObject.GetComponent<SuggestionSystemWatcher>().writer.WriteBadgeWon (theBadge.badgeName);
			}	
			Debug.Log ("Badge " + theBadge.badgeName + " is completed? " + completed);
		}
		return allCompleted;
	}
	
	/// <summary>
	/// For each objective type, collects a weighted suggestion from every badge not yet completed,
	/// then outputs the highest-weighted suggestion per type, or null when that type has none.
	/// </summary>
	public void GiveSuggestions(out MicroObjective roleObj, out MicroObjective mediationObj, out MicroObjective finalObj) {
		List<MicroObjective> suggestions = new List<MicroObjective>();
		 // The keys must match the evaluators' TypeOfSuggestion values; any other type makes the
		 // indexer used further down throw.
		 Dictionary<string, List<KeyValuePair<MicroObjective, int>>> suggestionsPriority = new Dictionary<string, List<KeyValuePair<MicroObjective, int>>>();

		// Could be a queue or a sorted stack instead of a list, but the actual size and number of elements
		// will probably be too small for this to present any gains. Performance here is also not critical.
		List<KeyValuePair<MicroObjective, int>> roleObjPriority = new List<KeyValuePair<MicroObjective, int>>();
		List<KeyValuePair<MicroObjective, int>> mediationObjPriority = new List<KeyValuePair<MicroObjective, int>>();
		List<KeyValuePair<MicroObjective, int>> finalObjPriority = new List<KeyValuePair<MicroObjective, int>>();
		suggestionsPriority.Add("RoleObj", roleObjPriority);
		suggestionsPriority.Add("MediationObj", mediationObjPriority);
		suggestionsPriority.Add("FinalObj", finalObjPriority);

		foreach (SuggestionSystemBadge theBadge in currentLevel.badges) {
			SugestionSystemEventEvaluator eval = (SugestionSystemEventEvaluator)ScriptableObject.CreateInstance(theBadge.scriptPath);
			Debug.Log("checking badge: " + theBadge.scriptPath);

			if (!eval.AlreadyCompleted (playerName + number)) {
				MicroObjective suggestion = eval.GetSuggestion (_playerModel, playerName + number);
				if (suggestion != null) {
					// Evaluators get this manager so they can call GetSkillWeight and
					// GetAssociatedObjectiveWeight.
					int suggestionWeight = eval.WeightOfSuggestion(this, playerName + number);
					string objectiveType = eval.TypeOfSuggestion();
					Debug.Log("Storing suggestion: " + suggestion.objectiveName + " on " + objectiveType + " from " + theBadge.scriptPath);
					suggestionsPriority[objectiveType].Add(new KeyValuePair<MicroObjective, int>(suggestion, suggestionWeight));
				} else {
					Debug.LogWarning("Micro-objective for " + theBadge.scriptPath + " not found!");
				}
			} else {
				Debug.Log (theBadge.scriptPath + " already completed!");
			}
		}

		int mostImportantSuggestionValue = int.MinValue;
		MicroObjective mostImportantSuggestion = null;
		for (int i = 0; i < roleObjPriority.Count; i++) {
			// Using >= lets the later entry win a tie: weights 20, 30, 30 pick the third entry.
			// Starting from int.MinValue means any stored weight is taken.
			if (roleObjPriority[i].Value >= mostImportantSuggestionValue) {
				mostImportantSuggestionValue = roleObjPriority[i].Value;
				mostImportantSuggestion = roleObjPriority[i].Key;
			}
		}
		Debug.Log("Adding suggestion: "+(mostImportantSuggestion != null ? mostImportantSuggestion.objectiveName : "none"));
		suggestions.Add (mostImportantSuggestion);

		mostImportantSuggestionValue = int.MinValue;
		mostImportantSuggestion = null;
		for (int i = 0; i < mediationObjPriority.Count; i++) {
			if (mediationObjPriority[i].Value >= mostImportantSuggestionValue) {
				mostImportantSuggestionValue = mediationObjPriority[i].Value;
				mostImportantSuggestion = mediationObjPriority[i].Key;
			}
		}
		Debug.Log("Adding suggestion: "+(mostImportantSuggestion != null ? mostImportantSuggestion.objectiveName : "none"));
		suggestions.Add (mostImportantSuggestion);

		mostImportantSuggestionValue = int.MinValue;
		mostImportantSuggestion = null;
		for (int i = 0; i < finalObjPriority.Count; i++) {
			if (finalObjPriority[i].Value >= mostImportantSuggestionValue) {
				mostImportantSuggestionValue = finalObjPriority[i].Value;
				mostImportantSuggestion = finalObjPriority[i].Key;
			}
		}
		Debug.Log("Adding suggestion: "+(mostImportantSuggestion != null ? mostImportantSuggestion.objectiveName : "none"));
		suggestions.Add (mostImportantSuggestion);


		// The index order follows the Add order above: role, then mediation, then final.
		roleObj = suggestions[0];
		mediationObj = suggestions [1];
		finalObj = suggestions [2];
	}

	/// <summary>
	/// Reads the level number from PlayerPrefs (1 when absent), loads "Suggestion
	/// System/Levels/level&lt;N&gt;" as a list of description resource names, and turns each
	/// description into a badge or an event on currentLevel.
	/// </summary>
	public void LoadPlayerLevel () {
		
		int notFound = -1;
		int playerLevel = PlayerPrefs.GetInt(playerName + "" + number + "" +"Level", notFound);
		
		if (playerLevel == notFound) {
			Debug.LogWarning("Player level not found for player: "+playerName + "" + number+" . Setting default level.");
			playerLevel = 1;
		}
		levelNumber = playerLevel;
		
		TextAsset playerLevelData = Resources.Load("Suggestion System/Levels/level" + playerLevel) as TextAsset;
		if (playerLevelData != null) {
			// Names in the level file may be separated by '#' or by newlines; each piece is looked
			// up as a description resource.
			string[] fileBadges =  playerLevelData.text.Split(new char[]{'#', '\n'});
			foreach(string description in fileBadges) {
				TextAsset theBadgeOrEvent = Resources.Load("Suggestion System/Badge Descriptions/" + description) as TextAsset;
				if (theBadgeOrEvent != null) {
					string[] fields = theBadgeOrEvent.text.Split(new char[]{'#', '\n'});
					// A description whose first field contains "event" becomes a non-rewardable
					// event; anything else becomes a badge and needs at least four fields.
					if (fields[0].Contains("event")) {
						AddEventToPlayerLevel(fields);
					} 
					else {
						AddBadgeToPlayerLevel(fields);
					}
					
				} else {
					Debug.LogWarning("Badge Description: "+description+" not found in level: level"+playerLevel);
				}
			}
		} else {
			Debug.LogWarning("Player level not found for player: "+playerName + "" + number+" : level"+playerLevel+".txt");
			return;
		}
	}
	
	/// <summary>
	/// The fields are, in order, the name, the title, the description and the evaluator script
	/// path.
	/// </summary>
	private void AddBadgeToPlayerLevel(string[] fields) {
		string badgeName =  fields[0];
		string badgeTitle = fields[1];
		string badgeDescription = fields[2];
		string badgeScriptPath = fields[3];
		SuggestionSystemBadge aBadge = new SuggestionSystemBadge(badgeName, badgeTitle, badgeDescription, badgeScriptPath);
		
		Debug.Log("Adding badge " + aBadge);
		
		currentLevel.badges.Add(aBadge);
	}

	private void AddEventToPlayerLevel(string[] fields) {
		SuggestionSystemNonRewardableEvent aEvent = new SuggestionSystemNonRewardableEvent();
		// For an event, the first field itself is the script path.
		aEvent.scriptPath = fields[0];
		
		currentLevel.events.Add(aEvent);
	}

	/// <summary>Keeps the player's level, the next one once every badge of this level that counts for progression is completed.</summary>
	public void SavePlayerData() {
		bool levelCompleted = true;
		foreach (SuggestionSystemBadge theBadge in currentLevel.badges) {
			SugestionSystemEventEvaluator eval = (SugestionSystemEventEvaluator)ScriptableObject.CreateInstance(theBadge.scriptPath);
			if (eval.CountsForProgression() && !eval.AlreadyCompleted(playerName + number)) {
				levelCompleted = false;
			}
		}
		// The level advances only if a resource for the next level exists, so a completed last
		// level keeps its number: level 3 done with no level4 stays 3.
		bool nextLevel = levelCompleted && Resources.Load("Suggestion System/Levels/level" + (levelNumber + 1)) != null;
		PlayerPrefs.SetInt(playerName + "" + number + "Level", nextLevel ? levelNumber + 1 : levelNumber);
	}

	/// <summary>
	/// Returns 30, 20, 10 or 0 depending on how rare eval's skill is among the level's badges.
	/// Skills are ordered from fewest badges to most, and the first three positions get 30, 20 and
	/// 10.
	/// </summary>
	public int GetSkillWeight(SugestionSystemEventEvaluator eval) {
		Dictionary<string, int> badgesPerSkill = new Dictionary<string, int>() { {"Creative", 0}, {"Critical", 0}, {"Emotional", 0}, {"Communication", 0}, {"Perceptual", 0} };
		foreach (SuggestionSystemBadge theBadge in currentLevel.badges) {
			SugestionSystemEventEvaluator sugEval = (SugestionSystemEventEvaluator)ScriptableObject.CreateInstance(theBadge.scriptPath);
			// AssociatedSkill must return one of the five keys above, or the indexer throws.
			badgesPerSkill[sugEval.AssociatedSkill()] += 1;
		}

		LinkedList<string> orderedSkills = new LinkedList<string>();
		int currentMinimum = int.MaxValue;
		string currentKey = string.Empty;
		bool found = true;
		// A selection sort: each pass appends the not-yet-placed skill with the lowest count,
		// until all five are placed. Counts of Creative 3, Critical 1, Emotional 0, Communication
		// 2 and Perceptual 0 put Emotional and Perceptual first, then Critical at position 2,
		// which gives weight 10.
		while (found) {
			found = false;
			currentMinimum = int.MaxValue;
			foreach (string key in badgesPerSkill.Keys) {
				if (badgesPerSkill[key] <= currentMinimum && !orderedSkills.Contains(key)) {
					currentMinimum = badgesPerSkill[key];
					currentKey = key;
					found = true;
				}
			}
			if (found) {
				orderedSkills.AddLast(currentKey);
			}
		}

		// A skill that is not in the list leaves position at 5, which gives weight 0.
		int position = 0;
		foreach (string k in orderedSkills) {
			if (k.Equals(eval.AssociatedSkill())) {
				break;
			}
			position++;
		}

		return position == 0 ? 30 : position == 1 ? 20 : position == 2 ? 10 : 0;
	}

	/// <summary>
	/// Returns 10 when adaptation is on and the chosen objective of eval's own type has been
	/// achieved at least once; otherwise returns 0.
	/// </summary>
	public int GetAssociatedObjectiveWeight (SugestionSystemEventEvaluator eval) {
		if (!gameObject.GetComponent<TheatreAdaptationHandler>().IsUsingAdaptation) {
			return 0;
		}
		if (MicroObjectiveHandler.instance.ChosenRoleObjective != null && MicroObjectiveHandler.instance.ChosenRoleObjective.timesAchieved > 0 && eval.TypeOfSuggestion().Equals("RoleObj")) {
			return 10;
		}
		if (MicroObjectiveHandler.instance.ChosenMediationObjective != null && MicroObjectiveHandler.instance.ChosenMediationObjective.timesAchieved > 0 && eval.TypeOfSuggestion().Equals("MediationObj")) {
			return 10;
		}
		if (MicroObjectiveHandler.instance.ChosenFinalObjective != null && MicroObjectiveHandler.instance.ChosenFinalObjective.timesAchieved > 0 && eval.TypeOfSuggestion().Equals("FinalObj")) {
			return 10;
		}
		return 0;
	}
}
