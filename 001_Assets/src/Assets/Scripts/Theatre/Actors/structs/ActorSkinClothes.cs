/*
 * Serializable pairing of one skin colour with one clothes colour.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ActorSkinClothes
{
    public SKINCOLORS skin;
    public CLOTHESCOLORS clothes;
}
