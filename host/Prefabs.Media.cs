using System;
using UnityEngine;

namespace Host {
	// The prefabs of sound, voice, web logging and response curves
	public static partial class Prefabs {
		/// <summary>The web servers' address (the stand-in in stubs/WebServer): the voice-over files, the stats page and
		/// the bug page are under it. WEB_SERVER sets it; tests set it to their own server.</summary>
		public static string WebServer = Environment.GetEnvironmentVariable("WEB_SERVER") ?? "http://127.0.0.1:8090";

		static partial void Media() {
			Resources.Prefabs["Standard/Instantiated/AudioController"] = go => go.AddComponent<AudioController>();
			Resources.Prefabs["Standard/Instantiated/VoiceController"] = go => go.AddComponent<VoiceController>().webURL = WebServer + "/voice";
			Resources.Prefabs["Standard/Instantiated/WebLogger"] = go => go.AddComponent<WebLogger>().url = WebServer + "/utils/store.php";
			AutoReport.url = WebServer + "/fogbugz/scoutSubmit.asp";
			Resources.Prefabs["Standard/EditMode/ResponseCurves"] = go => {
				ResponseCurves curves = go.AddComponent<ResponseCurves>();
				curves.easeIn = Curve(0, 0, 0.25f, 0.06f, 0.5f, 0.25f, 0.75f, 0.56f, 1, 1);
				curves.easeOut = Curve(0, 0, 0.25f, 0.44f, 0.5f, 0.75f, 0.75f, 0.94f, 1, 1);
				curves.easeInOut = Curve(0, 0, 0.25f, 0.16f, 0.5f, 0.5f, 0.75f, 0.84f, 1, 1);
				curves.oscillateOut = Curve(0, 0, 0.3f, 1.2f, 0.5f, 0.9f, 0.7f, 1.05f, 0.85f, 0.98f, 1, 1);
				curves.gritty = Curve(0, 0, 0.2f, 0.3f, 0.3f, 0.2f, 0.5f, 0.6f, 0.6f, 0.5f, 0.8f, 0.9f, 1, 1);
			};
		}

		// A curve through the points (input, output, input, output, ...)
		static ResponseCurve Curve(params float[] xy) {
			ResponseCurve curve = new ResponseCurve { points = new Vector2[xy.Length / 2] };
			for (int i = 0; i < curve.points.Length; i++) curve.points[i] = new Vector2(xy[2 * i], xy[2 * i + 1]);
			return curve;
		}
	}
}
