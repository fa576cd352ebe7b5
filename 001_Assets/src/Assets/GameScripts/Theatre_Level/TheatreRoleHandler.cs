/*
 * Builds the role cards for each theatre round and lets the player drag them onto actors until the
 * assignment is confirmed. RoleContainer loads the textures for one role type and records which
 * actor holds it and where. TheatreRoleHandler turns the generator's role list into containers,
 * draws them in OnGUI and runs a coroutine that waits for the confirm button. The expected call
 * order is PreloadRolesForRound, then SetupRolesForRound, then RoleAssignmentLoop. selectedRC is
 * shared state: the drawing code sets it on mouse down, and the assignment methods clear it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class RoleContainer
{
	public ROLETYPETHEATRE roleType;
	public Vector2 roleAssignedPos { get; set; }
	
	public Texture2D guiRep;
	public bool hasBeenAssigned;
	public Actor selectedActor; //redundant but for ease
	private static string roleTexturePath = "Theatre/RoleTextures/";
	public GUIStyle buttonStyle = new GUIStyle();
	public Texture2D roleSmall;
	
	public RoleContainer(ROLETYPETHEATRE rt) {
		roleType = rt;
		// The returned paths are in a fixed order: default, down, hover, then small. The default
		// texture serves both as guiRep and as the normal button background.
		string[] rolePaths = GetRoleTexturePath(roleType);
		guiRep = Resources.Load(rolePaths[0], typeof(Texture2D)) as Texture2D;
		buttonStyle.normal.background = Resources.Load(rolePaths[0], typeof(Texture2D)) as Texture2D;
		buttonStyle.active.background= Resources.Load(rolePaths[1], typeof(Texture2D)) as Texture2D;
		buttonStyle.hover.background =  Resources.Load(rolePaths[2], typeof(Texture2D)) as Texture2D;
		roleSmall = Resources.Load(rolePaths[3], typeof(Texture2D)) as Texture2D;
	}
	
	public static string[] GetRoleTexturePath(ROLETYPETHEATRE roleType) {
		// For StageEffects this yields "Theatre/RoleTextures/Roles/stageeffects_default",
		// "…_down", "…_hover" and "Theatre/RoleTextures/Small/stageeffects".
		string[] paths = new string[] {roleTexturePath + "Roles/" + roleType.ToString().ToLower() + "_default",
										roleTexturePath + "Roles/" + roleType.ToString().ToLower() + "_down",
										roleTexturePath + "Roles/" + roleType.ToString().ToLower() + "_hover",
										roleTexturePath + "Small/" + roleType.ToString().ToLower()};	
		return paths;
	}
	
	/// <summary>
	/// Sorts the caller's list in place, then joins the lowercase type names. For two types named
	/// Beta and Alpha the path ends in "Small/alphabeta", so one texture covers each combination
	/// regardless of input order.
	/// </summary>
	public static Texture2D GetSmallMultiRoleTexture(List<RoleContainer> roles) {
		string path = roleTexturePath + "Small/";
		roles.Sort(CompareRolesAlphabetical);
		for(int i = 0, n = roles.Count; i < n; i++) {
			path += roles[i].roleType.ToString().ToLower();
		}
		return Resources.Load(path, typeof(Texture2D)) as Texture2D;
	}
	
	public string ReformatRoleTypeString()
	{
		// The enum name has no space, so StageEffects gets its display text written out by hand.
		string s = this.roleType.ToString().ToUpper();
		if(this.roleType == ROLETYPETHEATRE.StageEffects)
			s = "STAGE EFFECTS";
		return s;
	}

	public void ResetRC() {
		hasBeenAssigned = false;
		selectedActor = null;
	}
	
	/// <summary>
	/// Compares enum names as strings rather than their numeric values, so the sort order is
	/// alphabetical.
	/// </summary>
	public static int CompareRolesAlphabetical(RoleContainer r1, RoleContainer r2) {
		return r1.roleType.ToString().CompareTo(r2.roleType.ToString());
	}
	
	/// <summary>
	/// Expects a non-empty list, because the last element is always read at index nroles-1.
	/// </summary>
	public static string EnumerateRoles(List<RoleContainer> roles) {
		int nroles = roles.Count;
		string enumeration = string.Empty;
		if(nroles > 1) {
			//"Architect, builder and watchman"
			for(int i = 0; i < nroles -1; i++) {
				// Three roles give "A, B and C" and two give "A and B". The localized "and" goes
				// only before the final name, and a single role is returned bare.
				enumeration += Local.STR[TheatreStrings.GetRoleString(roles[i].roleType)] +
					(i == nroles-2?" " + Local.STR[TheatreStrings.and] + " ":", "); 
			}
		}
		enumeration += Local.STR[TheatreStrings.GetRoleString(roles[nroles-1].roleType)];
		return enumeration;
	}
}
/// <summary>
/// Start fetches this component into RoleGen, which supplies the generated roles.
/// </summary>
[RequireComponent(typeof(TheatreRandomGenerator))]
public class TheatreRoleHandler : MonoBehaviour {
	/// <summary>
	/// This is the backing list for roleObjects. The public roleObjects setter can replace it even
	/// though this setter is private.
	/// </summary>
	public List<RoleContainer> _roleObjects {get; private set;}
	/// <summary>
	/// Gets one entry per SetupRolesForRound call, holding the generator's own list reference, and
	/// is never cleared after Start.
	/// </summary>
	private List<List<ROLETYPETHEATRE>> _rolesHistory;
	
	protected TheatreGameManager TGM;
	protected TheatreTutorialHandler theatreTutorialHandler;
	
	//Gui Variables
	public int guiDepth = 3;
	public Vector2 roleOffsetInBackground;
	public Rect guiNextRect = new Rect();
	public GUIStyle nextStyle;
	public int rolesButtonsOffset = 20;
	public Vector2 grpRectXY = new Vector2(120, 45);
	/// <summary>
	/// Enables the Next button, and its changes drive the guide text swap in RoleAssignmentLoop.
	/// </summary>
	private bool ShowAcceptRoleAssignment;
	
	public Vector2 guiRoleTooltipSize;
	
	/// <summary>
	/// The container being dragged, or null when nothing is picked up.
	/// </summary>
	private RoleContainer selectedRC;
	
	/// <summary>
	/// Indexed in step with roleObjects: slot i is the background for role i.
	/// </summary>
	List<Rect> roleBackgroundRects;
	public Texture2D roleBackGround;
	public GUIStyle roleTitleStyle;

	// Use this for initialization
	void Start () {
		roleObjects = new List<RoleContainer>();
		theatreTutorialHandler = GetComponent<TheatreTutorialHandler>();
		TGM = GetComponent<TheatreGameManager>();
		activateFunctionality = false;
		FinalizedAssignment = false;
		ShowAcceptRoleAssignment = false;
		RoleGen = GetComponent<TheatreRandomGenerator>();
		_rolesHistory = new List<List<ROLETYPETHEATRE>>();
	}
	
	/// <summary>
	/// Clears the drag selection so no stale container stays attached to the cursor.
	/// </summary>
	public void AutoAssignAllRoles() {
		TGM.AssignAutoRoles(this.roleObjects);
		selectedRC = null;
	}
	
	public IEnumerator PreloadRolesForRound(List<Actor> actorList)
	{
		yield return StartCoroutine(RoleGen.PreLoadRoles(actorList));
	}
	
	public bool AreRolesPreloaded()
	{
		return RoleGen.AreRolesPreloaded();
	}
	
	public void SetupRolesForRound()
	{
		roleObjects.Clear();
		List<ROLETYPETHEATRE> generatedRoles = RoleGen.GetGeneratedRoles();
		// The rects are built before the containers are added, so both lists end up with one entry
		// per generated role.
		SetupRects(generatedRoles.Count);
		_rolesHistory.Add(generatedRoles);
		foreach(ROLETYPETHEATRE rt in generatedRoles) {
			roleObjects.Add(new RoleContainer(rt));
		}
	}
	
	/// <summary>
	/// Polls once per frame until the Next button sets FinalizedAssignment. After that it hides the
	/// guide, ends the tutorial message, sends the roles on and finally turns off the GUI.
	/// </summary>
	public IEnumerator RoleAssignmentLoop() {
		yield return StartCoroutine(TGM.ShowGameGuide(Local.STR[TheatreStrings.roleAssignmentTargetsGuide]));
		if(theatreTutorialHandler.IsTutorial)
			StartCoroutine(theatreTutorialHandler.StartTutorialRoleAssignment());
		activateFunctionality = true;
		FinalizedAssignment = false;
		ShowAcceptRoleAssignment = AllRolesAssigned();
		// Remembers the state whose guide is currently shown, so the guide is only replaced when
		// the state actually flips.
		bool oldState = ShowAcceptRoleAssignment;
		while(!FinalizedAssignment)
		{
			if(ShowAcceptRoleAssignment != oldState) {
				oldState = ShowAcceptRoleAssignment;
				yield return StartCoroutine(TGM.HideGameGuide());
				if(ShowAcceptRoleAssignment) yield return StartCoroutine(TGM.ShowGameGuide(Local.STR[TheatreStrings.roleConfirmGuide]));
				else yield return StartCoroutine(TGM.ShowGameGuide(Local.STR[TheatreStrings.roleAssignmentTargetsGuide]));
			}
			yield return null;
		}
		yield return StartCoroutine(TGM.HideGameGuide());
		if(theatreTutorialHandler.IsTutorial)
			yield return StartCoroutine(theatreTutorialHandler.StopTutorialMessage());
		
		yield return StartCoroutine(TGM.SendRoleListToStateHandler(roleObjects));
		activateFunctionality = false;
	}
	
	
	#region RoleSetupMethods
	/// <summary>
	/// Removes by reference; if selectedRC is null or absent, the list is unchanged.
	/// </summary>
	public void RoleWasAssigned()
	{
		roleObjects.Remove(selectedRC);
	}
	
	/// <summary>
	/// If the container already has an actor, that actor is released first, so only one actor holds
	/// a role. A null actor changes nothing except the drag selection.
	/// </summary>
	public void SetRoleContainer(RoleContainer rc, Actor actor)
	{
		if(actor != null) {
			if(rc.hasBeenAssigned) {
				rc.selectedActor.ResetAssignedRole();
			}
			rc.roleAssignedPos = actor.roleAssignedPos;
			rc.hasBeenAssigned = true;
			rc.selectedActor = actor;
			ShowAcceptRoleAssignment = AllRolesAssigned();
		}
		// Once the dragged role has been dropped onto an actor, the drag ends.
		if(rc == selectedRC) {PlayerAssignedRole();}
	}
	
	public void UnsetRoleContainer(RoleContainer rc)
	{
		if(rc == selectedRC) {
			selectedRC = null;
		}
		if(rc.hasBeenAssigned) {
			rc.selectedActor.ResetAssignedRole();
		}
		rc.hasBeenAssigned = false;
		rc.selectedActor = null;
		ShowAcceptRoleAssignment = AllRolesAssigned();
	}
	
	/// <summary>
	/// Both actors are read up front, because SetRoleContainer rewrites selectedActor and clears
	/// selectedRC. If only one side has an actor, that actor is moved instead of swapped. Requires
	/// selectedRC to be non-null.
	/// </summary>
	public void SwapRoles(RoleContainer otherRC) {
		Actor actA = selectedRC.selectedActor;
		Actor actB = otherRC.selectedActor;
		if(actA != null) {
			if(actB != null) {
				actB.TemporaryAssignRole(selectedRC);
				SetRoleContainer(selectedRC, actB);
				actA.TemporaryAssignRole(otherRC);
				SetRoleContainer(otherRC, actA);
			} else {
				actA.TemporaryAssignRole(otherRC);
				SetRoleContainer(otherRC, actA);
			}
		} else if(actB != null) {
			actB.TemporaryAssignRole(selectedRC);
			SetRoleContainer(selectedRC, actB);
		}
	}
	
	private bool AllRolesAssigned()
	{
		// In the tutorial, every character having a role is not enough; the assignment must also
		// match what the tutorial expects.
		return TGM.AllCharactersWithRoles() && (!theatreTutorialHandler.IsTutorial || theatreTutorialHandler.IsAssignmentCorrect(_roleObjects));
	}
	
	public void ResetRoles()
	{
		foreach(RoleContainer rc in roleObjects) {
			if(rc.hasBeenAssigned)
			{
				rc.hasBeenAssigned = false;
				rc.selectedActor.ResetAssignedRole();
				rc.selectedActor = null;
			}
		}
		// FinalizedAssignment is also cleared, so a running RoleAssignmentLoop keeps waiting.
		ShowAcceptRoleAssignment = false;
		FinalizedAssignment = false;
	}
	
	private void FinishAssigningRoles() {
		ShowAcceptRoleAssignment = false;
		FinalizedAssignment = true;
	}
	
	public void PlayerAssignedRole() {
		selectedRC = null;
	}
	
	#endregion
	
	#region Properties
	public List<RoleContainer> roleObjects {
		get { return _roleObjects;}
		set { _roleObjects = value; }
	}
	
	public List<List<ROLETYPETHEATRE>> RolesHistory {
		get { return _rolesHistory; }
	}
	
	private bool activateFunctionality {
		get;
		set;
	}
	
	private bool FinalizedAssignment {
		get;
		set;
	}
	
	public RoleGenerator RoleGen {
		get; set;
	}
	#endregion
	
	/// <summary>
	/// Each step draws one random element from the remaining pool, where Random.Range(int, int)
	/// excludes the upper bound. This gives a permutation without touching the input list, and an
	/// empty input returns an empty list.
	/// </summary>
	public static List<ROLETYPETHEATRE> RolesScrambler(List<ROLETYPETHEATRE> roles) {
		List<ROLETYPETHEATRE> remaining = new List<ROLETYPETHEATRE>();
		List<ROLETYPETHEATRE> shuffled = new List<ROLETYPETHEATRE>();
		remaining.AddRange(roles);
		for(int i = 0, n = roles.Count; i < n; i++) {
			int num = Random.Range(0, remaining.Count);
			shuffled.Add(remaining[num]);
			remaining.RemoveAt(num);
		}
		return shuffled;
	}
	
	#region Role Gui Stuff
	void OnGUI() {
		GUI.depth = guiDepth;
		// After confirmation, RoleAssignmentLoop still runs its closing steps, and during that
		// time only the assigned roles are shown, without the Next button.
		if(activateFunctionality) {
			if(!FinalizedAssignment)
			{
				// Grays out Next until the assignment is acceptable. It is reset to true
				// afterwards so the role buttons below stay usable.
				GUI.enabled = ShowAcceptRoleAssignment;
				if(GUI.Button(guiNextRect, string.Empty, nextStyle)) {
					FinishAssigningRoles();
					selectedRC = null;
				}
				GUI.enabled = true;
				
				DrawRoles();
			} else {
				DrawAssignedRoles();
			}
		}
	}
	
	private void SetupRects(int nRoles) {
		roleBackgroundRects = new List<Rect>();
		// Example: a 100-pixel-wide background, an offset of 20 and 3 roles give 360; on an
		// 800-pixel screen the row starts at 220, with slots at 220, 340 and 460. The halving is
		// integer division.
		int totalwidth = (roleBackGround.width + rolesButtonsOffset) * nRoles;
		Vector2 totaltopleft = new Vector2((Screen.width - totalwidth) / 2, grpRectXY.y);
		for (int i = 0; i < nRoles; i++) {
			roleBackgroundRects.Add(new Rect(totaltopleft.x + (roleBackGround.width + rolesButtonsOffset) * i, totaltopleft.y, roleBackGround.width, roleBackGround.height));	
		}
	}
	
	void DrawAssignedRoles() {
		Vector2 mousepos = Event.current.mousePosition;
		RoleContainer roleTooltip = null;
		// If several roles overlap the cursor, the last one wins the tooltip, which is drawn after
		// all labels so it sits on top.
		for(int i = 0; i < roleObjects.Count; i++) {
			if(roleObjects[i] != null && roleObjects[i].hasBeenAssigned == true) {
				Rect assignedrect = new Rect(
					roleObjects[i].roleAssignedPos.x,
					roleObjects[i].roleAssignedPos.y,
					roleObjects[i].buttonStyle.normal.background.width,
					roleObjects[i].buttonStyle.normal.background.height);
				GUI.Label(assignedrect, string.Empty, roleObjects[i].buttonStyle);
				if(assignedrect.Contains(mousepos)) {
					roleTooltip = roleObjects[i];
				}
			}
		}
		
		if(roleTooltip != null) {
			DrawRoleTooltip(mousepos, roleTooltip);
		}
	}
	
	void DrawRoles() {
		EventType eventType = Event.current.type;
		Vector2 mousepos = Event.current.mousePosition;
		bool changeTooltip = false;
		RoleContainer roleTooltip = null;
		
		for(int i = 0; i < roleObjects.Count; i++) {
			if(roleObjects[i]!= null) {
				
				GUI.DrawTexture(roleBackgroundRects[i],roleBackGround);
				
				if(roleObjects[i] != selectedRC) {
					Rect rolerect = !roleObjects[i].hasBeenAssigned? new Rect(roleBackgroundRects[i].x+roleOffsetInBackground.x,
							roleBackgroundRects[i].y+roleOffsetInBackground.y,
							roleObjects[i].buttonStyle.normal.background.width,
							roleObjects[i].buttonStyle.normal.background.height):new Rect(
					roleObjects[i].roleAssignedPos.x,
					roleObjects[i].roleAssignedPos.y,
					roleObjects[i].buttonStyle.normal.background.width,
					roleObjects[i].buttonStyle.normal.background.height);
					// The click result is ignored and the button only shows hover and down states.
					// Picking uses the raw MouseDown below, because GUI.Button reports only on
					// release.
					if(GUI.Button(rolerect, string.Empty, roleObjects[i].buttonStyle)) {}
					if(rolerect.Contains(mousepos)) {
						if(selectedRC == null) {
							roleTooltip = roleObjects[i];
						}
					}
					if(selectedRC == null && eventType == EventType.MouseDown && rolerect.Contains(mousepos)) {
						selectedRC = roleObjects[i];
						TGM.StartDragAssignRoleElement(roleObjects[i]);
					}
				}
				// Dropping the dragged role on an occupied slot swaps the two list entries, so the
				// dragged role moves into that slot, and releases the dragged role's actor if it
				// had one.
				if(roleObjects[i].hasBeenAssigned && selectedRC != null && eventType == EventType.MouseUp) {
					if(roleBackgroundRects[i].Contains(mousepos))
					{
						if(roleObjects[i] != selectedRC) {
							RoleContainer otherRC = roleObjects[i];
							int indexOfSelected = roleObjects.FindIndex(delegate(RoleContainer obj) {return obj == selectedRC;});
							roleObjects[i] = selectedRC;
							roleObjects[indexOfSelected] = otherRC;
						}
						if(selectedRC.hasBeenAssigned)
						{
							TGM.UnsetActorFromRole(selectedRC);
						}
					}
					
				}
			}
		}
		if(roleTooltip != null) {
			DrawRoleTooltip(mousepos,roleTooltip);
		}
	
		if(selectedRC != null)
		{
			DrawSelectedRole(selectedRC);
			// changeTooltip is never set, so the drag is cancelled whenever a mouse release is not
			// accepted by DropAssignRoleElement.
			if(eventType == EventType.MouseUp && !changeTooltip && TGM.DropAssignRoleElement()==false) {
				selectedRC = null;
			}	
		}
	}
	
	void SwapRoles(RoleContainer r1, RoleContainer r2) {
	}
	
	
	void DrawSelectedRole(RoleContainer role) {
		// Input.mousePosition has its origin at the bottom left, so y is flipped with
		// Screen.height to GUI coordinates, and the texture is centred on the cursor.
		GUI.DrawTexture(new Rect(Input.mousePosition.x - role.buttonStyle.normal.background.width/2, 
			Screen.height - Input.mousePosition.y - role.buttonStyle.normal.background.height/2, 
			role.buttonStyle.normal.background.width, 
			role.buttonStyle.normal.background.height),
			role.buttonStyle.normal.background);
	}
	
	void DrawRoleTooltip(Vector2 pos, RoleContainer role) {
		string roleString = Local.STR[TheatreStrings.GetRoleString(role.roleType)];
		// The height comes from the tooltip style at the fixed width, so wrapped role names fit
		// inside the box.
		Rect rectTexturePos = TGM.CreateTooltipRect(pos.x, pos.y, guiRoleTooltipSize.x, TGM.guiTooltipStyle.CalcHeight(new GUIContent(roleString), guiRoleTooltipSize.x));
		
		GUI.Label(rectTexturePos, roleString, TGM.guiTooltipStyle);
	}
	#endregion //RoleGui Stuff
}
