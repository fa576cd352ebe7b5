/*
 * Builds a plain data copy of a server Actor for saving to JSON. The constructor copies the name
 * and maximum conflict and converts the actor's desired roles, assigned role and personality into
 * the model's own enums. Later calls record the mediation actions used on the actor, replace its
 * preferred role and set its current conflict level. Values with no mapped case are skipped rather
 * than rejected.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActorFromMyModel
{
	public string name;
	public int maxConflictLevel;
	public int currentConflictLevel;
	public int shieldsGained;
	public int actingGained;
	public int numberOfTimesThatPlayedPreferredRole;
	public int numberOfTimesThatPlayedNotPreferredRole;
	public E_CONFLICT_RESOLUTION_STYLE conflictResolutionStyle;
	public List<E_ROLE> preferredRoles;
	public List<E_MEDIATION_ACTIONS> mediationActionsUsedOnThisActor;
	public E_ROLE currentRole;
	
	private static Dictionary<string, int> conflictLimits;
	/// <summary>
	/// Instantiates an copy of the <see cref="ActorFromMyModel"/> class to later be used to save an ActorModel to JSON.
	/// </summary>
	/// <param name='actor'>
	/// Server actor to constuct data from.
	/// </param>
	public ActorFromMyModel(Actor actor)
	{
		name = actor.ActorName;
		maxConflictLevel = actor.MaxConflictLevel;
		// Both lists are created before the setters below add to them.
		mediationActionsUsedOnThisActor = new List<E_MEDIATION_ACTIONS>();
		preferredRoles = new List<E_ROLE>();
		SetPreferredRoles(actor.DesiredRoles);
		// A null assigned role leaves currentRole at its enum default.
		SetCurrentRole(actor.AssignedRole);
		SetConflictResolutionStyle(actor.ActorsPersonality);
	}	
	
	public void SetConflictResolutionStyle(NPCPersonality actorsPersonality)
	{
		// Personalities other than these four leave the style unchanged.
		switch (actorsPersonality.npcPers)
		{
			case NPCPERSONALITYTHEATRE.Competitive:
				this.conflictResolutionStyle = E_CONFLICT_RESOLUTION_STYLE.DOMINATE;
				break;
			case NPCPERSONALITYTHEATRE.Collaborative:
				this.conflictResolutionStyle = E_CONFLICT_RESOLUTION_STYLE.COLLABORATE;
				break;
			case NPCPERSONALITYTHEATRE.Acommodation:
				this.conflictResolutionStyle = E_CONFLICT_RESOLUTION_STYLE.APPEASE;
				break;
			case NPCPERSONALITYTHEATRE.Avoiding:
				this.conflictResolutionStyle = E_CONFLICT_RESOLUTION_STYLE.NEGGLECT;
				break;
		}
	}
	
	/// <summary>
	/// Adds a mediation action that was used on this actor to the model
	/// </summary>
	public void AddMediationAction(PlayerAction action)
	{
		// Recreated when null, because the public field can be replaced from outside.
		if (mediationActionsUsedOnThisActor == null)
		{
			mediationActionsUsedOnThisActor = new List<E_MEDIATION_ACTIONS>();
		}
		
		Debug.Log("Used "+action.nameOfAction+" on "+name);
		
		// Matching is exact and case-sensitive. Any other action name is logged but adds nothing.
		// A repeated action is added again, so the list holds one entry per use.
		switch(action.nameOfAction)
		{
		case "GroupTalk":
			mediationActionsUsedOnThisActor.Add(E_MEDIATION_ACTIONS.GROUP_TALK);
			break;
		case "noAction":
			mediationActionsUsedOnThisActor.Add(E_MEDIATION_ACTIONS.DO_NOT_INTERVENE);
			break;
		case "TalkGroup":
			mediationActionsUsedOnThisActor.Add(E_MEDIATION_ACTIONS.TALK_TO_THREE_ACTORS);
			break;
		case "TalkTwo":
			mediationActionsUsedOnThisActor.Add(E_MEDIATION_ACTIONS.TALK_TO_TWO_ACTORS);
			break;
		case "TalkOne":
			mediationActionsUsedOnThisActor.Add(E_MEDIATION_ACTIONS.TALK_TO_ONE_ACTOR);
			break;
		}
	}
	
	/// <summary>
	/// Updates the preferred role.
	/// </summary>
	public void UpdatePreferredRole(RoleContainer role)
	{
		// Replaces the list rather than clearing it, so a reference taken earlier keeps the old
		// roles. The result holds one role, or none if the type is not mapped.
		preferredRoles = new List<E_ROLE>();
		AddPreferredRole(role);
	}
	
	/// <summary>
	/// Updates the current conflict level.
	/// </summary>
	public void UpdateCurrentConflict(int newConflictLevel)
	{
		this.currentConflictLevel = newConflictLevel;
	}
	
	public void SetPreferredRoles(List<RoleContainer> roles)
	{
		// roles must not be null, because foreach over null throws.
		foreach(RoleContainer role in roles)
		{
			AddPreferredRole(role);
		}
	}
	
	public void AddPreferredRole(RoleContainer role)
	{
		// Duplicates are kept, and unmapped role types add nothing.
		switch (role.roleType)
		{
		case ROLETYPETHEATRE.Figurant:
			preferredRoles.Add (E_ROLE.FIGURANT);
			break;
		case ROLETYPETHEATRE.Hero:
			preferredRoles.Add (E_ROLE.HERO);
			break;
		case ROLETYPETHEATRE.Music:
			preferredRoles.Add (E_ROLE.MUSIC);
			break;
		case ROLETYPETHEATRE.Scenery:
			preferredRoles.Add (E_ROLE.SCENERY);
			break;
		case ROLETYPETHEATRE.StageEffects:
			preferredRoles.Add (E_ROLE.STAGE_EFFECTS);
			break;
		case ROLETYPETHEATRE.Victim:
			preferredRoles.Add (E_ROLE.VICTIM);
			break;
		case ROLETYPETHEATRE.Villain:
			preferredRoles.Add (E_ROLE.VILLAIN);
			break;
		}
	}
	
	
	
	public void SetCurrentRole(RoleContainer role)
	{
		// Null returns early and keeps the current role.
		if (role == null)
		{
			return;
		}
		switch (role.roleType)
		{
		case ROLETYPETHEATRE.Figurant:
			this.currentRole = E_ROLE.FIGURANT;
			break;
		case ROLETYPETHEATRE.Hero:
			this.currentRole = E_ROLE.HERO;
			break;
		case ROLETYPETHEATRE.Music:
			this.currentRole = E_ROLE.MUSIC;
			break;
		case ROLETYPETHEATRE.Scenery:
			this.currentRole = E_ROLE.SCENERY;
			break;
		case ROLETYPETHEATRE.StageEffects:
			this.currentRole = E_ROLE.STAGE_EFFECTS;
			break;
		case ROLETYPETHEATRE.Victim:
			this.currentRole = E_ROLE.VICTIM;
			break;
		case ROLETYPETHEATRE.Villain:
			this.currentRole = E_ROLE.VILLAIN;
			break;
		}
		
	}
}
