using System;
using System.Collections.Generic;

/// <summary>
/// The adaptation of a play to its micro objectives: made with the play's objectives, which become the chosen objectives
/// of the MicroObjectiveHandler (new and pending). The generating members are the adaptation mode's (not written yet).
/// </summary>
public class AdaptationHandler
{
    private int numberOfActors;

    public AdaptationHandler(int numberOfActors, string roleObjective, string mediationObjective, string finalObjective)
    {
        this.numberOfActors = numberOfActors;
        MicroObjectiveHandler.instance.SetRoleObjective(roleObjective);
        MicroObjectiveHandler.instance.SetMediationObjective(mediationObjective);
        MicroObjectiveHandler.instance.SetFinalObjective(finalObjective);
        MicroObjectiveHandler.instance.resetAdaptationObjectives();
    }

    public List<ActorSetup> GenerateActors(List<ActorSetup> actorPool, MicroObjective roleObjective, MicroObjective mediationObjective, MicroObjective finalObjective)
    {
        throw new NotImplementedException("adaptation mode");
    }

    public void InitializeActors(ActorSetup[] actors)
    {
        throw new NotImplementedException("adaptation mode");
    }

    public void SetActorInitialState(List<Actor> actors)
    {
        throw new NotImplementedException("adaptation mode");
    }

    public List<ROLETYPETHEATRE> GetRoles()
    {
        throw new NotImplementedException("adaptation mode");
    }

    public List<AdaptationActor> GetEvent(int minAffectedActors, int maxAffectedActors)
    {
        throw new NotImplementedException("adaptation mode");
    }
}
