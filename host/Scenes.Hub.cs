/*
 * Builds the Hub scene from plain GameObjects: a camera rig, two door boxes, the badge board and
 * its clickable poster, one badge per achievement laid out over the board, and the Hub_Manager
 * that receives the badge parent and the board's collider. HubBox makes every box-collider object,
 * and HubMesh and HubMaterial load the medal assets from Hub/Medals.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Host {
	/// <summary>
	/// The Hub, level 1: the room between the games. The camera looks at the far wall: the village door on the left,
	/// the theatre's door on the right, and between them, up high, the badge board with its poster. Clicking the poster
	/// moves the camera in front of the board. The village's two badges are the ones a teacher unlocks with a code.
	/// </summary>
	public static partial class Scenes {
		static readonly playerAchivement[] teacherBadges = { playerAchivement.CreativeThinkingThree, playerAchivement.CreativeThinkingFour };

		static void Hub() {
			GameObject cam = CameraRig();
			cam.transform.position = new Vector3(0, 1.6f, -10);

			HubBox("VillageDoor", new Vector3(-12, 1.5f, 10), new Vector3(3, 4, 0.2f)).AddComponent<VillageGameDoor>();
			HubBox("TheatreDoor", new Vector3(12, 1.5f, 10), new Vector3(3, 4, 0.2f)).AddComponent<LoadLevelDoor>().levelLoadName = "Theater";

			GameObject board = HubBox("BadgeBoard", new Vector3(0, 9, 10.1f), new Vector3(8, 4.5f, 0.1f));
			// The poster sits at z 10.05, between the badges (9.95) and the board (10.1), so it is
			// nearer than the board to the camera at z -10.
			GameObject poster = HubBox("BadgePoster", new Vector3(0, 9, 10.05f), new Vector3(2, 1.5f, 0.05f));
			poster.transform.rotation = Quaternion.Euler(-90, 0, 0);
			// After the -90 degree turn about x, local y points along world -z and local z along
			// world y, so (2, 0.05, 1.5) gives the same world box as (2, 1.5, 0.05): 2 wide, 1.5
			// high, 0.05 deep.
			poster.GetComponent<BoxCollider>().size = new Vector3(2, 0.05f, 1.5f);
			poster.AddComponent<InteractiveObject>().objectState = HubCameraState.badgePosition;

			GameObject badges = new GameObject("Badges");
			// All achievements but None.
			playerAchivement[] all = ((playerAchivement[])Enum.GetValues(typeof(playerAchivement))).Where(a => a != playerAchivement.None).ToArray();
			for (int i = 0; i < all.Length; i++) {
				// Five badges per row, at column i % 5 and row i / 5; e.g. i = 7 gives x = 0, y =
				// 9.0.
				GameObject go = HubBox("Badge" + all[i], new Vector3(-3 + 1.5f * (i % 5), 10.2f - 1.2f * (i / 5), 9.95f), new Vector3(1, 1, 0.1f));
				// Gathers the badges under the object that Hub_Manager later receives as
				// hub.badges.
				go.transform.parent = badges.transform;
				go.AddComponent<MeshFilter>().mesh = HubMesh("Badge");
				go.AddComponent<MeshRenderer>();
				Badge badge = go.AddComponent<Badge>();
				badge.achivementType = all[i];
				badge.unlockedByTeacher = teacherBadges.Contains(all[i]);
				// Every badge receives the same five medal meshes and materials plus the inactive
				// material.
				badge.medalOneMesh = HubMesh("MedalOne");
				badge.medalTwoMesh = HubMesh("MedalTwo");
				badge.medalThreeMesh = HubMesh("MedalThree");
				badge.medalFourMesh = HubMesh("MedalFour");
				badge.medalFiveMesh = HubMesh("MedalFive");
				badge.medalOneMat = HubMaterial("MedalOne");
				badge.medalTwoMat = HubMaterial("MedalTwo");
				badge.medalThreeMat = HubMaterial("MedalThree");
				badge.medalFourMat = HubMaterial("MedalFour");
				badge.medalFiveMat = HubMaterial("MedalFive");
				badge.inactiveMaterial = HubMaterial("Inactive");
			}

			Hub_Manager hub = new GameObject("Hub_Manager").AddComponent<Hub_Manager>();
			hub.badges = badges;
			hub.badgesBoardCollider = board.GetComponent<Collider>();
			hub.badgeHoverDimensions = new Vector2(320, 160);
			hub.badgeHoverStyle = new GUIStyle { name = "badgeHover", border = new RectOffset(10, 10, 20, 10) };
			hub.badgeHoverStyle.normal.background = Art("Hub/GUI/BadgeHover");
			hub.badgeTextStyle = new GUIStyle { name = "badgeText", wordWrap = true };
			hub.textfieldStyle = new GUIStyle { name = "textfield" };
			hub.buttonStyle = new GUIStyle { name = "button" };
			hub.labelStyle = new GUIStyle { name = "label" };
			hub.buttonWidth = 150;
			hub.buttonHeight = 40;
			hub.topOffset = 20;
			hub.buttonWidthOffset = 10;
			hub.activateGUI = true;
		}

		static GameObject HubBox(string name, Vector3 position, Vector3 size) {
			GameObject go = new GameObject(name);
			go.transform.position = position;
			go.AddComponent<BoxCollider>().size = size;
			return go;
		}

		/// <summary>
		/// Meshes and materials share a folder and names, and the type argument picks which to
		/// load; e.g. "MedalOne" yields both.
		/// </summary>
		static Mesh HubMesh(string name) {
			return (Mesh)Resources.Load("Hub/Medals/" + name, typeof(Mesh));
		}

		static Material HubMaterial(string name) {
			return (Material)Resources.Load("Hub/Medals/" + name, typeof(Material));
		}
	}
}
