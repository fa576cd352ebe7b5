using UnityEngine;

/// <summary>
/// Interface for defining a random picker item. Can have a CDF or PDF.
/// </summary>
public interface IRandomPickerItem
{
	/// <summary>
	/// Gets the probability.
	/// </summary>
	/// <returns>The probability.</returns>
	float GetProbability();
}
