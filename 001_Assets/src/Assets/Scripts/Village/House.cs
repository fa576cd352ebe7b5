/*
 * Swaps a village house between its normal and ruined look. The role picked from _houseID chooses
 * which textures are used. DestroyHouse and RepairHouse switch both the mesh and the texture and
 * keep isHouseDestroyed in step, and DestroyHouse also plays a sound. Awake marks the house
 * intact, caches the ProduceObject found on it or its children, and applies the normal texture, so
 * the texture fields must be set before the object wakes.
 */
using UnityEngine;
using System;

public class House : MonoBehaviour
{
    /// <summary>
    /// Matched by HouseManager lookups and also cast to a RoleEnum value to choose the textures.
    /// </summary>
    public int _houseID;

    public GameObject houseModelGameObject;
    public GameObject resourceHolder;
    public Collider produceCollider;
    public Texture blacksmithHouseTex;
    public Texture carpenterHouseTex;
    public Texture innkeeperHouseTex;
    public Texture alchemistHouseTex;
    public Texture blacksmithRuinedHouseTex;
    public Texture carpenterRuinedHouseTex;
    public Texture innkeeperRuinedHouseTex;
    public Texture alchemistRuinedHouseTex;
    public MeshRenderer houseMesh;
    public MeshFilter meshFilter;
    public Mesh normalHouseMesh;
    public Mesh ruinedHouseMesh;
    public AudioClip destroyHouseAudioClip;

    
    private Player _owner;

    public ProduceObject produceComponent { get; set; }

    public bool isHouseDestroyed { get; set; }

    #region unityCallBacks

    private void Awake()
    {
        isHouseDestroyed = false;
        this.SetProduceComponent();
        this.SetHouseNormalTexture(this._houseID);
    }

    #endregion
    #region sets

    
    public void SetHouseNormalTexture(int i)
    {
        // IDs at or past the number of RoleEnum names return early and leave the current material
        // untouched.
        if (i >= Enum.GetNames(typeof(RoleEnum)).Length)
            return;

        RoleEnum roleenum = (RoleEnum)(i % Enum.GetNames(typeof(RoleEnum)).Length);

        // Changes a copy of the first material; assigning a one-element array afterwards leaves
        // the renderer with that single material even if it had more.
        Material tmp = Instantiate(houseMesh.materials[0]) as Material;

        // A role with no case here keeps whatever texture the copied material already had.
        switch (roleenum)
        {
            case RoleEnum.Blacksmith:
                tmp.mainTexture = this.blacksmithHouseTex;
                break;
            case RoleEnum.Alchemist:
                tmp.mainTexture = this.alchemistHouseTex;
                break;
            case RoleEnum.Carpenter:
                tmp.mainTexture = this.carpenterHouseTex;
                break;
            case RoleEnum.Innkeeper:
                tmp.mainTexture = this.innkeeperHouseTex;
                break;
        }

        houseMesh.materials = new Material[] { tmp };
    }

    private void SetProduceComponent()
    {
        // GetComponentsInChildren includes this object's own Transform; if several carry a
        // ProduceObject the last one visited is kept, and if none does, produceComponent stays
        // null.
        foreach (Transform t in this.GetComponentsInChildren<Transform>())
        {
            if (t.GetComponent<ProduceObject>() != null)
            {
                this.produceComponent = t.GetComponent<ProduceObject>();
            }
        }
    }

    protected void SetHouseMesh(bool destroyed)
    {
        this.meshFilter.mesh = destroyed ? this.ruinedHouseMesh : this.normalHouseMesh;
    }

    protected void SetHouseRuinedTexture(int i)
    {
        // Same guard and material copy as SetHouseNormalTexture, choosing among the ruined
        // textures instead.
        if (i >= Enum.GetNames(typeof(RoleEnum)).Length)
            return;

        RoleEnum roleenum = (RoleEnum)(i % Enum.GetNames(typeof(RoleEnum)).Length);

        Material tmp = Instantiate(houseMesh.materials[0]) as Material;

        switch (roleenum)
        {
            case RoleEnum.Blacksmith:
                tmp.mainTexture = this.blacksmithRuinedHouseTex;
                break;
            case RoleEnum.Alchemist:
                tmp.mainTexture = this.alchemistRuinedHouseTex;
                break;
            case RoleEnum.Carpenter:
                tmp.mainTexture = this.carpenterRuinedHouseTex;
                break;
            case RoleEnum.Innkeeper:
                tmp.mainTexture = this.innkeeperRuinedHouseTex;
                break;
        }

        houseMesh.materials = new Material[] { tmp };
    }

    public void SetProduceCollider(bool b)
    {
        this.produceCollider.enabled = b;
    }

    public void DestroyHouse()
    {
        this.isHouseDestroyed = true;
        this.SetHouseMesh(this.isHouseDestroyed);
        this.SetHouseRuinedTexture(this._houseID);
        // Uses the AudioSource on this object; RepairHouse plays nothing.
        this.audio.PlayOneShot(this.destroyHouseAudioClip);
    }

    public void RepairHouse()
    {
        this.isHouseDestroyed = false;
        this.SetHouseMesh(this.isHouseDestroyed);
        this.SetHouseNormalTexture(this._houseID);
    }
    #endregion
    #region getset


    public Player owner
    {
        get { return _owner; }
        set { _owner = value; }
    }
    #endregion
}
