/*
 * Declares an empty, non-generic ItemController class with no members.
 */
using UnityEngine;

public class ItemController {
}
