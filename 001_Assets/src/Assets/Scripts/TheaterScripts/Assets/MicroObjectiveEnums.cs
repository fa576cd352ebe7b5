/// <summary>
/// Names the three kinds of micro objective (role, mediation, final, as AdaptationHandler sets
/// them) and the states each can reach.
/// </summary>
public enum MICROOBJECTIVETYPE { Role, Mediation, Final }

public enum MICROOBJECTIVESTATE { Pending, Done, Lost }
