/*
 * Shows a running average of Time.deltaTime on this object's TextMesh, halving the weight of older
 * samples at each update.
 */
using UnityEngine;

public class DebugTimedeltaTime : MonoBehaviour {

	private TextMesh textMesh;
	private float avgDeltaTime;
	
	private void Start () {
		avgDeltaTime = Time.deltaTime;
		textMesh = this.gameObject.GetComponent ("TextMesh")as TextMesh;
	}
	
	private void OnGUI(){
		avgDeltaTime = (avgDeltaTime + Time.deltaTime)/2;
		textMesh.text = "DeltaTime: " + avgDeltaTime;
	}
}
