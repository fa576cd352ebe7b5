/*
 * Writes game setup state as an indented XML document under a Config root: actors with their
 * attributes and desired roles, external events with the positions of affected actors, and sets of
 * roles for assignment. Calls follow the order constructor, StartWriter, any of the public Write
 * methods, then CloseWriter. StartWriter opens the root that CloseWriter ends, and each Write
 * method emits one complete child element.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System.Collections.Generic;

public class TheatreXMLWriter {

    private XmlTextWriter xmlWriter;

    /// <summary>
    /// Creates the target folder when the path names one that does not exist yet, then opens the
    /// file for writing.
    /// </summary>
    public TheatreXMLWriter(string filepath) {
		
		// Check for an existing directory 
		string folder_path = Path.GetDirectoryName(filepath);
		if(!string.IsNullOrEmpty(folder_path) && !Directory.Exists(folder_path)) {
			Directory.CreateDirectory(folder_path);
		}
		
		// Create file
		xmlWriter = new XmlTextWriter(filepath, null);
		xmlWriter.Formatting = Formatting.Indented;
    }

    private static string NAMESPACE = "http://www.w3.org/2001/XMLSchema-instance";

    public void StartWriter() {
        xmlWriter.WriteStartDocument();
        xmlWriter.WriteStartElement("Config", NAMESPACE);
    }

    /// <summary>
    /// Ends only the Config element opened by StartWriter and then closes the file, so every nested
    /// element must already be closed by its Write method.
    /// </summary>
    public void CloseWriter() {
        xmlWriter.WriteEndElement();
        xmlWriter.Close();
    }

    /// <summary>
    /// Actors are written in list order, each with its own id as actorID.
    /// </summary>
    public void WriteActors(List<ActorSetup> actors) {
        xmlWriter.WriteStartElement("Actors");

        // Iterate through all actors
        for (int i = 0, iMax = actors.Count; i < iMax; i++) {

            WriteActor(actors[i], actors[i].id);
        }

        xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Numbers, enums and bools are written with ToString, so enums appear by member name and bools
    /// as True or False.
    /// </summary>
    private void WriteActor(ActorSetup actor, string id) {
        xmlWriter.WriteStartElement("Actor");

        // Attributes
        xmlWriter.WriteAttributeString("actorID", id);
        xmlWriter.WriteAttributeString("position", actor.position.ToString());
        xmlWriter.WriteAttributeString("name", actor.name);
        xmlWriter.WriteAttributeString("conflictMax", actor.maxConflictLevel.ToString());
        xmlWriter.WriteAttributeString("conflictLevel", actor.conflictLevel.ToString());
        xmlWriter.WriteAttributeString("actingPoints", actor.actingSkill.ToString());
        xmlWriter.WriteAttributeString("shieldPoints", actor.shieldPoints.ToString());
        xmlWriter.WriteAttributeString("personality", actor.personality.ToString());
        xmlWriter.WriteAttributeString("gender", actor.gender.ToString());
        xmlWriter.WriteAttributeString("skinColor", actor.skin.ToString());
        xmlWriter.WriteAttributeString("clothesColor", actor.clothes.ToString());
        xmlWriter.WriteAttributeString("happyWithRole", actor.happyWithRole.ToString());

        // Desired Roles
        WriteDesiredRoles(actor.actorRoles);

        // Close
        xmlWriter.WriteEndElement();

    }


    private void WriteDesiredRoles(List<ROLETYPETHEATRE> roles) {
        xmlWriter.WriteStartElement("DesiredRoles");

        foreach (ROLETYPETHEATRE role in roles) {
            WriteRole(role);
        }

        xmlWriter.WriteEndElement();
    }

    public void WriteExternalEvents(List<ExternalEvent> externalEvents) {
        xmlWriter.WriteStartElement("ExternalEvents");

        // Iterage through all active external events
        foreach (ExternalEvent ee in externalEvents) {
            WriteExternalEvent(ee);
        }

        xmlWriter.WriteEndElement();
    }

    private void WriteExternalEvent(ExternalEvent externalEvent) {
        xmlWriter.WriteStartElement("ExternalEvent");
        // Affected actors are recorded by their position, not by id or name.
        xmlWriter.WriteAttributeString("storyID", externalEvent.StoryID.ToString());

        // Iterate through all target actors
        foreach (Actor actor in externalEvent.Targets) {
            xmlWriter.WriteStartElement("AffectedActor");
            xmlWriter.WriteAttributeString("actorPosition", actor.Position.ToString());
            xmlWriter.WriteEndElement();
        }

        xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Each inner list becomes a RoleSet element, and each role becomes a Role element in the same
    /// format used under DesiredRoles.
    /// </summary>
    public void WriteRolesForAssignment(List<List<ROLETYPETHEATRE>> rolesForAssignment) {
        xmlWriter.WriteStartElement("RolesForAssignment");

        foreach (List<ROLETYPETHEATRE> roleSet in rolesForAssignment) {
            WriteRoleSet(roleSet);
        }

        xmlWriter.WriteEndElement();
    }

    private void WriteRoleSet(List<ROLETYPETHEATRE> roleSet) {
        xmlWriter.WriteStartElement("RoleSet");

        foreach (ROLETYPETHEATRE role in roleSet) {
            WriteRole(role);
        }

        xmlWriter.WriteEndElement();
    }


    private void WriteRole(ROLETYPETHEATRE role) {
        xmlWriter.WriteStartElement("Role");
        xmlWriter.WriteAttributeString("name", role.ToString());
        xmlWriter.WriteEndElement();
    }
}
