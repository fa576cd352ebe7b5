/*
 * Loads theatre XML (an actors' pool or a full script) into actor setups, external-event setups
 * and role sets, then cycles through the loaded lists as both role and external-event generator.
 * Any failure, from opening the file to parsing an attribute, is raised as a
 * TheatreXMLHandlerException whose message starts with the path. LoadFullXML must succeed before
 * the generator methods run. Each preload then pairs with one take: PreLoad fills a slot, the
 * Is/Are check reports whether it is filled, and Get empties it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Reads what TheatreXMLWriter writes: an actors' pool, or a full script (its actors, external events and the role sets
/// for assignment). A loaded script hands out, round after round, its role sets and its external events.
/// </summary>
public class TheatreXMLHandler : MonoBehaviour, RoleGenerator, ExternalEventsGenerator
{
	private List<ActorSetup> _actors = new List<ActorSetup>();
	private List<ExternalEventSetup> _externalEvents = new List<ExternalEventSetup>();
	private List<List<ROLETYPETHEATRE>> _roleSets = new List<List<ROLETYPETHEATRE>>();
	/// <summary>
	/// These indexes grow without bound and are reduced modulo the list count when used.
	/// LoadFullXML resets both to zero.
	/// </summary>
	private int _nextExternalEvent, _nextRoleSet;
	private ExternalEvent _externalEventPreloaded;
	/// <summary>
	/// Null means nothing is waiting to be taken.
	/// </summary>
	private List<ROLETYPETHEATRE> _rolesPreloaded;

	public List<ActorSetup> Actors
	{
		get { return _actors; }
	}

	public List<ActorSetup> LoadActorsPool(string path)
	{
		return ReadActors(Open(path), path);
	}

	public void LoadXMLActors(string path)
	{
		_actors = ReadActors(Open(path), path);
	}

	public void LoadFullXML(string path)
	{
		XmlDocument doc = Open(path);
		List<ActorSetup> actors = ReadActors(doc, path);
		List<ExternalEventSetup> externalEvents = new List<ExternalEventSetup>();
		List<List<ROLETYPETHEATRE>> roleSets = new List<List<ROLETYPETHEATRE>>();
		// Events and role sets are built in locals first, so a script that fails to read leaves
		// the previous script's fields and counters in place.
		try
		{
			foreach (XmlElement e in doc.GetElementsByTagName("ExternalEvent"))
			{
				List<int> affected = new List<int>();
				foreach (XmlElement a in e.GetElementsByTagName("AffectedActor"))
				{
					// A missing attribute reads as an empty string, which int.Parse rejects; the
					// catch below wraps that error with the path.
					int position = int.Parse(a.GetAttribute("actorPosition"));
					if (!actors.Exists(actor => actor.position == position))
					{
						throw new FormatException("no actor at position " + position);
					}
					affected.Add(position);
				}
				externalEvents.Add(new ExternalEventSetup(int.Parse(e.GetAttribute("storyID")), affected));
			}
			foreach (XmlElement set in doc.GetElementsByTagName("RoleSet"))
			{
				roleSets.Add(ReadRoles(set));
			}
			// Both lists must be non-empty, because the preload methods index them modulo their
			// counts.
			if (externalEvents.Count == 0 || roleSets.Count == 0)
			{
				throw new FormatException("a script needs external events and role sets");
			}
		}
		catch (Exception ex)
		{
			throw new TheatreXMLHandlerException(path + ": " + ex.Message, ex);
		}
		// Reached only when every check passed, so all fields are replaced together.
		_actors = actors;
		_externalEvents = externalEvents;
		_roleSets = roleSets;
		_nextExternalEvent = 0;
		_nextRoleSet = 0;
	}

	private XmlDocument Open(string path)
	{
		try
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			return doc;
		}
		catch (Exception ex)
		{
			throw new TheatreXMLHandlerException(path + ": " + ex.Message, ex);
		}
	}

	private List<ActorSetup> ReadActors(XmlDocument doc, string path)
	{
		List<ActorSetup> actors = new List<ActorSetup>();
		try
		{
			foreach (XmlElement a in doc.GetElementsByTagName("Actor"))
			{
				ActorSetup actor = new ActorSetup();
				actor.id = a.GetAttribute("actorID");
				actor.position = int.Parse(a.GetAttribute("position"));
				actor.name = a.GetAttribute("name");
				actor.maxConflictLevel = int.Parse(a.GetAttribute("conflictMax"));
				actor.conflictLevel = int.Parse(a.GetAttribute("conflictLevel"));
				actor.actingSkill = int.Parse(a.GetAttribute("actingPoints"));
				actor.shieldPoints = int.Parse(a.GetAttribute("shieldPoints"));
				actor.personality = (NPCPERSONALITYTHEATRE)Enum.Parse(typeof(NPCPERSONALITYTHEATRE), a.GetAttribute("personality"));
				actor.gender = (GENDER)Enum.Parse(typeof(GENDER), a.GetAttribute("gender"));
				actor.skin = (SKINCOLORS)Enum.Parse(typeof(SKINCOLORS), a.GetAttribute("skinColor"));
				actor.clothes = (CLOTHESCOLORS)Enum.Parse(typeof(CLOTHESCOLORS), a.GetAttribute("clothesColor"));
				actor.happyWithRole = bool.Parse(a.GetAttribute("happyWithRole"));
				actor.actorRoles = ReadRoles(a);
				// An empty name or no desired role fails the actor. Any error in this loop,
				// including an unknown enum name, is wrapped with the path.
				if (actor.name.Length == 0 || actor.actorRoles.Count == 0)
				{
					throw new FormatException("an actor needs a name and a desired role");
				}
				actors.Add(actor);
			}
		}
		catch (Exception ex)
		{
			throw new TheatreXMLHandlerException(path + ": " + ex.Message, ex);
		}
		// Thrown outside the try, so the message is not wrapped a second time.
		if (actors.Count == 0)
		{
			throw new TheatreXMLHandlerException(path + ": no actors");
		}
		return actors;
	}

	/// <summary>
	/// GetElementsByTagName searches all descendants, so every nested Role counts, in document
	/// order.
	/// </summary>
	private static List<ROLETYPETHEATRE> ReadRoles(XmlElement parent)
	{
		List<ROLETYPETHEATRE> roles = new List<ROLETYPETHEATRE>();
		foreach (XmlElement r in parent.GetElementsByTagName("Role"))
		{
			roles.Add((ROLETYPETHEATRE)Enum.Parse(typeof(ROLETYPETHEATRE), r.GetAttribute("name")));
		}
		return roles;
	}

	#region Roles
	public IEnumerator PreLoadRoles(List<Actor> actorList)
	{
		// The set is copied, so a caller that changes the returned list leaves the script's set
		// intact. With three sets, successive rounds get sets 0, 1, 2, 0, 1.
		_rolesPreloaded = new List<ROLETYPETHEATRE>(_roleSets[_nextRoleSet % _roleSets.Count]);
		_nextRoleSet++;
		yield return null;
	}

	public bool AreRolesPreloaded()
	{
		return _rolesPreloaded != null;
	}

	/// <summary>
	/// Hands the roles over once and clears the slot; a second call before the next preload returns
	/// null.
	/// </summary>
	public List<ROLETYPETHEATRE> GetGeneratedRoles()
	{
		List<ROLETYPETHEATRE> roles = _rolesPreloaded;
		_rolesPreloaded = null;
		return roles;
	}
	#endregion

	#region External Events
	public IEnumerator PreLoadExternalEvent(List<Actor> actorList, int minAffectActors, int maxAffectedActors)
	{
		// Events cycle through the script on their own counter, independent of the role sets.
		ExternalEventSetup setup = _externalEvents[_nextExternalEvent % _externalEvents.Count];
		_nextExternalEvent++;
		List<Actor> affectedActors = new List<Actor>();
		foreach (int position in setup.affectedActors)
		{
			// Affected actors keep the script's order and are matched to the stage by position.
			affectedActors.Add(actorList.Find(obj => obj.Position == position));
		}
		_externalEventPreloaded = new ExternalEvent(affectedActors, setup.storyId);
		yield return null;
	}

	public bool IsExternalEventPreloaded()
	{
		return _externalEventPreloaded != null;
	}

	public ExternalEvent GetExternalEvent()
	{
		ExternalEvent externalEvent = _externalEventPreloaded;
		_externalEventPreloaded = null;
		return externalEvent;
	}
	#endregion
}

/// <summary>A theatre XML file that could not be read: missing, not XML, incomplete, or with values the theatre does not know.</summary>
public class TheatreXMLHandlerException : Exception
{
	public TheatreXMLHandlerException(string message) : base(message)
	{
	}

	public TheatreXMLHandlerException(string message, Exception inner) : base(message, inner)
	{
	}
}
