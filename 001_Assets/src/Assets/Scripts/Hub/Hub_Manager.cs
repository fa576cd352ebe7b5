/*
 * Runs the hub scene: mouse clicks are raycast into the world to open doors, fly the main camera
 * to a clicked poster, or open a code prompt for a badge a teacher can unlock. Camera flights run
 * in a coroutine that sets isCameraMoving, which blocks new clicks and the back button until the
 * flight ends and its end pose is recorded. ChangeCameraState switches the hub GUI block and the
 * badge colliders together with the state. While in badgePosition, each frame's hover raycast
 * feeds the tooltip drawn by DrawHubManagerGUI. Opening the badge prompt hides the hub GUI, and
 * closing the prompt shows the hub GUI again.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Camera targets a poster can send the hub to; InteractiveObject.objectState picks one.
/// </summary>
public enum HubCameraState
{
	initialPosition,
	badgePosition,
	socialNetworkPosition}

;

public class Hub_Manager : MonoBehaviour
{
	/// <summary>
	/// Text the badge prompt must match exactly, case included, for CheckBadgePass to unlock
	/// anything.
	/// </summary>
	private const string unlockBadgeCode = "teacherBadge";
	
	/// <summary>
	/// Non-null only while the block is shown; the Show and Hide methods test it so a block is
	/// never opened or closed twice.
	/// </summary>
	public GUIController.GUIBlock hubManagerBlock;
	public GUIController.GUIBlock badgeBlock;
	
	public Vector2 badgeHoverDimensions;
	public GUIStyle badgeHoverStyle;
	public GUIStyle badgeTextStyle;
	public GUIStyle textfieldStyle;
	public GUIStyle buttonStyle;
	public GUIStyle labelStyle;
	
	/// <summary>
	/// Set by ShowBadgeGUI from the clicked badge; CheckBadgePass unlocks this one.
	/// </summary>
	private playerAchivement achivementToUnlock;
	private string unlockBadgeTextfield;
	
	public int buttonWidth;
	public int buttonHeight;
	public int topOffset;
	public int buttonWidthOffset;
	public bool activateGUI;

	public GameObject badges;
	public Collider badgesBoardCollider;

	protected HubCameraState hubCameraState;

	private Vector3 initialCameraPosition = new Vector3 ();
	private Vector3 initialCameraRotation = new Vector3 ();
	/// <summary>
	/// Start pose of the current flight; every lerp frame interpolates from it, and it is only
	/// updated when a flight finishes.
	/// </summary>
	private Vector3 cameraPosOnMovementBegin = new Vector3 ();
	private Vector3 cameraRotOnMovementBegin = new Vector3 ();
	private float distanceFromPosterToCam = 5;
	/// <summary>
	/// True while MoveCameraCoroutine runs; clicks, the back button and badge hover are ignored
	/// meanwhile.
	/// </summary>
	private bool isCameraMoving = false;
	
	RaycastHit rayHit = new RaycastHit ();
	
	private Badge hoverBadge;



	public void ShowHubManagerGUI ()
	{
		if (hubManagerBlock == null)
		{
			hubManagerBlock = GUIController.get.ShowBlock (DrawHubManagerGUI, false);
			hubManagerBlock.depth = 10;
		}
	}
	
	public void HideHubManagerGUI ()
	{
		if (hubManagerBlock != null)
		{
			GUIController.get.CloseBlock (hubManagerBlock);
			hubManagerBlock = null;
		}
	}
	
	public void ShowBadgeGUI (playerAchivement achivement)
	{
		if (badgeBlock == null)
		{
			badgeBlock = GUIController.get.ShowBlock (DrawBadgeSignInGUI, true);
			unlockBadgeTextfield = string.Empty;
			badgeBlock.depth = 10;
			
			achivementToUnlock = achivement;
			
			// The hub GUI stays hidden while the prompt is open; HideBadgeGUI shows it again.
			HideHubManagerGUI ();
		}
	}
	
	public void HideBadgeGUI ()
	{
		if (badgeBlock != null)
		{
			GUIController.get.CloseBlock (badgeBlock);
			badgeBlock = null;
			
			ShowHubManagerGUI ();
		}
	}
	
	private void DrawBackButtonHub ()
	{
		if (GUI.Button (new Rect ((Screen.width - 100) / 2, 0, 100, 40), Local.STR["back"], buttonStyle))
		{
			// Flies back to the pose recorded in Start; the state changes at once, not when the
			// flight ends.
			StartCoroutine(MoveCameraCoroutine(initialCameraPosition,initialCameraRotation));
			ChangeCameraState (HubCameraState.initialPosition);
		}
		
	}
	protected void DrawHubManagerGUI (GUIController.GUIBlock block)
	{
		if(isCameraMoving == false)
		{
			DrawBackButtonHub ();
		}
		if (hoverBadge != null)
		{
			// Input.mousePosition has its origin at the bottom left and GUI at the top left, so y
			// is flipped: on a 600 pixel screen a mouse y of 100 becomes 500, less half the top
			// border, while x centres the box on the cursor.
			GUILayout.BeginArea (new Rect (Input.mousePosition.x - (badgeHoverDimensions.x / 2f), Screen.height - Input.mousePosition.y - badgeHoverStyle.border.top / 2, badgeHoverDimensions.x, badgeHoverDimensions.y), badgeHoverStyle);
			GUILayout.BeginHorizontal (GUILayout.Width (badgeHoverDimensions.x));
			GUILayout.BeginVertical (GUILayout.Height (badgeHoverDimensions.y - (badgeHoverStyle.border.top * 0.75f + badgeHoverStyle.border.bottom)));
			GUILayout.Space (badgeHoverStyle.border.top * 0.75f);
			
			GUILayout.Label (hoverBadge.getBadgeTitle + " - " + hoverBadge.getLockedStatus, badgeTextStyle);
			GUILayout.Space (10);
			GUILayout.Label (hoverBadge.getBadgeDescription, badgeTextStyle);
			
			GUILayout.EndVertical ();
			GUILayout.EndHorizontal ();
			GUILayout.EndArea ();
		}
	}
	
	protected void DrawBadgeSignInGUI (GUIController.GUIBlock block)
	{
		GUILayout.BeginArea (new Rect (0, 0, Screen.width, Screen.height));
		GUILayout.FlexibleSpace ();
		GUILayout.BeginHorizontal ();
		GUILayout.FlexibleSpace ();
		
		GUILayout.BeginVertical ();
		GUILayout.Label (Local.STR["enterCodeToUnlockBadge"], labelStyle);
		GUILayout.Space (30);
		// Masks input with '*' and caps it at 16 characters.
		unlockBadgeTextfield = GUILayout.PasswordField (unlockBadgeTextfield, '*', 16, textfieldStyle);
		GUILayout.Space (20);
		GUILayout.BeginHorizontal ();
		if (GUILayout.Button (Local.STR["back"], buttonStyle))
		{
			HideBadgeGUI ();
		}
		
		if (GUILayout.Button (Local.STR["accept"], buttonStyle))
		{
			CheckBadgePass ();
		}
		GUILayout.EndHorizontal ();
		
		GUILayout.EndVertical ();
		
		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();
		GUILayout.FlexibleSpace ();
		GUILayout.EndArea ();

	}
	
	private void CheckBadgePass ()
	{		
		if (unlockBadgeTextfield == unlockBadgeCode)
		{
			// A correct code does nothing if no player is logged in or the badge is already
			// unlocked, and no message is shown in that case.
			if (PlayerHandler.get.isPlayerLoggedIn && !PlayerHandler.get.HasAchivementBeenUnlocked (achivementToUnlock))
			{
				PlayerHandler.get.UnlockAchivement (achivementToUnlock);
				GameGUI.get.ShowUnlockedBadgeMessage (achivementToUnlock);
			}
		}
		else
		{
			GUIController.get.ShowFadingNotification (Local.STR["unlockBadgeWrongPassword"], new Rect ((Screen.width - 500) / 2, 50, 500, 100));
		}
		// Cleared on both outcomes so the next attempt starts empty; the prompt stays open after a
		// success.
		unlockBadgeTextfield = string.Empty;
	}
	
	private void Start ()
	{
		hubCameraState = HubCameraState.initialPosition;
		initialCameraPosition = Camera.main.transform.position;
		initialCameraRotation = Camera.main.transform.eulerAngles;
		
		cameraPosOnMovementBegin = initialCameraPosition;
		cameraRotOnMovementBegin = initialCameraRotation;
		
		// Begins with the badges unclickable and the board clickable.
		SetBadgesCollider (false);
		Resources.UnloadUnusedAssets ();
		// Badge display setup is left to PlayerHandler coroutines, started by name and chosen by
		// login state.
		if (PlayerHandler.get.isPlayerLoggedIn)
		{

			PlayerHandler.get.StartCoroutine ("SetBadgesAfterLevelLoad");
		}
		else
		{
			PlayerHandler.get.StartCoroutine ("ResetBadgesOnNoPlayer");
		}
		
		VillageGameDoor gameDoor = new VillageGameDoor ();
		gameDoor.ClickedDoor ();
	}
	
	private void Update ()
	{		
		if (isCameraMoving == false)
		{
			if (Input.GetMouseButtonDown (0))
			{
				ClickedMouseBtn ();
			}
		}
		
		// Hover also runs while the camera moves, so the tooltip is cleared during flights.
		if (hubCameraState == HubCameraState.badgePosition)
		{
			BadgeMouseHover ();
		}
	}
	
	private void ClickedMouseBtn ()
	{
		Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		if (Physics.Raycast (ray, out rayHit, Mathf.Infinity))
		{
			// Checks run in order: a door wins unless the mouse is over the network manager's
			// rect, then a poster, then a badge, the last only in badgePosition.
			if (rayHit.collider.GetComponent<Door> () != null && !NetworkManager.get.isMouseOverRect)
			{
				rayHit.collider.GetComponent<Door> ().ClickedDoor ();
			}
			else if (rayHit.transform.GetComponent<InteractiveObject> () != null)
			{
				ClickedPoster (rayHit.transform);
				ChangeCameraState (rayHit.transform.GetComponent<InteractiveObject> ().objectState);
			}
			else if (hubCameraState == HubCameraState.badgePosition && rayHit.transform.GetComponent<Badge> () != null)
			{
				Badge tempBadge = rayHit.transform.GetComponent<Badge> ();
				
				// Only badges marked unlockedByTeacher and still locked open the code prompt.
				if (tempBadge.unlockedByTeacher && !tempBadge.unlocked)
				{
					ShowBadgeGUI (rayHit.transform.GetComponent<Badge> ().achivementType);
				}		
			}
			
		}
	}
	
	private void BadgeMouseHover ()
	{
		Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		if (Physics.Raycast (ray, out rayHit, Mathf.Infinity))
		{
			if (isCameraMoving == false)
			{
				if (rayHit.collider.GetComponent<Badge> () != null)
				{
					if (rayHit.collider.GetComponent<Badge> () != hoverBadge || hoverBadge == null)
					{
						hoverBadge = rayHit.collider.GetComponent<Badge> ();
					}
				}
				else
				{
					hoverBadge = null;
				}
			}
			else
			{
				hoverBadge = null;
			}
		}
		else
		{
			hoverBadge = null;
		}
	}
	
	protected void ChangeCameraState (HubCameraState camstate)
	{
		switch (camstate)
		{
		case HubCameraState.badgePosition:
			ShowHubManagerGUI ();
				SetBadgesCollider (true);
				break;
			case HubCameraState.initialPosition:
				HideHubManagerGUI ();
				SetBadgesCollider (false);
				break;
			case HubCameraState.socialNetworkPosition:
				Debug.LogWarning ("social network not yet implemented");
				break;
		}
		// Stored after the switch, so repeating the current state still reruns its GUI and
		// collider changes.
		hubCameraState = camstate;
	}
	
	//it is needed to turn them off so the mouse can only touch the badge board collider
	protected void SetBadgesCollider (bool state)
	{
		foreach (Collider _col in badges.GetComponentsInChildren<Collider>())
		{
			_col.enabled = state;
		}
		// The board collider is always set to the opposite of the badge colliders.
		badgesBoardCollider.enabled = !state;
	}
	
	
	IEnumerator MoveCameraCoroutine (Vector3 pos, Vector3 rotation)
	{
		float cameraMoveTimer = 0f;
		isCameraMoving = true;


		while (cameraMoveTimer < 1)
		{
			// Adding half of deltaTime each frame makes a flight last about two seconds, and the
			// clamp stops the timer at exactly 1 so the last frame lands on the target.
			cameraMoveTimer += Time.deltaTime * 0.5f;
			cameraMoveTimer = Mathf.Clamp (cameraMoveTimer, 0f, 1f);
			MoveCamera (pos, rotation, cameraMoveTimer);
			
			yield return null;
		}
		isCameraMoving = false;
		
		// Records where the flight ended so the next flight and ClickedPoster's check start from
		// it.
		cameraPosOnMovementBegin = Camera.main.transform.position;
		cameraRotOnMovementBegin = Camera.main.transform.eulerAngles;
	}
	
	private void ClickedPoster (Transform posterObj)
	{
		Vector3 newCameraPosition = new Vector3 ();
		// The camera sits distanceFromPosterToCam units along the poster's up axis, e.g. a poster
		// at the origin with up (0,1,0) puts it at (0,5,0).
		newCameraPosition = posterObj.position + posterObj.up * distanceFromPosterToCam;
		
		
		if (newCameraPosition != cameraPosOnMovementBegin) //avoids from doing the same action twice
			StartCoroutine (MoveCameraCoroutine (newCameraPosition, posterObj.eulerAngles));
		else
			Debug.Log ("not moving cuz camera is at new position");
	}
	
	private void MoveCamera (Vector3 newCamPos, Vector3 newCamRot, float time)
	{
		// The lerp is linear from the flight's fixed start, so at time 0.5 the camera is halfway.
		Camera.main.transform.position = GetLerpPosition (cameraPosOnMovementBegin, newCamPos, time);
		Camera.main.transform.eulerAngles = GetLerpAngle (cameraRotOnMovementBegin, newCamRot, time);
	}
	
	private Vector3 GetLerpPosition (Vector3 objVal, Vector3 endPosVal, float time)
	{
		return new Vector3 (
			x: Mathf.Lerp (objVal.x, endPosVal.x, time),
			y: Mathf.Lerp (objVal.y, endPosVal.y, time),
			z: Mathf.Lerp (objVal.z, endPosVal.z, time));
	}
	
	/// <summary>
	/// Only yaw is interpolated, with LerpAngle taking the short way round (350 to 10 passes
	/// through 0); pitch and roll keep their start values.
	/// </summary>
	private Vector3 GetLerpAngle (Vector3 objVal, Vector3 endAngleVal, float time)
	{
		return new Vector3 (
			x: objVal.x,
			y: Mathf.LerpAngle (objVal.y, endAngleVal.y, time),
			z: objVal.z);
	}
	
	private void OnGUI ()
	{
		// Drawn in the top left corner, apart from the GUIController blocks.
		if(GUI.Button(new Rect(0,0,150,30),Local.STR["backToTitleScreen"]))
		{
			// The network manager GUI is closed first if its block is open.
			if (NetworkManager.get.networkManagerGuiBlock != null)
			{
				NetworkManager.get.HideNetworkManagerGui ();
			}

			Application.LoadLevel ("TitleScreen");
		}
	}
	
	

}
