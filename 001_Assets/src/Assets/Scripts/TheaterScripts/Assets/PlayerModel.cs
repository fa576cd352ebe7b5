/*
 * Picks the best mediation actions and role assignments for a set of actors by exhaustive search,
 * scored under a "Regular" player model. PlayerModelHandler registers one PlayerModelRegular under
 * its model name and forwards both requests to it. For mediations, each single talker, each
 * ordered pair, each group of three and the do-not-intervene option is scored with
 * weightMediationRegular, and every action tied at the top score is kept. For roles, the search
 * recursively gives the most urgent non-figurant roles to actors who like them, makes leftover
 * actors figurants and records each finished assignment. Both searches reuse instance fields and
 * set and reset the actors' role fields, so the returned lists are cleared and refilled by the
 * next call.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using System.Linq;

public abstract class PlayerModel
{
    public string modelName;
    /// <summary>
    /// Highest mediation score found so far; the single-talker loop, pair loop, groupRecursive and
    /// do-not-intervene step all compare against and update it.
    /// </summary>
    protected int bestResult;

    public abstract List<Tuple<ACTIONTYPEENUM, List<AdaptationActor>>> GetBestMediations(List<AdaptationActor> actorList);
    public abstract List<Dictionary<AdaptationActor, ROLETYPETHEATRE>> GetBestRoleAssignments(List<AdaptationActor> actorList, List<ROLETYPETHEATRE> roleList);
}

public class PlayerModelHandler
{
    /// <summary>
    /// Keyed by each model's modelName, which PlayerModelRegular sets in its constructor.
    /// </summary>
    private Dictionary<string, PlayerModel> availablePlayerModels = new Dictionary<string, PlayerModel>();

    public PlayerModelHandler()
    {
        InitializePlayerModels();
    }

    /**
     * Inicializa os diferentes players modelados.
     */
    private void InitializePlayerModels()
    {
        PlayerModelRegular pmRegular = new PlayerModelRegular();
        availablePlayerModels.Add(pmRegular.modelName, pmRegular);
    }

    /**
     * Recebe uma lista de atores e retorna as melhores ações segundo os cálculos da modelagem Regular.
     */
    public List<Tuple<ACTIONTYPEENUM, List<AdaptationActor>>> bestMediationAction(List<AdaptationActor> actorList)
    {
        PlayerModel model;
        // The literal "Regular" must match the name PlayerModelRegular gives itself; if no entry
        // is found, model stays null and the next line throws a NullReferenceException.
        availablePlayerModels.TryGetValue("Regular",out model);
        return model.GetBestMediations(actorList);

    }
    /**
 * Recebe uma lista de atores e de papéis e retorna as melhores atribuições segundo os cálculos da modelagem Regular.
 */
    public List<Dictionary<AdaptationActor, ROLETYPETHEATRE>> bestRoleAssignment(List<AdaptationActor> actorList, List<ROLETYPETHEATRE> roleList)
    {
        PlayerModel model;
        availablePlayerModels.TryGetValue("Regular", out model);
        return model.GetBestRoleAssignments(actorList, roleList);
    }


}
class PlayerModelRegular : PlayerModel
{
    /// <summary>
    /// These two lists are returned to callers as the same objects, so a later search clears and
    /// refills a list the caller may still hold.
    /// </summary>
    private List<Tuple<ACTIONTYPEENUM, List<AdaptationActor>>> bestMediations = new List<Tuple<ACTIONTYPEENUM, List<AdaptationActor>>>();
    private List<Dictionary<AdaptationActor, ROLETYPETHEATRE>> bestAssignments = new List<Dictionary<AdaptationActor, ROLETYPETHEATRE>>();

    /// <summary>
    /// Actors chosen so far for the current group of three; each Add in groupRecursive is paired
    /// with a Remove, so it is empty again once the recursion finishes.
    /// </summary>
    private List<AdaptationActor> groupTalkAux = new List<AdaptationActor>(7);

