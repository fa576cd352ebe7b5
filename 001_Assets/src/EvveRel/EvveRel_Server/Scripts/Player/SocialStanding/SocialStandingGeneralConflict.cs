using UnityEngine;
using System.Xml.Serialization;
using System;
using JsonFx.Json;
using C5;
/*similar to mood
 */
[System.Serializable]
public class SocialStandingGeneralConflict:SocialStandingContainer{
	//whether this has been created with two players' ids and such
	public bool doesHaveTwin{
		get;
		set;
	}
	//value of conflict
	public int generalConflictValue{
		get;
		set;
	}
	
	//who was effected
	public string affectPlayerName;
	public string unLocalizedAffectPlayerName;
	public int affectPlayerId;
	
	//who was the sender - -1 if no one
	public string senderPlayerName;
	public string unLocalizedSenderPlayerName;
	public int senderPlayerId;
	
	//from which picture file to pick
	public generalConflictEnum gcenum;
	
	public SocialStandingGeneralConflict(){}
	
	//constructors
	public SocialStandingGeneralConflict(generalConflictEnum gce):base(SocialWindowType.ConflictIntensity){
		this.affectPlayerId = -1;
		this.senderPlayerId = -1;
		this.doesHaveTwin = false;
		this.gcenum = gce;
	}
	
	public SocialStandingGeneralConflict(PlayerDataContainer pdaffected, PlayerDataContainer pdsender, int id):base(id,SocialWindowType.ConflictIntensity){
		this.affectPlayerName = pdaffected.name;
		this.unLocalizedAffectPlayerName = pdaffected.nonLocalizedName;		
		this.affectPlayerId = pdaffected.playerId;
		
		this.senderPlayerName = pdsender.name;
		this.unLocalizedSenderPlayerName = pdsender.nonLocalizedName;
		this.senderPlayerId = pdsender.playerId;
		
		this.gcenum = generalConflictEnum.TwoPlayers;		
		
		this.doesHaveTwin = true;
	}	
	
	//setting the conflict value
	public void SetGeneralConflictValue(float val)
	{
		this.generalConflictValue = (int)val;
	}
	public void SetGeneralConflictValue(int val)
	{
		this.generalConflictValue = val;
	}		
}
