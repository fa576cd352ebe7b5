/*
 * Holds an NPC's theatre personality, the pair of trait values that follow from it, and a GUI
 * style whose background is that personality's texture. The constructor sets everything through
 * SetPersonality. The two check methods then let callers test for a whole personality or for one
 * trait.
 */
using UnityEngine;


public class NPCPersonality
{
	
	private PERSONALITYTYPE[] _thisPersonalityType = new PERSONALITYTYPE[2];
	
	public NPCPERSONALITYTHEATRE npcPers{get; private set;}
	
	
	//CLIENT USE
    public GUIStyle guiPersonalityStyle {get; private set;}
	
	static string personalityTexturePath = "Theatre/PersonalityTextures/";
	
	
	public NPCPersonality(NPCPERSONALITYTHEATRE npcPer)
	{
		SetPersonality(npcPer);
	}
	
	//CLIENT USE ONLY
	public static string[] GetPersonalityTexturePath(NPCPERSONALITYTHEATRE personalityType)
	{
		
		// The texture path is the fixed folder plus the lowercased enum name, so Avoiding resolves
		// to "Theatre/PersonalityTextures/avoiding".
		string[] path = new string[1]{
			personalityTexturePath+personalityType.ToString().ToLower()};
		
		return path;
	}
	
	private void SetPersonality(NPCPERSONALITYTHEATRE npcPer){
		
		string[] path = GetPersonalityTexturePath(npcPer);
		
	    guiPersonalityStyle = new GUIStyle();
	    // If no Texture2D exists at that resource path, Resources.Load returns null and the style
	    // has no background.
	    guiPersonalityStyle.normal.background = Resources.Load(path[0], typeof(Texture2D)) as Texture2D;
	
		npcPers = npcPer;
		
		// Each personality maps to one assertiveness value in slot 0 and one cooperation value in
		// slot 1. On an unlisted value only a warning is logged, and the array keeps whatever
		// entries it already held.
		switch (npcPers)
		{
		case NPCPERSONALITYTHEATRE.Acommodation:
			thisPersonalityType[0] = PERSONALITYTYPE.NonAssertive;
			thisPersonalityType[1] = PERSONALITYTYPE.Cooperative;
			break;
		case NPCPERSONALITYTHEATRE.Avoiding:
			thisPersonalityType[0] = PERSONALITYTYPE.NonAssertive;
			thisPersonalityType[1] = PERSONALITYTYPE.NonCooperative;
			break;
		case NPCPERSONALITYTHEATRE.Collaborative:
			thisPersonalityType[0] = PERSONALITYTYPE.Assertive;
			thisPersonalityType[1] = PERSONALITYTYPE.Cooperative;
			break;
		case NPCPERSONALITYTHEATRE.Competitive:
			thisPersonalityType[0] = PERSONALITYTYPE.Assertive;
			thisPersonalityType[1] = PERSONALITYTYPE.NonCooperative;
			break;
		default:
			Debug.LogWarning("Add case");
			break;
		}
	}
	
	/// <summary>
	/// Scans both slots and returns true if either one equals the requested trait. For example,
	/// Competitive matches both Assertive and NonCooperative.
	/// </summary>
	public bool CheckPersonalityType(PERSONALITYTYPE npcPerType)
	{
		bool hasType=false;
		
		foreach (PERSONALITYTYPE pers in thisPersonalityType) {
			if(pers == npcPerType){
				hasType=true;				
			}
		}
		
		return hasType;
	}
	
	public bool CheckPersonality(NPCPERSONALITYTHEATRE npcPer)
	{
		if(npcPer == npcPers){
			return true;
		}
		return false;
	}

    public PERSONALITYTYPE[] thisPersonalityType
    {
        get { return _thisPersonalityType; }
        set { _thisPersonalityType = value; }
    }
}
