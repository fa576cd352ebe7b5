/*
 * Contract for clickable objects exposing a cursor, an enabled switch and a bool-returning Click.
 */
using UnityEngine;

public interface IClickable {
	MouseCursor cursor {
		get;
	}
	
	bool enabled {
		get;
		set;
	}
	
	bool Click();
}
