/*
 * Declares an empty class that holds no state and defines no methods.
 */
using UnityEngine;

public class InfoController_ObjectState
{
}
