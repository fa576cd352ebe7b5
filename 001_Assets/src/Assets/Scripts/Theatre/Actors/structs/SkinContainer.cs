/*
 * Pairs a SKINCOLORS value with a texture, serializable so Unity can save and edit it.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SkinContainer
{
   public SKINCOLORS skin;
   public Texture2D skinTexture;
}
