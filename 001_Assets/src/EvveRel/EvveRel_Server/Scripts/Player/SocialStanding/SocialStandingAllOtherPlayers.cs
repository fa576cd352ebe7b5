using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using JsonFx.Json;
using C5;
/*this class is for when action is performed and everybody needs to calculate their axis
 */
[System.Serializable]
public class SocialStandingAllOtherPlayers:SocialStandingContainer{

	public List<SocialStandingPlayerContainer> affectedPlayers = new List<SocialStandingPlayerContainer>();

	public SocialStandingAllOtherPlayers(){}
	public SocialStandingAllOtherPlayers(List<SocialStandingPlayerContainer> affectedplayers, int thisId):base(SocialWindowType.OtherPlayers){
		this.affectedPlayers = affectedplayers;
		this.windowType = SocialWindowType.OtherPlayers;
		this.playerAnsweringId = thisId;
	}
}
