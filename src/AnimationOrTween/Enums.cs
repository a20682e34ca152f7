/*
 * Enums for tween play direction and for enabling or disabling around a play; reverse is -1 and
 * forward is 1 in both direction and disable values.
 */
using UnityEngine;

namespace AnimationOrTween
{
    /// <summary>
    /// Direction used when playing the tween.
    /// </summary>
    public enum Direction
    {
        Reverse     = -1,
        Toggle      =  0,
        Forward     =  1,
    }

    public enum DisableCondition
    {
        DisableAfterReverse     = -1,
        DoNotDisable            = 0,
        DisableAfterForward     = 1,
    }

    public enum EnableCondition
    {
        DoNothing       = 0,
        EnableThenPlay  = 1,
    }
}
