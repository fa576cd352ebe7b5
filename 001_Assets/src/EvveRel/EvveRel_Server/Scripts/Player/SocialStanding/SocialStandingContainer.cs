using UnityEngine;
using System.Xml.Serialization;
using System;
using JsonFx.Json;
using C5;
/*base container for all the social standing situations
 */
[System.Serializable]
public class SocialStandingContainer{
	
	public string timeStampForAccept;
	
	//which kind of window this situation is shown in
	public SocialWindowType windowType{
		get;
		set;
	}
	
	public int situationId{
		get;
		set;
	}
	
	public int playerAnsweringId{
		get;
		set;
	}
	
	//constructors
	public SocialStandingContainer(){}
	
	public SocialStandingContainer(int sitId, SocialWindowType swt){
		this.situationId = sitId;
		this.windowType = swt;
	}
	
	public SocialStandingContainer(SocialWindowType swt){
		this.windowType = swt;
	}
	
	public void SetTimeStamp(){
		
	}
}
