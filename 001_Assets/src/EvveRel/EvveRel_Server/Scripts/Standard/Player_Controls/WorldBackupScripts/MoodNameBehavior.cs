using UnityEngine;

//this is used for keeping the name facing the camera and showing the mood icon above the head
public class MoodNameBehavior : MonoBehaviour {
	//mesh of the name
	public TextMesh nameMesh;
	
	//objects for the different moodicons - these are included in prefab of player
	public GameObject angryObject;
	public GameObject sadObject;
	public GameObject neutralObject;
	public GameObject happyObject;
	
	//the one that is selected
	private GameObject activeMoodObject;
	
	public GameObject smileyGO;
	
	//the main camera - if ui camera we need ui camera
	public Transform mainCamera{
		get;set;	
	}	
	
	void LateUpdate()
	{
		//make it look at the right camera
		if(mainCamera == null){
			return;
		}
		transform.LookAt(mainCamera);
	}
	
	//sets the player name for display above the head
	public void SetPlayerName(string name){
		this.nameMesh.text = name;
	}
	
	//sets the mood icon depending on the passed in mood
	public void SetMoodIcon(MoodIconType smileyType){
		angryObject.active = false;
		sadObject.active = false;
		neutralObject.active = false;
		happyObject.active = false;
		
		switch(smileyType){
		
			case MoodIconType.Angry:
				this.activeMoodObject = angryObject;
			break;
			case MoodIconType.Sad:
				this.activeMoodObject = sadObject;
			break;
			case MoodIconType.Neutral:
				this.activeMoodObject = neutralObject;
			break;
			case MoodIconType.Happy:
				this.activeMoodObject = happyObject;
			break;
			default:
				Debug.LogError("No object for this kind of mood - dafuQ");
			break;
		}
		activeMoodObject.active = true;
	}
	
	public void SetCamera(Transform t){
		this.mainCamera = t;	
	}
}
