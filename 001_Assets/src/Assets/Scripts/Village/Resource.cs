/*
 * A village resource whose texture and item type are chosen from a role, with a stack that starts
 * empty and can refill one unit at a time up to its maximum. SetupResource sets the type and the
 * stack limits, and the StackRecharge coroutine then grows stackSize toward maxStack.
 */
using UnityEngine;
using System.Collections;

public class Resource : VillageItem
{

    public RoleEnum roleRes;
    public Texture2D bsResTex;
    public Texture2D cpResTex;
    public Texture2D ikResTex;
    public Texture2D alchResTex;

    private Texture2D _thisResTex;
    private Player _owner;
    private float resourceRechargeTime;
    private float _resourcePickupTime = 1.0f;

    public void SetupResource(RoleEnum re)
    {
        switch (re)
        {
            case RoleEnum.Blacksmith:
                thisResTex = bsResTex;
                itemType = itemTypeEnum.ResourceORE;
                break;
            case RoleEnum.Carpenter:
                thisResTex = cpResTex;
                itemType = itemTypeEnum.ResourceWOOD;
                break;
            case RoleEnum.Innkeeper:
                thisResTex = ikResTex;
                itemType = itemTypeEnum.ResourceGRAIN;
                break;
            case RoleEnum.Alchemist:
                thisResTex = alchResTex;
                itemType = itemTypeEnum.ResourceHERB;
                break;
        }


        // The stack fields are set even when the role matches no case, and in that case the
        // texture and item type keep their earlier values.
        stackable = true;
        stackSize = 0;
        maxStack = 40;
    }

    IEnumerator StackRecharge()
    {
        // Each pass waits resourceRechargeTime seconds, then adds one and waits a frame, so
        // refilling from 0 to 40 takes 40 waits.
        while (stackSize < maxStack)
        {
            yield return new WaitForSeconds(resourceRechargeTime);
            stackSize++;
            yield return null;
        }
        yield break;
    }

    #region getset


    public float resourcePickupTime
    {
        get { return _resourcePickupTime; }
        set { _resourcePickupTime = value; }
    }

    public Texture2D thisResTex
    {
        get { return _thisResTex; }
        set { _thisResTex = value; }
    }
    #endregion
}
