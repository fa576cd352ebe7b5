using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Controls the behaviour of the mouse. Handles processing clicks and changing the cursor.
/// </summary>
public class MouseController : MonoBehaviour
{
	#region Collections and structs

	/// <summary>
	/// Snapshot of one press: the ray is cast at press time, and the time drives both double-click
	/// and hold detection.
	/// </summary>
	protected struct Click
	{
		public bool doubleClick;
		public Ray mouseRay;
		public DateTime time;

		public Click(bool doubleClick, Ray mouseRay, DateTime time) 
		{
			this.doubleClick = doubleClick;
			this.mouseRay = mouseRay;
			this.time = time;
		}
	}

	/// <summary>
	/// RaycastAll returns hits in no set order, so sorting nearest-first makes the closest matching
	/// collider win. Ties return 0, and Array.Sort is not stable, so equal-distance hits keep no
	/// fixed order.
	/// </summary>
	public class RaycastHitDistanceComparer : IComparer<RaycastHit>
	{
		public int Compare(RaycastHit x, RaycastHit y)
		{
			if (x.distance < y.distance) return -1;
			if (x.distance > y.distance) return 1;
			else return 0;
		}
	}
	#endregion

	#region Variables

	#region Protected Fields

	#region Internal State 

	/// <summary>
	/// Starts with DateTime.MinValue as its time, so the very first press is never a double-click.
	/// </summary>
	protected Click lastClick;

	// Indicates whether a mouse-down can count as a click (click, mousehold or double click).
	//  This bool makes sure that dragging from GUIs into the scene is not counted as a click.
	protected bool validMouseDown;

	/// <summary>
	/// Set by input or the delayed timer and consumed once in DoUpdate, so repeated OnGUI passes
	/// still yield one ProcessClick per frame.
	/// </summary>
	protected bool callProcessClick;

	#endregion

	#endregion // Protected Fields

	#region Public Parameters

	#region Cursors

	/// <summary> The default cursor </summary>
	public MouseCursor normalCursor;

	/// <summary> The default cursor when hovering over interactable or talkable objects </summary>
	public MouseCursor talkCursor;

	/// <summary> The default cursor when hovering over walkable spaces </summary>
	public MouseCursor walkCursor;

	/// <summary> The default cursor when hovering over interactable objects without valid interactions </summary>
	public MouseCursor unavailableCursor;

	/// <summary> The default cursor when the scene is loading </summary>
	public MouseCursor loadingCursor;

	/// <summary> The active cursor </summary>
	public CursorInfo cursor;

	#endregion

	/// <summary> If true, the parent class will process normal agent-movement behaviour when clicking on walkable spaces </summary>
	public bool useDefaultAgentBehaviour = true;

	protected InputMode inputMode = InputMode.CAN_MOVE;
	protected bool treatMouseHoldAsClick = true;
	protected readonly TimeSpan doubleClickSpeed = new TimeSpan(0, 0, 0, 0, 250);
	protected readonly TimeSpan holdClickDuration = new TimeSpan(0, 0, 0, 0, 50);

	protected bool _showCursor = true;

	#endregion Public Parameters

	#endregion // Variables

	#region Public Properties

	#region Getters and Setters

	public bool canMove
	{
		// CAN_MOVE is one bit flag; the setter sets or clears only that bit and keeps any other
		// InputMode flags.
		get { return (inputMode & InputMode.CAN_MOVE) == InputMode.CAN_MOVE; }
		set { inputMode = value ? inputMode | InputMode.CAN_MOVE : inputMode & ~InputMode.CAN_MOVE;  }
	}

	public bool showCursor
	{
		get {return _showCursor;}
		set {_showCursor = value;}
	}

	#endregion

    #region Singleton

	private static MouseController instance = null;
	public static MouseController get
	{
		get
		{
			if (instance == null)
			{
				// Can still return null (after logging). If the getter runs before Awake, Init
				// runs here and again in Awake, so overrides must tolerate a repeat call.
				instance = FindObjectOfType(typeof(MouseController)) as MouseController;
				if (instance == null) {
					Debug.LogError(string.Format("No input controller found in scene {0}", Application.loadedLevelName));
				}
				else instance.Init();
			}
			return instance;
		}
	}

	public static bool exist
	{
		get { return (instance != null); }
	}

	void Awake()
	{
		if (instance != null && instance != this) 
		{
			Destroy(this.gameObject);
			// Awake runs before OnEnable, so disabling here keeps the duplicate from subscribing
			// ProcessInput before Destroy takes effect.
			this.enabled = false; // MUST disable, else the instance check will fail
		}
		else 
		{
			instance = this;  
			instance.Init();
		}
	}

