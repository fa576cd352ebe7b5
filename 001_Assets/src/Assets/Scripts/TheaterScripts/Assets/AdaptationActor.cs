using System;

/// <summary>
/// An actor as the adaptation sees it (the adaptation mode's; only its declaration is written yet).
/// </summary>
public class AdaptationActor
{
    public string name;
    public NPCPERSONALITYTHEATRE personality;
    public int conflictLevel;
    public int thermometerLevel;
    public int resolutionSkill;
    public bool mood;
    public ROLETYPETHEATRE? role;

    public bool IsAssertive()
    {
        throw new NotImplementedException("adaptation mode");
    }

    public bool IsCooperative()
    {
        throw new NotImplementedException("adaptation mode");
    }

    public bool LikesRole(ROLETYPETHEATRE role)
    {
        throw new NotImplementedException("adaptation mode");
    }
}
