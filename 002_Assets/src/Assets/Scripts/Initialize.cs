/*
 * Starts the next level in build order through LevelLoader once this object starts.
 */
using UnityEngine;

public class Initialize : MonoBehaviour {
   private void Start(){
   	   LevelLoader.get.Load(Application.loadedLevel + 1);
   }
}
