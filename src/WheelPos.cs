/*
 * Wheel positions; the first member, value 0, is the default.
 */
using UnityEngine;
public enum WheelPos {
SELECT_WHEEL_POSITION,
FRONT_LEFT, 
FRONT_RIGHT,
REAR_LEFT,
REAR_RIGHT
}
