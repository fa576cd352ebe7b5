/*
 * Central table of text keys for the theatre game. The fields hold fixed keys. The static methods
 * build keys by joining a fixed prefix with an enum member name, a number or an objective name,
 * often followed by '-' and a gender name. Everything here returns keys, not display text, and
 * nothing in this class looks them up. The fields are public static and not readonly, so any code
 * can reassign one at run time and change the key for every later use.
 */
using UnityEngine;

public static class TheatreStrings
{
    /// <summary>
    /// The five generic words use bare keys; every other fixed key in this class starts with the
    /// mdt- prefix.
    /// </summary>
    public static string ok = "ok";                                                             
    public static string cancel = "cancel";
    public static string and = "and";
    public static string yes = "yes";
    public static string no = "no";
    public static string use = "mdt-use";

    public static string score = "mdt-score";
    public static string stats = "mdt-stats";
    public static string title = "mdt-title";
    public static string actor = "mdt-actor";
    public static string actress = "mdt-actress";
    /// <summary>
    /// Field names ending in String are still keys; the suffix belongs to the field name only, e.g.
    /// loadingRehearsalString holds 'mdt-loadingRehearsal'.
    /// </summary>
    public static string loadingRehearsalString = "mdt-loadingRehearsal";
    public static string newRound = "mdt-newRound";
    public static string newPerformance = "mdt-newPerformance";
    public static string performanceScoreString = "mdt-performanceScore";
    public static string gameDoneString = "mdt-gameDone";

    public static string actorsEntranceGuide = "mdt-actorsEntranceGuide";
    public static string continueGuide = "mdt-continueGuide";
    public static string externalEventGuide = "mdt-externalEventGuide";
    /// <summary>
    /// Here the key text differs from the field name (roleGuide holds 'mdt-roleAssignmentGuide'),
    /// so search by key text, not by field name.
    /// </summary>
    public static string roleGuide = "mdt-roleAssignmentGuide";
    public static string roleAssignmentTargetsGuide = "mdt-roleAssignmentTargetsGuide";
    public static string roleAssignmentNotHappyGuide = "mdt-roleAssignmentNotHappyGuide";
    public static string roleConfirmGuide = "mdt-roleAssignmentConfirmGuide";
    public static string playerActionGuide = "mdt-playerActionGuide";
    public static string playerUseActionGuide = "mdt-playerUseActionGuide";
    public static string playerActionTargetsGuide = "mdt-playerActionTargetsGuide";
    public static string playerActionConfirmGuide = "mdt-playerActionConfirmGuide";
    public static string dontInterveneGuide = "mdt-dontInterveneGuide";
    public static string gainExperienceGuide = "mdt-gainExperienceGuide";
    public static string flipOutGuide = "mdt-flipOutGuide";
    public static string rehearsalEndGuide = "mdt-rehearsalEndGuide";

    public static string favouriteSelectionGuide = "mdt-favouriteSelectionGuide";
    public static string favouriteSelectedGuide = "mdt-favouriteSelectedGuide";
    public static string endPerformanceGuide = "mdt-endPerformanceGuide";
    public static string gameEndGuide = "mdt-gameEndGuide";

    public static string tutorialMode = "mdt-tutorialMode";
    public static string normalMode = "mdt-normalMode";
    public static string adaptationMode = "mdt-adaptationMode";
    public static string scriptedMode = "mdt-scriptedMode";
    public static string modetitle = "mdt-modeTitle";

    public static string adaptationMenuTitle = "mdt-adaptationMenuTitle";
    public static string adaptationObjectivePrefix = "mdt-adaptationObjective";
    /// <summary>
    /// This key is capitalised right after the prefix, unlike its neighbours, and must be matched
    /// with that exact spelling.
    /// </summary>
    public static string confirmCastTitle = "mdt-ConfirmCastTitle";
    public static string confirmStartGame = "mdt-confirmStartGame";
    public static string confirmEditCast = "mdt-confirmEditCast";

    public static string scriptLoadTitle = "mdt-scriptLoadTitle";
    public static string scriptSaveTitle = "mdt-scriptSaveTitle";
    public static string scriptLoad = "mdt-scriptLoad";
    public static string scriptSave = "mdt-scriptSave";
    
    public static string actorEditorTitle = "mdt-actorEditorTitle";
    public static string actorEditorGenerateRandom = "mdt-actorEditorGenerateRandom";
    public static string actorEditorLoadScript = "mdt-actorEditorLoadScript";
    public static string actorEditorSaveCast = "mdt-actorEditorSaveCast";

    // Game State Strings
    public static string firstMessageString = "mdt-firstRoundMessage";
    /// <summary>
    /// The key text reads 'rehersal' while the field and its neighbour use 'rehearsal'; entries for
    /// it must use the key's spelling.
    /// </summary>
    public static string rehearsalFlipOutActorsMessage = "mdt-rehersalFlipOutActorsMessage";
    public static string rehearsalReturningActorsMessage = "mdt-rehearsalReturningActorsMessage";
    public static string noExternalEventMessage = "mdt-noExternalEventMessage";
    public static string lastPerformanceMessage = "mdt-lastPerformanceMessage";
    public static string turnMessagePrefix = "mdt-turnMessagePrefix";
    public static string rehearsalMessageSufix = "mdt-rehearsalMessageSufix";

