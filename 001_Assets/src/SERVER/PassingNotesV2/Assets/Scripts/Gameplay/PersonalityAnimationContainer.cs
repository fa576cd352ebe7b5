/*
 * Holds an actor's animation clips. GetEmoStateAnimation maps Satisfied, Annoyed and Furious to
 * the frustrated, annoyed and furious clips and returns null for any other state. GetRelief
 * returns the relief clip.
 */
using System;
using UnityEngine;

[Serializable]
public class PersonalityAnimationContainer
{
    public AnimationClip frustrated, annoyed, furious;

    public AnimationClip relief;

    public AnimationClip GetEmoStateAnimation(NPCEMOTIONALSTATE emoState)
    {
        switch (emoState)
        {
            case NPCEMOTIONALSTATE.Satisfied:
                return frustrated;
            case NPCEMOTIONALSTATE.Annoyed:
                return annoyed;
            case NPCEMOTIONALSTATE.Furious:
                return furious;
        }

        return null;
    }

    public AnimationClip GetRelief()
    {
        return relief;
    }

}
