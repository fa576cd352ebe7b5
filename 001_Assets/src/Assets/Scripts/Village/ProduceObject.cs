/*
 * Spawns a role-specific model at this object's position and gives access to each role's produce
 * recipe. InstantiateLocalProduceObject creates the model and remembers it, and
 * DestroyLocalProduceObject destroys that remembered one, so only the latest model is tracked.
 * GetProduceItem returns the CraftedObject on the first entry of the role's list, and
 * GetProduceItemTime reads its channelTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProduceObject : MonoBehaviour {

    //after house is producing these shouldnt be empty or we have null reference exe
    public GameObject bsPrefab;
    public GameObject alchPrefab;
    public GameObject ikPrefab;
    public GameObject cpPrefab;

    public List<GameObject> bsProduceItems;
    public List<GameObject> alchProduceItems;
    public List<GameObject> ikProduceItems;
    public List<GameObject> cpProduceItems;

    private GameObject produceGameObject;



    public void InstantiateLocalProduceObject(int role)
    {
        InstantiateProduceObject(role);
    }

    public void DestroyLocalProduceObject()
    {
        Debug.Log("destroying " + this.produceGameObject.name);
        Destroy(this.produceGameObject);
    }

    private void InstantiateProduceObject(int role)
    {
        GameObject prefabTmp;
        // Wraps the integer into the enum's range: with four values, role 6 becomes 6 % 4 = 2. A
        // negative role stays negative and falls to the default case.
        RoleEnum roleenum = (RoleEnum) (role % Enum.GetValues(typeof(RoleEnum)).Length);
        switch (roleenum)
        {
            case RoleEnum.Alchemist:
                prefabTmp = this.alchPrefab;
                break;
            case RoleEnum.Blacksmith:
                prefabTmp = this.bsPrefab;
                break;
            case RoleEnum.Carpenter:
                prefabTmp = this.cpPrefab;
                break;
            case RoleEnum.Innkeeper:
                prefabTmp = this.ikPrefab;
                break;
            default:
                Debug.LogError("role not created");
                // Returns without spawning and leaves the stored instance reference unchanged.
                return;
        }
        this.produceGameObject = (GameObject)Instantiate(prefabTmp, this.transform.position, Quaternion.identity);
        if(roleenum != RoleEnum.Innkeeper){
            // Turns every model except the Innkeeper one half a turn about its own Y axis.
            this.produceGameObject.transform.Rotate(new Vector3(0,180,0), Space.Self);
        }
    }

    public float GetProduceItemTime(RoleEnum role){
        return GetProduceItem(role).channelTime;
    }

    public CraftedObject GetProduceItem(RoleEnum role)
    {
        CraftedObject tmpco;

        switch (role)
        {
            case RoleEnum.Alchemist:
                // Only the first list entry is used; the other entries are not read here.
                tmpco = this.alchProduceItems[0].GetComponent<CraftedObject>();
                break;
            case RoleEnum.Blacksmith:
                tmpco = this.bsProduceItems[0].GetComponent<CraftedObject>();
                break;
            case RoleEnum.Carpenter:
                tmpco = this.cpProduceItems[0].GetComponent<CraftedObject>();
                break;
            case RoleEnum.Innkeeper:
                tmpco = this.ikProduceItems[0].GetComponent<CraftedObject>();
                break;
            default:
                tmpco = null;
                break;
        }
        return tmpco;
    }
}
