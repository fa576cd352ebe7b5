using System.Collections.Generic;
using System.IO;
using UnityEngine;

public delegate bool ObjectiveAchieveDelegate();
public delegate void ObjectiveLostDelegate();

/// <summary>
/// This class controls all the possible micro objectives found in the game and the methods used to evaluate possible solutions and test actors to control generation and to give the player hints on their micro objectives.
/// </summary>
public class MicroObjectiveHandler
{
    /// <summary>
    /// the role micro objective set for the current game. Should never be NULL.
    /// </summary>
    private MicroObjective chosenRoleObjective;

    /// <summary>
    /// the mediation micro objective set for the current game. Should never be NULL.
    /// </summary>
    private MicroObjective chosenMediationObjective;

    /// <summary>
    /// the final micro objective set for the current game. Should never be NULL.
    /// </summary>
    private MicroObjective chosenFinalObjective;

    /// <summary>
    /// All the possible role micro objectives. Adding a new objective includes adding it here.
    /// </summary>
    private Dictionary<string, MicroObjective> roleObjectives = new Dictionary<string, MicroObjective>();

    /// <summary>
    /// All the possible mediation micro objectives. Adding a new objective includes adding it here.
    /// </summary>
    public Dictionary<string, MicroObjective> mediationObjectives = new Dictionary<string, MicroObjective>();

    /// <summary>
    /// All the possible final micro objectives. Adding a new objective includes adding it here.
    /// </summary>
    public Dictionary<string, MicroObjective> finalObjectives = new Dictionary<string, MicroObjective>();

    /// <summary>
    /// Holds all the possible role combinations and their role micro objective evaluation. Key = set of roles; Value = how well the role objective was achieved (how close to 1.0): [0.00, 1.00]
    /// </summary>
    private Dictionary<List<ROLETYPETHEATRE>, decimal> roleValidity = new Dictionary<List<ROLETYPETHEATRE>, decimal>();

    /// <summary>
    /// Holds all the possible role combinations and their mediation micro objective evaluation. Key = (set of roles, set of actions); Value = how well the mediation objective was achieved (how close to 1.0): [0.00, 1.00]
    /// </summary>
    private Dictionary<Tuple<List<ROLETYPETHEATRE>, List<AdaptationActor>>, decimal> mediationValidity = new Dictionary<Tuple<List<ROLETYPETHEATRE>, List<AdaptationActor>>, decimal>();

    /// <summary>
    /// Holds all the possible role combinations and their final micro objective evaluation. Key = (set of roles, set of actions); Value = how well the final objective was achieved (how close to 1.0): [0.00, 1.00]
    /// </summary>
    private Dictionary<Tuple<List<ROLETYPETHEATRE>, List<AdaptationActor>>, decimal> finalValidity = new Dictionary<Tuple<List<ROLETYPETHEATRE>, List<AdaptationActor>>, decimal>();

    /// <summary>
    /// Holds all the possible combinations of roles (key = first) with their mediation and final actors (key = second). First element can be duplicated. Mainly to be looped when getting the best solution.
    /// </summary>
    private List<Tuple<List<ROLETYPETHEATRE>, List<AdaptationActor>>> roleEventCombo = new List<Tuple<List<ROLETYPETHEATRE>, List<AdaptationActor>>>();

    /// <summary>
    /// Used to help normalize the role micro objective evaluation [0.00, 1.00]
    /// </summary>
    private decimal minRoleValidity = 999;

    /// <summary>
    /// Used to help normalize the role micro objective evaluation [0.00, 1.00]
    /// </summary>
    private decimal maxRoleValidity = -1;

    /// <summary>
    /// Used to help normalize the mediation micro objective evaluation [0.00, 1.00]
    /// </summary>
    private decimal minMediationValidity = 999;

    /// <summary>
    /// Used to help normalize the mediation micro objective evaluation [0.00, 1.00]
    /// </summary>
    private decimal maxMediationValidity = -1;

    /// <summary>
    /// Used to help normalize the final micro objective evaluation [0.00, 1.00]
    /// </summary>
    private decimal minFinalValidity = 999;

