using UnityEngine;
using System.Xml.Serialization;
using System;
using JsonFx.Json;
using C5;

/*this is a base container for information about a single player - used inside SocialStandingAllOtherPlayers - keeps information
 * about each of the other players in the game, with their value for example
 */
[System.Serializable]
public class SocialStandingPlayerContainer{
	
	
	public string playerName{
		get;
		set;}	
	
	public int playerId{
		get;
		set;}	
	
	public float playerValue{
		get;
		set;}
	
	public string unLocalizedPlayerName{
		get;
		set;
	}
	
	public SocialStandingPlayerContainer(){}
			
	public SocialStandingPlayerContainer(PlayerDataContainer pdc){
		this.playerName = pdc.name;
		this.playerId = pdc.playerId;
		this.playerValue = pdc.socialStandingValue;
		this.unLocalizedPlayerName = pdc.nonLocalizedName;
	}
	
	//set value for the single player
	public void SetValueForPlayer(float val)
	{
		this.playerValue = (int)val;
	}
	public void SetValueForPlayer(int val)
	{
		this.playerValue = val;
	}		
}
