using UnityEngine;
using System.Xml.Serialization;
using System;
using JsonFx.Json;
using C5;
/*this shows how a window of the mood type is done
*/
[System.Serializable]
public class SocialStandingMood:SocialStandingContainer{
	
	/*
	 * who was affected and who was the sender
	 */
	public string affectPlayerName;
	public string unLocalizedAffectedPlayerName;
	public int affectPlayerId;
	
	public string senderPlayerName;
	public string unLocalizedSenderPlayerName;
	public int senderPlayerId;
	
	//which mood icon to show
	public MoodIconType moodIcon{
		get;
		set;
	}

	//default
	public SocialStandingMood(){}
	
	//constructors
	public SocialStandingMood(int id):base(id,SocialWindowType.Mood){
	
	}
	
	public SocialStandingMood(PlayerDataContainer pdaffected, PlayerDataContainer pdsender, int id):base(id,SocialWindowType.Mood){
		
		this.affectPlayerName = pdaffected.name;
		this.unLocalizedAffectedPlayerName = pdaffected.nonLocalizedName;
		this.affectPlayerId = pdaffected.playerId;
		
		this.senderPlayerName = pdsender.name;
		this.unLocalizedSenderPlayerName = pdsender.nonLocalizedName;
		this.senderPlayerId = pdsender.playerId;
		
		
	}	

}
