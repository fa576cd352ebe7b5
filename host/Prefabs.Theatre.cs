/*
 * Fills the theatre's prefab table, where each entry maps a Resources path to a builder that adds
 * and sets components on a GameObject it is given. Both actor paths share TheatreActor and differ
 * only in gender. It builds the collider, a model child, an Animation whose clips the animation
 * manager points at, the head text and head-texture children, and the Actor with its GUI styles.
 * Child, HeadTexture and TheatreStyle are the helpers those builders share.
 */
using System;
using UnityEngine;

namespace Host {
	/// <summary>The theatre's prefabs (the Theater scene points its inspector fields at them): actors, spotlight, conflict line.</summary>
	public static partial class Prefabs {
		/// <summary>
		/// Stores the builders without running them; each lambda configures whatever GameObject it
		/// is later handed.
		/// </summary>
		static partial void Theatre() {
			Resources.Prefabs["Theatre/Prefabs/MaleActor"] = go => TheatreActor(go, GENDER.Male);
			Resources.Prefabs["Theatre/Prefabs/FemaleActor"] = go => TheatreActor(go, GENDER.Female);
			Resources.Prefabs["Theatre/Prefabs/SpotLight"] = go => {
				Light light = go.AddComponent<Light>();
				// A spot cone of 25 degrees; the light starts switched off.
				light.spotAngle = 25;
				light.enabled = false;
			};
			Resources.Prefabs["Theatre/Prefabs/ConflictLine"] = go => {
				ConflictLine line = go.AddComponent<ConflictLine>();
				line._linePoints = 12;
				line._midPointOffset = new Vector3(0, 1, 0);
				line._maxX = 8;
			};
		}

		/// <summary>An actor: its model (skin and clothes materials), animations, the floating texts and textures over its head, its GUI panel.</summary>
		static void TheatreActor(GameObject go, GENDER gender) {
			go.tag = "Actor";
			go.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1.8f, 0.6f);
			GameObject model = Child(go, "Model", Vector3.zero);
			// Index 0 is the skin material and index 1 the clothes; both are made without a
			// shader.
			model.AddComponent<MeshRenderer>().materials = new[] { new Material((Shader)null) { name = "skin" }, new Material((Shader)null) { name = "clothes" } };

			Animation animation = go.AddComponent<Animation>();
			// Makes a 0.6 s clip with that name and adds it to the Animation before returning it,
			// so every clip the manager holds is also in the Animation's list; it uses the
			// captured animation, which is why the Animation is created first.
			Func<string, AnimationClip> clip = name => {
				AnimationClip c = new AnimationClip { name = name, length = 0.6f };
				animation.clips.Add(c);
				return c;
			};
			TheatreAnimationManager animations = go.AddComponent<TheatreAnimationManager>();
			animations.animationObject = animation;
			animations.happyAnimation = clip("happy");
			animations.unhappyAnimation = clip("unhappy");
			animations.idleAnimations = new[] { clip("idle"), clip("idle2") };
			animations.walkNormalAnimation = clip("walk");
			animations.bowAnimation = clip("bow");
			// Sixteen clips, each named style plus mood, e.g. "dominate" + "Furious" gives
			// "dominateFurious"; with the six above, each actor has 22 clips.
			foreach (string style in new[] { "dominate", "collaboration", "neglectful", "appeasement" }) {
				PersonalityAnimationContainer container = new PersonalityAnimationContainer {
					frustrated = clip(style + "Frustrated"), annoyed = clip(style + "Annoyed"), furious = clip(style + "Furious"), relief = clip(style + "Relief")
				};
				// The final else takes "appeasement", the only value left in the array.
				if (style == "dominate") animations.dominateAnimations = container;
				else if (style == "collaboration") animations.collaborationAnimations = container;
				else if (style == "neglectful") animations.neglectfulAnimations = container;
				else animations.appeasementAnimations = container;
			}
			// The head text and the three head textures all sit 1.2 above the actor's origin.
			GameObject headText = Child(go, "HeadText", new Vector3(0, 1.2f, 0));
			headText.AddComponent<TextMesh>();
			animations._headText = headText.AddComponent<ActorHeadText>();
			animations._actingHeadTexture = HeadTexture(go, "ActingGain");
			animations._shieldHeadTexture = HeadTexture(go, "ShieldGain");
			animations._desiredRoleTexture = HeadTexture(go, "DesiredRoleGain");