    public PlayerModelRegular() : base()
    {
        modelName = "Regular";
    }

    public override List<Tuple<ACTIONTYPEENUM, List<AdaptationActor>>> GetBestMediations(List<AdaptationActor> actorList)
    {

        bestMediations.Clear();
        // Starting at -1 lets the first candidate become the best even when it scores 0.
        bestResult = -1;

        //Single talkers
        for (int i = 0; i < actorList.Count(); i++)
        {
            List<int> candidateList = Mediation.Instance.talkToSingle(actorList, actorList[i]);

            int result = weightMediationRegular(actorList, candidateList);
            // A higher score clears the earlier ties, and the equality check below then adds this
            // action; an equal score only appends. With scores 3, 5 and 5, two actions remain.
            if (result > this.bestResult)
            {
                this.bestMediations.Clear();
                this.bestResult = result;
            }

            if (result == this.bestResult)
            {
                List<AdaptationActor> talkerList = new List<AdaptationActor>(1);
                talkerList.Add(actorList[i]);

                Tuple<ACTIONTYPEENUM, List<AdaptationActor>> action = new Tuple<ACTIONTYPEENUM, List<AdaptationActor>>(ACTIONTYPEENUM.TalkOne, talkerList);
                this.bestMediations.Add(action);

            }
        }

        //Couple talkers
        for (int i = 0; i < actorList.Count(); i++)
        {
            for (int j = 0; j < actorList.Count(); j++)
            {
                // Pairs are ordered, so (A,B) and (B,A) are scored separately; four actors give
                // twelve pairs.
                if (i != j)
                {
                    List<int> candidateList = Mediation.Instance.talkToPair(actorList, actorList[i], actorList[j]);

                    int result = weightMediationRegular(actorList, candidateList);

                    if (result > this.bestResult)
                    {
                        this.bestMediations.Clear();
                        this.bestResult = result;
                    }

                    if (result == this.bestResult)
                    {
                        List<AdaptationActor> talkerList = new List<AdaptationActor>(2);
                        talkerList.Add(actorList[i]);
                        talkerList.Add(actorList[j]);

                        Tuple<ACTIONTYPEENUM, List<AdaptationActor>> action = new Tuple<ACTIONTYPEENUM, List<AdaptationActor>>(ACTIONTYPEENUM.TalkTwo, talkerList);
                        this.bestMediations.Add(action);
                    }
                }
            }
        }

        //Group talkers
        groupRecursive(actorList, 3, 0);

        //DontIntervene
        List<int> candidateListNull = Mediation.Instance.doNotIntervene(actorList);
        // Do-not-intervene competes on the same bestResult, so it can displace or tie with the
        // talking actions.
        int resultNull = weightMediationRegular(actorList, candidateListNull);

        if (resultNull > this.bestResult)
        {
            this.bestMediations.Clear();
            this.bestResult = resultNull;
        }

        if (resultNull == this.bestResult)
        {
            List<AdaptationActor> talkerList = new List<AdaptationActor>(0);

            // candidateListNull is index-aligned with actorList; actors with a positive entry are
            // listed with the action.
            for (int i = 0; i < candidateListNull.Count(); i++)
            {
                if (candidateListNull[i] > 0)
                    talkerList.Add(actorList[i]);
            }

            Tuple<ACTIONTYPEENUM, List<AdaptationActor>> action = new Tuple<ACTIONTYPEENUM, List<AdaptationActor>>(ACTIONTYPEENUM.DontIntervene, talkerList);
            this.bestMediations.Add(action);
        }


        return this.bestMediations;

    }

