/// <summary>
/// Scene identifiers, where VillageTest is -1, None is 0, and the rest count up from Village at 1.
/// </summary>
public enum Scene {
	VillageTest = -1,
	None = 0,
	Village,
	MainMenu,
	GameRoom,
	Prototype,
	NavMeshTestbed,
	Audio,
	GameRoom2,
	ObjectTest,
	No_scene,
	_Empty
}
