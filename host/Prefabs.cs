using System.Linq;
using UnityEngine;

namespace Host {
	/// <summary>The values of the prefabs the game loads from Resources by path, as their prefab files would hold them.</summary>
	public static partial class Prefabs {
		public static void Register() {
			Resources.Prefabs.Clear();
			Resources.Prefabs["Standard/Instantiated/LevelLoader"] = go => {
				LevelLoader loader = go.AddComponent<LevelLoader>();
				loader.fadeDuration = 1;
				loader.defaultBackground = Scenes.Art("Standard/Textures/LoadingBackground");
			};
			Resources.Prefabs["Standard/EditMode/LocalizationController"] = go => {
				LocalizationController localization = go.AddComponent<LocalizationController>();
				localization.BuildPathLists();
				localization.stringFiles = new[] { "Framework", "Theatre", "Village", "Hub" }
					.Select(name => Resources.Load("Localization/English/" + name, typeof(TextAsset)) as TextAsset).Where(t => t != null).ToArray();
			};
			Resources.Prefabs["Standard/EditMode/AssetController"] = go => go.AddComponent<AssetController>().BuildPathLists();
			Framework();
			Media();
			Theatre();
			Village();
		}

		// Each part of the game registers its prefabs in its own file (Prefabs.<Part>.cs)
		static partial void Framework();
		static partial void Media();
		static partial void Theatre();
		static partial void Village();
	}
}
