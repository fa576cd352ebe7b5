/*
 * Turns mouse input into actor targets each frame while interaction is allowed. It tries a physics
 * raycast against objects tagged actorTag first, then falls back to TGM.GetActorGUIOnMouse. In the
 * playerAction state, a left click hands that actor to the action currently chosen in TGM. In
 * roleAssignment with a role held, or in playerAction, the spotlight follows the hovered actor.
 * playerGS is set from outside, and DropRole gives a raycast-only lookup for dropping roles.
 */
using UnityEngine;

/// <summary>
/// The Player is the user interface interactor that provides means to play the game
/// it is responsible for playing the theatre game.
/// </summary>
public class TheatrePlayer : MonoBehaviour
{
    public string actorTag;
    public THEATREGAMESTATE playerGS { get; set; }
    public bool useNewRoleAssignment = false;
    public TheatreGameManager TGM;

    private bool _canPlayerInteract = true;
    private Actor _selectedActor;
    public Actor selectedActor
    {
        get { return _selectedActor;}
        set { _selectedActor = value; }
    }
    public bool canPlayerInteract
    {
        get
        {
            return _canPlayerInteract;
        }
        set
        {
            _canPlayerInteract = value;
        }
    }
    private RoleContainer _selectedRGE = null;
    public RoleContainer selectedRGE
    {
        get { return _selectedRGE; }
        set { _selectedRGE = value; }
    }
    private Actor _hoverActor;
    public bool spotlightForPlayerAction { get; set; }

    /// <summary>
    /// When interaction is off, only the hover memory is cleared, so the spotlight is aimed again
    /// as soon as input resumes.
    /// </summary>
    void Update()
    {
        if (canPlayerInteract)
        {
            MouseControl();
            UpdateSpotLight();
        }
        else if (_hoverActor != null)
        {
            _hoverActor = null;
        }
    }

    void MouseControl()
    {
        // User mouse input
        if (playerGS == THEATREGAMESTATE.playerAction && Input.GetMouseButtonDown(0))
        {
            PlayerAction pAction = TGM.GetPlayerSelectedAction();
            // A click with no action chosen does nothing.
            if (pAction != null)
            { 
                Actor affectedActor = null;
                Ray ray = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, Mathf.Infinity) && hit.transform.tag == actorTag)
                {
                    affectedActor = hit.transform.GetComponent<Actor>();
                }
                else
                {
                    affectedActor = TGM.GetActorGUIOnMouse();
                }
                if (affectedActor != null)
                {
                    pAction.SelectTargets(affectedActor);
                }
            }
        }
    }

    public void UpdateSpotLight()
    {
        if ((playerGS == THEATREGAMESTATE.roleAssignment && selectedRGE != null) || playerGS == THEATREGAMESTATE.playerAction)
        {
            Ray ray = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
            RaycastHit hit;
            Actor _targeted = null ;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity) && hit.transform.tag == actorTag)
            {
                _targeted = hit.transform.GetComponent<Actor>();
            }
            else
            {
                _targeted = TGM.GetActorGUIOnMouse();
            }
            if(playerGS == THEATREGAMESTATE.playerAction && _targeted != null)
            {
                PlayerAction selectedPlayerAction = TGM.GetPlayerSelectedAction();
                // In playerAction, hovering is limited to actors the chosen action accepts, so the
                // light only marks valid targets.
                if(selectedPlayerAction == null || !selectedPlayerAction.IsTargetHoverEnabled(_targeted))
                {
                    _targeted = null;
                }
            }
            // With nothing valid under the mouse, the light is switched off and hover is
            // forgotten.
            if (_targeted == null)
            {
                TGM.TurnSpotLightOff();
                _hoverActor = null;
            }
            else if(_targeted != null && !_targeted.FlippedOut)
            {
                // The light is only moved when the hovered actor changes, compared by ActorName.
                // Moving from A to B calls ChangeSpotLightLookAt once, and staying on B calls
                // nothing more.
                if (_hoverActor == null || _hoverActor.ActorName != _targeted.ActorName)
                {
                    _hoverActor = _targeted;
                    TGM.ChangeSpotLightLookAt(_hoverActor);
                }
            }
        }
    }

    /// <summary>
    /// Unlike hover and click, there is no GUI fallback here. It returns null unless the ray hits
    /// an object tagged actorTag.
    /// </summary>
    public Actor DropRole()
    {
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity))
        {
            if (hit.transform.tag == actorTag)
            {
                return hit.transform.gameObject.GetComponent<Actor>();
            }
        }
        return null;
    }
}
