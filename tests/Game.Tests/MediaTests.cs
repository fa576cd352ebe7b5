using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	/// <summary>Sound, voice, assets, camera, nav meshes, response curves and web logging, in the nav-mesh test bed.</summary>
	public class MediaTests : GameTest {
		WebServer.Server server;

		// The web servers' stand-in on a free port, with the host's settings pointing at it
		void Serve() {
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			server = new WebServer.Server(port, "stubs/WebServer/www", Path.Combine(temp, "received.txt"));
			server.Start();
			Host.Prefabs.WebServer = server.Url;
		}

		public override void Dispose() {
			if (server != null) server.Stop();
			base.Dispose();
		}

		static void Near(Vector3 expected, Vector3 actual) {
			Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", was " + actual);
		}

		[Fact]
		public void AssetsAreFoundByNameInSharedAssets() {
			Start("NavMeshTestbed");
			Assert.True(AssetController.get.HasAudioClip("click"));
			Assert.Equal("click", AssetController.get.GetAudioClipByName("click").name);
			Assert.False(AssetController.get.HasTextAsset("click"));
			Assert.Null(AssetController.get.GetTextAssetByName("credits"));
			Assert.Contains("credits not found in text table", Log);
		}

		[Fact]
		public void PathsGoStraightOrAroundCostlyGroundAndHeightsFollowTheSlope() {
			Start("NavMeshTestbed");
			Do("frames 1");
			NavMesh mesh = PathFinder.get.GetMesh();
			NavPath straight = mesh.FindPath(new Vector3(5, 0, 5), new Vector3(25, 0, 5));
			Assert.Equal(1, straight.Count);
			Assert.Equal(20, straight.GetTravelDistance(new Vector3(5, 0, 5)), 3);
			NavPath around = mesh.FindPath(new Vector3(5, 0, 5), new Vector3(25, 0, 5), new Vector4(1, 50, 1, 1));
			Assert.Equal(new[] { new Vector3(10, 0, 10), new Vector3(20, 0, 10), new Vector3(25, 0, 5) }, around.Cast<Vector3>().ToArray());
			Assert.Equal(10 + 2 * Mathf.Sqrt(50), around.GetTravelDistance(new Vector3(5, 0, 5)), 3);

			Vector3 ground;
			Assert.True(mesh.GetPointFromRay(new Ray(new Vector3(12, 5, 3), Vector3.down), out ground));
			Near(new Vector3(12, 0, 3), ground);
			Assert.False(mesh.IsPointOutside(mesh.GetRandomPoint()));
			Assert.True(mesh.IsPointOutside(new Vector3(35, 0, 5)));
			Assert.Null(mesh.GetNodeFromPosition(new Vector3(35, 0, 5), true));
			Assert.Null(PathFinder.get.GetMesh(Scene.Village));
			Assert.Contains("No walk mesh found for Village", Log);

			Vector3 p = new Vector3(17, 0, 12);
			Assert.Equal(1.7f, HeightFinder.get.GetMesh().GetNodeFromPosition(p).GetHeight(p), 3);
			MeshGraph<HeightNode> graph = HeightFinder.get.GetMesh().gameObject.AddComponent<MeshGraph<HeightNode>>();
			graph.Init();
			Assert.Equal(12, graph.allNodes.Length);
			Assert.Equal(1.7f, graph.GetNodeFromPosition(p).GetHeight(p), 3);
		}

		[Fact]
		public void ResponseCurvesEvaluateEachCurve() {
			Start("NavMeshTestbed");
			Assert.Equal(0.25f, ResponseCurves.get[CurveID.EASE_IN].Evaluate(0.5f), 3);
			Assert.Equal(0.75f, ResponseCurves.get[CurveID.EASE_OUT].Evaluate(0.5f), 3);
			Assert.Equal(1.05f, ResponseCurves.get[CurveID.OSCILLATE_OUT].Evaluate(0.4f), 3);
			Assert.Equal(1, ResponseCurves.get[CurveID.GRITTY].Evaluate(2), 3);
			Assert.Null(ResponseCurves.get[CurveID.NONE]);
			Assert.Null(ResponseCurves.get[(CurveID)42]);
			Assert.Contains("No curve found for ID 42", Log);
		}
	}
}
