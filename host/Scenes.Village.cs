using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host {
	/// <summary>
	/// The village's scenes. VillageTest: one player alone, without the network (Player.Start runs TestingSetup there).
	/// The player is the blacksmith (player 0) at its house; the four houses stand around it with their produce objects,
	/// each role's resources lie by its house (an ore rock and a tree within the blacksmith's reach, one ore rock out of
	/// it), the rumour board stands by the blacksmith's house, and two energy fruits lie about, one just in front of
	/// the player. Village: the same village for a game joined through the lobby (the Hub's village door), where the
	/// players come from the network (NetworkManager makes them from the prefab Village/Player, each with its camera).
	/// </summary>
	public static partial class Scenes {
		static partial void VillageScenes(List<KeyValuePair<string, Action>> scenes) {
			scenes.Add(new KeyValuePair<string, Action>("VillageTest", VillageTest));
			scenes.Add(new KeyValuePair<string, Action>("Village", Village));
		}

		/// <summary>Each role's quests, in order: the items each quest asks for. Their title and description keys are
		/// quest[Role][n]Title and quest[Role][n]Description.</summary>
		static readonly Dictionary<RoleEnum, string[]> villageQuests = new Dictionary<RoleEnum, string[]> {
			{ RoleEnum.Blacksmith, new[] { "ResourceORE 3", "ProduceORE 1", "ProduceORE 1, ResourceWOOD 1, ResourceGRAIN 1, ResourceHERB 1" } },
			{ RoleEnum.Carpenter, new[] { "ResourceWOOD 3", "ProduceWOOD 1", "ProduceWOOD 1, ResourceORE 1, ResourceGRAIN 1, ResourceHERB 1" } },
			{ RoleEnum.Innkeeper, new[] { "ResourceGRAIN 3", "ProduceGRAIN 1", "ProduceGRAIN 1, ResourceORE 1, ResourceWOOD 1, ResourceHERB 1" } },
			{ RoleEnum.Alchemist, new[] { "ResourceHERB 3", "ProduceHERB 1", "ProduceHERB 1, ResourceORE 1, ResourceWOOD 1, ResourceGRAIN 1" } },
		};

		static void VillageTest() {
			GameObject cam = CameraRig();
			cam.AddComponent<VillageCameraBehaviour>();
			VillageGrounds();
			GameObject player = new GameObject("Player");
			VillagePlayer(player);
			player.transform.position = new Vector3(0, 0, 6);
			player.GetComponent<PlayerMovement>().playerCamera = cam.GetComponent<Camera>();
			cam.transform.position = new Vector3(0, 8, -4);
			cam.transform.LookAt(new Vector3(0, 0, 6));
		}

		/// <summary>The main camera is the player's, which comes with the player.</summary>
		static void Village() {
			CameraRig().tag = "Untagged";
			VillageGrounds();
		}

		static void VillageGrounds() {
			BoxCollider ground = new GameObject("Ground").AddComponent<BoxCollider>();
			ground.size = new Vector3(100, 1, 100);
			ground.center = new Vector3(0, -0.5f, 0);
			UnityEngine.Object.Instantiate(Resources.Load("Standard/InScene/InGameGUI"));

			VillageHouse(0, RoleEnum.Blacksmith, new Vector3(0, 0, 12));
			VillageHouse(1, RoleEnum.Carpenter, new Vector3(-16, 0, 16));
			VillageHouse(2, RoleEnum.Innkeeper, new Vector3(16, 0, 16));
			VillageHouse(3, RoleEnum.Alchemist, new Vector3(0, 0, 30));
			VillageResource("OreRock", RoleEnum.Blacksmith, itemTypeEnum.ResourceORE, new Vector3(-4, 0, 4));
			VillageResource("FarOreRock", RoleEnum.Blacksmith, itemTypeEnum.ResourceORE, new Vector3(-9, 0, 12));
			VillageResource("Tree", RoleEnum.Carpenter, itemTypeEnum.ResourceWOOD, new Vector3(-1, 0, 3));
			VillageResource("Forest", RoleEnum.Carpenter, itemTypeEnum.ResourceWOOD, new Vector3(-12, 0, 10));
			VillageResource("Field", RoleEnum.Innkeeper, itemTypeEnum.ResourceGRAIN, new Vector3(12, 0, 10));
			VillageResource("Herbs", RoleEnum.Alchemist, itemTypeEnum.ResourceHERB, new Vector3(4, 0, 24));

			VillageObject("RumourBoard", "VillageRumourObject", new Vector3(5, 0, 8), new Vector3(1.5f, 2, 0.5f));

			VillageFruit(1, new Vector3(0, 0.5f, 4.7f));
			VillageFruit(2, new Vector3(-10, 0.5f, 2));
		}

		/// <summary>A house with its spawn point, and the produce object where its owner crafts.</summary>
		static void VillageHouse(int id, RoleEnum role, Vector3 position) {
			GameObject go = VillageObject("House" + id + role, "House", position, new Vector3(6, 5, 6));
			House house = go.AddComponent<House>();
			house._houseID = id;
			house.houseMesh = go.AddComponent<MeshRenderer>();
			house.meshFilter = go.AddComponent<MeshFilter>();
			go.AddComponent<AudioSource>();
			house.normalHouseMesh = VillageMesh("Village/Houses/House");
			house.ruinedHouseMesh = VillageMesh("Village/Houses/RuinedHouse");
			house.meshFilter.mesh = house.normalHouseMesh;
			house.blacksmithHouseTex = Art("Village/Houses/Blacksmith");
			house.carpenterHouseTex = Art("Village/Houses/Carpenter");
			house.innkeeperHouseTex = Art("Village/Houses/Innkeeper");
			house.alchemistHouseTex = Art("Village/Houses/Alchemist");
			house.blacksmithRuinedHouseTex = Art("Village/Houses/BlacksmithRuined");
			house.carpenterRuinedHouseTex = Art("Village/Houses/CarpenterRuined");
			house.innkeeperRuinedHouseTex = Art("Village/Houses/InnkeeperRuined");
			house.alchemistRuinedHouseTex = Art("Village/Houses/AlchemistRuined");
			house.destroyHouseAudioClip = (AudioClip)Resources.Load("Village/Sounds/HouseDestroyed", typeof(AudioClip));
			GameObject spawn = new GameObject("SpawnPoint");
			spawn.transform.parent = go.transform;
			spawn.transform.localPosition = new Vector3(0, 0, -6);

			GameObject produceGO = VillageObject(role + "Workshop", "ProduceObject", position + new Vector3(-3, 0, -4), new Vector3(1.5f, 1.5f, 1.5f));
			produceGO.transform.parent = go.transform;
			house.produceCollider = produceGO.GetComponent<Collider>();
			ProduceObject produceObject = produceGO.AddComponent<ProduceObject>();
			produceObject.bsPrefab = VillagePrefab("Village/Produce/Blacksmith");
			produceObject.cpPrefab = VillagePrefab("Village/Produce/Carpenter");
			produceObject.ikPrefab = VillagePrefab("Village/Produce/Innkeeper");
			produceObject.alchPrefab = VillagePrefab("Village/Produce/Alchemist");
			produceObject.bsProduceItems = new List<GameObject> { Prefabs.VillageItemPrefab(itemTypeEnum.ProduceORE).gameObject };
			produceObject.cpProduceItems = new List<GameObject> { Prefabs.VillageItemPrefab(itemTypeEnum.ProduceWOOD).gameObject };
			produceObject.ikProduceItems = new List<GameObject> { Prefabs.VillageItemPrefab(itemTypeEnum.ProduceGRAIN).gameObject };
			produceObject.alchProduceItems = new List<GameObject> { Prefabs.VillageItemPrefab(itemTypeEnum.ProduceHERB).gameObject };
		}

		/// <summary>A resource of a role that its players harvest.</summary>
		static void VillageResource(string name, RoleEnum role, itemTypeEnum type, Vector3 position) {
			Resource resource = VillageObject(name, "Resource", position, new Vector3(1.5f, 1.5f, 1.5f)).AddComponent<Resource>();
			resource.roleRes = role;
			resource.itemType = type;
			resource.stackable = true;
		}

		/// <summary>A fruit that gives energy to the player who walks into it.</summary>
		static void VillageFruit(int id, Vector3 position) {
			GameObject go = new GameObject("EnergyFruit" + id);
			go.transform.position = position;
			go.AddComponent<SphereCollider>().isTrigger = true;
			EnergyObject fruit = go.AddComponent<EnergyObject>();
			fruit.fruitId = id;
			fruit.isActive = true;
		}

		/// <summary>An object the player clicks: on layer 8, with its tag and a box of that size standing on the ground.</summary>
		static GameObject VillageObject(string name, string tag, Vector3 position, Vector3 size) {
			GameObject go = new GameObject(name);
			go.tag = tag;
			go.layer = 8;
			go.transform.position = position;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = size;
			box.center = new Vector3(0, size.y / 2, 0);
			return go;
		}

		/// <summary>The player (the prefab Village/Player): its avatar, name and mood, and its role's quests. Its
		/// network view sends its moves.</summary>
		internal static void VillagePlayer(GameObject go) {
			go.layer = 2;
			CapsuleCollider body = go.AddComponent<CapsuleCollider>();
			body.center = new Vector3(0, 1, 0);
			Player player = go.AddComponent<Player>();
			go.AddComponent<Mail>();
			go.AddComponent<PlayerMovement>();
			go.GetComponent<NetworkView>().observed = go.transform;
			go.GetComponent<NetworkView>().stateSynchronization = NetworkStateSynchronization.ReliableDeltaCompressed;
			player.maxDistToInteractableOBJ = 50;
			player.timeToChannelSteal = 3;
			player.cameraPrefab = VillagePrefab("Village/PlayerCamera");
			player.itemPrefabs = Enum.GetValues(typeof(itemTypeEnum)).Cast<itemTypeEnum>().Where(t => t != itemTypeEnum.None).Select(Prefabs.VillageItemPrefab).ToList();
			player.successfullChannel = (AudioClip)Resources.Load("Village/Sounds/ChannelDone", typeof(AudioClip));
			player.gainEnergyAudioclip = (AudioClip)Resources.Load("Village/Sounds/Energy", typeof(AudioClip));
			player.normalCursor = Art("Village/Cursors/normal");
			player.craftCursor = Art("Village/Cursors/craft");
			player.craftFadeCursor = Art("Village/Cursors/craftFade");
			player.harvestCursor = Art("Village/Cursors/harvest");
			player.harvestFadeCursor = Art("Village/Cursors/harvestFade");
			player.stealCursor = Art("Village/Cursors/steal");
			player.stealFadeCursor = Art("Village/Cursors/stealFade");

			// the avatar: its mesh and two materials (skin, clothes), its animations, and the four roles' harvest tools
			GameObject avatar = VillageChild(go, "Avatar");
			SkinnedMeshRenderer skin = avatar.AddComponent<SkinnedMeshRenderer>();
			skin.materials = new[] { new Material((Shader)null) { name = "Skin" }, new Material((Shader)null) { name = "Clothes" } };
			Animation animation = avatar.AddComponent<Animation>();
			foreach (playerActionAnimEnum a in Enum.GetValues(typeof(playerActionAnimEnum)))
				animation.AddClip(new AnimationClip { wrapMode = a == playerActionAnimEnum.Idle ? WrapMode.Loop : WrapMode.Once }, a.ToString());
			foreach (string tool in new[] { "Pickaxe", "Axe", "Sickle", "Basket" }) VillageChild(avatar, tool);
			Role role = go.GetComponent<Role>();
			role.avatarModel = avatar;
			role.maleMesh = VillageMesh("Village/Avatar/Male");
			role.femaleMesh = VillageMesh("Village/Avatar/Female");
			skin.sharedMesh = role.maleMesh;
			foreach (RoleEnum r in Enum.GetValues(typeof(RoleEnum)))
				role.roleContainers.Add(new RoleSpecificContainer {
					role = r,
					maleSkinTexture = Art("Village/Avatar/" + r + "MaleSkin"), maleClothesTexture = Art("Village/Avatar/" + r + "MaleClothes"),
					femaleSkinTexture = Art("Village/Avatar/" + r + "FemaleSkin"), femaleClothesTexture = Art("Village/Avatar/" + r + "FemaleClothes")
				});

			// the name and mood above the head
			GameObject moodGO = VillageChild(go, "NameAndMood");
			moodGO.transform.localPosition = new Vector3(0, 2.2f, 0);
			MoodNameBehavior mood = moodGO.AddComponent<MoodNameBehavior>();
			mood.nameMesh = VillageChild(moodGO, "Name").AddComponent<TextMesh>();
			mood.angryObject = VillageChild(moodGO, "Angry");
			mood.sadObject = VillageChild(moodGO, "Sad");
			mood.neutralObject = VillageChild(moodGO, "Neutral");
			mood.happyObject = VillageChild(moodGO, "Happy");
			player.moodNameBehavior = mood;

			Quest quest = go.GetComponent<Quest>();
			quest.completedQuestCheer = (AudioClip)Resources.Load("Village/Sounds/QuestCompleted", typeof(AudioClip));
			quest.blacksmithQuests = VillageQuests(RoleEnum.Blacksmith);
			quest.carpenterQuests = VillageQuests(RoleEnum.Carpenter);
			quest.innkeeperQuests = VillageQuests(RoleEnum.Innkeeper);
			quest.alchemistQuests = VillageQuests(RoleEnum.Alchemist);
		}

		static List<QuestContainer> VillageQuests(RoleEnum role) {
			return villageQuests[role].Select((items, i) => new QuestContainer(
				"quest" + role + (i + 1) + "Title", "quest" + role + (i + 1) + "Description",
				items.Split(',').Select(item => item.Trim().Split(' ')).Select(w => new QuestRequirement((itemTypeEnum)Enum.Parse(typeof(itemTypeEnum), w[0]), int.Parse(w[1]))).ToList())).ToList();
		}

		static GameObject VillageChild(GameObject parent, string name) {
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			go.transform.localPosition = Vector3.zero;
			return go;
		}

		static Mesh VillageMesh(string path) {
			return (Mesh)Resources.Load(path, typeof(Mesh));
		}

		static GameObject VillagePrefab(string path) {
			return ((Component)Resources.Load(path, typeof(Transform))).gameObject;
		}
	}
}