    /// <summary>
    /// Used to help normalize the final micro objective evaluation [0.00, 1.00]
    /// </summary>
    private decimal maxFinalValidity = -1;

    /// <summary>
    /// The randomizer used to choose between the best solutions when more than a solution is possible from the micro objectives.
    /// </summary>
    private System.Random random = new System.Random();

    private List<decimal> tmpMediationValidity = new List<decimal>();

    private List<decimal> tmpFinalValidity = new List<decimal>();

    private int precision = 3;

    #region Singleton UGLY
    private MicroObjectiveHandler()
    {
        this.InitializeAdaptationObjectives();
    }

    public static MicroObjectiveHandler instance = new MicroObjectiveHandler();
    #endregion

    #region Getters and Setters
    /// <summary>
    /// A getter for the range of all role micro objectives
    /// </summary>
    public Dictionary<string, MicroObjective> RoleObjectives
    {
        get
        {
            return this.roleObjectives;
        }
    }

    /// <summary>
    /// A getter for the range of all mediation micro objectives
    /// </summary>
    public Dictionary<string, MicroObjective> MediationObjectives
    {
        get
        {
            return this.mediationObjectives;
        }
    }

    /// <summary>
    /// A getter for the range of all final micro objectives
    /// </summary>
    public Dictionary<string, MicroObjective> FinalObjectives
    {
        get
        {
            return this.finalObjectives;
        }
    }

    /// <summary>
    /// A getter for the current role micro objective;
    /// </summary>
    public MicroObjective ChosenRoleObjective
    {
        get
        {
            return this.chosenRoleObjective;
        }
    }

    /// <summary>
    /// A getter for the current mediation micro objective;
    /// </summary>
    public MicroObjective ChosenMediationObjective
    {
        get
        {
            return this.chosenMediationObjective;
        }
    }

    /// <summary>
    /// A getter for the current final micro objective;
    /// </summary>
    public MicroObjective ChosenFinalObjective
    {
        get
        {
            return this.chosenFinalObjective;
        }
    }
    #endregion

    #region Initializer
    /// <summary>
    /// Adding a new micro objective requires it being initialized. Add here.
    /// </summary>
    private void InitializeAdaptationObjectives()
    {
        // Initialize the role micro objectives
        MicroObjective roleObjNoFigurantTwice = new RoleObj_NoFigurantTwice();
        MicroObjective roleObjCollaborativeUndesired = new RoleObj_CollaborativeUndesired();
        MicroObjective roleObjCompetitiveUndesired = new RoleObj_CompetitiveUndesired();
        MicroObjective roleObjAccommodationUndesired = new RoleObj_AccommodationUndesired();
        MicroObjective roleObjAvoidingUndesired = new RoleObj_AvoidingUndesired();

        // Add the role micro objectives
        this.roleObjectives.Add(roleObjNoFigurantTwice.objectiveName, roleObjNoFigurantTwice);
        this.roleObjectives.Add(roleObjCollaborativeUndesired.objectiveName, roleObjCollaborativeUndesired);
        this.roleObjectives.Add(roleObjCompetitiveUndesired.objectiveName, roleObjCompetitiveUndesired);
        this.roleObjectives.Add(roleObjAccommodationUndesired.objectiveName, roleObjAccommodationUndesired);
        this.roleObjectives.Add(roleObjAvoidingUndesired.objectiveName, roleObjAvoidingUndesired);

        // Initialize the mediation micro objectives
        MicroObjective mediationObjTalkOneAssertive = new MediationObj_TalkOneAssertive();
        MicroObjective mediationObjTalkTwoCollaborative = new MediationObj_TalkTwoCollaborative();
        MicroObjective mediationObjTalkGroupCooperative = new MediationObj_TalkGroupCooperative();
        MicroObjective mediationObjDontInterveneAll = new MediationObj_DontInterveneAll();

        // Add the mediation micro objectives
        this.mediationObjectives.Add(mediationObjTalkOneAssertive.objectiveName, mediationObjTalkOneAssertive);
        this.mediationObjectives.Add(mediationObjTalkTwoCollaborative.objectiveName, mediationObjTalkTwoCollaborative);
        this.mediationObjectives.Add(mediationObjTalkGroupCooperative.objectiveName, mediationObjTalkGroupCooperative);
        this.mediationObjectives.Add(mediationObjDontInterveneAll.objectiveName, mediationObjDontInterveneAll);

        // Add special mediation micro objectives that should not be in the pool of possible to pick micro objectives by the game.
        MicroObjective mediationObjHelp3Actors = new MediationObj_Help3Actors();
        this.mediationObjectives.Add(mediationObjHelp3Actors.objectiveName, mediationObjHelp3Actors);
        MicroObjective mediationObjHelpFurious = new MediationObj_HelpFurious();
        this.mediationObjectives.Add(mediationObjHelpFurious.objectiveName, mediationObjHelpFurious);

        // Initialize the final micro objectives
        MicroObjective finalObjShieldAll = new FinalObj_ShieldAll();
        MicroObjective finalObjNoFlipout = new FinalObj_NoFlipout();

        // Add the final micro objectives
        this.finalObjectives.Add(finalObjShieldAll.objectiveName, finalObjShieldAll);
        this.finalObjectives.Add(finalObjNoFlipout.objectiveName, finalObjNoFlipout);
    }
    #endregion

