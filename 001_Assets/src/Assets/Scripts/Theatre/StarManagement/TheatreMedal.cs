/*
 * Badge that marks itself unlocked on Start and can be set to show any given achievement's mesh
 * and material.
 */
using UnityEngine;

public class TheatreMedal : Badge {

    // Use this for initialization
    void Start () {
        unlocked = true;
    }

    public void SetMedal(playerAchivement pa)
    {
        achivementType = pa;
        SetMedalMesh(achivementType);
        SetMedalMaterial(achivementType);
    }

}
