/*
 * Requires implementers to provide one parameterless void ApplyEffect method.
 */
using UnityEngine;

public interface IHasAtomicEffect {
	void ApplyEffect();
}
