using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;

/* XmlWriter, in its essence, keeps track of actions that have been asserted
 * The breadcrub trail that is fed to the eventual suggestion system is written
 * by this class. Being detail oriented, it is important that every action
 * get its proper recording, otherwise incorrect recognition by the system will
 * occur.
 */

public class SuggestionSystemXMLWriter
{

    private static string NAMESPACE = "http://www.w3.org/2001/XMLSchema-instance";
    private XmlTextWriter xmlWriter;

    public SuggestionSystemXMLWriter(string filepath, string filename)
    {
        if (!Directory.Exists(filepath))
        {
            Directory.CreateDirectory(filepath);
        }

        xmlWriter = new XmlTextWriter(filepath + filename, null);
        xmlWriter.Formatting = Formatting.Indented;

    }

    public void StartWriter()
    {
        xmlWriter.WriteStartDocument();
        xmlWriter.WriteStartElement("Config", NAMESPACE);
    }

    public void CloseWriter()
    {
        xmlWriter.WriteEndElement();
        xmlWriter.Close();
    }

    // Writing round
    public void WriteRound(int round)
    {
        xmlWriter.WriteStartElement("Round");
        xmlWriter.WriteAttributeString("round", round + "");
        xmlWriter.WriteEndElement();
    }

    // External Events

    public void WriteExternalEvent(Actor[] affectedActors)
    {
        xmlWriter.WriteStartElement("Actors suffered event");

        foreach (Actor actor in affectedActors)
        {
            xmlWriter.WriteAttributeString("name", actor.ActorName);
            xmlWriter.WriteAttributeString("personality", actor.ActorsPersonality.thisPersonalityType[0] + "");
            xmlWriter.WriteAttributeString("conflict level", actor.ConflictLevel + "");
            xmlWriter.WriteAttributeString("max conflict level", actor.MaxConflictLevel + "");
        }
        xmlWriter.WriteEndElement();
    }

    // Mediation

    public void WriteActorsConflictResolution(Dictionary<Actor, int> affectedActors)
    {
        xmlWriter.WriteStartElement("Actors updated conflict resolution");

        foreach (Actor actor in affectedActors.Keys)
        {
            xmlWriter.WriteAttributeString("name", actor.ActorName);
            xmlWriter.WriteAttributeString("personality", actor.ActorsPersonality.thisPersonalityType[0] + "");
            xmlWriter.WriteAttributeString("conflict level", actor.ConflictLevel + "");
            xmlWriter.WriteAttributeString("max conflict level", actor.MaxConflictLevel + "");
        }
        xmlWriter.WriteEndElement();
    }

    public void WritePlayerRolesAttribution(RoleContainer[] roleContainers)
    {
        xmlWriter.WriteStartElement("Attributing roles");

        foreach (RoleContainer role in roleContainers)
        {
            if (role.selectedActor != null)
            {
                xmlWriter.WriteAttributeString("type", role.roleType + "");
                xmlWriter.WriteAttributeString("actor name", role.selectedActor.ActorName);
                xmlWriter.WriteAttributeString("personality", role.selectedActor.ActorsPersonality.thisPersonalityType[0] + "");
                xmlWriter.WriteAttributeString("conflict level", role.selectedActor.ConflictLevel + "");
                xmlWriter.WriteAttributeString("max conflict level", role.selectedActor.MaxConflictLevel + "");
            }
        }
        xmlWriter.WriteEndElement();
    }

    public void WriterPlayerActionOnActors(PlayerAction action, Actor[] affectedActors)
    {
        xmlWriter.WriteStartElement("Player Action on actors");

        xmlWriter.WriteAttributeString("action", (action == null ? ACTIONTYPEENUM.DontIntervene : action.actionTypeEnum) + "");
        if (affectedActors != null)
        {
            foreach (Actor actor in affectedActors)
            {
                xmlWriter.WriteAttributeString("name", actor.ActorName);
                xmlWriter.WriteAttributeString("personality", actor.ActorsPersonality.thisPersonalityType[0] + "");
                xmlWriter.WriteAttributeString("conflict level", actor.ConflictLevel + "");
                xmlWriter.WriteAttributeString("max conflict level", actor.MaxConflictLevel + "");
            }
        }

        xmlWriter.WriteEndElement();
    }

    // Mediation effects

    // Conflict Shield Gain
    public void WriteShieldGain(Dictionary<Actor, int> shieldGain)
    {
        xmlWriter.WriteStartElement("Actors gained shield");

        foreach (Actor actor in shieldGain.Keys)
        {
            xmlWriter.WriteAttributeString("name", actor.ActorName);
            xmlWriter.WriteAttributeString("personality", actor.ActorsPersonality.thisPersonalityType[0] + "");
            xmlWriter.WriteAttributeString("conflict level", actor.ConflictLevel + "");
            xmlWriter.WriteAttributeString("max conflict level", actor.MaxConflictLevel + "");
        }
        xmlWriter.WriteEndElement();
    }

    // Conflict Level at MAX

    public void WriteFlipOut(Actor actor)
    {
        xmlWriter.WriteStartElement("Actor flipped out");
        xmlWriter.WriteAttributeString("name", actor.ActorName);
        xmlWriter.WriteAttributeString("personality", actor.ActorsPersonality.thisPersonalityType[0] + "");
        xmlWriter.WriteAttributeString("conflict level", actor.ConflictLevel+"");
        xmlWriter.WriteAttributeString("max conflict level", actor.MaxConflictLevel + "");
        xmlWriter.WriteEndElement();
    }

    // Conflict Level at MIN

    public void WriteActorGainedActing(Actor actor)
    {
        xmlWriter.WriteStartElement("Actor gained acting");
        xmlWriter.WriteAttributeString("name", actor.ActorName);
        xmlWriter.WriteAttributeString("personality", actor.ActorsPersonality.thisPersonalityType[0] + "");
        xmlWriter.WriteAttributeString("conflict level", actor.ConflictLevel + "");
        xmlWriter.WriteAttributeString("max conflict level", actor.MaxConflictLevel + "");
        xmlWriter.WriteEndElement();
    }

    // Performance

    public void WritePerformanceEnd(int score)
    {
        xmlWriter.WriteStartElement("Performance end");

        xmlWriter.WriteAttributeString("score", score+"");

        xmlWriter.WriteEndElement();
    }

    public void WriteGameEnd(int finalScore)
    {
        xmlWriter.WriteStartElement("Performance end");
        xmlWriter.WriteAttributeString("score", finalScore+"");
        xmlWriter.WriteEndElement();
    }

    public void WriteBadgeWon(string badgeName)
    {
        xmlWriter.WriteStartElement("Gained a badge");
        xmlWriter.WriteAttributeString("badge", badgeName);
        xmlWriter.WriteEndElement();
    }

}
