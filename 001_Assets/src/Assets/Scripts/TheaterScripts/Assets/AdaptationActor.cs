using System.Collections.Generic;

/// <summary>
/// An actor as the adaptation sees it: the state of an Actor of the play (or of its ActorSetup before the play), which the
/// player models and the micro objectives play rounds on without touching the actor on the stage.
/// </summary>
public class AdaptationActor
{
    public string name;
    public NPCPERSONALITYTHEATRE personality;
    // the actor's conflict, the top of its thermometer and its shield (conflict it solves by itself)
    public int conflictLevel;
    public int thermometerLevel;
    public int resolutionSkill;
    // happy with the last role it was given
    public bool mood;
    // the role a player model gives it
    public ROLETYPETHEATRE? role;
    public List<ROLETYPETHEATRE> desiredRoles = new List<ROLETYPETHEATRE>();
    public bool flippedOut;

    public AdaptationActor(ActorSetup setup)
    {
        name = setup.name;
        personality = setup.personality;
        conflictLevel = setup.conflictLevel;
        thermometerLevel = setup.maxConflictLevel;
        resolutionSkill = setup.shieldPoints;
        mood = setup.happyWithRole;
        desiredRoles.AddRange(setup.actorRoles);
    }

    /// <summary>Takes the state the actor has on the stage now.</summary>
    public void SetState(Actor actor)
    {
        conflictLevel = actor.ConflictLevel;
        thermometerLevel = actor.MaxConflictLevel;
        resolutionSkill = actor.ConflictResSkillPoints;
        mood = actor.HappyWithRole;
        flippedOut = actor.FlippedOut;
        desiredRoles = actor.DesiredRoles.ConvertAll(rc => rc.roleType);
    }

    public AdaptationActor Copy()
    {
        AdaptationActor copy = (AdaptationActor)MemberwiseClone();
        copy.role = null;
        return copy;
    }

    // The traits of the personalities, as NPCPersonality gives them
    public bool IsAssertive()
    {
        return personality == NPCPERSONALITYTHEATRE.Collaborative || personality == NPCPERSONALITYTHEATRE.Competitive;
    }

    public bool IsCooperative()
    {
        return personality == NPCPERSONALITYTHEATRE.Collaborative || personality == NPCPERSONALITYTHEATRE.Acommodation;
    }

    public bool LikesRole(ROLETYPETHEATRE role)
    {
        return desiredRoles.Contains(role);
    }
}