    public static string externalEventStoryAmount = "mdt-externalEventStoryAmount";
    public static string performanceMessageSufix = "mdt-performanceMessageSufix";
    public static string performanceAllActorsInPlay = "mdt-performanceAllActorsInPlay";
    public static string performanceSomeActorsInPlay = "mdt-performanceSomeActorsInPlay";
    public static string performanceCancelled = "mdt-performanceCancelled";
    public static string performanceFlipOutActorsMessage = "mdt-performanceFlipOutActorsMessage";
    public static string performanceReturningActorsMessage = "mdt-performanceReturningActorsMessage";

    // Adaptation strings
    public static string adaptationRoleObjectivesTitle = "mdt-adaptationRoleObjectivesTitle";
    public static string adaptationMediationObjectivesTitle = "mdt-adaptationMediationObjectivesTitle";
    public static string adaptationFinalObjectivesTitle = "mdt-adaptationFinalObjectivesTitle";
    public static string objectiveIntroduction = "mdt-objectiveIntroduction";
    public static string objectiveGUIIntroduction = "mdt-objectiveGUIIntroduction";
    public static string objectiveWorth = "mdt-objectiveWorth";

    // Tooltip strings
    public static string tooltipConflictLevel = "mdt-tooltipConflictLevel";
    public static string tooltipExperienceLevel = "mdt-tooltipExperienceLevel";
    public static string tooltipDesiredRole = "mdt-tooltipDesiredRole";

    public static string tooltipGameStateRehearsal = "mdt-tooltipGameStateRehearsal";
    public static string tooltipGameStatePerformance = "mdt-tooltipGameStatePerformance";
    public static string tooltipGameStateRemaining = "mdt-tooltipGameStateRemaining";
    public static string tooltipGameStateNotRemaining = "mdt-tooltipGameStateNotRemaining";
    public static string tooltipObjectives = "mdt-tooltipObjectives";

    public static string actorsPoolXmlError = "mdt-actorsPoolXmlError";

    // Tutorial strings
    public static string tutorialIntroduction = "mdt-tutorialIntroduction";
    public static string tutorialActorsIntroduction = "mdt-tutorialActorsIntroduction";
    public static string tutorialScoreGUI = "mdt-tutorialScoreGUI";
    public static string tutorialStatusGUI = "mdt-tutorialStatusGUI";
    public static string tutorialActorsGUI = "mdt-tutorialActorsGUI";
    public static string tutorialPersonalityGUI = "mdt-tutorialPersonalityGUI";
    public static string tutorialDesiredRoleGUI = "mdt-tutorialDesiredRoleGUI";
    public static string tutorialThermometerGUI = "mdt-tutorialThermometerGUI";
    public static string tutorialConflictLevelGUI = "mdt-tutorialConflictLevelGUI";
    public static string tutorialExperienceGUI = "mdt-tutorialExperienceGUI";
    public static string tutorialShieldGUI = "mdt-tutorialShieldGUI";

    public static string tutorialNoExternalEvent = "mdt-tutorialNoExternalEvent";
    public static string tutorialAssignment = "mdt-tutorialAssignment";
    public static string tutorialActionObjective = "mdt-tutorialActionObjective";
    public static string tutorialActionTargetObjective = "mdt-tutorialActionTargetObjective";
    public static string tutorialFlipOut = "mdt-tutorialFlipOut";
    public static string tutorialEnd = "mdt-tutorialEnd";


    /// <summary>
    /// Prefixed like the other fixed keys, unlike the per-achievement keys built at the end of the
    /// class, which have no prefix.
    /// </summary>
    public static string achievementUnlocked = "mdt-achievementUnlocked";

    /// <summary>
    /// Gets the personality string.
    /// </summary>
    /// <returns>The personality string.</returns>
    /// <param name="pers">Personality.</param>
    public static string GetPersonalityString(PERSONALITYTYPE pers, GENDER gender)
    {
        // Concatenation runs left to right, so the char '-' joins as text: personality P with
        // gender G gives 'mdt-personalityP-G'. The key depends on enum member names, so renaming a
        // member changes the key.
        return "mdt-personality" + pers.ToString()+'-'+gender.ToString();
    }

    public static string GetPersonalityString(NPCPERSONALITYTHEATRE pers, GENDER gender)
    {
        // Same format as the PERSONALITYTYPE overload, so members with the same name in both enums
        // and the same gender produce the same key.
        return "mdt-personality" + pers.ToString() + '-' + gender.ToString();
    }

    public static string GetEmotionalStateString(NPCEMOTIONALSTATE state, GENDER gender)
    {
        // State S with gender G gives 'mdt-emotionalStateS-G'.
        return "mdt-emotionalState" + state.ToString() + '-' + gender.ToString();
    }

