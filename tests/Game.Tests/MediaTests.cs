/*
 * Tests the game's media and utility singletons inside the nav-mesh test bed scene: assets, the
 * audio and voice controllers, web logging, the camera controller with its behaviours and effects,
 * path and height meshes, response curves and a tiled-texture animation. Most tests start the
 * scene and call the singletons directly. They then run frames through the host and assert on
 * component state or on lines in the engine log. The voice and web-log tests first call Serve,
 * which starts a local web server and points the host's WebServer setting at it; Dispose stops
 * that server before the base class deletes the temporary folder.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	/// <summary>Sound, voice, assets, camera, nav meshes, response curves, sprite sheets and web logging, in the nav-mesh test bed.</summary>
	public class MediaTests : GameTest {
		/// <summary>
		/// Stays null in tests that never call Serve, which is why Dispose checks it.
		/// </summary>
		WebServer.Server server;

		// The web servers' stand-in on a free port, with the host's settings pointing at it
		void Serve() {
			// Binding to port 0 lets the operating system pick a free port; it is read back, then
			// released so the server can bind it.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			// Requests the server receives are also written to received.txt in this test's
			// temporary folder, which the web-log test compares with server.Received.
			server = new WebServer.Server(port, "stubs/WebServer/www", Path.Combine(temp, "received.txt"));
			server.Start();
			// Both tests that use the server call Serve before Start.
			Host.Prefabs.WebServer = server.Url;
		}

		public override void Dispose() {
			if (server != null) server.Stop();
			base.Dispose();
		}

		static void Near(Vector3 expected, Vector3 actual) {
			// Passes when the two points are less than 0.01 apart in straight-line distance.
			Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", was " + actual);
		}

		[Fact]
		public void AssetsAreFoundByNameInSharedAssets() {
			Start("NavMeshTestbed");
			Assert.True(AssetController.get.HasAudioClip("click"));
			Assert.Equal("click", AssetController.get.GetAudioClipByName("click").name);
			// A name that exists as an audio clip is not found among text assets, and a missing
			// text asset gives null plus a log line.
			Assert.False(AssetController.get.HasTextAsset("click"));
			Assert.Null(AssetController.get.GetTextAssetByName("credits"));
			Assert.Contains("credits not found in text table", Log);
		}

		[Fact]
		public void SoundsPlayPauseWithTheGameAndGoAfterTheirLength() {
			Start("NavMeshTestbed");
			Do("frames 1");
			AudioController audio = AudioController.get;
			// Volume 0.5 is unique among these sources, so the click can be picked out again by
			// its volume.
			audio.PlaySound("click", AudioController.Pauseable(true), AudioController.Volume(0.5f));
			// The first argument names the sound "music" while its clip is "click"; looping keeps
			// it alive after the one-shot click has ended.
			audio.PlaySound("music", "click", AudioController.Loop(true));
			// An option of type NONE is not applied, only logged.
			audio.PlaySound("click", new AudioController.Option(AudioController.Option.Type.NONE));
			Assert.Contains("Unknow Audio options type NONE", Log);
			Do("frames 1");
			AudioSource click = audio.GetComponents<AudioSource>().First(s => s.volume == 0.5f);
			Assert.True(click.isPlaying);
			Assert.Equal("click", click.clip.name);

			// Pausing stops only pauseable sources, and unpausing restarts them.
			GameController.get.PauseGame();
			Assert.False(click.isPlaying);
			GameController.get.UnpauseGame();
			Assert.True(click.isPlaying);
			// A volume of 2 leaves exactly one looping source at volume 1, so the level is capped
			// at 1.
			audio.SetSoundVolume("music", 2);
			Assert.Equal(1, audio.GetComponents<AudioSource>().Count(s => s.loop && s.volume == 1));
			// After 40 frames the one-shot click has run past its length and is gone, while the
			// looping music still plays.
			Do("frames 40");
			Assert.False(audio.IsPlaying("click"));
			Assert.True(audio.IsPlaying("music"));
			audio.StopSound("music");
			Do("frames 1");
			// Stopping the last sound leaves no AudioSource holding a clip.
			Assert.Empty(audio.GetComponents<AudioSource>().Where(s => s.clip != null));
			audio.Play(new[] { "click" });
			Assert.True(audio.GetComponents<AudioSource>().Single(s => s.clip != null).isPlaying);

			// The first toggle silences the listener and records SoundMute in InfoController; the
			// second brings the master volume back to 1.
			audio.ToggleSoundMute();
			Assert.Equal(0, AudioListener.volume);
			Assert.True(InfoController.get.IsVariableSet("SoundMute"));
			audio.ToggleSoundMute();
			Assert.Equal(1, audio.masterVolume);
		}

		[Fact]
		public void VoicePlaysTheLocalizedClipOrFetchesItFromTheFileServer() {
			Serve();
			Start("NavMeshTestbed");
			Do("frames 1");
			// Without the second argument the clip comes from the local assets, named as given.
			VoiceController.get.Play("greeting");
			Do("frames 2");
			AudioSource voice = AudioController.get.GetComponent<AudioSource>();
			Assert.Equal("greeting", voice.clip.name);

			// With true the clip is downloaded from the web server under voice/english, so the
			// clip's name is its full URL.
			VoiceController.get.Play("welcome", true);
			Do("frames 3");
			voice = AudioController.get.GetComponent<AudioSource>();
			Assert.Equal(server.Url + "/voice/english/welcome.ogg", voice.clip.name);
			Assert.True(AudioController.get.IsPlaying("VoiceController"));

			// A clip the server does not have leaves a null clip; this is logged and the voice
			// stops.
			VoiceController.get.Play("farewell", true);
			Do("frames 3");
			Assert.Contains("AudioClip became null, this should only happen if a www error occured", Log);
			Assert.False(AudioController.get.IsPlaying("VoiceController"));

			// Paused while a pauseable clip is still downloading
			AudioController.get.PlaySound("greeting", new WWW(server.Url + "/voice/english/welcome.ogg").audioClip, AudioController.Pauseable(true));
			// Pausing and unpausing at once must not keep the clip from playing once its download
			// finishes.
			GameController.get.PauseGame();
			GameController.get.UnpauseGame();
			Do("frames 2");
			Assert.True(AudioController.get.GetComponents<AudioSource>().Single(s => s.clip != null).isPlaying);
		}

		[Fact]
		public void WebLogPostsToTheStatsServerAndBugsAreReported() {
			Serve();
			Start("NavMeshTestbed");
			// An integer is posted as a float.
			WebLogger.Log("Level", 3);
			// A Vector3 is not a supported type, so it is logged and posted as its string form,
			// URL-encoded, with append=true.
			WebLogger.Log("Spot", new Vector3(1, 2, 3), true);
			// Bug reports go out as a GET with the description and extra text as query fields.
			AutoReport.SubmitBug("Crash in the village", "frame 12");
			Do("frames 2");
			// Every posted record carries the session id kept in InfoController.
			string session = InfoController.get.GetVariable<string>("SessionID");
			Assert.Contains("POST /utils/store.php sessionid=" + session + "&name=Level&type=float&data=3", server.Received);
			Assert.Contains("Data type (UnityEngine.Vector3) not supported", Log);
			Assert.Contains("POST /utils/store.php sessionid=" + session + "&name=Spot&type=string&data=%281.0%2C+2.0%2C+3.0%29&append=true", server.Received);
			Assert.Contains("GET /fogbugz/scoutSubmit.asp Description=Crash%20in%20the%20village&Extra=frame%2012&ScoutUserName=Scout&ScoutProject=AutoReports&ScoutArea=Misc&ForceNewBug=0", server.Received);
			// The file the server writes holds the same lines, in the same order, as its in-memory
			// list.
			Assert.Equal(server.Received, File.ReadAllLines(Path.Combine(temp, "received.txt")));
		}

		[Fact]
		public void CameraAreasTrackThePlayerBlendBetweenAreasAndAreRestored() {
			Start("NavMeshTestbed");
			Do("frames 2");
			CameraController camera = CameraController.get;
			Near(new Vector3(5, 15, -15), camera.position);
			// The test bed's starting field of view is 47 − 7/3 ≈ 44.667 degrees.
			Assert.Equal(47 - 7 / 3f, camera.fieldOfView, 3);
			Assert.Contains("(object) Player  at 512", Screen);

			// Moving the player into the east area starts a blend: after 15 frames the camera is
			// between x 10 and 20, and after 20 more it has reached x 25.
			GameObject.Find("Player").transform.position = new Vector3(25, 0.5f, 5);
			Do("frames 15");
			Assert.InRange(camera.position.x, 10, 20);
			Do("frames 20");
			Near(new Vector3(25, 15, -15), camera.position);
			Assert.Equal("East", CameraArea.lastAreaEntered.name);

			// storageData is a snapshot; writing it back restores the area-tracking behaviour
			// after ShowAngle has taken over.
			System.Collections.Hashtable stored = camera.storageData;
			camera.SetPrimaryBehaviour(new ShowAngle(Vector3.zero, Quaternion.identity, 60));
			Do("frames 1");
			Near(Vector3.zero, camera.position);
			camera.storageData = stored;
			Do("frames 1");
			Near(new Vector3(25, 15, -15), camera.position);
			camera.SetSecondaryBehaviour(new ShowSphere(() => new Sphere(new Vector3(15, 0, 10), 5)));
			Do("frames 1");
			// ShowSphere puts the camera above the sphere's centre at radius / sin(fov / 2); with
			// a 60-degree field of view that is 5 / 0.5 = 10.
			Near(new Vector3(15, 5 / Mathf.Sin(camera.fieldOfView * Mathf.Deg2Rad / 2), 10), camera.position);

			// A stored type name that cannot be built back into a behaviour only logs a message.
			stored["primaryBehaviour.type"] = "ShowAngle";
			camera.storageData = stored;
			Assert.Contains("Could not instantiate camera behaviour ShowAngle", Log);
		}

		[Fact]
		public void CameraKeepsItsAspectFadesAndAppliesEffectsOnlyToTheRenderedFrame() {
			Start("NavMeshTestbed");
			Do("frames 2");
			CameraController camera = CameraController.get;
			// In WIDE mode on a 1024×768 screen the picture is 1024 × 9/16 = 576 high, centred at
			// (768 − 576) / 2 = 96.
			camera.aspectMode = AspectMode.WIDE;
			camera.SetResolution(UnityEngine.Screen.currentResolution);
			Assert.Equal(new Rect(0, 96, 1024, 576), camera.screenRect);
			// 9 matches no supported mode, which is logged.
			camera.aspectMode = (AspectMode)9;
			camera.SetResolution(UnityEngine.Screen.currentResolution);
			Assert.Contains("Aspect mode not supported (9)", Log);

			// A half-second fade is complete by 16 frames: fully opaque after fading out, and no
			// longer drawn after fading in.
			camera.FadeOut(0.5f);
			Do("frames 16");
			Assert.Equal(1, camera.fadeColor.a);
			Assert.True(camera.drawFade);
			camera.FadeIn(0.5f);
			Do("frames 16");
			Assert.False(camera.drawFade);

			// The black camera renders before the main camera, so this component records where the
			// camera is at render time.
			Rendered rendered = camera.blackCamera.gameObject.AddComponent<Rendered>();
			camera.ClearPrimaryBehaviour();
			// With no primary behaviour the cut alone moves the camera; smoothing at 0.5 shows the
			// rendered frame halfway, from z −15 to −10, while position already holds the target
			// −5.
			camera.AddEffect(new SmoothCamera(0.5f), 10);
			// While this effect lasts, the first perspective camera draws at depth 2; 15 frames
			// later it is back at 0.
			camera.AddEffect(new DrawPerspectiveInFront(), 0.5f);
			Do("frames 1");
			camera.CutTo(new Vector3(5, 15, -5), camera.rotation, 47);
			Do("frames 1");
			Near(new Vector3(5, 15, -10), rendered.position);
			Near(new Vector3(5, 15, -5), camera.position);
			Assert.Equal(2, camera.perspectiveCameras[0].depth);
			Do("frames 15");
			Assert.Equal(0, camera.perspectiveCameras[0].depth);
		}

		// Where the main camera is when the frame is rendered (the black camera renders first)
		class Rendered : MonoBehaviour {
			public Vector3 position;
			/// <summary>
			/// OnPostRender runs after this camera renders, which captures the position used for
			/// that frame.
			/// </summary>
			void OnPostRender() { position = CameraController.get.position; }
		}

		[Fact]
		public void PathsGoStraightOrAroundCostlyGroundAndHeightsFollowTheSlope() {
			Start("NavMeshTestbed");
			Do("frames 1");
			NavMesh mesh = PathFinder.get.GetMesh();
			// On plain ground the path is a single straight point, 20 long.
			NavPath straight = mesh.FindPath(new Vector3(5, 0, 5), new Vector3(25, 0, 5));
			Assert.Equal(1, straight.Count);
			Assert.Equal(20, straight.GetTravelDistance(new Vector3(5, 0, 5)), 3);
			// The cost vector makes the direct ground costly enough to detour via (10,10) and
			// (20,10): √50 + 10 + √50 ≈ 24.14.
			NavPath around = mesh.FindPath(new Vector3(5, 0, 5), new Vector3(25, 0, 5), new Vector4(1, 50, 1, 1));
			Assert.Equal(new[] { new Vector3(10, 0, 10), new Vector3(20, 0, 10), new Vector3(25, 0, 5) }, around.Cast<Vector3>().ToArray());
			Assert.Equal(10 + 2 * Mathf.Sqrt(50), around.GetTravelDistance(new Vector3(5, 0, 5)), 3);

			Vector3 ground;
			// A ray cast straight down from y 5 meets the mesh at y 0.
			Assert.True(mesh.GetPointFromRay(new Ray(new Vector3(12, 5, 3), Vector3.down), out ground));
			Near(new Vector3(12, 0, 3), ground);
			Assert.False(mesh.IsPointOutside(mesh.GetRandomPoint()));
			// A point past the mesh's edge is outside, has no node when the second argument is
			// true, and a scene with no mesh gives null plus a log line.
			Assert.True(mesh.IsPointOutside(new Vector3(35, 0, 5)));
			Assert.Null(mesh.GetNodeFromPosition(new Vector3(35, 0, 5), true));
			Assert.Null(PathFinder.get.GetMesh(Scene.Village));
			Assert.Contains("No walk mesh found for Village", Log);

			Vector3 p = new Vector3(17, 0, 12);
			// The height mesh gives y 1.7 at this point on the slope.
			Assert.Equal(1.7f, HeightFinder.get.GetMesh().GetNodeFromPosition(p).GetHeight(p), 3);
			// Just off the mesh, nearest the edge of the back square
			Assert.Same(HeightFinder.get.GetMesh().GetNodeFromPosition(new Vector3(2, 0, 18)), HeightFinder.get.GetMesh().GetNodeFromPosition(new Vector3(-0.2f, 0, 10.1f)));
			// A MeshGraph built at run time over the same height mesh finds 12 nodes and the same
			// height.
			MeshGraph<HeightNode> graph = HeightFinder.get.GetMesh().gameObject.AddComponent<MeshGraph<HeightNode>>();
			graph.Init();
			Assert.Equal(12, graph.allNodes.Length);
			Assert.Equal(1.7f, graph.GetNodeFromPosition(p).GetHeight(p), 3);
		}

		[Fact]
		public void ResponseCurvesEvaluateEachCurve() {
			Start("NavMeshTestbed");
			// At 0.5, ease-in gives 0.25 and ease-out 0.75; oscillate-out overshoots to 1.05 at
			// 0.4; gritty gives 1 at input 2.
			Assert.Equal(0.25f, ResponseCurves.get[CurveID.EASE_IN].Evaluate(0.5f), 3);
			Assert.Equal(0.75f, ResponseCurves.get[CurveID.EASE_OUT].Evaluate(0.5f), 3);
			Assert.Equal(1.05f, ResponseCurves.get[CurveID.OSCILLATE_OUT].Evaluate(0.4f), 3);
			Assert.Equal(1, ResponseCurves.get[CurveID.GRITTY].Evaluate(2), 3);
			// NONE and unknown ids give no curve, and an unknown id is also logged.
			Assert.Null(ResponseCurves.get[CurveID.NONE]);
			Assert.Null(ResponseCurves.get[(CurveID)42]);
			Assert.Contains("No curve found for ID 42", Log);
		}

		[Fact]
		public void ASpriteSheetShowsItsFramesColumnByColumnThenRowByRow() {
			Start("NavMeshTestbed");
			GameObject sheet = new GameObject("Sheet");
			sheet.AddComponent<MeshRenderer>();
			sheet.AddComponent("AnimateTiledTexture");
			Do("frames 1");
			// The sheet is split 2×2, so each frame covers half the texture each way, starting at
			// offset (0.5, 0).
			Assert.Equal(new Vector2(0.5f, 0.5f), sheet.renderer.material.mainTextureScale);
			Assert.Equal(new Vector2(0.5f, 0), sheet.renderer.material.mainTextureOffset);
			Do("frames 3");
			Assert.Equal(new Vector2(0, 0.5f), sheet.renderer.material.mainTextureOffset);
		}
	}
}