    #region Methods

    /// <summary>
    /// Resets the current set of micro objectives. Sets them as not achieved
    /// </summary>
    public void resetAdaptationObjectives()
    {
        if (this.chosenRoleObjective != null)
        {
            this.chosenRoleObjective.resetObjective();
        }
        if (this.chosenMediationObjective != null)
        {
            this.chosenMediationObjective.resetObjective();
        }
        if (this.chosenFinalObjective != null)
        {
            this.chosenFinalObjective.resetObjective();
        }
    }

    /// <summary>
    /// Resets the solution validity normalization variables.
    /// </summary>
    private void resetMinMaxValidity()
    {
        this.minRoleValidity = 999;
        this.maxRoleValidity = -1;
        this.minMediationValidity = 999;
        this.maxMediationValidity = -1;
        this.minFinalValidity = 999;
        this.maxFinalValidity = -1;
    }

    /// <summary>
    /// Sets the game role micro objective
    /// </summary>
    /// <param name="roleObjectiveName">the name of the micro objective to be added</param>
    /// <returns>SUCCESS if the name belongs to an existing micro objective, FAILURE otherwise</returns>
    public bool SetRoleObjective(string roleObjectiveName)
    {
        bool setOutcome = false;

        if (roleObjectiveName == MediationObj_Help3Actors.NAME)
        {
            this.chosenRoleObjective = new MediationObj_Help3Actors();
            setOutcome = true;
        }
        else
        {
            setOutcome = this.roleObjectives.TryGetValue(roleObjectiveName, out this.chosenRoleObjective);

            if (setOutcome)
            {
                Debug.Log("- Role Objective: " + this.chosenRoleObjective.objectiveName + " -");
            }
            else
            {
                Debug.Log("- Role Objective: not valid! -");
            }
        }

        return setOutcome;
    }

    /// <summary>
    /// Sets the game mediation micro objective
    /// </summary>
    /// <param name="mediationObjectiveName">the name of the micro objective to be added</param>
    /// <returns>SUCCESS if the name belongs to an existing micro objective, FAILURE otherwise</returns>
    public bool SetMediationObjective(string mediationObjectiveName)
    {
        bool setOutcome = false;

        if (mediationObjectiveName == MediationObj_HelpFurious.NAME)
        {
            this.chosenMediationObjective = new MediationObj_HelpFurious();
            setOutcome = true;
        }
        else
        {
            setOutcome = this.mediationObjectives.TryGetValue(mediationObjectiveName, out this.chosenMediationObjective);

            if (setOutcome)
            {
                Debug.Log("- Mediation Objective: " + this.chosenMediationObjective.objectiveName + " -");
            }
            else
            {
                Debug.Log("- Mediation Objective: not valid! -");
            }
        }

        return setOutcome;
    }

