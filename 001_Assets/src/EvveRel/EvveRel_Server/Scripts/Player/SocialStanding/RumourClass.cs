/*
 * Holds one rumour about a player, with each text kept both as a localized string and as its raw
 * key. The constructor resolves the description through Local.STR and stamps the local creation
 * time as text. The two title properties look up keys built from the raw starting and target
 * names, so those names must be assigned before either title is read.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;
using JsonFx.Json;
using C5;

[System.Serializable]
public class RumourClass {
	
	//constructors  
	public RumourClass(){}
	
	public RumourClass(bool rumuorType,string rumour, int id, string createrName, string unLocalizedCreaterName){
		this.positiveRumour = rumuorType;
		this.rumourDescription = Local.STR[rumour];
		this.affectedPlayerID = id;
		this.playerStartingRumour = createrName;
		this.unLocalizedPlayerStartingRumour = unLocalizedCreaterName;
		
		DateTime time = DateTime.Now;
		time = DateTime.SpecifyKind(time,DateTimeKind.Local);
		
		// The "hh:mm tt" format gives a 12-hour clock with an AM/PM marker, so 15:07 becomes
		// "03:07 PM" under an English culture.
		this.rumourTimeStamp = time.ToString("hh:mm tt");
		// The raw key is kept so the description can be looked up again in Local.STR later.
		this.unLocalizedRumourDescription = rumour;
	}
	
	public bool positiveRumour{
		get;
		set;
	}
	//what the rumour is - this is the whole description  - used in the list as well
	public string rumourDescription{
		get;
		set;
	}
	
	public string playerRumourAbout{
		get;
		set;
	}
	public int affectedPlayerID;

	public string playerStartingRumour;
	public string unLocalizedPlayerStartingRumour{
		get;
		set;
	}
	public string unLocalizedPlayerRumourAbout{
		get;
		set;
	}
	public string unLocalizedRumourDescription{
		get;
		set;
	}
	//used for the time the rumour is created
	public string rumourTimeStamp;
	
	public string getRumourListTitle{
		get{
			// The constructor never sets unLocalizedPlayerRumourAbout, so it has to be assigned
			// first; with the starting name "X" and target "Y", the keys read are "X_subject" and
			// "Y_object".
			return Local.STR[this.unLocalizedPlayerStartingRumour+ "_subject"] +" "+ Local.STR["rumourListTitleAbout"]+" "+Local.STR[this.unLocalizedPlayerRumourAbout+"_object"];
		}
		
	}
	
	public string getRumourTitle{
		get{
			return Local.STR[this.unLocalizedPlayerStartingRumour+ "_subject"] +" "+ Local.STR["rumourTitleAbout"]+" "+Local.STR[this.unLocalizedPlayerRumourAbout+"_object"];
		}			
	}

}
