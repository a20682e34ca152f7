/*
 * Declares an empty component that derives from Prime31's MonoBehaviourGUI and adds no members.
 */
using Prime31;

public class SKManager : MonoBehaviourGUI {
	
	
}
