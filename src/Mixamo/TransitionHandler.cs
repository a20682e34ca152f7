/*
 * Interface that lists key controls and decides whether a guarded transition is allowed.
 */
using UnityEngine;

namespace Mixamo
{
    public interface TransitionHandler
    {
        string[] KeyControls();
        bool CanTransitionTo( string guard, string source, string destination );
    }
}
