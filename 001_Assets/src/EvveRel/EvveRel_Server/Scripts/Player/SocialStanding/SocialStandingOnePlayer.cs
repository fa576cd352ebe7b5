/*
 * Records one player's action toward another, such as a rumour, a theft or a trade, for display in
 * a single-player social window. The constructor copies display names, raw names and ids from the
 * receiving and sending players. getActionSpecificString chooses a sentence from socialAction and
 * from whether this client is the affected player, so each side sees a different text. Names reach
 * the text only through Local.STR keys built from the raw names plus "_subject" or "_object".
 */
using UnityEngine;
using System.Xml.Serialization;
using System;
using JsonFx.Json;
using C5;
/*this is for an action from a single player and the result of this action
 */
[System.Serializable]
public class SocialStandingOnePlayer:SocialStandingContainer{
	//description fields
	public socialStandingAction socialAction{
		get;
		set;
	}	
	public float valueForThisAction{
		get;
		set;
	}

	
	public float previousPlayerValue{
		get;
		set;
	}

	
	
	//who affected counterpart
	public string affectPlayerName;
	public string unLocalizedAffectedPlayerName;
	public int affectPlayerId;
	
	//who created this
	public string senderPlayerName;
	public string unLocalizedSenderPlayerName;
	public int senderPlayerId;
	
	
	
	
	
	//trade fields
	public itemTypeEnum itemType;
	public int itemAmount;
	
	public tradeResponseType tradeResponse;
	
	public bool rumourPositive{
		get;
		set;
	}
	
	public SocialStandingOnePlayer(){}
	
	/// <summary>
	/// The receiver is stored as the affected player and the sender as the actor, and
	/// isAffectedPlayer later compares this client's id against the receiver's id.
	/// </summary>
	public SocialStandingOnePlayer(PlayerDataContainer receiver, PlayerDataContainer sender, socialStandingAction ssa, int sitId):base(sitId,SocialWindowType.Single){
		this.affectPlayerName = receiver.name;
		this.unLocalizedAffectedPlayerName = receiver.nonLocalizedName;
		this.affectPlayerId = receiver.playerId;
		
		this.senderPlayerName = sender.name;
		this.unLocalizedSenderPlayerName = sender.nonLocalizedName;
		this.senderPlayerId = sender.playerId;
		
		this.socialAction = ssa;
		this.windowType = SocialWindowType.Single;
	}
	
	//returns a various string descriping the action
	public string getActionSpecificString{
		get{
			string ret;
			// The Rumour and Trade cases set a placeholder and then replace it in every branch.
			// Any action without a case here returns an empty string.
			switch(this.socialAction){
			case socialStandingAction.Rumour:
				ret = "rumour";
				if(this.isAffectedPlayer){
					ret = Local.STR[this.unLocalizedSenderPlayerName+"_subject"] +" "+Local.STR["socialPostedA"]+" "+ this.positiveOrNegativeRumour +" "+Local.STR["socialRumourAboutYou"]+".";
				}
				else{
					ret = Local.STR["you"] +" "+Local.STR["socialPostedA"]+" "+ this.positiveOrNegativeRumour +" "+Local.STR["about"]+" "+Local.STR[this.unLocalizedAffectedPlayerName+"_object"]+".";
				}
			break;
			case socialStandingAction.Stealing:
				// On the affected side the sender is the subject and the item count comes first.
				// With itemAmount 3, the sender's sentence becomes "you have stolen 3 <plural
				// item> from <receiver>".
				if(this.isAffectedPlayer){
					ret = Local.STR[this.unLocalizedSenderPlayerName+"_subject"]+" "+Local.STR["socialHasStolen"]+" "+ this.itemAmount +" "+Local.STR["socialOfYour"]+" "+ this.itemPluralString +	".";
					
				}
				else{
					ret = Local.STR["socialYouHaveStolen"]+" "+ this.itemAmount +" "+ this.itemPluralString +" "+Local.STR["socialFrom"]+" "+Local.STR[this.unLocalizedAffectedPlayerName+"_object"]+".";
				}					
			break;
			case socialStandingAction.Trade:
				ret = "trade";
				if(this.isAffectedPlayer){
					// Only decline is treated as a refusal. Every other tradeResponse value is
					// worded as a completed trade using itemAmount.
					if(this.tradeResponse == tradeResponseType.decline){
						ret = Local.STR[this.unLocalizedSenderPlayerName+"_subject"] +" "+Local.STR["socialDidNotTrade"];
					
					}
					else{
						ret = Local.STR[this.unLocalizedSenderPlayerName+"_subject"]+" "+Local.STR["socialTradedYou"]+" "+this.itemAmount+" "+this.itemPluralString+".";
					}
				}
				else if(this.tradeResponse == tradeResponseType.decline){
					ret = Local.STR["socialYouDidNotTrade"]+" "+Local.STR[this.unLocalizedAffectedPlayerName+"_object"]+".";
				}
				else{
					ret = Local.STR["socialYouHaveTraded"]+" "+this.itemAmount+" "+this.itemPluralString+" "+Local.STR["socialTo"]+" "+Local.STR[this.unLocalizedAffectedPlayerName+"_object"]+".";
				}
			break;
			default:
				ret = string.Empty;
			break;
			}
			return ret;
		}
	}
	
	//whether this client is affected or not by the interaction
	private bool isAffectedPlayer{
		get{
			// This needs NetworkManager.get.thisPlayer to be set. The check is a plain id
			// comparison, so a receiver id of -1 never matches a real player.
			return NetworkManager.get.thisPlayer.playerID == this.affectPlayerId;
		}
	}
	
	//is rumour positve or not
	public string positiveOrNegativeRumour{
		get{
			return this.rumourPositive ? Local.STR["socialPositive"]:Local.STR["socialNegative"];
		} 
		
	}
	
	//what is the response string
	public string getStandardResponseString{
		get{
			return Local.STR["socialGeneralQuestion"]+"?";
		}
	}
	//general stuff
	//depending on item amount we need singular or plural
	private string itemPluralString{
		get{
			// The enum name is lowercased and a suffix is added. Only amounts above 1 use
			// "_plural", so both 1 and 0 read the "_singular" key.
			return this.itemAmount > 1 ? Local.STR[this.itemType.ToString().ToLower()+"_plural"]:Local.STR[this.itemType.ToString().ToLower()+"_singular"];
		}
	}
	//setting the value for just this action
	public void SetValueForThisAction(float val)
	{
		// The cast truncates toward zero before the value is stored in the float property, so 2.9
		// becomes 2 and -1.5 becomes -1.
		this.valueForThisAction = (int)val;
	}
	public void SetValueForThisAction(int val)
	{
		this.valueForThisAction = val;
	}		
}
