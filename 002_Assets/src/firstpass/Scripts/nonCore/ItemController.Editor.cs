/*
 * ItemController_Editor declares no members and holds no state.
 */
using UnityEngine;

public class ItemController_Editor {
}
