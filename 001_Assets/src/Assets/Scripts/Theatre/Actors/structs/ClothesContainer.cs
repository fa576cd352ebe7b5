/*
 * Pairs a CLOTHESCOLORS value with a texture, serializable so Unity can save and edit it.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ClothesContainer
{
    public CLOTHESCOLORS clothes;
    public Texture2D clothesTexture;
}
