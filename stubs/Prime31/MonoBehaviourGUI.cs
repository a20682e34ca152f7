// Stand-in for Prime31's MonoBehaviourGUI (the base of its demo GUI scripts): the game's subclass adds nothing and uses none of its helpers.
using UnityEngine;

namespace Prime31
{
	public class MonoBehaviourGUI : MonoBehaviour { }
}
