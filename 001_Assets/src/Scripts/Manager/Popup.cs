using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A drop-down list: a button that shows the chosen entry and, while open, the list of entries below it.
/// </summary>
public static class Popup
{
	/// <summary>
	/// Draws the drop-down. Clicking the button opens or closes the list; clicking an entry chooses it and closes the list.
	/// </summary>
	/// <returns>True on the frame an entry was chosen.</returns>
	public static bool List(Rect position, ref bool showList, ref int listEntry, GUIContent buttonContent, List<PopupListElement> list,
	                        GUIStyle buttonStyle, GUIStyle boxStyle, GUIStyle listStyle)
	{
		bool chosen = false;

		if (GUI.Button(position, buttonContent, buttonStyle))
		{
			showList = !showList;
		}

		if (showList)
		{
			Rect listRect = new Rect(position.x, position.y + position.height, position.width, position.height * list.Count);
			GUI.Box(listRect, string.Empty, boxStyle);
			for (int i = 0; i < list.Count; i++)
			{
				if (GUI.Button(new Rect(listRect.x, listRect.y + position.height * i, listRect.width, position.height), list[i].text, listStyle))
				{
					listEntry = i;
					showList = false;
					chosen = true;
				}
			}
		}

		return chosen;
	}
}

/// <summary>An entry of a Popup list: its text and the id it stands for.</summary>
public class PopupListElement
{
	public string text;
	public int mappingId;

	public PopupListElement(string text, int mappingId)
	{
		this.text = text;
		this.mappingId = mappingId;
	}
}
