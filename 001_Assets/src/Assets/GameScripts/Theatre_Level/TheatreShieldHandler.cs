/*
 * Pairs an actor with an initial and a target position, both starting at (-1,-1).
 */
using UnityEngine;

public class ShieldContainer
{
	public Actor assignedActor {get; set;}
	public Vector2 initialPosition {get; set;}
	public Vector2 targetPosition { get; set; }
	
	
	public ShieldContainer() {
		assignedActor = null;
		initialPosition = new Vector2(-1,-1);
		targetPosition = new Vector2(-1, -1);
	}
}
