/*
 * Defines a memberless plain class that holds no state or behaviour.
 */
using UnityEngine;

public class FreeTracking_Storage
{
}
