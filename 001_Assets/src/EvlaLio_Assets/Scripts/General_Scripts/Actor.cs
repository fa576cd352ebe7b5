using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Actor : MonoBehaviour
{
	public string LAYER_IGNORERAYCAST = "Ignore Raycast";
	public string LAYER_DEFAULT = "Default";
	
	//Inspector values
	public SKINCOLORS skin;
	public CLOTHESCOLORS clothes;
	public NPCPERSONALITYTHEATRE _actorPersonality;
	public GENDER _gender;

	//General values
	public bool _dynamicallyCreateActor;
	public int _maxRolesPerActor;
	public int _conflictLevel;
	public int _maxConFlictLevel;
	public int _maxExperiencePoints;
	public int _conflictResSkillPoints;
	public int _experiencePoints;

	//3D representation
	public GameObject _actorModel;

	private int _returnFromFlipOutTurns;
	private bool _willFlipOut;
	private bool _flippedOut;
	private int noOfRolesOnActor;
	private int position;
	private bool _happyWithRole;
	private bool _isPerformance;

	private NPCEMOTIONALSTATE _npcEmoState;
	private List<RoleContainer> _desiredRoles = new List<RoleContainer>();
	private RoleContainer _assignedRole;
	private RoleContainer _temporaryAssignedRole;

	//animations
	private TheatreAnimationManager _animationManager;
	
	private Vector3 _initialPosition;
	private Vector3 _behindCurtainsPosition;
	private Vector3 _forwardPosition;
	private Vector3 _outOfTheatrePosition;

	private int blinkingBoxes;
	private int blinkingLevel;

	private int shieldGain;

	 
	private ROLETYPETHEATRE undesiredRoleReceived = ROLETYPETHEATRE.Figurant;

	private int noOfBlinks = 3;



	
	/// <summary>
	/// GUI Personal Information BEGIN
	/// </summary>
	private delegate void TooltipGUIDelegate (Vector2 pos);
	
	/// <summary>
	/// The gui depth.
	/// </summary>
	public int _guiDepth;
	/// <summary>
	/// The _gui emotional state rect.
	/// </summary>
	public Rect _guiEmotionalStateRect;
	/// <summary>
	/// The _emotional state style.
	/// </summary>
	public GUIStyle _emotionalStateStyle;
	/// <summary>
	/// The actor info height offset.
	/// </summary>
	public float actorInfoHeightOffset;
	/// <summary>
	/// The actor info width.
	/// </summary>
	public float actorInfoWidth;
	/// <summary>
	/// The actor info height.
	/// </summary>
	public float actorInfoHeight;
	
	/// <summary>
	/// The position of each role icon in actor gui.
	/// </summary>
	public Vector2[] rolePosition = new Vector2[0];

	/// <summary>
	/// The GUI role font size.
	/// </summary>
	public int guiRoleFontSize = 10;

	/// <summary>
	/// The GUI assigned role background.
	/// </summary>
	public Texture2D guiAssignedRoleBackground;

	public Vector2 guiAssignedRoleBackgroundOffset;
	
	/// <summary>
	/// The offset position of the assigned role.
	/// </summary>
	public Vector2 guiAssignedRoleOffset;

	private Rect rolesGrpRect;
	private Rect conflictLvlGrpRect;
	private Rect personalityGrpRect;
	private Rect experienceRect;
	private Rect nameRect;
	
	public GUIStyle guiEmptyThermometerStyle;
	public GUIStyle guiFullThermometerStyle;
	public GUIStyle guiFullThermometerBelowShieldStyle;
	public GUIStyle guiFullThermometerShieldStyle;
	
	public GUIStyle guiRaiseThermometerStyle;
	public GUIStyle guiLowerThermometerStyle;
	public GUIStyle guiFullThermometerExplodeStyle;
	public GUIStyle guiEmptyThermometerExplodeStyle;
	
	public Texture2D guiThermometerLevelTexture;
	
	private float guiThermLevelOffset;
	private List<Rect> guiThermLevelsRects;
	private Rect guiNoShieldRect;
	
	private Texture2D guiDesiredRolesTexture;
	
	public GUIStyle nameStyle;
	public GUIStyle personalityStyle;
	public GUIStyle shieldStyle;
	public GUIStyle actingStyle;
	public GUIStyle actorBackgroundActiveStyle;

	public GUIStyle guiTooltipStyle;

	public float flippedOutAlpha;
	
	private bool showConflictOutline;
	private bool outlineIncrease;
	

	public int nameSize = 10;
	
	public int xpShieldHeight = 30;
	public int xpShieldWidthOffset = 20;
	public int conflictGrpWidthOffset = 15;
	public int conflictGrpItemOffest = 6;
	public int grpWidthOffset = 5;

	public Vector2 guiTooltipOffset;
	public Vector2 guiTooltipScreenBorder;
	
	TooltipGUIDelegate tooltip;
	
	public Color flipOutColor;


	//different rects to react to mouse
	private Rect actorInfoGrpRect;
	private Rect roleAssignedBackgroundRect;
	public float actorInfoClickableAreaHeightOffset;
	private Rect actorInfoClickableAreaRect;
	
	public float assignedRoleTooltipWidth;
	public float desiredRoleTooltipWidth;
	public float personalityTooltipWidth;
	public float experienceTooltipWidth;
	public float conflictTooltipWidth;


	/// <summary>
	/// Used to draw a blinking stript around the wished for conflictlevel
	/// </summary>
	/// 
	public class BlinkingConflictBoxState
	{
		public bool shouldBlink;
		public bool shouldBeOrange;
		
		public BlinkingConflictBoxState ()
		{
			shouldBlink = false;
			shouldBeOrange = true;
		}
		
		public void SetThis(bool orange, bool blink)
		{
			shouldBeOrange = orange;
			shouldBlink = blink;
		}
	}

	
	void Awake ()
	{
		_flippedOut = false;
		_willFlipOut = false;
		// Default name taken from the GameObject; DynamicallySetupActor may overwrite it.
		ActorName = this.gameObject.name;
		_animationManager = this.GetComponent<TheatreAnimationManager> ();
		undesiredRoleReceived = ROLETYPETHEATRE.Figurant;
	}


	public void DynamicallySetupActor(string thisName, int maxConflict,
											int conflictLevel, int actingPoints, int shieldPoints, RoleContainer[] desiredroles, 
											NPCPERSONALITYTHEATRE personality, bool happyWithRole)
		{
		ActorName =  thisName;
		MaxConflictLevel = maxConflict;
		ConflictLevel = conflictLevel;
		ExperiencePoints = actingPoints;
		ConflictResSkillPoints = shieldPoints;
		HappyWithRole = happyWithRole;
		
		RolesSetup (desiredroles);
		PersonalitySetup (personality);
		
		UpdateEmotionalState();
	}

	public void RolesSetup(RoleContainer[] desiredRoles)
	{
		//clear any roles already desired
		if(DesiredRoles!= null && DesiredRoles.Count > 0)
		{
			DesiredRoles.Clear();
		}
		
		// The argument must be a non-null array; AddRange throws on null.
		DesiredRoles.AddRange(desiredRoles);
		
		UpdateDesiredRolesIcon();
	}

	public void PersonalitySetup(NPCPERSONALITYTHEATRE npcpers)
	{
		_actorPersonality = npcpers;
		ActorsPersonality = new NPCPersonality (npcpers);
	}
		
	public void SetPosition(int i, Vector3 initialPos, Vector3 behindCurtainsPos, Vector3 forwardPos, Vector3 outOfTheatrePos, bool guiRelativeToPos)
	{
		position = i;
		_initialPosition = initialPos;
		_behindCurtainsPosition = behindCurtainsPos;
		_forwardPosition = forwardPos;
		_outOfTheatrePosition = outOfTheatrePos;

		GUIsetup(guiRelativeToPos);
	}
	
	public void ResetAnimations()
	{
		_animationManager.ResetAnimations ();
	}

	/// <summary>
	/// A Performance round resets HappyWithRole to true, so the next undesired role costs 1 rather
	/// than 2.
	/// </summary>
	public void NewRound(GAMELOOPTYPE type)
	{
		if(type == GAMELOOPTYPE.Performance)
		{
			//happy with role is used for animations so should be reset at the same time o animations
			UpdateHappyWithRole(true);
		}
		
		ResetAnimations();
		
		//place the Actor either behind curtains if nothing special if he or she had a flip out previous round
		if(FlippedOut && !CheckReturnFromFlipOut())
		{
			// Stays off stage while the return turns have not run out.
			PlaceOutOfTheatre();
		}
		else
		{
			PlaceBehindCurtains();
		}
	}
	
	public void ExternalEvent(int conflict)
	{
		NPCEMOTIONALSTATE oldEmoState = EmotionalState;

		UpdateConflictLevel (conflict);

		// A negative or zero external event lowers or keeps the level without playing an
		// animation.
		if(conflict > 0)
		{
			//the animation depends on whether the emotional state have changed or not
			if(oldEmoState != EmotionalState)
			{
				_animationManager.PlaySadAnimation(true, _actorPersonality, EmotionalState);
			}
			else
			{
				_animationManager.PlaySadAnimation(false, _actorPersonality, EmotionalState);
			}
		}
	}

	/// <summary>
	/// Clears all conflict only when the shield points cover it. Returns the amount cleared, or 0
	/// otherwise.
	/// </summary>
	public int ConflictSelfResolution()
	{
		if(CheckActorConflictResolution())
		{
			int tempConflict = ConflictLevel;
			
			UpdateConflictLevel (-tempConflict);
			
			_animationManager.PlayReliefAnimation(_actorPersonality);

			return tempConflict;
		}

		return 0;

	}

	public bool CheckActorConflictResolution()
	{
		return ConflictLevel > 0 && ConflictResSkillPoints >= ConflictLevel;	
	}

	public bool CheckActorDesireRole(RoleContainer rt)
	{
		foreach(RoleContainer role in DesiredRoles)
		{
			if(role.roleType == rt.roleType)
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// The replaced temporary role is reset so its container no longer points at this actor.
	/// </summary>
	public void TemporaryAssignRole(RoleContainer rc)
	{
		//reset any temp assigned role
		if(TemporaryAssignedRole != null)
		{
			TemporaryAssignedRole.ResetRC();
		}
		
		TemporaryAssignedRole = rc;
	}
	
	public void FinalizeAssignRole()
	{
		// AssignedRole becomes null if no temporary role was chosen.
		AssignedRole = TemporaryAssignedRole;
		TemporaryAssignedRole = null;
	}
	
	/// <summary>
	/// Needs AssignedRole set; CheckActorDesireRole reads its roleType. The returned map stays
	/// empty when the role is desired.
	/// </summary>
	public Dictionary<Actor, int> PerformAssignment(List<RoleContainer> assignments)
	{
		Dictionary<Actor, int> spread = new Dictionary<Actor, int>();

		if(CheckActorDesireRole(AssignedRole))
		{
			_animationManager.PlayHappyAnimation();

			HappyWithRole = true;
		}
		else
		{
			if(AssignedRole.roleType != ROLETYPETHEATRE.Figurant)
			{
				// Remembers the last non-Figurant role the actor disliked. The parameterless
				// ReceiveFavouriteActor hands it back as a desired role.
				undesiredRoleReceived = AssignedRole.roleType;
			}

			NPCEMOTIONALSTATE oldEmoState = EmotionalState;

			//one level if happy with the previous role, two if not
			int conflictIncrease = HappyWithRole ? 1 : 2;

			//one more level for each moody trait
			for(int i = 0; i < ActorsPersonality.thisPersonalityType.Length; ++i)
			{
				if(ActorsPersonality.thisPersonalityType[i] == PERSONALITYTYPE.Moody)
				{
					conflictIncrease++;
				}
			}

			// The increase is 1 if the actor was happy with the previous role, 2 if not, plus 1
			// per Moody trait. Example: unhappy before with two Moody traits gives 4.
			UpdateConflictLevel(conflictIncrease);

			
			//the animation depends on whether the emotional state have changed or not
			if(oldEmoState != EmotionalState)
			{ 
				_animationManager.PlaySadAnimation(true, _actorPersonality, EmotionalState);
			}
			else
			{
				_animationManager.PlaySadAnimation(false, _actorPersonality, EmotionalState);
			}

			spread = CheckConflictSpreading(assignments);

			// Cleared after the increase is computed, so the next undesired role costs the larger
			// amount unless NewRound resets it.
			HappyWithRole = false;
		}

		return spread;
	}

	public void Bow()
	{
		_animationManager.PlayBowAnimation();
	}

	private Dictionary<Actor, int> CheckConflictSpreading(List<RoleContainer> assignments)
	{
		Dictionary<Actor,int> spread = new Dictionary<Actor, int>();

		//Get number of noncopperative
		int n = 0;
		for(int i = 0; i < ActorsPersonality.thisPersonalityType.Length; ++i)
		{
			if(ActorsPersonality.thisPersonalityType[i] == PERSONALITYTYPE.NonCooperative)
			{
				n++;
			}
		}
		
		//Only go forth if there are nonCOOP
		if(n > 0)
		{
			foreach(RoleContainer rc in assignments)
			{
				// Maps every other actor holding a role this actor desires to the number of
				// NonCooperative traits. An actor met twice in assignments makes Dictionary.Add
				// throw ArgumentException.
				if(rc.hasBeenAssigned && CheckActorDesireRole(rc) && rc.selectedActor != this)
				{
					//Add the range of spread for the caller FIRST
					spread.Add(rc.selectedActor, n);
				}
			}
		}

		return spread;
	}

	public void ReceiveConflictSpread(Actor subject, int conflict)
	{
		if(conflict > 0)
		{
			NPCEMOTIONALSTATE oldEmoState = EmotionalState;
			
			UpdateConflictLevel(conflict);
			
			//the animation depends on whether the emotional state have changed or not
			if(oldEmoState != EmotionalState)
			{
				_animationManager.PlaySadAnimation(true, _actorPersonality, EmotionalState);
			}
			else
			{
				_animationManager.PlaySadAnimation(false, _actorPersonality, EmotionalState);
			}

		}
	}

	public void ResetAssignedRole()
	{
		if(AssignedRole != null)
		{
			AssignedRole.ResetRC(); //just for safety
		}

		if(TemporaryAssignedRole != null)
		{
			TemporaryAssignedRole.ResetRC();
		}
		
		TemporaryAssignedRole = null;
		AssignedRole = null;
	}
	
	/// <summary>
	/// Returns how much conflict the action removed; this is negative if the action raised it.
	/// </summary>
	public int ApplyPlayerAction(PlayerAction action)
	{
		int tempConflict = ConflictLevel;
		
		action.ApplyActionOnActor(this);
		//to ensure to do an extra animation if conflict is solvet and shield/actingSkillpoint is earned
		//no Shield gain will occour because conflictlevel is below conflictResSkillPoint
		//earned Shield is ok because conflict was above conflictResSkillPoints
		if( tempConflict > 0 && tempConflict > ConflictResSkillPoints && ConflictLevel <= ConflictResSkillPoints)
		{
			// A shield point is earned only when the action carries conflict from above the shield
			// points to at or below them. It is stored for GainShieldPoints rather than applied
			// now.
			shieldGain = 1;
		}
		
		_animationManager.PlayReliefAnimation (_actorPersonality);

		//return the amount of conflict deducted to be used for score counting
		return (tempConflict - ConflictLevel);
	}

	/// <summary>
	/// Applies and clears the pending gain, returning it. Shield points stay within 0..5.
	/// </summary>
	public int GainShieldPoints()
	{
		int tempShieldGain = shieldGain;
		
		if(shieldGain > 0)
		{
			_animationManager.PlayShieldGain(shieldGain);

			UpdateConflictResSkillPoint(shieldGain);
			
			shieldGain = 0;
		}

		return tempShieldGain;
	}

	/// <summary>
	/// Experience grows only below the cap and while the shield points cover the conflict level.
	/// </summary>
	public bool CheckActorGainExperience()
	{
		return ExperiencePoints < _maxExperiencePoints && ConflictLevel <= ConflictResSkillPoints;
	}
	
	public void CalculateActorExpGain()
	{
		if(CheckActorGainExperience())
		{
			_animationManager.PlayHappyAnimation();

			_animationManager.PlayActingGain(1);

			UpdateExperience(1);
		}
	}

	/// <summary>
	/// Receive a role to answer for they number 1 fan
	/// </summary>
	public ROLETYPETHEATRE ReceiveFavouriteActor()
	{
		// Figurant doubles as "nothing received". That is returned when the actor already desires
		// as many roles as allowed.
		ROLETYPETHEATRE role = ROLETYPETHEATRE.Figurant;

		_animationManager.PlayHappyAnimation();

		if(DesiredRoles.Count < _maxRolesPerActor)
		{
			//randomize a new role based on which roles are not already desired
			if(undesiredRoleReceived == ROLETYPETHEATRE.Figurant)
			{
				List<ROLETYPETHEATRE> remainingDesiredRoles = new List<ROLETYPETHEATRE>(){
					ROLETYPETHEATRE.Hero,
					ROLETYPETHEATRE.Victim,
					ROLETYPETHEATRE.Villain,						
				};

				//sort out the current desired
				foreach(RoleContainer rc in DesiredRoles)
				{
					// If Hero, Victim and Villain are all desired already, the list is empty and
					// the index below throws.
					remainingDesiredRoles.Remove(rc.roleType);
				}

				//randomize
				role = remainingDesiredRoles[UnityEngine.Random.Range(0,remainingDesiredRoles.Count)];
			}
			else
			{
				//or receive the role already given
				role = undesiredRoleReceived;
				// A remembered role is handed back once, then forgotten.
				undesiredRoleReceived = ROLETYPETHEATRE.Figurant;
			}
			
			RoleContainer rc_temp = new RoleContainer(role);
			DesiredRoles.Add(rc_temp);

			//draw the role desired gui element as soon as the animation is done, which probably is at 60%
			UpdateDesiredRolesIcon();
			
			_animationManager.PlayDesiredroleGain(rc_temp);
		}

		return role;
	}

	/// <summary>
	/// Receives the favourite actor with correct role.
	/// Like: the person have won a competition with a copy of their favourite role
	/// </summary>
	/// <param name="newDesiredRole">New desired role.</param>
	public ROLETYPETHEATRE ReceiveFavouriteActor(ROLETYPETHEATRE newDesiredRole)
	{
		
		_animationManager.PlayHappyAnimation();

		//if the person havent the desired role
		if(DesiredRoles.Count < _maxRolesPerActor && 
		   DesiredRoles.Find(obj => obj.roleType == newDesiredRole) == null
		   )
		{
			RoleContainer rc_temp = new RoleContainer(newDesiredRole);
			DesiredRoles.Add(rc_temp);

			//update icon for desired
			UpdateDesiredRolesIcon();
			
			_animationManager.PlayDesiredroleGain(rc_temp);

			undesiredRoleReceived = ROLETYPETHEATRE.Figurant;
		}

		// Returns the argument even when it was not added because it is already desired or the
		// list is full.
		return newDesiredRole;
	}

	/// <summary>
	/// Checks if actor will return from flip out.
	/// </summary>
	/// <returns><c>true</c>, if return from flip out was checked, <c>false</c> otherwise.</returns>
	public bool CheckReturnFromFlipOut()
	{
		return FlippedOut && ReturnFromFlipOutTurns <= 0;	
	}

	public bool ReturnFromFlipOut()
	{
		if(CheckReturnFromFlipOut())
		{
			this.gameObject.layer = LayerMask.NameToLayer(LAYER_DEFAULT);
			FlippedOut = false;

			//Return from flipout by lowering the conflict level by one
			UpdateConflictLevel(-1);
			
			return true;
		}

		//as i have flipped out decrease number of rounds to hide
		if(FlippedOut && ReturnFromFlipOutTurns > 0)
		{
			ReturnFromFlipOutTurns--;
		}
		
		return false;
	}

	/// <summary>
	/// Checks if the actor will flip out
	/// </summary>
	/// <returns><c>true</c>, if will flip out, <c>false</c> otherwise.</returns>
	public bool CheckWillFlipOut()
	{
		return _willFlipOut;
	}
	
	/// <summary>
	/// Consumes the flag set by UpdateConflictLevel. The actor stays on the Ignore Raycast layer
	/// until ReturnFromFlipOut restores Default.
	/// </summary>
	public bool FlipOut()
	{
		if(CheckWillFlipOut())
		{
			FlippedOut = true;
			_willFlipOut = false;
			// With one turn, the first ReturnFromFlipOut call only counts down to 0 and the second
			// brings the actor back.
			ReturnFromFlipOutTurns = 1;
			
			StartCoroutine(WalkBehindCurtains());
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Needs a model with at least two material slots. Copies of both materials get the textures;
	/// the female model keeps skin in slot 0, others get the two swapped.
	/// </summary>
	public void SetAppearance(SkinContainer skinContainer, ClothesContainer clothesContainer)
	{
		Material mat1 = Instantiate(_actorModel.renderer.materials[0]) as Material;
		Material mat2 = Instantiate(_actorModel.renderer.materials[1]) as Material;


		mat1.mainTexture = skinContainer.skinTexture;
		mat2.mainTexture = clothesContainer.clothesTexture;

		if(Gender == GENDER.Female)
		{
			_actorModel.renderer.materials = new Material[] { mat1, mat2 };
		}
		else
		{
			_actorModel.renderer.materials = new Material[] { mat2, mat1 };
		}
	}

	public IEnumerator WalkForward()
	{
		// Off the raycast layer while walking, then back on Default once the target is reached.
		this.gameObject.layer = LayerMask.NameToLayer(LAYER_IGNORERAYCAST);
		_animationManager.WalkTo (_forwardPosition);
		yield return StartCoroutine(WaitUntilForward());
		this.gameObject.layer = LayerMask.NameToLayer(LAYER_DEFAULT);
	}

	public IEnumerator WalkBack()
	{
		this.gameObject.layer = LayerMask.NameToLayer(LAYER_IGNORERAYCAST);
		_animationManager.WalkTo (_initialPosition);
		yield return StartCoroutine(WaitUntilBack());
		this.gameObject.layer = LayerMask.NameToLayer(LAYER_DEFAULT);
	}
	
	public IEnumerator WalkBehindCurtains()
	{
		this.gameObject.layer = LayerMask.NameToLayer(LAYER_IGNORERAYCAST);
		_animationManager.WalkTo(_behindCurtainsPosition);
		yield return StartCoroutine(WaitUntilBehindCurtains());
	}
	
	public IEnumerator WaitUntilForward()
	{
		// Ends only when the transform reaches the target within Unity's Vector3 equality
		// tolerance.
		while(this.transform.position != _forwardPosition)
		{
			yield return null;
		}
	}
	
	public IEnumerator WaitUntilBack()
	{
		while(this.transform.position != _initialPosition)
		{
			yield return null;
		}
	}
	
	public IEnumerator WaitUntilBehindCurtains()
	{		
		while(this.transform.position != _behindCurtainsPosition)
		{
			yield return null;
		}
	}
	
	
	
	public IEnumerator LeaveTheatre()
	{
		ResetAnimations();

		PlaceOutOfTheatre();
		
		yield return null;
	}

	private void PlaceOutOfTheatre()
	{
		this.gameObject.transform.position = _outOfTheatrePosition;
	}

	private void PlaceBehindCurtains()
	{
		this.gameObject.transform.position = _behindCurtainsPosition;
	}
	
	/// <summary>
	/// Changes the conflict level by i, clamped to 0..MaxConflictLevel. A rise past the maximum
	/// does not raise the level further; it marks the actor to flip out at the end of the round.
	/// Example: level 4, max 5: +1 gives 5 with no flip, +2 gives 5 and sets _willFlipOut.
	/// </summary>
	public void UpdateConflictLevel(int i)
	{
		int delta = 0;
		int tempConflict = ConflictLevel;

		//increase or decrease
		if(i < 0)
		{
			//no negative conflict levels
			delta = -Mathf.Min(Mathf.Abs(i), ConflictLevel);
		}
		else
		{
			//will flip out so mark him for explosion at end of this round
			if(ConflictLevel + i > MaxConflictLevel)
			{
				// The check is strict, so exactly reaching MaxConflictLevel never flips the actor;
				// only overshooting does.
				_willFlipOut = true;
				UpdateEmotionalState();
			}

			//make sure not to go above max ConflictLevel
			delta = Mathf.Min(i, MaxConflictLevel - ConflictLevel);
		}

		// The blink below gets the clamped delta, not the requested i, so the outline spans only
		// the boxes that actually changed. Example: level 3, max 5, i = 4 gives delta 2.
		ConflictLevel = Mathf.Clamp(ConflictLevel + delta, 0, MaxConflictLevel); 

		if(tempConflict != ConflictLevel)
		{
			// Skipped when nothing changed, such as lowering an already calm actor or raising one
			// already at the maximum.
			UpdateEmotionalState();

			//let them blink a number of times to indicate the change
			StartCoroutine(ShowBlinkingFrame(tempConflict, delta));
		}

	}
	
	/// <summary>
	/// Stores the level before the change and the signed delta for DrawConflictOutline. A later
	/// change overwrites these fields while earlier coroutines still toggle the outline.
	/// </summary>
	private IEnumerator ShowBlinkingFrame(int level, int delta)
	{
		blinkingLevel = level;
		blinkingBoxes = delta;

		// With noOfBlinks = 3 and half a second on and off, the outline shows for three seconds in
		// all.
		for(int i = 0; i < noOfBlinks; ++i)
		{
			showConflictOutline = true;
			
			yield return new WaitForSeconds(0.5f);
			
			showConflictOutline = false;
			
			yield return new WaitForSeconds(0.5f);
		}
	}

	
	public void UpdateExperience (int i)
	{
		ExperiencePoints = Mathf.Clamp(ExperiencePoints + i, 0 ,_maxExperiencePoints);
	}
	


	/// <summary>
	/// The order matters: 0 is Calm even with no shield, and reaching the maximum is Furious even
	/// when shields cover it.
	/// </summary>
	public void UpdateEmotionalState ()
	{
		if(ConflictLevel <= 0)
		{
			EmotionalState = NPCEMOTIONALSTATE.Calm;
		}
		else if(ConflictLevel >= MaxConflictLevel)
		{
			EmotionalState = NPCEMOTIONALSTATE.Furious;
		}
		else if(ConflictLevel <= ConflictResSkillPoints)
		{
			EmotionalState = NPCEMOTIONALSTATE.Satisfied;
		}
		else
		{
			EmotionalState = NPCEMOTIONALSTATE.Annoyed;
		}
	}

	public void UpdateConflictResSkillPoint (int i)
	{
		//make sure we stay between 0 and 5
		ConflictResSkillPoints = Mathf.Clamp(ConflictResSkillPoints + i, 0 ,5);
	}

	public void UpdateHappyWithRole (bool happy)
	{
		HappyWithRole = happy;
	}
	
	public int Position {
		get
		{
			return position;
		}
	}

		
	public virtual string ActorName{ get; protected set; }

	public virtual GENDER Gender { 
		get{
			return _gender;
		} 
		protected set{
			_gender = value;
		}
	}

	public virtual int MaxConflictLevel { 
		get {
			return _maxConFlictLevel;
		}
		protected set {
			_maxConFlictLevel = value;
		}
	}
	
	public virtual int ConflictLevel {
		get {
			return _conflictLevel;
		}
		protected set {
			_conflictLevel = value;
		}
	}

	public virtual int ExperiencePoints { 
		get {
			return _experiencePoints;
		}
		protected set {
			_experiencePoints = value;
		}
	}

	public virtual int ConflictResSkillPoints { 
		get {
			return _conflictResSkillPoints;
		}
		protected set {
			_conflictResSkillPoints = value;
		}
	}

	public virtual RoleContainer AssignedRole{		
		get{
			return _assignedRole;
		}
		protected set{
			_assignedRole = value;
		}
	}

	public virtual RoleContainer TemporaryAssignedRole{		
		get{
			return _temporaryAssignedRole;
		}
		protected set{
			_temporaryAssignedRole = value;
		}
	}
	
	public virtual bool HappyWithRole{
		get{
			return _happyWithRole;
		}
		protected set{
			_happyWithRole = value;
		}
	}

	public virtual bool FlippedOut{
		get{
			return _flippedOut;
		}
		protected set{
			_flippedOut = value;
		}
	}

	public virtual int ReturnFromFlipOutTurns{
		get{
			return _returnFromFlipOutTurns;
		}
		protected set{
			_returnFromFlipOutTurns = value;
		}
	}

	public virtual NPCPersonality ActorsPersonality{get; protected set;}

	public virtual NPCEMOTIONALSTATE EmotionalState {
		get{
			return _npcEmoState;
		}
		protected set{
			_npcEmoState = value;
		}
	}

	
	public virtual List<RoleContainer> DesiredRoles { 
		get{
			return _desiredRoles;
		}
		protected set{
			_desiredRoles = value;
		}
	}

	public virtual GAMELOOPTYPE GameState{get; set;}


	/// <summary>
	/// Joins names as "A, B and C", using the localized "and". One actor gives just the name; an
	/// empty list throws when reading actors[-1].
	/// </summary>
	public static string EnumerateActors(List<Actor> actors)
	{
		int n = actors.Count;
		
		string s = string.Empty;
		if(n > 1)
		{
			for(int i = 0; i < n-1; ++i)
			{
				s += actors[i].ActorName + (i == n-2 ? " " + Local.STR[TheatreStrings.and] + " " : ", ");
			}
		}
		
		s += actors[n-1].ActorName;
		
		return s;
	}
	
	/// <summary>
	/// Ascending by Position with nulls sorted last.
	/// </summary>
	public static int CompareActorsByPosition(Actor a1, Actor a2)
	{
		if(a1 == null && a2 == null)
		{
			return 0;
		}
		else if(a1 != null && a2 == null)
		{
			return -1;
		}
		else if(a1 == null && a2 != null)
		{
			return 1;
		}
		else
		{
			int a1Position = a1.position;
			int a2Position = a2.position;
			
			if(a1Position == a2Position)
			{
				return 0;
			}
			else
			{
				if(a1Position > a2Position)
				{
					return 1;
				}
				else
				{
					return -1;
				}
			}
		}
	}




	public bool showGui{get; set;}

	public bool actorSelected{get; set;}
	public Vector2 roleAssignedPos{get; private set;}



	/// <summary>
	/// Styling the GUI elements such that it fits to this
	/// </summary>
	private void GUIsetup (bool relativeToActorPos)
	{
		//specify size of actorInfoGroup
		Texture2D box = actorBackgroundActiveStyle.normal.background;

		// Reads ActorName, ActorsPersonality, MaxConflictLevel and the desired-role texture.
		// PersonalitySetup and any DynamicallySetupActor call must run before SetPosition, or
		// these sizes use missing or stale values.
		UpdateDesiredRolesIcon();

		actorSelected = false;
		tooltip = null;
		float actorPos = 0.0f;
		
		//calculate position of the gui depending on zero position and step length
		if(relativeToActorPos)
		{
			// Centres the info box between the forward and initial positions on screen. Example:
			// forward x 100, initial x 300, box 120 gives 100 + (200 - 120) / 2 = 140.
			Vector3 initialScreenPos = Camera.main.WorldToScreenPoint(_initialPosition);
			Vector3 forwardScreenPos = Camera.main.WorldToScreenPoint(_forwardPosition);
			actorPos = forwardScreenPos.x + ((initialScreenPos.x-forwardScreenPos.x) - box.width)/2;
		}
		else
		{
			// Otherwise boxes are laid out left to right by Position. Example: width 120, offset
			// 5, Position 2 gives 255.
			actorPos = (box.width + grpWidthOffset) * Position + grpWidthOffset;
		}

		// The info box sits 10 pixels above the bottom screen edge.
		actorInfoGrpRect = new Rect(actorPos, Screen.height-box.height - 10, box.width, box.height);	
		actorInfoClickableAreaRect = new Rect(actorInfoGrpRect.x, 
		                                      actorInfoGrpRect.y - actorInfoClickableAreaHeightOffset, 
		                                      actorInfoGrpRect.width, 
		                                      actorInfoGrpRect.height + actorInfoClickableAreaHeightOffset);

		//calculate the various sizes
		nameRect = new Rect((box.width - ActorName.Length * nameSize)/2, 60, ActorName.Length * nameSize, 20);
		// The name rect above assumes nameSize pixels per character and centres that width in the
		// box.
		personalityGrpRect = new Rect(actorInfoGrpRect.width/2, nameRect.y + nameRect.height + 5, 
		                              ActorsPersonality.guiPersonalityStyle.normal.background.width, ActorsPersonality.guiPersonalityStyle.normal.background.height);
		
		rolesGrpRect = new Rect(personalityGrpRect.x,  personalityGrpRect.y + personalityGrpRect.height + 5, 
		                        guiDesiredRolesTexture.width, guiDesiredRolesTexture.height);

		experienceRect = new Rect(rolesGrpRect.x, rolesGrpRect.y + rolesGrpRect.height + 5, actingStyle.normal.background.width, actingStyle.normal.background.height);


		Vector2 emoHeightOffset = new Vector2(5, 35);//y is for the text emotional state
		
		float thermHeightToDistribute = actorInfoGrpRect.height - nameRect.y - nameRect.height - emoHeightOffset.x - emoHeightOffset.y;
		
		// The spacing always splits the free height into five steps, whatever MaxConflictLevel is.
		// With a maximum above 5 the thermometer grows taller than the space set aside for it.
		guiThermLevelOffset = (thermHeightToDistribute - guiEmptyThermometerStyle.border.top - guiEmptyThermometerStyle.border.bottom)/(5);
		
		float thermometerWidth = guiEmptyThermometerStyle.normal.background.width;
		float thermometerHeight = guiEmptyThermometerStyle.border.top + guiEmptyThermometerStyle.border.bottom + guiThermLevelOffset * MaxConflictLevel;
		
		//define the conflict group rect
		conflictLvlGrpRect = new Rect(30, actorInfoGrpRect.height - thermometerHeight - emoHeightOffset.y, 
		                              thermometerWidth, thermometerHeight);
		
		// Holds MaxConflictLevel + 1 tick rects, index 0 at the bottom border and index i i steps
		// up. It is only rebuilt here, so a changed maximum needs another SetPosition.
		guiThermLevelsRects = new List<Rect>();
		for(int i = 0; i < MaxConflictLevel+1; i++)
		{
			guiThermLevelsRects.Add(new Rect(0, thermometerHeight - guiEmptyThermometerStyle.border.bottom - guiThermLevelOffset * i, guiThermometerLevelTexture.width, guiThermometerLevelTexture.height));
		}

		//DEPENDING on the actorInfoGrpRect so there rect is calculated after
		roleAssignedBackgroundRect = new Rect(actorInfoGrpRect.x + (actorInfoGrpRect.width - guiAssignedRoleBackground.width)/2 + guiAssignedRoleBackgroundOffset.x, 
		                                      actorInfoGrpRect.y - guiAssignedRoleBackground.height + guiAssignedRoleBackgroundOffset.y, 
		                                      guiAssignedRoleBackground.width, 
		                                      guiAssignedRoleBackground.height);
						
		//in GUI groups position for futher drawings within the assigned role group
		roleAssignedPos = new Vector2(roleAssignedBackgroundRect.x + guiAssignedRoleOffset.x, roleAssignedBackgroundRect.y + guiAssignedRoleOffset.y);
	}

	private void UpdateDesiredRolesIcon()
	{
		guiDesiredRolesTexture = RoleContainer.GetSmallMultiRoleTexture(DesiredRoles);
	}

	private void OnGUI ()
	{
		if (showGui)
		{
			Color orgColor = GUI.color;
			
			Vector2 mousePos = Event.current.mousePosition;
			Vector2 mousePosInActorInfo = new Vector2(mousePos.x - actorInfoGrpRect.x, mousePos.y - actorInfoGrpRect.y);
			
			// Uses the tooltip from the previous frame, so an actor showing a tooltip gets the
			// lower depth and is drawn above its neighbours. The field is then cleared and set
			// again by whichever Draw call last finds the mouse.
			GUI.depth = _guiDepth + (tooltip != null ? 0 : 1);
			
			tooltip = null;
			
			//begin IagiGUI group

			if(FlippedOut)
			{
				GUI.color = flipOutColor;
			}


			// Drawn outside the info group, so it gets the screen mouse position. The calls inside
			// the group get mousePosInActorInfo.
			DrawAssignedRole(mousePos);

			GUI.BeginGroup(actorInfoGrpRect, actorSelected ? actorBackgroundActiveStyle.hover.background : actorBackgroundActiveStyle.normal.background);
			
				GUI.Label(nameRect, ActorName, nameStyle);
				DrawPersonality(mousePosInActorInfo);
				DrawRoles(mousePosInActorInfo);
				DrawExperiencePoints(mousePosInActorInfo);
				// The shield fill is drawn before the conflict fill, so the conflict fill paints
				// over it.
				DrawConflicResSkillPoints(mousePosInActorInfo);
				DrawConflictLevel(mousePosInActorInfo);
				if(showConflictOutline)
				{
					DrawConflictOutline();
				}
			//end IagiGUI group
			GUI.EndGroup();

			// GUI.color was only changed when FlippedOut, so it is only restored then.
			if(FlippedOut)
			{
				GUI.color = orgColor;
			}

		
			// Called after the group closes so the tooltip can leave the info box; it takes screen
			// coordinates.
			if (tooltip != null)
			{
				tooltip(mousePos);
			}

		}

		//draw backdrop to indicate whether the role can be assigned or not
		if(GameState == GAMELOOPTYPE.Assignment && AssignedRole == null && !FlippedOut)
		{
			// Drawn whether or not showGui is set.
			GUI.DrawTexture(roleAssignedBackgroundRect, guiAssignedRoleBackground);
		}
	}

	/// <summary>
	/// Checks if mouse pointer are on the Actor gui, like for dragging stuff
	/// </summary>
	/// <returns><c>true</c>, if if mouse on actor GU was checked, <c>false</c> otherwise.</returns>
	/// <param name="pos">Position.</param>
	public bool CheckIfMouseOnActorGUI(Vector2 pos)
	{
		return actorInfoClickableAreaRect.Contains(pos);
	}

	/// <summary>
	/// Draws the emotional state.
	/// </summary>
	private void DrawEmotionalState()
	{
		GUI.Label(_guiEmotionalStateRect, EmotionalState.ToString(), _emotionalStateStyle);
	}
	
	private void DrawRoles(Vector2 mousePos) 
	{
		GUI.DrawTexture(rolesGrpRect, guiDesiredRolesTexture);
		
		if(rolesGrpRect.Contains(mousePos))
		{
			tooltip = DrawRoleTooltip;
		}
	}

	/// <summary>
	/// Draws the outside assigned role gui
	/// </summary>
	/// <param name="mousePos">Mouse position.</param>
	private void DrawAssignedRole(Vector2 mousePos)
	{
		if(AssignedRole != null)
		{
			GUI.DrawTexture(roleAssignedBackgroundRect, guiAssignedRoleBackground);

			Rect roleAssignedRect = new Rect(AssignedRole.roleAssignedPos.x, AssignedRole.roleAssignedPos.y, AssignedRole.guiRep.width, AssignedRole.guiRep.height);

			GUI.DrawTexture(roleAssignedRect, AssignedRole.guiRep);
			
			if(roleAssignedRect.Contains(mousePos))
			{
				tooltip = DrawAssignedRoleTooltip;
			}
		}
	}

	/// <summary>
	/// Draws the conflict level.
	/// </summary>
	/// <param name="mousePos">Mouse position.</param>
	private void DrawConflictLevel(Vector2 mousePos)
	{
		// A flipping or flipped-out actor shows a full exploding thermometer and leaves out the
		// top tick.
		if(_willFlipOut || FlippedOut)
		{
			GUI.BeginGroup(conflictLvlGrpRect);
			
			GUI.Label(CreateConflictRect(MaxConflictLevel, MaxConflictLevel, guiFullThermometerExplodeStyle), string.Empty, guiFullThermometerExplodeStyle);
			
			for(int i = 0, n = guiThermLevelsRects.Count; i < n-1; ++i)
			{
				GUI.DrawTexture(guiThermLevelsRects[i], guiThermometerLevelTexture);
			}
			
			GUI.EndGroup();
			
			GUI.Label(conflictLvlGrpRect, string.Empty, guiEmptyThermometerExplodeStyle);
		
		}
		else
		{
			GUI.BeginGroup(conflictLvlGrpRect);
			
			GUI.Label(CreateConflictRect(ConflictLevel, MaxConflictLevel, guiFullThermometerStyle), string.Empty, 
				ConflictLevel > ConflictResSkillPoints ? guiFullThermometerStyle : guiFullThermometerBelowShieldStyle);
			
			// Ticks are drawn after the fill so they sit on top of it.
			for(int i = 0, n = guiThermLevelsRects.Count; i < n; ++i)
			{
				GUI.DrawTexture(guiThermLevelsRects[i], guiThermometerLevelTexture);
			}
			
			
			GUI.EndGroup();
			
			GUI.Label(conflictLvlGrpRect, string.Empty, guiEmptyThermometerStyle);
		}

		if(conflictLvlGrpRect.Contains(mousePos))
		{
			tooltip = DrawConflictLevelTooltip;
		}
	}
	
	/// <summary>
	/// Drawn inside the thermometer group, so the rects are relative to conflictLvlGrpRect.
	/// </summary>
	private void DrawConflictOutline()
	{
		GUI.BeginGroup(conflictLvlGrpRect);
		
		if(blinkingBoxes < 0)
		{
			//draw a blinking shadow-box around the lowest level
			Rect shownLevel = CreateConflictRect(blinkingLevel, MaxConflictLevel, guiLowerThermometerStyle);
			
			// blinkingLevel + blinkingBoxes is the new, lower level. Example: 4 lowered by 3 reads
			// tick 1, and the group clips the box to the span between the old and new tops.
			float topHeightDifference = Mathf.Abs(shownLevel.y - guiThermLevelsRects[blinkingLevel + blinkingBoxes].y);
			
			GUI.BeginGroup(new Rect(shownLevel.x, shownLevel.y, shownLevel.width, topHeightDifference));
			
			GUI.Label(new Rect(0, 0, shownLevel.width, shownLevel.height), string.Empty, guiLowerThermometerStyle);
			
			GUI.EndGroup();
			
		}
		else if(blinkingBoxes > 0)
		{
			//draw a blinking shadow-box around the logder level
			Rect shownLevel = CreateConflictRect(blinkingLevel + blinkingBoxes, MaxConflictLevel, guiRaiseThermometerStyle);
			
			// A rise clips the box to the border plus one level offset per added box, measured
			// from the new, higher top.
			float extraHeight = (guiRaiseThermometerStyle.border.top + blinkingBoxes * guiThermLevelOffset);
			
			GUI.BeginGroup(new Rect(shownLevel.x, shownLevel.y, shownLevel.width, extraHeight));
			
			GUI.Label(new Rect(0, 0, shownLevel.width, shownLevel.height), string.Empty, guiRaiseThermometerStyle);
			
			GUI.EndGroup();
		}

		GUI.EndGroup();
	}

	/// <summary>
	/// Create a rect of the given ConflictLevel
	/// </summary>
	/// <returns>The conflict rect.</returns>
	/// <param name="level">Level.</param>
	/// <param name="maxLevel">Max level.</param>
	/// <param name="conflictStyle">Conflict style.</param>
	private Rect CreateConflictRect(int level, int maxLevel, GUIStyle conflictStyle)
	{
		// At or above maxLevel the fill covers the whole group. Otherwise it reaches from the
		// bottom up to tick 'level', plus the style's top border above zero. The level must lie in
		// 0..MaxConflictLevel to index guiThermLevelsRects.
		float height = (level >= maxLevel) ? (conflictLvlGrpRect.height) : (conflictLvlGrpRect.height - guiThermLevelsRects[level].y + (level > 0 ? conflictStyle.border.top : 0) );
				
		return new Rect(0, (conflictLvlGrpRect.height - height), conflictStyle.normal.background.width, height);
	}
	
	
	private void DrawPersonality(Vector2 mousePos)
	{
		GUI.Label(personalityGrpRect, string.Empty, ActorsPersonality.guiPersonalityStyle);
		
		if(personalityGrpRect.Contains(mousePos))
		{
			tooltip = DrawPersonalityTooltip;
		}
	}
	
	private void DrawExperiencePoints(Vector2 mousePos)
	{
		GUI.Label(experienceRect, ExperiencePoints.ToString(), actingStyle);

		if(experienceRect.Contains(mousePos))
		{
			tooltip = DrawActingSkillTooltip;		
		}
	}
	
	private void DrawConflicResSkillPoints(Vector2 mousePos)
	{
		if(ConflictResSkillPoints > 0)
		{
			GUI.BeginGroup(conflictLvlGrpRect);
			
			GUI.Label(CreateConflictRect(ConflictResSkillPoints, MaxConflictLevel, guiFullThermometerShieldStyle), string.Empty, guiFullThermometerShieldStyle);			

			GUI.EndGroup();
		}
	}

	private void DrawAssignedRoleTooltip(Vector2 mousePos)
	{
		string tip = string.Empty; 
		
		//ASSUMING  that mouse pos should always be greater than assignedRole
		if(AssignedRole != null)
		{
			tip = Local.STR[TheatreStrings.GetRoleString(AssignedRole.roleType)];
		}
		else
		{
			return;
		}
			
		Rect toolRekt = CreateTooltipRect(mousePos.x, mousePos.y, tip, assignedRoleTooltipWidth);
		GUI.Label(toolRekt, tip, guiTooltipStyle);
	}
		
	private void DrawRoleTooltip(Vector2 mousePos)
	{
		string tip = string.Format(Local.STR[TheatreStrings.tooltipDesiredRole], ActorName, RoleContainer.EnumerateRoles(DesiredRoles));
				
		Rect toolRekt = CreateTooltipRect(mousePos.x, mousePos.y, tip, desiredRoleTooltipWidth);
		GUI.Label(toolRekt, tip, guiTooltipStyle);			
	}

	private void DrawActingSkillTooltip(Vector2 mousePos)
	{				
		string tip = string.Format(
			Local.STR[TheatreStrings.tooltipExperienceLevel],
			ActorName, 
			Local.STR[TheatreStrings.GetExperienceState(Mathf.Min(ExperiencePoints, _maxExperiencePoints), this.Gender)]);
		
		Rect toolRekt = CreateTooltipRect(mousePos.x, mousePos.y, tip, experienceTooltipWidth);
		GUI.Label(toolRekt, tip, guiTooltipStyle);			
	}

	private void DrawPersonalityTooltip(Vector2 mousePos)
	{				
		string tip = string.Format(
			Local.STR[TheatreStrings.GetPersonalityTooltip(ActorsPersonality.npcPers, this.Gender)],
			ActorName, 
			Local.STR[TheatreStrings.GetPersonalityString(ActorsPersonality.npcPers, this.Gender)]);

		
		Rect toolRekt = CreateTooltipRect(mousePos.x, mousePos.y, tip, personalityTooltipWidth);
		GUI.Label(toolRekt, tip, guiTooltipStyle);			
	}
	
	
	private void DrawConflictLevelTooltip(Vector2 mousePos)
	{
		string tip = string.Format(
					 		Local.STR[TheatreStrings.tooltipConflictLevel],
					 		ActorName, 
					 		Local.STR[TheatreStrings.GetEmotionalStateString(EmotionalState, this.Gender)]);
			
		Rect toolRekt = CreateTooltipRect(mousePos.x, mousePos.y, tip, conflictTooltipWidth);
		GUI.Label(toolRekt, tip, guiTooltipStyle);			
	}

	/// <summary>
	/// sets the position of the tool tip (position of actorinfoGrp + mousepos jas to be added as in other functions)
	/// and calculates its size
	/// </summary>
	/// <returns>The tooltip rect.</returns>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="tooltip">Tooltip.</param>
	private Rect CreateTooltipRect(float x, float y, string tooltip, float width)
	{
		// The tooltip goes right of and below the mouse unless it would cross the screen border
		// there. In that case it flips to the left or above. Example: x 900, offset 10, width 200,
		// border 20 on a 1024 screen flips to x 690.
		float toolX = (x + guiTooltipOffset.x + width + guiTooltipScreenBorder.x < Screen.width) ? x + guiTooltipOffset.x : x - guiTooltipOffset.x - width;
		float height = guiTooltipStyle.CalcHeight(new GUIContent(tooltip), width);
		float toolY = (y + guiTooltipOffset.y + height + guiTooltipScreenBorder.y < Screen.height) ? y + guiTooltipOffset.y : y - guiTooltipOffset.y - height;

		return new Rect(toolX, toolY, width, height);
	}

}
