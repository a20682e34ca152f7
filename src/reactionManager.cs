/*
 * Shows or hides groups of objects from a control value clamped to 0..100, reapplying the groups
 * only on frames where that value has changed.
 */
using UnityEngine;

public class reactionManager : MonoBehaviour {
	[System.Serializable]
	public class goLevel
	{
		public int level;
		public GameObject[] objects;
	}
	public goLevel[] rectionObjects;
	public int controlValue;
	/// <summary>
	/// -1 lies outside the clamped range, so the first Update always applies the groups.
	/// </summary>
	private int l_controlValue = -1;
	
	void update () {
		foreach (var g in rectionObjects) {
			// foreach golevel 
			bool value = controlValue >= g.level;
			foreach(var go in g.objects)
			{								
				go.SetActiveRecursively(value);
				if (value) {
					AnimTextureUV animated = go.GetComponent<AnimTextureUV>();
					if (animated) {
						animated.index = -1;
					}
				}				
			}			
		}
	}
	
	void  Update (){
		controlValue = Mathf.Clamp (controlValue, 0, 100);
		if (l_controlValue != controlValue)
		{			
			update();				
		}			
		l_controlValue = controlValue;
	}	
}
