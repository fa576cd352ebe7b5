/*
 * Base for the floating markers above an actor. Unity's Awake and Start call the subclass hooks,
 * and each frame Update shows the renderer only while the subclass is enabled and the object is
 * not behind the object tagged "Curtains", then runs the subclass update.
 */
using UnityEngine;

public abstract class ActorHeadInfo : MonoBehaviour
{
	void Awake()
	{
		InfoAwake();	
	}
	
	void Start()
	{
		_curtains = GameObject.FindGameObjectWithTag(_curtainsTag);
		InfoStart();
	}
	
	void Update()
	{
		// Uses BehindCurtains from the previous frame, because it is recomputed only below; with
		// no Curtains object it stays false.
		infoRenderer.enabled = Enabled && !BehindCurtains;
		
		if (_curtains != null)
			BehindCurtains = (this.transform.position.z < _curtains.transform.position.z);
		
		InfoUpdate();
	}
	
	protected void TurnToCamera() 
	{
		transform.rotation = Quaternion.LookRotation(transform.position  - Camera.mainCamera.transform.position);
	}
	
	protected bool BehindCurtains {get; private set;}
	
	private GameObject _curtains;
	private string _curtainsTag = "Curtains";
	
	protected abstract Renderer infoRenderer {get;}
	protected abstract bool Enabled	{get; set;}
	protected abstract Color InfoColor	{get; set;}
	protected abstract Color InitialColor {get; set;}
	protected abstract Vector3 Position	{get; set;}
	protected abstract Vector3 InitialPosition	{get;set;}
	protected abstract void InfoAwake();
	protected abstract void InfoStart();
	protected abstract void InfoUpdate();
}
