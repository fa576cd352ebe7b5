/*
 * Makes a texture over an actor float up and fade out when the actor gains something.
 * ChangeTexture swaps the image. PlayGainFloatingAnimation returns the marker to its start height
 * and tint and enables it. Each enabled frame then lifts it and lowers its alpha until the timer
 * ends. InfoStart must run first to find the MeshRenderer and record the start values.
 */
using UnityEngine;

/// <summary>
/// Actor head texture.
/// 
/// Controls the floating texture effect for GAIN of Actors
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class ActorHeadTexture : ActorHeadInfo
{	
	public float _gainTime = 4;
	public float _gainFloatOffset = 2;
	
	private Vector3 _gainFloatSpeed = Vector3.zero;
	private Color _gainFadeSpeed = Color.black;
	private float _gainCurrTime;
	private MeshRenderer _meshRenderer;
		
	protected override Renderer infoRenderer {
		get {return _meshRenderer != null ? _meshRenderer.renderer : null;}
	}
		
	protected override bool Enabled
	{
		get;
		set;	
	}
	
	protected override Color InfoColor
	{
		get { return _meshRenderer.material.GetColor("_TintColor"); }
		set { if (_meshRenderer != null) _meshRenderer.material.SetColor("_TintColor", value); }
	}
	
	protected Texture InfoTexture
	{
		get { return _meshRenderer.material.mainTexture; }
		set { _meshRenderer.material.mainTexture = value; }
	}
	
	protected override Color InitialColor
	{
		get;
		set;
	}
	
	protected override Vector3 Position
	{
		get { return _meshRenderer.transform.position; }
		set { _meshRenderer.transform.position = value; }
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
		_meshRenderer = GetComponent<MeshRenderer>();
		InitialPosition = _meshRenderer.transform.position;
		// The start tint is read from the material's _TintColor property and restored on every
		// replay, so each run fades from the same color.
		InitialColor = _meshRenderer.material.GetColor("_TintColor");
		_gainFloatSpeed = new Vector3(0,_gainFloatOffset/_gainTime, 0);
		// With the defaults of 4 seconds and offset 2, the marker rises 2 units in total while
		// alpha falls by 0.25 per second.
		_gainFadeSpeed = new Color(0,0,0,1/_gainTime);
	}
	
	protected override void InfoUpdate()
	{
		if (Enabled) 
		{
			GainAnimationUpdate(Time.deltaTime);				
		}
	}
	
	public void ChangeTexture(Texture texture)
	{
		InfoTexture = texture;
	}
	
	public void PlayGainFloatingAnimation()
	{
		// Keeps the current x and z and resets only the height.
		Position = new Vector3(_meshRenderer.transform.position.x, InitialPosition.y, _meshRenderer.transform.position.z);
		InfoColor = InitialColor;
		_gainCurrTime = _gainTime;
		Enabled = true;
	}
	
	private void GainAnimationUpdate(float deltaTime)
	{
		_gainCurrTime -= deltaTime;
	
		// The fade color has zero RGB, so only the tint's alpha decreases.
		InfoColor = InfoColor - _gainFadeSpeed * deltaTime;
		Position = Position + _gainFloatSpeed * deltaTime;
	
		if (_gainCurrTime <= 0f)
		{
				Enabled = false;
		}
	}
}
