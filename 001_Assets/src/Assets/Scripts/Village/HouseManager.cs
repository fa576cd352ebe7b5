/*
 * Lazily creates one manager from a Resources prefab and fills its lists with every active
 * GameObject tagged "House" and that object's House component. Calls are then routed by house ID
 * to the matching House: its produce collider and produce object are toggled together, or it is
 * switched between normal and ruined.
 */
using UnityEngine;
using System.Collections.Generic;

public class HouseManager : MonoBehaviour
{
    private static HouseManager instance;

    private List<GameObject> _houseGOS;
    private List<House> _houses;

    public static HouseManager get
    {
        get
        {
            // The first access loads and instantiates the prefab and runs Init; houses tagged
            // later are not picked up unless Init runs again.
            if (instance == null)
            {
                instance = Instantiate(Resources.Load("Village/HouseManager", typeof(HouseManager))) as HouseManager;
                instance.Init();
            }
            return instance;
        }
    }

    #region getSet
    public List<House> houses
    {
        get { return _houses; }
        set { _houses = value; }
    }
    public List<GameObject> houseGOS
    {
        get { return _houseGOS; }
        set { _houseGOS = value; }
    }
    #endregion

    public void Init()
    {
        houseGOS = new List<GameObject>();
        houses = new List<House>();
        // FindGameObjectsWithTag returns only active objects, and both lists are filled in the
        // same order, so houseGOS[i] and houses[i] belong to the same object.
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("House"))
        {
            houseGOS.Add(go);
            houses.Add(go.GetComponent<House>());
        }
    }

    public void ActivateNewHouseStuff(int id)
    {
        UpdateProduceColliderState(id, true);
        // Throws if no house has this ID, since GetHouseFromID then returns null.
        GetHouseFromID(id).produceComponent.InstantiateLocalProduceObject(id);
    }

    public void DeactivateHouseStuff(int id)
    {
        UpdateProduceColliderState(id, false);
        GetHouseFromID(id).produceComponent.DestroyLocalProduceObject();
    }

    public void UpdateProduceColliderState(int houseid, bool status)
    {
        GetHouseFromID(houseid).SetProduceCollider(status);
    }

    public void ChangeHouseModel(int houseId, villageHouseState houseState)
    {
        House tmpHouse = GetHouseFromID(houseId);
        switch (houseState)
        {
            case villageHouseState.Normal:
                tmpHouse.RepairHouse();
                break;
            case villageHouseState.Ruined:
                tmpHouse.DestroyHouse();
                break;
            default:
                Debug.LogWarning("house state not implemented");
                break;
        }
    }

    public House GetHouseFromID(int id)
    {
        // Returns the first house with a matching ID, or null when none matches.
        return houses.Find(delegate(House h) { return h._houseID == id; });
    }

    public GameObject GetHouseGameObjectFromID(int id)
    {
        return houseGOS.Find(delegate(GameObject h) { return h.GetComponent<House>()._houseID == id; });
    }
}
