/*
 * Records gameplay events for the suggestion system as an indented XML log in a file. The
 * constructor opens the file. StartWriter opens the document and its Config root. Each Write
 * method then appends one self-contained element, with nested Actor or Role children when several
 * actors are involved. CloseWriter ends the root and closes the file. The single XmlTextWriter is
 * the only shared state, so calls must follow that order and nothing can be written after
 * CloseWriter. Every actor snapshot carries name, first personality type, conflict level and max
 * conflict level.
 */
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

    /// <summary>
    /// URI passed with the root element, so it is declared as the document's default namespace.
    /// </summary>
    private static string NAMESPACE = "http://www.w3.org/2001/XMLSchema-instance";
    /// <summary>
    /// Opened by the constructor and closed by CloseWriter; every method writes through it.
    /// </summary>
    private XmlTextWriter xmlWriter;

    public SuggestionSystemXMLWriter(string filepath, string filename)
    {
        // Creates the folder first so opening the file below does not fail on a missing directory.
        if (!Directory.Exists(filepath))
        {
            Directory.CreateDirectory(filepath);
        }

        // filename is appended to filepath as-is, so filepath must end with a separator ('logs/' +
        // 'run.xml' gives 'logs/run.xml'). A null encoding makes XmlTextWriter write UTF-8, and an
        // existing file of that name is overwritten.
        xmlWriter = new XmlTextWriter(filepath + filename, null);
        xmlWriter.Formatting = Formatting.Indented;

    }

    public void StartWriter()
    {
        xmlWriter.WriteStartDocument();
        // Config stays open until CloseWriter, so every later element is nested inside it.
        xmlWriter.WriteStartElement("Config", NAMESPACE);
    }

    public void CloseWriter()
    {
        // Ends the Config root; Close then flushes and releases the file.
        xmlWriter.WriteEndElement();
        xmlWriter.Close();
    }

    // Writing round
    public void WriteRound(int round)
    {
        xmlWriter.WriteStartElement("Round");
        // round + "" turns the number into text, e.g. 3 becomes '3'; the element has no children.
        xmlWriter.WriteAttributeString("round", round + "");
        xmlWriter.WriteEndElement();
    }

    // External Events

    public void WriteExternalEvent(Actor[] affectedActors)
    {
        xmlWriter.WriteStartElement("ActorsSufferedEvent");

        // One Actor child per array entry, in array order; a null array throws here.
        foreach (Actor actor in affectedActors)
        {
            xmlWriter.WriteStartElement("Actor");
            xmlWriter.WriteAttributeString("name", actor.ActorName);
            // Only the first entry of the actor's personality list is written; an empty list makes
            // this indexing throw.
            xmlWriter.WriteAttributeString("personality", actor.ActorsPersonality.thisPersonalityType[0] + "");
            xmlWriter.WriteAttributeString("conflictLevel", actor.ConflictLevel + "");
            xmlWriter.WriteAttributeString("maxConflictLevel", actor.MaxConflictLevel + "");
            xmlWriter.WriteEndElement();
        }
        xmlWriter.WriteEndElement();
    }

    // Mediation

    public void WriteActorsConflictResolution(Dictionary<Actor, int> affectedActors)
    {
        xmlWriter.WriteStartElement("ActorsUpdatedConflictResolution");

        // Only the dictionary keys are written, in the dictionary's enumeration order; the int
        // values do not appear in the output.
        foreach (Actor actor in affectedActors.Keys)
        {
            xmlWriter.WriteStartElement("Actor");
            xmlWriter.WriteAttributeString("name", actor.ActorName);
            xmlWriter.WriteAttributeString("personality", actor.ActorsPersonality.thisPersonalityType[0] + "");
            xmlWriter.WriteAttributeString("conflictLevel", actor.ConflictLevel + "");
            xmlWriter.WriteAttributeString("maxConflictLevel", actor.MaxConflictLevel + "");
            xmlWriter.WriteEndElement();
        }
        xmlWriter.WriteEndElement();
    }

    public void WritePlayerRolesAttribution(RoleContainer[] roleContainers)
    {
        xmlWriter.WriteStartElement("AttributingRoles");

        foreach (RoleContainer role in roleContainers)
        {
            // Roles with no selected actor are skipped, so the element can end up with no Role
            // children at all.
            if (role.selectedActor != null)
            {
                xmlWriter.WriteStartElement("Role");
                xmlWriter.WriteAttributeString("type", role.roleType + "");
                xmlWriter.WriteAttributeString("actorName", role.selectedActor.ActorName);
                xmlWriter.WriteAttributeString("personality", role.selectedActor.ActorsPersonality.thisPersonalityType[0] + "");
                xmlWriter.WriteAttributeString("conflictLevel", role.selectedActor.ConflictLevel + "");
                xmlWriter.WriteAttributeString("maxConflictLevel", role.selectedActor.MaxConflictLevel + "");
                xmlWriter.WriteEndElement();
            }
        }
        xmlWriter.WriteEndElement();
    }

    public void WriterPlayerActionOnActors(PlayerAction action, Actor[] affectedActors)
    {
        xmlWriter.WriteStartElement("PlayerActionOnActors");

        // A null action is logged as DontIntervene, so no chosen action and an explicit
        // DontIntervene action look the same in the file.
        xmlWriter.WriteAttributeString("action", (action == null ? ACTIONTYPEENUM.DontIntervene : action.actionTypeEnum) + "");
        // A null actor array is allowed and leaves PlayerActionOnActors with only its action
        // attribute.
        if (affectedActors != null)
        {
            foreach (Actor actor in affectedActors)
            {
                xmlWriter.WriteStartElement("Actor");
                xmlWriter.WriteAttributeString("name", actor.ActorName);
                xmlWriter.WriteAttributeString("personality", actor.ActorsPersonality.thisPersonalityType[0] + "");
                xmlWriter.WriteAttributeString("conflictLevel", actor.ConflictLevel + "");
                xmlWriter.WriteAttributeString("maxConflictLevel", actor.MaxConflictLevel + "");
                xmlWriter.WriteEndElement();
            }
        }

        xmlWriter.WriteEndElement();
    }

    // Mediation effects

    // Conflict Shield Gain
    public void WriteShieldGain(Dictionary<Actor, int> shieldGain)
    {
        xmlWriter.WriteStartElement("ActorsGainedShield");

        // As with conflict resolution, only the keys are recorded, not the int values.
        foreach (Actor actor in shieldGain.Keys)
        {
            xmlWriter.WriteStartElement("Actor");
            xmlWriter.WriteAttributeString("name", actor.ActorName);
            xmlWriter.WriteAttributeString("personality", actor.ActorsPersonality.thisPersonalityType[0] + "");
            xmlWriter.WriteAttributeString("conflictLevel", actor.ConflictLevel + "");
            xmlWriter.WriteAttributeString("maxConflictLevel", actor.MaxConflictLevel + "");
            xmlWriter.WriteEndElement();
        }
        xmlWriter.WriteEndElement();
    }

    // Conflict Level at MAX

    public void WriteFlipOut(Actor actor)
    {
        // Unlike the multi-actor records, the actor's fields are attributes on this element itself
        // rather than on an Actor child.
        xmlWriter.WriteStartElement("ActorFlippedOut");
        xmlWriter.WriteAttributeString("name", actor.ActorName);
        xmlWriter.WriteAttributeString("personality", actor.ActorsPersonality.thisPersonalityType[0] + "");
        xmlWriter.WriteAttributeString("conflictLevel", actor.ConflictLevel+"");
        xmlWriter.WriteAttributeString("maxConflictLevel", actor.MaxConflictLevel + "");
        xmlWriter.WriteEndElement();
    }

    // Conflict Level at MIN

    public void WriteActorGainedActing(Actor actor)
    {
        // Same flat layout as ActorFlippedOut, under a different element name.
        xmlWriter.WriteStartElement("ActorGainedActing");
        xmlWriter.WriteAttributeString("name", actor.ActorName);
        xmlWriter.WriteAttributeString("personality", actor.ActorsPersonality.thisPersonalityType[0] + "");
        xmlWriter.WriteAttributeString("conflictLevel", actor.ConflictLevel + "");
        xmlWriter.WriteAttributeString("maxConflictLevel", actor.MaxConflictLevel + "");
        xmlWriter.WriteEndElement();
    }

    // Performance

    public void WritePerformanceEnd(int score)
    {
        xmlWriter.WriteStartElement("PerformanceEnd");

        xmlWriter.WriteAttributeString("score", score+"");

        xmlWriter.WriteEndElement();
    }

    public void WriteGameEnd(int finalScore)
    {
        xmlWriter.WriteStartElement("GameEnd");
        xmlWriter.WriteAttributeString("score", finalScore+"");
        xmlWriter.WriteEndElement();
    }

    public void WriteBadgeWon(string badgeName)
    {
        xmlWriter.WriteStartElement("GainedABadge");
        // badgeName goes in unchanged as the badge attribute; the writer escapes any XML-special
        // characters in it.
        xmlWriter.WriteAttributeString("badge", badgeName);
        xmlWriter.WriteEndElement();
    }

}