    /**
     * Monta recursivamente todos os grupos de três atores.
     * groupTalkAux armazena os atores escolhidos até o momento.
     */
    private void groupRecursive(List<AdaptationActor> actorList, int actorsRemaining, int place)
    {
        // actorsRemaining counts down from 3; at zero groupTalkAux holds a full group and is
        // scored.
        if (actorsRemaining > 0)
        {
            for (int i = place; i < actorList.Count(); i++)
            {
                // Recursing with i rather than i+1 revisits index i at the next level, but this
                // reference check skips it, so groups come out in increasing index order and each
                // set of three is built once. Four actors give {0,1,2}, {0,1,3}, {0,2,3} and
                // {1,2,3}.
                if (!groupTalkAux.Exists(x => x == actorList[i]))
                {
                    groupTalkAux.Add(actorList[i]);

                    groupRecursive(actorList, actorsRemaining - 1, i);

                    // Undoes the Add so the next iteration starts from the same partial group.
                    groupTalkAux.Remove(actorList[i]);
                }
            }

        }
        else
        {
            // A group can have several candidate outcomes; they are scored one by one and
            // averaged. If none are returned, the group is not considered.
            List<List<int>> candidateList = Mediation.Instance.talkToGroupAll(actorList, groupTalkAux);
            if (candidateList.Count() > 0)
            {
                float media = 0;

                for (int i = 0; i < candidateList.Count(); i++)
                {
                    int result = weightMediationRegular(actorList, candidateList[i]);

                    media += result;
                }
                media = media / candidateList.Count;
                // The mean is floored before it is compared: scores 4 and 7 average 5.5, which
                // counts as 5.
                int intMedia = Convert.ToInt32(Math.Floor(media));

                if (intMedia > this.bestResult)
                {
                    this.bestMediations.Clear();
                    this.bestResult = intMedia;
                }

                if (intMedia == this.bestResult)
                {

                    // A copy is stored because groupTalkAux keeps changing as the recursion
                    // continues.
                    List<AdaptationActor> talkerList = new List<AdaptationActor>(groupTalkAux);

                    Tuple<ACTIONTYPEENUM, List<AdaptationActor>> action = new Tuple<ACTIONTYPEENUM, List<AdaptationActor>>(ACTIONTYPEENUM.TalkGroup, talkerList);
                    this.bestMediations.Add(action);

                }
            }

        }
    }

    //=============ATRIBUIÇÃO DE PAPÉIS ================
    public override List<Dictionary<AdaptationActor, ROLETYPETHEATRE>> GetBestRoleAssignments(List<AdaptationActor> actorList, List<ROLETYPETHEATRE> roleList)
    {
        bestAssignments.Clear();
        bestResult = 9999999;

        List<AdaptationActor> remainingActorList = new List<AdaptationActor>();
        remainingActorList.AddRange(actorList);

        // Figurant slots are left out of the search; at the leaf, any actor still without a role
        // becomes a figurant.
        List<ROLETYPETHEATRE> copyRoleList = new List<ROLETYPETHEATRE>();
        foreach (ROLETYPETHEATRE role in roleList)
        {
            if (role != ROLETYPETHEATRE.Figurant)
                copyRoleList.Add(role);
        }

        int numFigurants = roleList.Count() - copyRoleList.Count();

        assignRegularRecursive(actorList, remainingActorList, copyRoleList, actorList.Count(), numFigurants);
        return bestAssignments;
    }

