using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host {
	// The nav-mesh test bed: a walk mesh and a height mesh of 3 x 2 squares of 10 m, the middle front square mud (its
	// own sub-mesh), two camera areas (West and East) and the player standing in the West one.
	public static partial class Scenes {
		static partial void MediaScenes(List<KeyValuePair<string, Action>> scenes) {
			scenes.Add(new KeyValuePair<string, Action>("NavMeshTestbed", NavMeshTestbed));
		}

		static void NavMeshTestbed() {
			GameObject rig = CameraRig();
			rig.AddComponent<CameraModifier>();
			GameObject gui = new GameObject("GUICamera");
			gui.transform.parent = rig.transform;
			Camera ortho = gui.AddComponent<Camera>();
			ortho.orthographic = true;
			ortho.depth = 1;
			rig.GetComponent<CameraController>()._orthographicCameras = new[] { ortho };

			Mesh walk = Grid(0), heights = Grid(0.1f);
			walk.subMeshCount = 2;
			walk.SetTriangles(new[] { 0, 4, 5, 0, 5, 1, 2, 6, 7, 2, 7, 3, 4, 8, 9, 4, 9, 5, 5, 9, 10, 5, 10, 6, 6, 10, 11, 6, 11, 7 }, 0);
			walk.SetTriangles(new[] { 1, 5, 6, 1, 6, 2 }, 1);
			Finder<PathFinder>("PathFinder", walk).AddComponent<NavMesh>().scene = Scene.NavMeshTestbed;
			Finder<HeightFinder>("HeightFinder", heights).AddComponent<HeightMesh>().scene = Scene.NavMeshTestbed;

			CameraArea west = Area("West", 7.5f), east = Area("East", 22.5f);
			west.neighbors = new[] { new CameraArea.Neighbor { area = east, lerpTime = 1 } };
			east.neighbors = new[] { new CameraArea.Neighbor { area = west, lerpTime = 1 } };

			GameObject player = new GameObject("Player");
			player.layer = 10;
			player.transform.position = new Vector3(5, 0.5f, 5);
			player.AddComponent<BoxCollider>();
		}

		// 4 x 3 points 10 m apart (x, z), rising by slope per metre of x; the squares in one sub-mesh
		static Mesh Grid(float slope) {
			Mesh mesh = new Mesh { name = "Testbed" };
			Vector3[] points = new Vector3[12];
			for (int i = 0; i < 12; i++) points[i] = new Vector3(i % 4 * 10, i % 4 * 10 * slope, i / 4 * 10);
			mesh.vertices = points;
			List<int> triangles = new List<int>();
			for (int z = 0; z < 2; z++)
				for (int x = 0; x < 3; x++) {
					int v = z * 4 + x;
					triangles.AddRange(new[] { v, v + 4, v + 5, v, v + 5, v + 1 });
				}
			mesh.triangles = triangles.ToArray();
			return mesh;
		}

		// A finder with its mesh for this scene as a child, named after the scene as "Create new navMesh" names it
		static GameObject Finder<T>(string name, Mesh mesh) where T : Component {
			GameObject finder = new GameObject(name, typeof(T));
			GameObject child = new GameObject("NavMeshTestbed");
			child.transform.parent = finder.transform;
			child.AddComponent<MeshCollider>().sharedMesh = mesh;
			return child;
		}

		// An area over 15 m of x, filmed from two handles 15 m up and 25 m in front of the points they frame
		static CameraArea Area(string name, float x) {
			GameObject go = new GameObject(name);
			go.transform.position = new Vector3(x, 0, 10);
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(15, 10, 20);
			CameraArea area = go.AddComponent<CameraArea>();
			area.camera1 = Handle(area, x - 7.5f, 47);
			area.camera2 = Handle(area, x + 7.5f, 40);
			return area;
		}

		static CameraAreaHandle Handle(CameraArea area, float x, float fov) {
			GameObject go = new GameObject("Camera " + x);
			go.transform.parent = area.transform;
			CameraAreaHandle handle = go.AddComponent<CameraAreaHandle>();
			handle.Init(new Vector3(x, 15, -15), Quaternion.LookRotation(new Vector3(0, -15, 25)), area);
			handle.offset = new Vector3(0, -15, 25);
			handle.fov = fov;
			return handle;
		}
	}
}
