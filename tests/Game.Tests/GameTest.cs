using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.Internal;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests {
	/// <summary>Starts a scene the way the host does, from the repository root, with its own PlayerPrefs and accounts.</summary>
	public abstract class GameTest : IDisposable {
		protected readonly string temp = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

		protected GameTest() {
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "Game.sln"))) dir = Path.GetDirectoryName(dir);
			// The current directory is process-wide, hence the tests run one at a time.
			Directory.SetCurrentDirectory(dir);
			Directory.CreateDirectory(temp);
			// Each test gets its own files, so saved prefs and accounts never carry over.
			PlayerPrefs.FilePath = Path.Combine(temp, "PlayerPrefs.txt");
			SignIn.SignInService.FilePath = Path.Combine(temp, "accounts.txt");
			Engine.Echo = false;
		}

		protected void Start(string scene, string player = null) { Session.Start(scene, player); }

		/// <summary>Runs the host's commands, one per line; returns what they printed.</summary>
		protected string Do(params string[] commands) {
			// Commands that print nothing are left out of the joined output.
			return string.Join("\n", commands.Select(Session.Run).Where(o => o.Length > 0));
		}

		protected string Screen { get { return Session.Screen(); } }
		protected string Log { get { return string.Join("\n", Engine.Log); } }

		public virtual void Dispose() {
			Engine.Reset();
			// Removing the temp folder is best effort.
			try { Directory.Delete(temp, true); } catch (IOException) { }
		}
	}
}
