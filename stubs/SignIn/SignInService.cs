// Stand-in for the sign-in service of the platform the game was played on: the host signs in the player named on
// its command line (nobody without one), and the service keeps each player's unlocked badges in a file in the
// working folder from one run to the next.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SignIn {
	public static class SignInService {
		public static string FilePath = "signin-accounts.txt";
		public static string SignedInPlayer { get; private set; }

		public static void SignInAs(string player) { SignedInPlayer = string.IsNullOrEmpty(player) ? null : player; }

		static Dictionary<string, List<string>> Accounts() {
			Dictionary<string, List<string>> accounts = new Dictionary<string, List<string>>();
			if (File.Exists(FilePath))
				foreach (string line in File.ReadAllLines(FilePath)) {
					string[] parts = line.Split('\t');
					if (parts[0].Length > 0) accounts[parts[0]] = parts.Length > 1 && parts[1].Length > 0 ? parts[1].Split(',').ToList() : new List<string>();
				}
			return accounts;
		}

		public static List<string> LoadAchievements(string player) {
			List<string> achievements;
			return Accounts().TryGetValue(player, out achievements) ? achievements : new List<string>();
		}

		public static void SaveAchievements(string player, IEnumerable<string> achievements) {
			Dictionary<string, List<string>> accounts = Accounts();
			accounts[player] = achievements.ToList();
			File.WriteAllLines(FilePath, accounts.Select(a => a.Key + "\t" + string.Join(",", a.Value)));
		}
	}
}