	#endregion

	#endregion // Public Properties

	#region Event Functions
	
	protected virtual void Init()
	{
		this.showCursor = true;
	}

	void OnEnable()
	{
		// Requires a GUIController in the scene; OnDisable checks exist first so teardown never
		// has to look one up.
		GUIController.get.processInput += ProcessInput;
	}

	void OnDisable()
	{
		if (GUIController.exist)
			GUIController.get.processInput -= ProcessInput;
	}

	#endregion // Event Functions

	#region Public Methods
	
	public void DoUpdate()
	{
		// Returning early also skips click processing, so a pending callProcessClick stays set and
		// fires once the variable is cleared.
		if (InfoController.get.IsVariableSet("DisableMovement"))
		{
			Screen.showCursor = false;
			return;
		}
		else
		{
			if (Options.softwareCursor && 
				!Application.isEditor && 
				!(DebugMenu.exist && DebugMenu.get.isOpen))
			{
				Screen.showCursor = false;
			}
			else
			{
				Screen.showCursor = true;
			}
		}
		
		if (Options.softwareCursor && Application.platform != RuntimePlatform.IPhonePlayer)
			UpdateMouseCursor();
		
		// process click once per frame
		// this should solve problems with code that processes input in OnGUI(), which is called multiple times per frame.
		if (callProcessClick)
		{
			ProcessClick();
			callProcessClick = false;
		}
	}

	#region Input Management

	public void ProcessInput()
	{
		if (Event.current != null && Event.current.type != EventType.Used)
		{
			if (Input.GetMouseButtonDown(0))
			{
				// Two presses under 250 ms apart make a double-click, e.g. presses at 0 ms and 200
				// ms. A double-click is processed this frame; a single press waits 0.15 s. A
				// second press 150–250 ms after the first counts as a double-click even though the
				// first press was already processed.
				bool doubleClick = (DateTime.Now - lastClick.time) < doubleClickSpeed;
				
				lastClick = new Click(doubleClick, CameraController.main.ScreenPointToRay(Input.mousePosition), DateTime.Now);
				validMouseDown = true;
				if (doubleClick)
				{
					CancelInvoke("TriggerProcessClick");
					
					callProcessClick = true;
				}
				else
				{
					CancelInvoke("TriggerProcessClick");
					Invoke("TriggerProcessClick", 0.15f);
				}
			}
			
			// While held, a new ray is cast once more than 50 ms has passed since lastClick.
			// Because lastClick.time is renewed each time, clicks repeat about every 50 ms and
			// keep the original doubleClick flag.
			if (Input.GetMouseButton(0) &&
				validMouseDown &&
				treatMouseHoldAsClick &&
				DateTime.Now - lastClick.time > holdClickDuration)
			{
				lastClick = new Click(lastClick.doubleClick, CameraController.main.ScreenPointToRay(Input.mousePosition), DateTime.Now);

				// cancel potential timer
				CancelInvoke("TriggerProcessClick");
				
				callProcessClick = true;
			}
			
			if (Input.GetMouseButtonUp(0))
				validMouseDown = false;

			if (Input.GetMouseButtonDown(1))
				InventoryController.get.selectedItem = null;
		}
	}

	protected void TriggerProcessClick()
	{
		callProcessClick = true;
	}

	protected void ProcessClick()
	{
		// only process click if player can currently move and there isn't a cutscene
		if (canMove
		&& !CameraController.get.cutscene 
		&& !CameraController.get.drawFade
		&& !GUIController.get.waitingForUser)
		{
			int layerMask = 25604; // layers 2 (IgnoreRaycast), 10, 13 and 14 selected
			
			RaycastHit[] hitArray = Physics.RaycastAll(lastClick.mouseRay, Mathf.Infinity, ~layerMask);
			Array.Sort(hitArray, new RaycastHitDistanceComparer());
			
			bool processedClick = false;
			foreach (RaycastHit hit in hitArray)
			{
				GameObject go = hit.collider.gameObject;
				// A BlockCursor hit swallows the click, so nothing behind it is processed and
				// ProcessMiss is skipped.
				if (go.tag == "BlockCursor")
				{
					processedClick = true;
				}
				else if (InventoryController.get.selectedItem != null)
				{
					IItem item = go.GetComponent(typeof(IItem)) as IItem;
					if (item != null)
					{
						if (InventoryController.get.selectedItem.CanInteractWith(item))
						{
							InventoryController.get.selectedItem.UseWith(item);
							InventoryController.get.selectedItem = null;
							processedClick = true;
						}
					}
				}
				else if (go.layer == 11)
				{
					IClickable click = go.GetComponent(typeof(IClickable)) as IClickable;
					if (click != null)
					{
						if (click.enabled)
						{
							// A false return lets farther hits be tried.
							processedClick = click.Click();
						}
					}
				}
				else if (useDefaultAgentBehaviour && go.layer == 9 && canMove) // = walking layer
				{
					// don't process click to let the code in PlayerController process proper agent movement
				}
				else if (!processedClick)
				{
					// process hit is essentially a choice tree for the various clickables
					processedClick = ProcessHit(hit, lastClick);
				}
				
				if (processedClick) 
					break;
			}
			
			if (!processedClick && InventoryController.get.selectedItem == null)
			{
				ProcessMiss(lastClick);
			}
		}
	}

