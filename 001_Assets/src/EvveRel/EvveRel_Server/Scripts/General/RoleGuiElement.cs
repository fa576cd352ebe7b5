using UnityEngine;
using System.Xml.Serialization;
using System;
using JsonFx.Json;
using C5;

/// <summary>
/// Role GUI element. This is the information given for each of the player roles played in the game.
/// </summary>
[System.Serializable]
public class RoleGuiElement{
	
	public RoleEnum roleType;
	public Texture2D malePortraitTexture;
	public Texture2D femalePortraitTexture;
	public Texture2D maleBigTexture;
	public Texture2D femaleBigTexture;
	public Texture2D maleSmallTexture;
	public Texture2D femaleSmallTexture;
	public Texture2D resourceTexture;
	public Texture2D produceTexture;	

	public playerSex playersex{
		get;
		set;
	}
	
	public string localizedRoleName
	{
		get {return Local.STR[this.roleType.ToString()];}
	}

}