    /// <summary>
    /// Sets the game final micro objective
    /// </summary>
    /// <param name="finalObjectiveName">the name of the micro objective to be added</param>
    /// <returns>SUCCESS if the name belongs to an existing micro objective, FAILURE otherwise</returns>
    public bool SetFinalObjective(string finalObjectiveName)
    {
        bool setOutcome = false;

        setOutcome = this.finalObjectives.TryGetValue(finalObjectiveName, out this.chosenFinalObjective);

        if (setOutcome)
        {
            Debug.Log("- Final Objective: " + this.chosenFinalObjective.objectiveName + " -");
        }
        else
        {
            Debug.Log("- Final Objective: not valid! -");
        }

        return setOutcome;
    }

    public void CheckRoleObjective(RoleContainer[] roleContainers)
    {
        if (this.chosenRoleObjective != null && this.chosenRoleObjective.objectiveAchieved == MICROOBJECTIVESTATE.Pending)
        {
            this.chosenRoleObjective.CheckRoleObjective(roleContainers);
        }
    }

    public void CheckMediationObjective(PlayerAction action, Actor[] affectedActors)
    {
        if (action != null && this.chosenMediationObjective != null && this.chosenMediationObjective.objectiveAchieved == MICROOBJECTIVESTATE.Pending)
        {
            this.chosenMediationObjective.CheckMediationObjective(action, affectedActors);
        }
    }

    public void CheckMediationObjective(Dictionary<Actor, int> affectedActors)
    {
        if (this.chosenMediationObjective != null && this.chosenMediationObjective.objectiveAchieved == MICROOBJECTIVESTATE.Pending)
        {
            this.chosenMediationObjective.CheckMediationObjective(affectedActors);
        }
    }

    public void CheckMediationObjective(PlayerAction action, Dictionary<Actor, int> conflictResolved)
    {
        if (this.chosenMediationObjective != null && this.chosenMediationObjective.objectiveAchieved == MICROOBJECTIVESTATE.Pending)
        {
            this.chosenMediationObjective.CheckMediationObjective(action, conflictResolved);
        }

        if (this.chosenRoleObjective != null && this.chosenRoleObjective.objectiveAchieved == MICROOBJECTIVESTATE.Pending && this.chosenRoleObjective.objectiveType == MICROOBJECTIVETYPE.Mediation)
        {
            this.chosenRoleObjective.CheckMediationObjective(action, conflictResolved);
        }
    }

    public void CheckFinalObjective(Dictionary<Actor, int> shieldsAssigned)
    {
        if (this.chosenFinalObjective != null && this.chosenFinalObjective.objectiveAchieved == MICROOBJECTIVESTATE.Pending)
        {
            this.chosenFinalObjective.CheckFinalObjective(shieldsAssigned);
        }
    }

    public void CheckFinalObjective(Actor actor)
    {
        if (this.chosenFinalObjective != null && this.chosenFinalObjective.objectiveAchieved == MICROOBJECTIVESTATE.Pending)
        {
            this.chosenFinalObjective.CheckFinalObjective(actor);
        }
    }

    public void CheckFinalObjective(int finalScore)
    {
        if (this.chosenFinalObjective != null && this.chosenFinalObjective.objectiveAchieved == MICROOBJECTIVESTATE.Pending)
        {
            this.chosenFinalObjective.CheckFinalObjective(finalScore);
        }
    }

    public void TestRoleSolution(List<ROLETYPETHEATRE> solutionRoles, List<Dictionary<AdaptationActor, ROLETYPETHEATRE>> solutionList, TextWriter tw)
    {
        decimal outcome;

        if (this.chosenRoleObjective != null && this.chosenRoleObjective.objectiveAchieved == MICROOBJECTIVESTATE.Pending)
        {
            outcome = this.chosenRoleObjective.EvaluateRoleSolution(solutionList);
            outcome = System.Math.Round(outcome, this.precision);
        }
        else
        {
            outcome = 1;
        }

        if (outcome < this.minRoleValidity)
        {
            this.minRoleValidity = outcome;
        }
        if (outcome > this.maxRoleValidity)
        {
            this.maxRoleValidity = outcome;
        }

        this.roleValidity.Add(solutionRoles, outcome);
    }
    
