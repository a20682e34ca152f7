/*
 * On click, moves the selection of the arenaGrid object one child left or right. It finds the
 * selected child by index and selects the neighbour. At either end the neighbour index clamps to
 * the selected child itself, so the whole grid is shifted by boarderShift instead.
 */
using UnityEngine;

// Controls the button for arena path 
public class telvabex_arena_nextButton : MonoBehaviour {

    public NextType type;
    public float boarderShift; //since there is an arrow the OnClick event is signaled twice, to avoid that we shift the grid to the other side so we test for that

    GameObject arenaGrids;
    Vector3 temp;

	// Use this for initialization
	void Start () {
        // Found once by name; if no such object exists at Start, clicks do nothing.
        arenaGrids=GameObject.Find("arenaGrid");
    
	}
	
	// Update is called once per frame
	void Update () {

	}

    void OnClick()
    {

        if (arenaGrids)
        {
            UIGridSelected grid = arenaGrids.GetComponent<UIGridSelected>();
            if (grid)
            {
                GameObject selectedItem = grid.Selected;
                for (int i = 0; i < arenaGrids.transform.childCount; ++i)
                {
                    // Compares against the selection read before the loop, so changing
                    // grid.Selected inside the loop cannot move the selection twice.
                    if (arenaGrids.transform.GetChild(i).gameObject == selectedItem)
                    {
                        if (type == NextType.Right)
                        {
                            // Clamped to the last child: with 5 children and the selection at
                            // index 4, j stays 4, so the else branch shifts the grid left.
                            int j = Mathf.Min(i + 1, arenaGrids.transform.childCount - 1);
                            GameObject toSelected = arenaGrids.transform.GetChild(j).gameObject;
                            if (toSelected != grid.Selected)
                            {
                                grid.Selected = toSelected;
                            }
                            else
                            {
                                temp = arenaGrids.transform.position;
                                temp.x -= boarderShift;
                                arenaGrids.transform.position = temp;
                            }
                        }
                        else
                        {
                            // Mirrors the right case: the index is clamped at 0, and at the first
                            // child the grid shifts right.
                            GameObject toSelected = arenaGrids.transform.GetChild(Mathf.Max(i - 1, 0)).gameObject;
                            if (toSelected != grid.Selected)
                            {
                                grid.Selected = toSelected;
                            }
                            else
                            {
                                temp = arenaGrids.transform.position;
                                temp.x += boarderShift;
                                arenaGrids.transform.position = temp;
                            }
                        }
                    }
                }
            }
        }
    }
    public enum NextType
    {
       Left=0,Right=1
    }


}
