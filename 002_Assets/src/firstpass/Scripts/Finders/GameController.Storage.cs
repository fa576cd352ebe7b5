/*
 * GameController_Storage declares no members and holds no state.
 */
using UnityEngine;

public class GameController_Storage {
}
