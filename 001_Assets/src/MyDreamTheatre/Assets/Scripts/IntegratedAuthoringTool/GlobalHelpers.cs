/*
 * Declares an empty class whose only member is a parameterless constructor with no body.
 */
using UnityEngine;


public class GlobalHelpers
{
    public GlobalHelpers()
    {
    }
}
