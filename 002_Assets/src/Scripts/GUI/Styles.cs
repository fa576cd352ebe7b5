using UnityEngine;

/// <summary>
/// The shared GUI styles, kept on the Styles prefab.
/// </summary>
public class Styles : MonoBehaviour
{
	public GUIStyle tooltip = new GUIStyle();

	private static Styles instance = null;
	public static Styles get
	{
		get
		{
			if (instance == null)
			{
				instance = Resources.Load("Standard/EditMode/Styles", typeof(Styles)) as Styles;
			}
			return instance;
		}
	}
}
