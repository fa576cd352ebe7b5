// The village's enums, with the values their users name. Their order is used as numbers: a role is a player id
// modulo the number of roles, the first four item types are the resources, the next four the produce, None comes last.

public enum RoleEnum
{
	Blacksmith,
	Carpenter,
	Innkeeper,
	Alchemist
}

public enum itemTypeEnum
{
	ResourceORE,
	ResourceWOOD,
	ResourceGRAIN,
	ResourceHERB,
	ProduceORE,
	ProduceWOOD,
	ProduceGRAIN,
	ProduceHERB,
	None
}

public enum playerSex
{
	Male,
	Female
}

public enum tradeResponseType
{
	accept,
	decline,
	busy
}

public enum ClickedHouseEnum
{
	DestroySteal,
	Repair
}

public enum MoodIconType
{
	Angry,
	Sad,
	Neutral,
	Happy
}

public enum SocialWindowType
{
	Single,
	OtherPlayers,
	ConflictIntensity,
	Mood
}

public enum socialStandingAction
{
	Rumour,
	Stealing,
	Trade
}

public enum generalConflictEnum
{
	General,
	TwoPlayers
}

public enum questConflictLevelClassification
{
	None,
	LevelOne,
	LevelTwo,
	LevelThree,
	LevelFour,
	LevelFive,
	LevelSix,
	LevelSeven,
	LevelEight
}

public enum randomQuestSpread
{
	low,
	lowMedium,
	medium,
	high
}

public enum villageHouseState
{
	Normal,
	Ruined
}

public enum playerActionAnimEnum
{
	Idle,
	Harvest,
	Produce
}

public enum playerActionEnum
{
	Harvest,
	Produce,
	Trade
}
