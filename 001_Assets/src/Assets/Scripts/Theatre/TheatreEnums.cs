// The theatre's enums, with the values the theatre's scripts use
public enum GAMELOOPTYPE { Rehearsal, Performance, Assignment }

public enum THEATREGAMESTATE { passive, roleAssignment, externalEvent, playerAction, actorsconflicresolution }

/// <summary>
/// The adaptation deals only Hero, Victim and Villain, with Figurant put first in every role set.
/// </summary>
public enum ROLETYPETHEATRE { Hero, Victim, Villain, Music, Scenery, StageEffects, Figurant }

/// <summary>
/// AdaptationActor counts Collaborative and Competitive as assertive, and Collaborative and
/// Acommodation as cooperative; Avoiding is neither.
/// </summary>
public enum NPCPERSONALITYTHEATRE { Acommodation, Avoiding, Collaborative, Competitive }

public enum NPCEMOTIONALSTATE { Calm, Satisfied, Annoyed, Furious }

public enum PERSONALITYTYPE { Assertive, NonAssertive, Cooperative, NonCooperative, Moody }

public enum GENDER { Male, Female }

public enum SKINCOLORS { Light, Tan, Dark }

public enum CLOTHESCOLORS { Red, Green, Blue, Yellow }

/// <summary>
/// In the adaptation's outcomes, None and DontIntervene both count as not intervening.
/// </summary>
public enum ACTIONTYPEENUM { None, DontIntervene, TalkOne, TalkTwo, TalkGroup }
