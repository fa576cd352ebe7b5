/*
 * Implementers expose a read-only name and a parameterless DestroyItem method.
 */
using UnityEngine;

public interface IItem {
	string name {get;}
	void DestroyItem();
}
