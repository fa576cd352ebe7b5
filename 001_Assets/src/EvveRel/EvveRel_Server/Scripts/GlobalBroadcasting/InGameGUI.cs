using UnityEngine;
//An In Game GUI class that all other ingame gui classes inherit from

public class InGameGUI : MonoBehaviour{
	
	protected static InGameGUI instance = null;
	
	public static InGameGUI get{
		get{
			if (instance == null){
				instance = FindObjectOfType(typeof(InGameGUI)) as InGameGUI;
				if (instance == null){
					GameObject obj = Instantiate(Resources.Load("Standard/InScene/InGameGUI")) as GameObject;
					instance = obj.GetComponent(typeof(InGameGUI)) as InGameGUI;
				}
			}
			return instance;
		}
	}
	
	public static bool exist{
		get{
			return instance != null;
		}
	}
	
	void Awake(){
		if (instance != null && instance != this) {
			Destroy(this.gameObject);
			this.enabled = false;
		} else {
			instance = this;
		}
	}
	
	public virtual void Init(){
		
	}

	// The scene is being cleared: the next access finds or makes the in-game GUI of the new scene
	public void Clear(){
		instance = null;
	}
}
