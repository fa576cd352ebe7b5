/*
 * Makes a line of text over an actor float up and fade out. PlayTextFloatingAnimation sets the
 * text and color, puts it back at its starting height and enables it. While it is enabled, each
 * frame turns it to the camera and moves and fades it until its timer runs out. InfoStart must run
 * before any play call, since it finds the TextMesh.
 */
using UnityEngine;

/// <summary>
/// Actor head text.
/// 
/// Controls the floating text effect for Contributing to conflict
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class ActorHeadText : ActorHeadInfo
{	
	public float _conflictReceivedTime = 4f;
	public float _conflictReceivedFloatOffset = 2;
	
	private Vector3 _conflictReceivedFloatSpeed = Vector3.zero;
	private Color _conflictReceivedFadeSpeed = Color.black;
	private float _conflictReceivedCurrTime;
	private TextMesh _textMesh;
	
	protected override Renderer infoRenderer
	{
		get { return _textMesh.renderer;}
	}
		
	protected override bool Enabled
	{
		get;
		set;
	}
	
	protected override Color InfoColor
	{
		get { return _textMesh != null ? _textMesh.renderer.material.color : Color.black; }
		set {if (_textMesh != null) _textMesh.renderer.material.color = value;}
	}
	
	protected override Color InitialColor
	{
		get;
		set;
	}
	
	protected override Vector3 Position
	{
		get { return _textMesh != null ? _textMesh.transform.position : Vector3.zero; }
		set { if (_textMesh != null ) _textMesh.transform.position = value; }
	}
	
	protected override Vector3 InitialPosition
	{
		get;
		set;
	}
	
	protected override void InfoAwake()
	{
	}
	
	protected override void InfoStart()
	{		
		Enabled = false;
		_textMesh = GetComponent<TextMesh>();
		InitialPosition = transform.position;
		InitialColor = _textMesh.renderer.material.color;
		// With the defaults of 4 seconds and offset 2, the text rises 0.5 units per second and
		// alpha falls by 0.25 per second.
		_conflictReceivedFloatSpeed = new Vector3(0,_conflictReceivedFloatOffset/_conflictReceivedTime, 0);
		_conflictReceivedFadeSpeed = new Color(0,0,0,1/_conflictReceivedTime);
	}
	
	protected override void InfoUpdate()
	{
		if (Enabled) 
		{
			TurnToCamera();
			FloatingAnimationUpdate(Time.deltaTime);							
		}
	}
		
	public void PlayTextFloatingAnimation(string text, Color color)
	{
		_textMesh.text = text;
		// Resets only the height to the start height and keeps the current x and z, so each replay
		// rises from the base.
		Position = new Vector3(_textMesh.transform.position.x, InitialPosition.y, _textMesh.transform.position.z);
		_conflictReceivedCurrTime = _conflictReceivedTime;
		InfoColor = color;
		TurnToCamera();
		Enabled = true;
	}
	
	private void FloatingAnimationUpdate(float deltaTime)
	{
		_conflictReceivedCurrTime -= deltaTime;
		// Only alpha drops, because the fade color has zero RGB.
		InfoColor = InfoColor - _conflictReceivedFadeSpeed * deltaTime;
		Position = Position + _conflictReceivedFloatSpeed * deltaTime;
	
		if (_conflictReceivedCurrTime <= 0f)
		{
				Enabled = false;
		}
	}
}
