using UnityEngine;
using System.Xml.Serialization;
using System;
using JsonFx.Json;
using C5;

/// <summary>
/// Main GUI quest class. COntains all the data needed to diaplay a quest element on the Main Quest GUI. This could be: Task element,
/// Item element and Player Element
/// </summary>
[System.Serializable]
public class MainGUIQuestElement
{
	public itemTypeEnum itemType;
	public Texture2D itemTexture;
	

	
}