    public void TestMediationSolution(List<Tuple<ACTIONTYPEENUM, List<AdaptationActor>>> solutionList)
    {
        decimal outcome;

        if (this.chosenMediationObjective != null && this.chosenMediationObjective.objectiveAchieved == MICROOBJECTIVESTATE.Pending)
        {
            outcome = this.chosenMediationObjective.EvaluateMediationSolution(solutionList);
        }
        else
        {
            outcome = 1;
        }

        this.tmpMediationValidity.Add(outcome);
    }

    public void TestFinalSolution(List<AdaptationActor> ActorList, List<int> ActingSkillGain, List<int> ResolutionSkillGain)
    {
        decimal outcome;

        if (this.chosenFinalObjective != null && this.chosenFinalObjective.objectiveAchieved == MICROOBJECTIVESTATE.Pending)
        {
            outcome = this.chosenFinalObjective.EvaluateFinalSolution(ActorList, ActingSkillGain, ResolutionSkillGain);
        }
        else
        {
            outcome = 1;
        }

        this.tmpFinalValidity.Add(outcome);
    }

    public void SaveSolution(List<ROLETYPETHEATRE> solutionRoles, List<AdaptationActor> solutionEvent, TextWriter tw)
    {
        decimal totalMediation = new decimal(0);
        foreach(decimal d in this.tmpMediationValidity)
        {
            totalMediation += d;
        }

        if (this.tmpMediationValidity.Count == 0)
        {
            tw.WriteLine("DIVIDE BY 0! 2");
        }

        totalMediation = totalMediation / this.tmpMediationValidity.Count;
        totalMediation = System.Math.Round(totalMediation, this.precision);

        this.tmpMediationValidity.Clear();

        if (totalMediation < this.minMediationValidity)
        {
            this.minMediationValidity = totalMediation;
        }
        if (totalMediation > this.maxMediationValidity)
        {
            this.maxMediationValidity = totalMediation;
        }

        decimal totalFinal = new decimal(0);
        foreach (decimal d in this.tmpFinalValidity)
        {
            totalFinal += d;
        }

        if (this.tmpFinalValidity.Count == 0)
        {
            tw.WriteLine("DIVIDE BY 0! 3");
        }

        totalFinal = totalFinal / this.tmpFinalValidity.Count;
        totalFinal = System.Math.Round(totalFinal, this.precision);

        this.tmpFinalValidity.Clear();

        if (totalFinal < this.minFinalValidity)
        {
            this.minFinalValidity = totalFinal;
        }
        if (totalFinal > this.maxFinalValidity)
        {
            this.maxFinalValidity = totalFinal;
        }

        Tuple<List<ROLETYPETHEATRE>, List<AdaptationActor>> combination = new Tuple<List<ROLETYPETHEATRE>, List<AdaptationActor>>(solutionRoles, solutionEvent);

        this.roleEventCombo.Add(combination);

        this.mediationValidity.Add(combination, totalMediation);
        this.finalValidity.Add(combination, totalFinal);
    }

