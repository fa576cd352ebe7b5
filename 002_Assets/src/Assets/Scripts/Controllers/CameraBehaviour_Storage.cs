/*
 * Declares an empty plain class with no members or base type.
 */
using UnityEngine;

public class CameraBehaviour_Storage
{
}