			Actor actor = go.AddComponent<Actor>();
			actor._gender = gender;
			actor._actorModel = model;
			actor._maxRolesPerActor = 3;
			actor._maxExperiencePoints = 5;
			actor._guiDepth = 4;
			actor.actorBackgroundActiveStyle = TheatreStyle("actorBackground", Scenes.TheatreArt("Theatre/GUI/actorBackground", 150, 230));
			actor.actorBackgroundActiveStyle.hover.background = Scenes.TheatreArt("Theatre/GUI/actorBackgroundSelected", 150, 230);
			actor.nameStyle = TheatreStyle("actorName", null);
			actor.actingStyle = TheatreStyle("acting", Scenes.TheatreArt("Theatre/GUI/acting", 32, 32));
			actor.shieldStyle = TheatreStyle("shield", Scenes.TheatreArt("Theatre/GUI/shield", 32, 32));
			actor.personalityStyle = TheatreStyle("personality", null);
			// One thermometer texture backs all eight thermometer styles.
			Texture2D thermometer = Scenes.TheatreArt("Theatre/GUI/thermometer", 30, 120);
			actor.guiEmptyThermometerStyle = TheatreStyle("thermometerEmpty", thermometer);
			actor.guiFullThermometerStyle = TheatreStyle("thermometerFull", thermometer);
			actor.guiFullThermometerBelowShieldStyle = TheatreStyle("thermometerBelowShield", thermometer);
			actor.guiFullThermometerShieldStyle = TheatreStyle("thermometerShield", thermometer);
			actor.guiRaiseThermometerStyle = TheatreStyle("thermometerRaise", thermometer);
			actor.guiLowerThermometerStyle = TheatreStyle("thermometerLower", thermometer);
			actor.guiFullThermometerExplodeStyle = TheatreStyle("thermometerExplode", thermometer);
			actor.guiEmptyThermometerExplodeStyle = TheatreStyle("thermometerEmptyExplode", thermometer);
			// RectOffset takes left, right, top, bottom, so each style keeps 8 px at top and
			// bottom unstretched while its middle stretches.
			foreach (GUIStyle s in new[] { actor.guiEmptyThermometerStyle, actor.guiFullThermometerStyle, actor.guiFullThermometerBelowShieldStyle, actor.guiFullThermometerShieldStyle,
				actor.guiRaiseThermometerStyle, actor.guiLowerThermometerStyle, actor.guiFullThermometerExplodeStyle, actor.guiEmptyThermometerExplodeStyle }) {
				s.border = new RectOffset(0, 0, 8, 8);
			}
			actor.guiThermometerLevelTexture = Scenes.TheatreArt("Theatre/GUI/thermometerLevel", 20, 2);
			actor.guiAssignedRoleBackground = Scenes.TheatreArt("Theatre/GUI/assignedRoleBackground", 80, 80);
			actor.guiAssignedRoleOffset = new Vector2(8, 8);
			actor.guiTooltipStyle = TheatreStyle("tooltip", null);
			actor.guiTooltipOffset = new Vector2(10, 10);
			// A chained assignment: all five tooltip widths become 220.
			actor.assignedRoleTooltipWidth = actor.desiredRoleTooltipWidth = actor.personalityTooltipWidth = actor.experienceTooltipWidth = actor.conflictTooltipWidth = 220;
			actor.actorInfoClickableAreaHeightOffset = 90;
			actor.flipOutColor = new Color(1, 1, 1, 0.4f);
		}

		/// <summary>
		/// Parents first and then sets localPosition, so the offset is relative to the parent; e.g.
		/// HeadText lands 1.2 above the actor wherever the actor stands.
		/// </summary>
		static GameObject Child(GameObject parent, string name, Vector3 localPosition) {
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			go.transform.localPosition = localPosition;
			return go;
		}

		static ActorHeadTexture HeadTexture(GameObject actor, string name) {
			GameObject go = Child(actor, name, new Vector3(0, 1.2f, 0));
			// Tints the renderer's material white through its _TintColor property; the returned
			// ActorHeadTexture fills one of the manager's fields.
			go.AddComponent<MeshRenderer>().material.SetColor("_TintColor", Color.white);
			return go.AddComponent<ActorHeadTexture>();
		}

		/// <summary>A style of the theatre's GUI: wraps its words, with that background.</summary>
		public static GUIStyle TheatreStyle(string name, Texture2D background) {
			// Only the normal state gets the background; a null background, as for names and
			// tooltips, leaves a text-only style.
			GUIStyle style = new GUIStyle { name = name, wordWrap = true };
			style.normal.background = background;
			return style;
		}
	}
}