    public static string GetExperienceState(int experience, GENDER gender)
    {
        // The number is written in decimal with no padding: 2 with gender G gives
        // 'mdt-experience2-G'. A negative value puts its minus sign before the gender dash, e.g.
        // -1 gives 'mdt-experience-1-G'.
        return "mdt-experience" + experience.ToString() + '-' + gender.ToString();
    }

    public static string GetActionNameString(ACTIONTYPEENUM actionType)
    {
        // Name and description keys differ only in prefix and both end in the same action member
        // name.
        return "mdt-playerActionName" + actionType.ToString();
    }

    public static string GetActionDescriptionString(ACTIONTYPEENUM actionType)
    {
        return "mdt-playerActionDescription" + actionType.ToString();
    }

    public static string GetExternalEventStoryString(int i)
    {
        // No range check: any int, including 0 or a negative, yields a key, e.g. 4 gives
        // 'mdt-externalEventStory4'.
        return "mdt-externalEventStory" + i.ToString();
    }

    public static string GetObjectiveName(MicroObjective obj)
    {
        // Uses the objective's objectiveName text as-is. A null objective throws a
        // NullReferenceException, and a null objectiveName leaves just the prefix.
        return "mdt-nameObjective" + obj.objectiveName;
    }

    public static string GetObjectiveDescription(MicroObjective obj)
    {
        return "mdt-descriptionObjective" + obj.objectiveName;
    }

    public static string GetRoleString(ROLETYPETHEATRE role)
    {
        return "mdt-role" + role.ToString();
    }

    public static string GetRoleString(RoleContainer role)
    {
        // Equivalent to calling GetRoleString with role.roleType; a null container throws.
        return "mdt-role" + role.roleType.ToString();
    }

    public static string GetPersonalityTooltip(NPCPERSONALITYTHEATRE pers, GENDER gender)
    {
        // Same key shape as GetPersonalityString, but under the tooltip prefix.
        return "mdt-tooltipPersonality" + pers.ToString() + '-' + gender.ToString();
    }

    public static string GetTutorialActorIntroduction(NPCPERSONALITYTHEATRE pers)
    {
        // Tutorial keys built from a personality carry no gender suffix, e.g. personality P gives
        // 'mdt-tutorialActorIntroductionP'.
        return "mdt-tutorialActorIntroduction"+pers.ToString();
    }

    public static string GetTutorialPreExternalEvent(int i)
    {
        // Pre-event and event keys use separate prefixes with the same number, so one index i maps
        // to two distinct keys.
        return "mdt-tutorialPreExternalEvent"+i.ToString();
    }

    public static string GetTutorialExternalEvent(int i)
    {
        return "mdt-tutorialExternalEvent" + i.ToString();
    }

    public static string GetTutorialActorAssignment(NPCPERSONALITYTHEATRE pers)
    {
        return "mdt-tutorialActorAssignment" + pers.ToString();
    }

    public static string GetTutorialActorAssignmentReaction(NPCPERSONALITYTHEATRE pers)
    {
        return "mdt-tutorialActorAssignmentReaction" + pers.ToString();
    }

    public static string GetTutorialActorAction(NPCPERSONALITYTHEATRE pers)
    {
        // The prefix here is 'mdt-tutorialAction', not 'mdt-tutorialActorAction' as the method
        // name and the reaction key below suggest, so entries must use the shorter form.
        return "mdt-tutorialAction" + pers.ToString();
    }

    public static string GetTutorialActorActionReaction(NPCPERSONALITYTHEATRE pers)
    {
        return "mdt-tutorialActorActionReaction" + pers.ToString();
    }

    public static string GetTutorialActorExperience(NPCPERSONALITYTHEATRE pers)
    {
        return "mdt-tutorialActorExperience" + pers.ToString();
    }

    public static string GetTutorialRehearsalEnd(NPCPERSONALITYTHEATRE pers)
    {
        return "mdt-tutorialRehearsalEnd" + pers.ToString();
    }

    public static string GetTutorialPerformanceIntroduction(int i)
    {
        // The three performance tutorial keys share one index: i = 1 gives
        // 'mdt-tutorialPerformanceIntroduction1', 'mdt-tutorialPerformanceResult1' and
        // 'mdt-tutorialPerformanceScore1'.
        return "mdt-tutorialPerformanceIntroduction" + i.ToString();
    }

    public static string GetTutorialPerformanceResult(int i)
    {
        return "mdt-tutorialPerformanceResult" + i.ToString();
    }

    public static string GetTutorialPerformanceScore(int i)
    {
        return "mdt-tutorialPerformanceScore" + i.ToString();
    }

    public static string GetAchievementName(playerAchivement pa)
    {
        // Achievement keys carry no mdt- prefix: they are the playerAchivement member name plus
        // '_title', e.g. member A gives 'A_title'.
        return pa.ToString() + "_title";
    }

    public static string GetAchievementDescription(playerAchivement pa)
    {
        // Pairs with GetAchievementName: the same member name, with '_description' in place of
        // '_title'.
        return pa.ToString() + "_description";
    }
}
