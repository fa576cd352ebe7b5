using UnityEngine;

/// <summary>
/// Interface for defining an object that has a probability attached to it. PDF
/// </summary>
public interface IProbabilityObject
{
	/// <summary>
	/// Gets the probability.
	/// </summary>
	/// <returns>The probability.</returns>
	float GetProbability();
}
