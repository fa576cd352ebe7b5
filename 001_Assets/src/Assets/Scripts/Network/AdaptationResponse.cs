using System;
using SharpConnect;

/// <summary>
/// The answer to a player's request for its conflict value: how much the value changed and which way.
/// Quest picks the player's next quest from it.
/// </summary>
[Serializable]
public class AdaptationResponse
{
	public float changeToConflictValue;
	public ValueChangeType valueChangeType;

	public AdaptationResponse() { }

	public AdaptationResponse(float changeToConflictValue, ValueChangeType valueChangeType)
	{
		this.changeToConflictValue = changeToConflictValue;
		this.valueChangeType = valueChangeType;
	}
}