	protected virtual bool ProcessHit(RaycastHit hit, Click click)
	{
		return false;
	}

	protected virtual void ProcessMiss(Click click)
	{
	}
	#endregion // Input Management

	#region Cursor and GUI Drawing

	void OnGUI()
	{
		// Lower depth draws on top, so the cursor covers other OnGUI output.
		GUI.depth = -100;
		
		if (Options.softwareCursor)
			DrawCursor(cursor);
	}

	protected void UpdateMouseCursor()
	{
		Ray ray = CameraController.main.ScreenPointToRay(Input.mousePosition);
		// Reset each frame; a null cursor in a cutscene makes DrawCursor draw nothing.
		cursor = normalCursor.info;

		// disable cursor completely when enabling cutscenes
		// A timeScale == 0 exception is allowed so that the software cursor can draw main menus or a pause screen
		if (CameraController.get.cutscene && Time.timeScale != 0)
		{
			cursor = null;
		}
		else if (!GUIController.get.waitingForUser)
		{
			bool hitClickableThisFrame = false;
			// A tooltip tagged "<normal>" forces the normal cursor and skips the raycast.
			if (GUIController.get.lastTooltip.Contains("<normal>"))
			{
				cursor = normalCursor.info;
				hitClickableThisFrame = true;
			}
			else
			{
				int layerMask = 25604; // layers 2 (IgnoreRaycast), 10, 13 and 14 selected
				
				RaycastHit[] hitArray = Physics.RaycastAll(ray, Mathf.Infinity, ~layerMask);
				Array.Sort(hitArray, new RaycastHitDistanceComparer());
				
				foreach (RaycastHit hit in hitArray)
				{
					GameObject go = hit.collider.gameObject;
					if (go.tag == "BlockCursor")
					{
						hitClickableThisFrame = true;
					}
					else if (go.layer == 11)
					{
						// same checks as in ProcessClick
						IClickable click = go.GetComponent(typeof(IClickable)) as IClickable;
						if (click != null)
						{
							// A clickable without a cursor does not stop the loop.
							if (click.enabled && click.cursor != null)
							{
								cursor = click.cursor.info;
								hitClickableThisFrame = true;
							}
						}
					}
					else if (useDefaultAgentBehaviour && go.layer == 9) // = walking layer
					{
						// don't process cursor to let the code in PlayerController process proper agent movement
					}
					else if (!hitClickableThisFrame)
					{
						hitClickableThisFrame = ProcessCursorHit(hit);
					}
					
					if (hitClickableThisFrame) 
						break;
				}
			}
			
			if (!hitClickableThisFrame)
				ProcessCursorMiss(ray);
		}
	}

	protected virtual bool ProcessCursorHit(RaycastHit hit)
	{
		return false;
	}

	protected virtual void ProcessCursorMiss(Ray ray)
	{
	}

	protected virtual void DrawCursor(CursorInfo cursorInfo)
	{
		if (cursorInfo != null && cursorInfo.icon != null)
		{
			if (showCursor)
			{
				// GUI y runs top-down while mouse y runs bottom-up, and the offset is the hotspot.
				// Example: height 768, mouse y 100, offset y 8 gives a top of 660.
				Rect cursorRect = new Rect(Input.mousePosition.x - cursorInfo.offset.x,
				                           Screen.height - Input.mousePosition.y - cursorInfo.offset.y,
				                           cursorInfo.icon.width, 
				                           cursorInfo.icon.height);
				
				GUI.DrawTexture(cursorRect, cursorInfo.icon);
			}
		}
		else if (cursorInfo != null)
		{
			// Info without an icon falls back to the hardware cursor.
			Screen.showCursor = true;
		}
	}
	#endregion //Cursor and GUI Drawing

	#endregion // Public Methods
}

public class MouseController_Cursor
{
}
