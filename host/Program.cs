/*
 * Runs one scene from the command line: exit code 2 without a scene; otherwise Session.Start, then
 * every stdin line goes to Session.Run and non-empty output is printed, until quit or end of
 * input.
 */
using System;
using UnityEngine.Internal;

namespace Host {
	// dotnet run --project host -- SCENE [--player NAME] < commands
	public static class Program {
		public static int Main(string[] args) {
			if (args.Length == 0) {
				Console.Error.WriteLine("usage: dotnet run --project host -- SCENE [--player NAME]\nscenes: " + string.Join(", ", Scenes.Names));
				return 2;
			}
			string player = null;
			for (int i = 1; i + 1 < args.Length; i++) if (args[i] == "--player") player = args[i + 1];
			Session.Start(args[0], player);
			string line;
			while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) {
				string output = Session.Run(line);
				if (output.Length > 0) Console.WriteLine(output);
			}
			if (!Engine.QuitRequested) Engine.Quit();
			return 0;
		}
	}
}
