/*
 * Holds the serializable setup of one actor, from identity and roles to conflict, shield and skill
 * values, and draws that actor as an IMGUI card with hover tooltips. GUIsetup must run first: it
 * stores the prefab whose styles and textures every draw method reads, and it computes all layout
 * rects once. DrawActorGUI then draws each element and returns the tooltip delegate of whichever
 * element the mouse is over, for the caller to invoke. Clone copies only the data fields, so a
 * clone needs its own GUIsetup before it is drawn.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;


[Serializable]public class ActorSetup {

    public delegate void ActorSetupTooltip(Vector2 pos);
    // Actor Basics
    public string id;
    public int position;
    public string name;
    public GENDER gender;
    // AI
    public List<ROLETYPETHEATRE> actorRoles;

    public NPCPERSONALITYTHEATRE personality;
    public int conflictLevel;
    public int maxConflictLevel;
    public int shieldPoints;
    public int actingSkill;
    public bool happyWithRole;

    // playerColors
    public SKINCOLORS skin;
    public CLOTHESCOLORS clothes;

    public NPCPersonality NPCPers {
        get { return new NPCPersonality(personality); }
    }

    /// <summary>
    /// Calm at zero or below, Satisfied while conflict does not exceed the shield, otherwise
    /// Annoyed. Example: shield 2 gives Satisfied at 2 and Annoyed at 3; with shield 0, conflict 0
    /// is Calm because the first test wins.
    /// </summary>
    public NPCEMOTIONALSTATE EmotionalState {
        get {
            if (conflictLevel <= 0) {
                return NPCEMOTIONALSTATE.Calm;
            }
            if (conflictLevel <= shieldPoints) {
                return NPCEMOTIONALSTATE.Satisfied;
            }
            return NPCEMOTIONALSTATE.Annoyed;
        }
    }

    /// <summary>
    /// Builds a new list of RoleContainer from actorRoles on each access; the GUI code reads
    /// element 0, so drawing needs at least one role.
    /// </summary>
    public List<RoleContainer> DesiredRoles {
        get {
            List<RoleContainer> list = new List<RoleContainer>();
            foreach (ROLETYPETHEATRE role in actorRoles) {
                list.Add(new RoleContainer(role));
            }
            return list;
        }
    }

    /// <summary>
    /// Orders ascending by position, with null entries placed after all non-null ones, and fits
    /// List.Sort as a comparison.
    /// </summary>
    public static int CompareByPosition(ActorSetup a1, ActorSetup a2) {

        // Compare two objects
        if (a1 == null && a2 == null) { return 0; }
        if (a1 != null && a2 == null) { return -1; }
        if (a1 == null && a2 != null) { return 1; }

        // Init
        int pos1 = a1.position;
        int pos2 = a2.position;

        // Sort
        if(pos1 == pos2) { return 0; }
        if (pos1 > pos2) { return 1; }
        return -1;
    }

    /// <summary>
    /// Gives the clone its own actorRoles list, so editing one list leaves the other unchanged;
    /// layout rects, prefab and tooltip are not copied.
    /// </summary>
    public static ActorSetup Clone(ActorSetup a) {
        return new ActorSetup() {
            id = a.id,
            position = a.position,
            name = a.name,
            gender = a.gender,
            actorRoles = new List<ROLETYPETHEATRE>(a.actorRoles),
            personality = a.personality,
            conflictLevel = a.conflictLevel,
            maxConflictLevel = a.maxConflictLevel,
            shieldPoints = a.shieldPoints,
            actingSkill = a.actingSkill,
            happyWithRole = a.happyWithRole,
            skin = a.skin,
            clothes = a.clothes
        };
    }

    #region GUI_CALCULATIONS
	private Rect actorInfoGrpRect;
	private Rect nameRect;
	private Rect personalityGrpRect;
	private Rect rolesGrpRect;
	private Rect experienceRect;
	private Rect conflictLvlGrpRect;
	private List<Rect> guiThermLevelsRects;
	private float guiThermLevelOffset;

    private Actor actorPrefab;
    private ActorSetupTooltip tooltip;

    /// <summary>
    /// Stacks name, personality, roles and experience from top to bottom with 5 pixel gaps. The
    /// name is centred and sized by its character count times nameSize, and the other elements
    /// start at mid width.
    /// </summary>
    public void GUIsetup(Actor prefab) {
        Texture2D backgroundTexture = prefab.actorBackgroundActiveStyle.normal.background;
        NPCPersonality npcPers = NPCPers;
        actorPrefab = prefab;
        // Actor Info Group Setup
        actorInfoGrpRect = new Rect(0, 0, backgroundTexture.width, backgroundTexture.height);

        // Name Setup
        nameRect = new Rect((backgroundTexture.width - name.Length * actorPrefab.nameSize) / 2,
            60, name.Length * actorPrefab.nameSize, 20);

        // Personality Setup
        personalityGrpRect = new Rect(actorInfoGrpRect.width / 2, nameRect.y + nameRect.height + 5,
        npcPers.guiPersonalityStyle.normal.background.width, npcPers.guiPersonalityStyle.normal.background.height);
        // Roles Setup
        rolesGrpRect = new Rect(personalityGrpRect.x, personalityGrpRect.y + personalityGrpRect.height + 5,
        DesiredRoles[0].roleSmall.width, DesiredRoles[0].roleSmall.height);
        // Experience Points Setup
        experienceRect = new Rect(rolesGrpRect.x, rolesGrpRect.y + rolesGrpRect.height + 5,
        actorPrefab.actingStyle.normal.background.width, actorPrefab.actingStyle.normal.background.height);
        // Conflict Level Setup
        Vector2 thermBorders = new Vector2(5, 35);
        // The space below the name, minus a 5 pixel top and a 35 pixel bottom margin, is split
        // into five level steps, and the thermometer is its borders plus one step per conflict
        // level. Example: background height 300, name bottom 80 and borders of 10 give space 180
        // and step 32; maxConflictLevel 4 gives height 148, placed at y 300 - 148 - 35 = 117.
        float thermVerticalSpace = actorInfoGrpRect.height - nameRect.y - nameRect.height - thermBorders.x - thermBorders.y;
        guiThermLevelOffset = (thermVerticalSpace - actorPrefab.guiEmptyThermometerStyle.border.top - actorPrefab.guiEmptyThermometerStyle.border.bottom) / 5f;
        float thermWdith = actorPrefab.guiEmptyThermometerStyle.normal.background.width;
        float thermHeight = actorPrefab.guiEmptyThermometerStyle.border.top + actorPrefab.guiEmptyThermometerStyle.border.bottom + (guiThermLevelOffset * maxConflictLevel);

        conflictLvlGrpRect = new Rect(30,
            actorInfoGrpRect.height - thermHeight - thermBorders.y, thermWdith, thermHeight);
        guiThermLevelsRects = new List<Rect>();
        // One marker per level from 0 to maxConflictLevel, measured up from the bottom border; in
        // the example above, level 0 sits at y 138 and level 4 at y 10.
        for (int i = 0; i < maxConflictLevel + 1; i++) {
            guiThermLevelsRects.Add(new Rect(0, thermHeight - actorPrefab.guiEmptyThermometerStyle.border.bottom - (guiThermLevelOffset * i),
                actorPrefab.guiThermometerLevelTexture.width, actorPrefab.guiThermometerLevelTexture.height));
        }
    }

    public ActorSetupTooltip DrawActorGUI(Vector2 pos) {
        Vector2 mousePos = Event.current.mousePosition;
        // The mouse position is made relative to the card, so each element's rect can be
        // hit-tested directly.
        Vector2 mousePosRelative = new Vector2(mousePos.x - actorInfoGrpRect.x - pos.x, mousePos.y - actorInfoGrpRect.y - pos.y);
        // Cleared each frame; each draw step below overwrites it when its element is hovered, so
        // the last match wins.
        tooltip = null;
        GUI.BeginGroup(new Rect(pos.x, pos.y, actorInfoGrpRect.width, actorInfoGrpRect.height));
        GUI.BeginGroup(actorInfoGrpRect, actorPrefab.actorBackgroundActiveStyle.normal.background);
        GUI.Label(nameRect, name, actorPrefab.nameStyle);
        DrawPersonality(mousePosRelative);
        DrawRoles(mousePosRelative);
        DrawExperiencePoints(mousePosRelative);
        // The shield fill is drawn before the conflict fill, so the conflict fill and the empty
        // thermometer frame lie on top of it.
        DrawConflicResSkillPoints(mousePosRelative);
        DrawConflictLevel(mousePosRelative);
        GUI.EndGroup();
        GUI.EndGroup();

        return tooltip;
    }

    private void DrawRoles(Vector2 mousePos) {
        GUI.BeginGroup(rolesGrpRect, DesiredRoles[0].roleSmall);
        if (actorRoles.Count > 1) {
            // The second role is drawn through a half-width group, so only its left half covers
            // the first role's texture.
            GUI.BeginGroup(new Rect(0, 0, rolesGrpRect.width / 2, rolesGrpRect.height));
            GUI.DrawTexture(new Rect(0, 0, rolesGrpRect.width, rolesGrpRect.height), DesiredRoles[1].roleSmall);
            GUI.EndGroup();
        }
        GUI.EndGroup();
        if (rolesGrpRect.Contains(mousePos)) {
            tooltip = DrawRoleTooltip;
        }
    }

    private void DrawConflictLevel(Vector2 mousePos) {
        GUI.BeginGroup(conflictLvlGrpRect);
        GUI.Label(CreateConflictRect(conflictLevel, maxConflictLevel, actorPrefab.guiFullThermometerStyle), string.Empty,
            conflictLevel > shieldPoints ?  actorPrefab.guiFullThermometerStyle : actorPrefab.guiFullThermometerBelowShieldStyle);

        for (int i = 0, iMax = guiThermLevelsRects.Count; i < iMax; i++) {
            GUI.DrawTexture(guiThermLevelsRects[i], actorPrefab.guiThermometerLevelTexture);
        }

        GUI.EndGroup();
        // The frame is drawn after the group closes, in card coordinates, over the fills and
        // markers.
        GUI.Label(conflictLvlGrpRect, string.Empty, actorPrefab.guiEmptyThermometerStyle);
        if (conflictLvlGrpRect.Contains(mousePos)) {
            tooltip = DrawConflictLevelTooltip;
        }
    }

    /// <summary>
    /// The fill reaches the marker for level, plus the style's top border above level 0, and fills
    /// fully at or beyond maxLevel; the rect is anchored to the bottom. Example with the figures
    /// above and a top border of 10: level 2 has marker y 74, so the height is 148 - 74 + 10 = 84
    /// at y 64, and level 0 fills only the bottom 10 pixels. Level must not be negative.
    /// </summary>
    private Rect CreateConflictRect(int level, int maxLevel, GUIStyle conflictStyle) {
        float conflictY = (level < maxLevel) ?
            conflictLvlGrpRect.height - guiThermLevelsRects[level].y + ((level > 0) ? conflictStyle.border.top : 0) :
            conflictLvlGrpRect.height;
        return new Rect(0,
            conflictLvlGrpRect.height - conflictY, conflictStyle.normal.background.width, conflictY);
    }

    private void DrawPersonality(Vector2 mousePos) {
        GUI.Label(personalityGrpRect, string.Empty, NPCPers.guiPersonalityStyle);
        if (personalityGrpRect.Contains(mousePos)) {
            tooltip = DrawPersonalityTooltip;
        }
    }

    private void DrawExperiencePoints(Vector2 mousePos) {
        GUI.Label(experienceRect, actingSkill.ToString(), actorPrefab.actingStyle);
        if (experienceRect.Contains(mousePos)) {
            tooltip = DrawActingSkillTooltip;
        }
    }

    private void DrawConflicResSkillPoints(Vector2 mousePos) {
        if (shieldPoints > 0) {
            GUI.BeginGroup(conflictLvlGrpRect);
            GUI.Label(CreateConflictRect(shieldPoints, maxConflictLevel, actorPrefab.guiFullThermometerShieldStyle), string.Empty,
                actorPrefab.guiFullThermometerShieldStyle);
            GUI.EndGroup();
        }
    }

    private void DrawRoleTooltip(Vector2 pos) {
        // With a second desired role, both localized names are joined by the localized word for
        // "and".
        string roleName = Local.STR[TheatreStrings.GetRoleString(actorRoles[0])] + 
            ((actorRoles.Count > 1) ? " " + Local.STR[TheatreStrings.and] + " " + Local.STR[TheatreStrings.GetRoleString(actorRoles[1])] : string.Empty);
        string tooltip = string.Format(Local.STR[TheatreStrings.tooltipDesiredRole], name, roleName);
        Rect tooltipRect = CreateTooltipRect(pos.x, pos.y, tooltip, actorPrefab.desiredRoleTooltipWidth);
        GUI.Label(tooltipRect, tooltip, actorPrefab.guiTooltipStyle);
    }

    private void DrawActingSkillTooltip(Vector2 pos) {
        
        string tooltip = string.Format(Local.STR[TheatreStrings.tooltipExperienceLevel], name,
            Local.STR[TheatreStrings.GetExperienceState(Mathf.Min(actingSkill, actorPrefab._maxExperiencePoints), gender)]);
        Rect tooltipRect = CreateTooltipRect(pos.x, pos.y, tooltip, actorPrefab.experienceTooltipWidth);
        GUI.Label(tooltipRect, tooltip, actorPrefab.guiTooltipStyle);
    }

    private void DrawPersonalityTooltip(Vector2 pos) {
        string tooltip = string.Format(
            Local.STR[TheatreStrings.GetPersonalityTooltip(personality, gender)], name,
            Local.STR[TheatreStrings.GetPersonalityString(personality, gender)]);
        Rect tooltipRect = CreateTooltipRect(pos.x, pos.y, tooltip, actorPrefab.personalityTooltipWidth);
        GUI.Label(tooltipRect, tooltip, actorPrefab.guiTooltipStyle);
    }

    private void DrawConflictLevelTooltip(Vector2 pos) {
        string tooltip = string.Format(Local.STR[TheatreStrings.tooltipConflictLevel], name, 
            Local.STR[TheatreStrings.GetEmotionalStateString(EmotionalState, gender)]);
        Rect tooltipRect = CreateTooltipRect(pos.x, pos.y, tooltip, actorPrefab.conflictTooltipWidth);
        GUI.Label(tooltipRect, tooltip, actorPrefab.guiTooltipStyle);
    }

    /// <summary>
    /// Places the tooltip right of and below the point by guiTooltipOffset, and flips it left or
    /// above when its end plus guiTooltipScreenBorder would reach the screen edge; the height comes
    /// from wrapping the text at width. Example: x 900, offset 10, width 200, border 20, screen
    /// width 1100: 1110 + 20 is not below 1100, so x becomes 690.
    /// </summary>
    private Rect CreateTooltipRect(float x, float y, string tooltip, float width) {
        float xTooltipEnd = x + actorPrefab.guiTooltipOffset.x + width;
        float xPos = (xTooltipEnd + actorPrefab.guiTooltipScreenBorder.x < Screen.width) ?
            x + actorPrefab.guiTooltipOffset.x : x - actorPrefab.guiTooltipOffset.x - width;

        float yTooltipEnd = y + actorPrefab.guiTooltipOffset.y + actorPrefab.guiTooltipStyle.CalcHeight(new GUIContent(tooltip), width);
        float yPos = (yTooltipEnd + actorPrefab.guiTooltipScreenBorder.y < Screen.height) ?
            y + actorPrefab.guiTooltipOffset.y : y - actorPrefab.guiTooltipOffset.y - actorPrefab.guiTooltipStyle.CalcHeight(new GUIContent(tooltip), width); 
        
        return new Rect(xPos, yPos,
            width, actorPrefab.guiTooltipStyle.CalcHeight(new GUIContent(tooltip),width));
    }
    #endregion
}