    protected void assignRegularRecursive(List<AdaptationActor> actorList, List<AdaptationActor> remainingActorList, List<ROLETYPETHEATRE> roleList, int remainingActors, int numFigurants)
    {
        if (roleList.Count() != 0)
        {
            List<ROLETYPETHEATRE> urgentRoles = new List<ROLETYPETHEATRE>();

            // roleUrgency is indexed by role number, and its lowest value marks the role with the
            // smallest surplus of interested actors over open slots. If no open role is liked by
            // any remaining actor, every open role is tried. Example: Hero liked by 2 with 1 slot
            // gives 1, Villain liked by 1 with 1 slot gives 0, so Villain is handled first.
            if (updateRoleUrgency(remainingActorList, roleList))
            {
                int minUrgency = roleUrgency.Min();
                for (int i = 0; i < roleUrgency.Count(); i++)
                {
                    if (roleUrgency[i] == minUrgency)
                    {
                        // Converts the index back to a role, using the same index-to-role mapping
                        // the counter arrays use.
                        urgentRoles.Add((ROLETYPETHEATRE)i);
                    }
                }
            }
            else
            {
                urgentRoles.AddRange(roleList);
            }

            // roleList can hold the same role more than once, so duplicates are dropped to avoid
            // repeating identical branches.
            urgentRoles = urgentRoles.Distinct().ToList();

            for (int i = 0; i < urgentRoles.Count(); i++)
            {
                List<AdaptationActor> candidateActorList = new List<AdaptationActor>(6);
                candidateActorList.AddRange(remainingActorList.FindAll(x => x.LikesRole(urgentRoles[i])));

                // When no remaining actor likes the role, recursing with an empty role list goes
                // straight to the leaf and records the current partial assignment, with everyone
                // left made a figurant; break skips the other urgent roles at this level.
                if (candidateActorList.Count() == 0) // No candidate actors
                {
                    List<ROLETYPETHEATRE> blankRoleList = new List<ROLETYPETHEATRE>();
                    assignRegularRecursive(actorList, remainingActorList, blankRoleList, remainingActors, numFigurants);
                    break;
                }

                for (int a = 0; a < candidateActorList.Count(); a++)
                {
                    // Assign, recurse, then undo in reverse so remainingActorList, roleList and
                    // the actor's role are restored for the next candidate. Remove takes out one
                    // occurrence and Add appends, so the order of the lists may change but their
                    // contents do not.
                    candidateActorList[a].role = urgentRoles[i];
                    remainingActorList.Remove(candidateActorList[a]);
                    roleList.Remove(urgentRoles[i]);

                    assignRegularRecursive(actorList, remainingActorList, roleList, remainingActors - 1, numFigurants);

                    candidateActorList[a].role = null;
                    remainingActorList.Add(candidateActorList[a]);
                    roleList.Add(urgentRoles[i]);
                }
            }
        }
        else
        {
            // Leaf: leftover actors are made figurants only while this snapshot is taken and are
            // reset to null afterwards so backtracking state stays consistent.
            foreach (AdaptationActor actor in remainingActorList)
            {
                actor.role = ROLETYPETHEATRE.Figurant;
            }

            Dictionary<AdaptationActor, ROLETYPETHEATRE> actorSolution = new Dictionary<AdaptationActor, ROLETYPETHEATRE>(7);

            for (int a = 0; a < actorList.Count(); a++)
            {
                // Each actor now holds either a role assigned higher in the recursion or Figurant,
                // so the cast from role reads a set value.
                actorSolution.Add(actorList[a], (ROLETYPETHEATRE)actorList[a].role);
            }

            bestAssignments.Add(actorSolution);

            foreach (AdaptationActor actor in remainingActorList)
            {
                actor.role = null;
            }
        }
    }

    /// <summary>
    /// listSolved is index-aligned with listActors, and a positive entry is the amount resolved for
    /// that actor. That amount is added, plus 2 if conflictLevel equals thermometerLevel or 1 if it
    /// is one below, plus 2 if it drops conflict from above resolutionSkill to at or below it.
    /// Example: solved 2, conflict 5, thermometer 5, skill 4 scores 2+2+2 = 6.
    /// </summary>
    public int weightMediationRegular(List<AdaptationActor> listActors, List<int> listSolved)
    {
        int score = 0;
        for (int i = 0; i < listActors.Count(); i++)
        {
            if (listSolved[i] > 0)
            {
                score += listSolved[i];

                int actorThermo = listActors[i].conflictLevel;
                int actorMaxSolve = listActors[i].thermometerLevel;
                int actorResolutionSkill = listActors[i].resolutionSkill;

                if (actorThermo == actorMaxSolve)
                {
                    score += 2;
                }
                else if (actorThermo == actorMaxSolve - 1)
                {
                    score += 1;
                }

                if (actorThermo > actorResolutionSkill && (actorThermo - listSolved[i]) <= actorResolutionSkill)
                {
                    score += 2;
                }
            }
        }
        return score;
    }

