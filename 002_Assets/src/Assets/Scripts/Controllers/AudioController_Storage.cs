/*
 * Defines an empty plain class holding no state, fields or methods.
 */
using UnityEngine;

public class AudioController_Storage {
}
