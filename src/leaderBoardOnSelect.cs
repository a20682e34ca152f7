using UnityEngine;

/// <summary>
/// Both selection handlers are empty, so selecting or unselecting an item has no effect here.
/// </summary>
public class leaderBoardOnSelect : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
    {
	
	}

    void OnSelectItem()
    {
    }

    void OnUnSelectItem()
    {
    }
}
