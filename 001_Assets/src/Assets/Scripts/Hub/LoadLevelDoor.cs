/*
 * A door whose click loads the scene named in levelLoadName, disables NetworkManager, and destroys
 * the GUIController object if one exists.
 */
using UnityEngine;

public class LoadLevelDoor : Door
{
	public string levelLoadName;
	
	public override void ClickedDoor ()
	{
		if(levelLoadName != string.Empty)
		{
			Application.LoadLevel(levelLoadName);
			if(NetworkManager.get.enabled)
				NetworkManager.get.enabled = false;
		}
		else
		{
			Debug.LogWarning("No scene name added");
		}
		if(GUIController.exist)
			Destroy(GUIController.get.gameObject);
	}
}
