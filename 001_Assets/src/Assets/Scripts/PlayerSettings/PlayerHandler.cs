using System;
using System.Collections;
using System.Collections.Generic;
using SignIn;
using UnityEngine;

/// <summary>
/// The signed-in player and the badges the player has unlocked, kept across levels.
/// Signing in is the sign-in service's work; without a signed-in player nobody is logged in.
/// </summary>
public class PlayerHandler : MonoBehaviour
{
	public class PlayerInfo
	{
		public string playerName;
		public List<playerAchivement> achivements = new List<playerAchivement>();
	}

	private static PlayerHandler instance = null;
	public static PlayerHandler get
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("PlayerHandler").AddComponent<PlayerHandler>();
			}
			return instance;
		}
	}

	public PlayerInfo player = null;

	public bool isPlayerLoggedIn
	{
		get { return player != null; }
	}

	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);

		string playerName = SignInService.SignedInPlayer;
		if (!string.IsNullOrEmpty(playerName))
		{
			player = new PlayerInfo();
			player.playerName = playerName;
			foreach (string achivement in SignInService.LoadAchievements(playerName))
			{
				if (Enum.IsDefined(typeof(playerAchivement), achivement))
				{
					player.achivements.Add((playerAchivement)Enum.Parse(typeof(playerAchivement), achivement));
				}
			}
		}
	}

	public bool HasAchivementBeenUnlocked(playerAchivement achivement)
	{
		return isPlayerLoggedIn && player.achivements.Contains(achivement);
	}

	public void UnlockAchivement(playerAchivement achivement)
	{
		if (isPlayerLoggedIn && !HasAchivementBeenUnlocked(achivement))
		{
			player.achivements.Add(achivement);
			SignInService.SaveAchievements(player.playerName, player.achivements.ConvertAll(a => a.ToString()));
			StartCoroutine("SetBadgesAfterLevelLoad");
		}
	}

	// Started by the Hub, and by an unlock: a frame later, its badges show the player's achievements
	private IEnumerator SetBadgesAfterLevelLoad()
	{
		yield return null;
		foreach (Badge badge in FindObjectsOfType(typeof(Badge)))
		{
			badge.unlocked = HasAchivementBeenUnlocked(badge.achivementType);
		}
	}

	private IEnumerator ResetBadgesOnNoPlayer()
	{
		yield return null;
		foreach (Badge badge in FindObjectsOfType(typeof(Badge)))
		{
			badge.unlocked = false;
		}
	}
}