    public Tuple<List<ROLETYPETHEATRE>, List<AdaptationActor>> getBestSolution(TextWriter tw, List<List<ROLETYPETHEATRE>> roleList, List<List<AdaptationActor>> eventList)
    {
        decimal finalOutcome = -1;
        List<Tuple<List<ROLETYPETHEATRE>, List<AdaptationActor>>> finalCombinations = new List<Tuple<List<ROLETYPETHEATRE>, List<AdaptationActor>>>();

        foreach (Tuple<List<ROLETYPETHEATRE>, List<AdaptationActor>> combination in this.roleEventCombo)
        {
            tw.Write("Roles: ");
            foreach (ROLETYPETHEATRE role in combination.First)
            {
                tw.Write(role.ToString() + " ");
            }
            tw.WriteLine(string.Empty);
            tw.Flush();
            
            tw.Write("Event: ");
            foreach (AdaptationActor actor in combination.Second)
            {
                tw.Write(actor.name + " ");
            }
            tw.WriteLine(string.Empty);
            tw.Flush();

            decimal Role = new decimal(0);
            decimal Mediation = new decimal(0);
            decimal Final = new decimal(0);

            this.roleValidity.TryGetValue(combination.First, out Role);
            this.mediationValidity.TryGetValue(combination, out Mediation);
            this.finalValidity.TryGetValue(combination, out Final);

            tw.WriteLine("before weight");
            tw.WriteLine("role: " + Role.ToString() + " mediation: " + Mediation.ToString() + " final: " + Final.ToString());
            tw.Flush();

            List<decimal> ValidityList = new List<decimal>();

            tw.WriteLine("role weight");
            tw.WriteLine("min: " + this.minRoleValidity.ToString() + " max: " + this.maxRoleValidity.ToString());
            tw.Flush();

            decimal RoleTrue = new decimal(0);
            if (this.minRoleValidity != this.maxRoleValidity)
            {
                if (this.maxRoleValidity - this.minRoleValidity == new decimal(0))
                {
                    tw.WriteLine("DIVIDE BY 0! 4");
                }
                RoleTrue = System.Math.Round((Role - this.minRoleValidity) / (this.maxRoleValidity - this.minRoleValidity), this.precision);

                tw.WriteLine("role true: " + RoleTrue.ToString());
                tw.Flush();
            }

            if (Role != 1 && Role != 0)
            {
                ValidityList.Add(RoleTrue);
            }

            tw.WriteLine("mediation weight");
            tw.WriteLine("min: " + this.minMediationValidity.ToString() + " max: " + this.maxMediationValidity.ToString());
            tw.Flush();

            decimal MediationTrue = new decimal(0);
            if (this.minMediationValidity != this.maxMediationValidity)
            {
                if (this.maxMediationValidity - this.minMediationValidity == new decimal(0))
                {
                    tw.WriteLine("DIVIDE BY 0! 5");
                }
                MediationTrue = System.Math.Round((Mediation - this.minMediationValidity) / (this.maxMediationValidity - this.minMediationValidity), this.precision);

                tw.WriteLine("mediation true: " + MediationTrue.ToString());
                tw.Flush();
            }

            if (Mediation != 1 && Mediation != 0)
            {
                ValidityList.Add(MediationTrue);
            }

            tw.WriteLine("final weight");
            tw.WriteLine("min: " + this.minFinalValidity.ToString() + " max: " + this.maxFinalValidity.ToString());
            tw.Flush();

            decimal FinalTrue = new decimal(0);
            if (this.minFinalValidity != this.maxFinalValidity)
            {
                if (this.maxFinalValidity - this.minFinalValidity == new decimal(0))
                {
                    tw.WriteLine("DIVIDE BY 0! 6");
                }
                FinalTrue = System.Math.Round((Final - this.minFinalValidity) / (this.maxFinalValidity - this.minFinalValidity), this.precision);

                tw.WriteLine("final true: " + FinalTrue.ToString());
                tw.Flush();
            }

            ValidityList.Add(FinalTrue);
            
            tw.WriteLine(string.Empty);
            tw.WriteLine(string.Empty);
            tw.Flush();

            decimal finalSolution = new decimal(0);

            if (ValidityList.Count > 0)
            {
                foreach (decimal val in ValidityList)
                {
                    finalSolution += val;
                }

                finalSolution = finalSolution / ValidityList.Count;
            }

            if (finalSolution > finalOutcome)
            {
                finalOutcome = finalSolution;
                finalCombinations.Clear();
            }
            if (finalSolution == finalOutcome)
            {
                finalCombinations.Add(combination);
            }
        }

        // this method can only be called once, therefore resetting the variables here should be fine.
        this.roleValidity.Clear();
        this.mediationValidity.Clear();
        this.finalValidity.Clear();
        this.roleEventCombo.Clear();
        this.resetMinMaxValidity();

        tw.WriteLine("---- BEST ----");
        tw.WriteLine("total: " + finalCombinations.Count.ToString());
        foreach (Tuple<List<ROLETYPETHEATRE>, List<AdaptationActor>> tup in finalCombinations)
        {
            foreach (ROLETYPETHEATRE role in tup.First)
            {
                tw.Write(role.ToString() + " ");
            }
            tw.Write("- ");
            foreach (AdaptationActor actor in tup.Second)
            {
                tw.Write(actor.name + " ");
            }
            tw.WriteLine(string.Empty);
        }
        tw.Flush();

        return finalCombinations[this.random.Next(finalCombinations.Count)]; // never return null!
    }
    #endregion
}
