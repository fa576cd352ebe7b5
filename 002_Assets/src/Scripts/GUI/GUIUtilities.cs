using UnityEngine;

public static class GUIUtilities
{
	/// <summary>
	/// Draws a tooltip beside the mouse, kept inside the screen.
	/// </summary>
	public static void DrawTooltip(string text, GUIStyle style)
	{
		GUIContent content = new GUIContent(text);
		Vector2 size = style.CalcSize(content);
		Vector2 mouse = Event.current.mousePosition;
		Rect rect = new Rect(mouse.x + 16, mouse.y + 16, size.x, size.y);
		rect.x = Mathf.Min(rect.x, Screen.width - rect.width);
		rect.y = Mathf.Min(rect.y, Screen.height - rect.height);
		GUI.Label(rect, content, style);
	}
}
