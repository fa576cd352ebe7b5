using UnityEngine;

/// <summary>
/// The debug menu of a scene. While it is open the hardware cursor is shown.
/// </summary>
public class DebugMenu : MonoBehaviour
{
	public bool isOpen = false;

	private static DebugMenu instance = null;
	public static DebugMenu get
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(DebugMenu)) as DebugMenu;
			}
			return instance;
		}
	}

	public static bool exist
	{
		get
		{
			return get != null;
		}
	}
}
