/*
 * Tracks a capped resource count, an owner and a protector, and which player is using this
 * dropoff, and lets another player take it over when neither of those two is near. CheckForTheft
 * sets the interacting player, that setter opens interaction, and opening or closing interaction
 * passes the current player to the required VillageInventory. Update ends interaction when that
 * player walks out of range or presses Escape.
 */
using UnityEngine;

[RequireComponent(typeof(VillageInventory))]
public class Dropoff : MonoBehaviour
{
    private int _resources;
    public int resourceLimit;

    private bool _interactDropOff;

    public int safeDistance;
    public int guiOffset;
    public int maxDistToDropOff;

    public Player _owner;
    private Player _protector;
    private Player _playerInteracting;

    private VillageInventory dropOffInventory;

    // Use this for initialization
    private void Start()
    {
        // Must run before interactDropOff is set, because its setter writes to this inventory.
        dropOffInventory = GetComponent<VillageInventory>();
        // Points the NetworkView at this component so that its state goes through
        // OnSerializeNetworkView.
        GetComponent<NetworkView>().observed = this;
    }

    // Update is called once per frame
    private void Update()
    {
        if (interactDropOff)
        {
            // Squared distance against maxDistToDropOff, so the field holds a squared range.
            if ((transform.position - playerInteracting.transform.position).sqrMagnitude > maxDistToDropOff || Input.GetKeyDown(KeyCode.Escape))
            {
                interactDropOff = false;
            }
        }
    }

    private void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        if (stream.isWriting)
        {
        }
        else
        {
        }
    }

    public void CheckForTheft(Player player)
    {
        if (owner != null)
        {
            // The owner or the protector being within safeDistance blocks the takeover.
            if (Vector3.Distance(transform.position, _owner.transform.position) < safeDistance
                || Vector3.Distance(transform.position, _protector.transform.position) < safeDistance)
            {
                Debug.Log("owner too close by, you cannot steal");
            }
            else
            {
                // Goes through the setter, which opens interaction and hands the player to the
                // inventory.
                playerInteracting = player;
                Debug.Log("what was mine is yours");
            }
        }
        else
        {
            Debug.Log("No one owns this dropoff");
        }
    }


    private void OnGUI()
    {
    }

    #region getset

    public int resources
    {
        get { return _resources; }
        // Capped only from above: with a limit of 50, setting 70 stores 50, while a negative value
        // is stored unchanged.
        set { _resources = Mathf.Min(value, resourceLimit); }
    }

    public Player playerInteracting
    {
        get { return _playerInteracting; }
        set { _playerInteracting = value; interactDropOff = true; }
    }

    public Player owner
    {
        get { return _owner; }
        set { _owner = value; }
    }

    public Player protector
    {
        get { return _protector; }
        set { _protector = value; }
    }

    public bool interactDropOff
    {
        get { return _interactDropOff; }
        set { _interactDropOff = value;
        // Runs on both open and close, so closing also passes the current player to the inventory.
        dropOffInventory.playerInteracting = playerInteracting; }
    }
    #endregion
}