    /// <summary>
    /// Six slots indexed by role number as int; these hold open-slot and interest counts for the
    /// role urgency calculation.
    /// </summary>
    private int[] interestCount = new int[6];
    private int[] playRoleCount = new int[6];
    private List<int> roleUrgency = new List<int>(6);

    public void updatePlayRoleCount(List<ROLETYPETHEATRE> roleList)
    {
        // Every slot is cleared first, so counts from an earlier call cannot carry over.
        Array.Clear(playRoleCount, 0, playRoleCount.Length);

        playRoleCount[(int)ROLETYPETHEATRE.Hero] = roleList.Count(x => (x == ROLETYPETHEATRE.Hero));
        playRoleCount[(int)ROLETYPETHEATRE.Music] = roleList.Count(x => (x == ROLETYPETHEATRE.Music));
        playRoleCount[(int)ROLETYPETHEATRE.StageEffects] = roleList.Count(x => (x == ROLETYPETHEATRE.StageEffects));
        playRoleCount[(int)ROLETYPETHEATRE.Scenery] = roleList.Count(x => (x == ROLETYPETHEATRE.Scenery));
        playRoleCount[(int)ROLETYPETHEATRE.Victim] = roleList.Count(x => (x == ROLETYPETHEATRE.Victim));
        playRoleCount[(int)ROLETYPETHEATRE.Villain] = roleList.Count(x => (x == ROLETYPETHEATRE.Villain));
    }

    public void updateInterests(List<AdaptationActor> theseActors)
    {
        // Needed here because the loop below adds with +=.
        Array.Clear(interestCount, 0, interestCount.Length);

        for (int i = 0; i < theseActors.Count(); i++)
        {
            // Convert.ToInt32 on a bool gives 1 or 0, so each actor adds 1 to every role it likes.
            interestCount[(int)ROLETYPETHEATRE.Hero] += Convert.ToInt32(theseActors[i].LikesRole(ROLETYPETHEATRE.Hero));
            interestCount[(int)ROLETYPETHEATRE.Music] += Convert.ToInt32(theseActors[i].LikesRole(ROLETYPETHEATRE.Music));
            interestCount[(int)ROLETYPETHEATRE.StageEffects] += Convert.ToInt32(theseActors[i].LikesRole(ROLETYPETHEATRE.StageEffects));
            interestCount[(int)ROLETYPETHEATRE.Scenery] += Convert.ToInt32(theseActors[i].LikesRole(ROLETYPETHEATRE.Scenery));
            interestCount[(int)ROLETYPETHEATRE.Victim] += Convert.ToInt32(theseActors[i].LikesRole(ROLETYPETHEATRE.Victim));
            interestCount[(int)ROLETYPETHEATRE.Villain] += Convert.ToInt32(theseActors[i].LikesRole(ROLETYPETHEATRE.Villain));
        }
    }

    public bool updateRoleUrgency(List<AdaptationActor> theseActors, List<ROLETYPETHEATRE> theseRoles)
    {
        updatePlayRoleCount(theseRoles);
        updateInterests(theseActors);

        roleUrgency.Clear();
        for (int role = 0; role < playRoleCount.Count(); role++)
        {
            // Urgency is the number of interested actors minus the open slots for that role; a
            // role with no open slot or no interested actor gets the 9999 marker so it never wins
            // Min.
            if (theseActors.Any(x => x.LikesRole((ROLETYPETHEATRE)role)) && playRoleCount[role] > 0)
            {
                roleUrgency.Add(interestCount[role] - playRoleCount[role]);
            }
            else
            {
                roleUrgency.Add(9999);
            }
        }

        // The marker being the minimum means every role got it, which signals the caller to try
        // all remaining roles instead.
        if (roleUrgency.Min() == 9999)
            return false;
        return true;
    }
}
