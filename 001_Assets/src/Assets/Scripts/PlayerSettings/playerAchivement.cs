/// <summary>
/// Badges a player can unlock; sign-in saves and reloads them by member name, so renaming one drops
/// saved badges.
/// </summary>
public enum playerAchivement
{
	None,
	CreativeThinkingOne,
	CreativeThinkingTwo,
	CreativeThinkingThree,
	CreativeThinkingFour,
	CriticalThinkingOne,
	CriticalThinkingTwo,
	CriticalThinkingThree,
	CriticalThinkingFour,
	EmotionalOne,
	EmotionalTwo,
	EmotionalThree,
	PerceptualOne,
	PerceptualTwo
}
