using System;

/// <summary>
/// One player of the game session as the other players know it: its id, its localized name, the name that is not
/// localized (its role) and the social standing the others gave it.
/// </summary>
[Serializable]
public class PlayerDataContainer
{
	public int playerId;
	public string name;
	public string nonLocalizedName;
	public int socialStandingValue;

	public PlayerDataContainer() { }

	public PlayerDataContainer(int playerId, string name, string nonLocalizedName)
	{
		this.playerId = playerId;
		this.name = name;
		this.nonLocalizedName = nonLocalizedName;
	}
}
