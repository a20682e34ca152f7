/*
 * Moves the selection of a UIGridSelected one step along its SortedChilds list. Right and Top step
 * to the next index, while Left and Bottom step to the previous one. When the step is clamped at
 * either end, the grid is shifted by boarderShift instead of changing the selection.
 */
using UnityEngine;

public class scrollerNextButton : MonoBehaviour {

	public enum NextType
	{
		Left,
		Right,
		Bottom,
		Top
	}
	
	public NextType type;

	public float boarderShift;

	public UIGridSelected grid;

	private Vector3 temp;
	private GameObject oldSelected;
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	void OnClick ()
	{
		if (grid)
		{
			GameObject selected = grid.Selected;
			GameObject parent = grid.nodesParent;
			if (parent == null)
				parent = grid.gameObject;
			
			// An empty list or a selection not found in it leaves both the grid and its selection
			// unchanged.
			for(int i  = 0; i < grid.SortedChilds.Count; i++)
			{
				if(grid.SortedChilds[i].gameObject == selected)
				{
					if(type == NextType.Right)
					{
						// With 3 children and index 2 selected, next = min(3, 2) = 2. That is the
						// same object, so the else branch shifts the grid.
						int next = Mathf.Min(i+1, grid.SortedChilds.Count-1);
						
						GameObject nextObj = grid.SortedChilds[next].gameObject;
						if(nextObj != grid.Selected)
						{
							grid.Selected = nextObj;
						}
						else
						{
							temp = grid.transform.position;
							// Right shifts the grid left by boarderShift, and Left shifts it
							// right.
							temp.x -= boarderShift;
							grid.transform.position = temp;
						}
					}
					else if(type == NextType.Left)
					{
						int next = Mathf.Max(i-1, 0);
						
						GameObject nextObj = grid.SortedChilds[next].gameObject;
						if(nextObj != grid.Selected)
						{
							grid.Selected = nextObj;
						}
						else
						{
							temp = grid.transform.position;
							temp.x += boarderShift;
							grid.transform.position = temp;
						}
					}
					else if(type == NextType.Top)
					{
						int next = Mathf.Min(i+1, grid.SortedChilds.Count-1);
						
						GameObject nextObj = grid.SortedChilds[next].gameObject;
						if(nextObj != grid.Selected)
						{
							grid.Selected = nextObj;
						}
						else
						{
							temp = grid.transform.position;
							// Top lowers the grid's y and Bottom raises it, even though both use
							// the same index clamping as Right and Left.
							temp.y -= boarderShift;
							grid.transform.position = temp;
						}
					}
					else if (type == NextType.Bottom)
					{
						int next = Mathf.Max(i-1, 0);
						
						GameObject nextObj = grid.SortedChilds[next].gameObject;
						if(nextObj != grid.Selected)
						{
							grid.Selected = nextObj;
						}
						else
						{
							temp = grid.transform.position;
							temp.y += boarderShift;
							grid.transform.position = temp;
						}
					}
				}
			}
		}
	}
}
