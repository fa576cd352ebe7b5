/*
 * A collectable energy object that raises collision with its fruitId when the local player,
 * needing more energy, enters its trigger; SetEnergyObjectStatus switches the object and its
 * children on or off and records the state.
 */
using UnityEngine;

public delegate void EnergyObjectCollision(int fruitId);

public class EnergyObject : MonoBehaviour
{
    public int fruitId;
    public bool isActive;

    public event EnergyObjectCollision collision = null;

    public void SetEnergyObjectStatus(bool status)
    {
        this.gameObject.SetActiveRecursively(status);
        this.isActive = status;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.transform.GetComponent<Player>() != null && other.transform.GetComponent<Player>() == NetworkManager.get.thisPlayer)
        { 
            if (NetworkManager.get.thisPlayer.needsMoreEnergy && collision != null){
                collision(fruitId);
            }
        }
    }

}
