public enum Scene {
	VillageTest = -1,
	None = 0,
	Village
}
