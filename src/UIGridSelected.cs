/*
 * Keeps one child of a grid selected and scrolls the grid so that child comes to rest under the
 * grid's reference point. While no scroll is pending, Update keeps re-selecting whichever child is
 * nearest. Assigning a non-null item starts a SpringPosition scroll, which stops once that item is
 * also the nearest. For a UIGrid host the grid moves in local space; for a Camera host the camera
 * moves in world space. A new selection plays a punch scale, saves the child index to player prefs
 * and sends OnSelectItem and OnUnSelectItem messages.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIGridSelected : MonoBehaviour 
{
	public enum SortType
	{
		none = 0,x,y,z,name		
	};

	public enum Alighnment
	{
		Horizental=0,Vertical=1,Both=2
	};

	public SortType sortType;

	public List<Transform> SortedChilds;
	public Alighnment alighn;
	public string name;
	public float stopScrollingError,scrollStrength;
	public GameObject[] forwardOnSelect;
	private GameObject oldSelected;
	private GameObject selected;
	/// <summary>
	/// freez blocks any change once something is selected; unfreezOnEnable clears it on each
	/// OnEnable.
	/// </summary>
	public bool freez,unfreezOnEnable;
	public bool saveSelected;
	/// <summary>
	/// Default index read by LoadSelected when nothing is saved yet; -1 means select nothing.
	/// </summary>
	public int firstTimeSelected;
	private Vector3 orginalScale = Vector3.zero;
	public float selectedScale = 1.0f;
	private Vector3 startPosition = Vector3.zero;
	public GameObject Selected
	{
		get
		{
			return selected;
		}
		set
		{
			// Checked before doScroll is touched, so a frozen grid neither changes selection nor
			// starts a scroll.
			if(freez && oldSelected != null)
				return;
			// Every non-null assignment requests a scroll; DoScrollToSelected clears the request
			// when the item becomes the nearest child.
			doScroll = value ==null?false:true;

			// Compared against oldSelected, so assigning the current item again does nothing.
			if(oldSelected != value)
			{
				selected = value;
				
				try
				{				
					if(selected != null)
					{
						if (orginalScale == Vector3.zero)
						{
							orginalScale = selected.transform.localScale;				
						}	
						
						// A selectedScale of 0 turns the punch effect off.
						if(selectedScale != 0 )
						{
							Vector3 targetScale =  new Vector3(selectedScale, selectedScale, selectedScale);
							doScale(selected,targetScale,1 );
						}
						
						onSelect();
					}
					if(oldSelected != null)
						onUnSelect();
				}				
				catch(Exception e)
				{
					if(Manager.Instance != null && !Manager.Instance.Release)
						Debug.Log("exeption "  +e.Message);
				}
				oldSelected = selected;
			}
		}
	}
	/// <summary>
	/// select an item even while the grid is frozen and scroll to it
	/// </summary>
	/// <param name="obj"></param>
	public void ForceSelected(GameObject obj )
	{
		bool oldFreezValue =freez;
		// Clearing oldSelected gets past both the freeze check and the same-item check, so the
		// handlers run again even for the current item.
		oldSelected = null;
		freez = false;
		Selected = obj;
		doScroll =true;
		freez = oldFreezValue;
	}
	void Start() 
	{
		// Both without a parent and without a UIGrid or Camera, the component disables itself and
		// Update never runs.
		if(transform.parent == null)
		{
			if(Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log("no parent for UIGridSelected");
			enabled = false;
			return;
		}
		uigrid = base.gameObject.GetComponent<UIGrid>();
		camera = base.gameObject.GetComponent<Camera>();
		if(uigrid == null && camera == null)
		{			
			if(Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log("no UIGrid for UIGridSelected");
			enabled = false;
			return;
		}
		spring = base.gameObject.GetComponent<SpringPosition>();
		if(spring == null)
		{
			spring = base.gameObject.AddComponent<SpringPosition>();
			spring.ignoreTimeScale = true;
		}
        spring.worldSpace = false;
		spring.strength = scrollStrength;
		spring.enabled = false;
		spring.ignoreTimeScale = true;
		// Without a saved selection, the grid starts on the child nearest to it.
		if(!saveSelected)
		{
			doScroll = false;
			SelectNearest();
		}
		Transform parent;
		if(nodesParent)
			parent = nodesParent.transform;
		else
			parent = transform;
		// Every other child gets OnUnSelectItem so all items start in the unselected state.
		for(int i = 0 ; i < parent.childCount ; i++)
		{
			GameObject t = parent.GetChild(i).gameObject;
			if(t != selected)
				t.SendMessage("OnUnSelectItem");
		}
		SortedChilds = new List<Transform>();
		foreach(Transform t in parent)
		{
			SortedChilds.Add(t);
		}		
		sort(ref SortedChilds);
		// A zero vector marks an unset start, so a grid that really starts at the origin captures
		// it again on each call.
		if(startPosition == Vector3.zero )
		{
			startPosition = transform.position;
		}
	}
	
	public void LoadSelected()
	{
		// An empty name with saving enabled only logs an error and selects nothing.
		if(name == string.Empty && saveSelected)
			Debug.LogError("UIGridSelected has no name , please put name because it help you to remember item selected when you run application again");
		else if(saveSelected)
		{
			int newPosition = PlayerPrefsWrapper.GetInt(name + "_selected",firstTimeSelected);
			if(newPosition != -1)
			{
				GameObject parent = nodesParent;
				if(parent == null)
					parent = gameObject;
				 // A saved index beyond the current child count is ignored.
				 if(parent.transform.GetChildCount() <= newPosition)
					return;
				ForceSelected(parent.transform.GetChild(newPosition).gameObject);
			}
		}
	}
	void OnEnable()
	{
		if(unfreezOnEnable)
			freez = false;
		if(startPosition == Vector3.zero )
		{
			startPosition = transform.position;
		}
		LoadSelected();
	}
	bool doScroll;
	UIGrid uigrid;
	Camera camera;
	public GameObject nodesParent;
	SpringPosition spring;
	Vector3 temp;
	UIGridPaging pagger;
	void Update()
	{
		if(!doScroll)
		{
			SelectNearest();
		}
		if(selected != null)
			DoScrollToSelected();
	}
	void sort(ref List<Transform> list)
	{
		// Only the x sort type reorders the list, as an ascending exchange sort on world x; the
		// other types keep child order.
		switch (sortType)
		{
		case SortType.none:
			return;			
		case SortType.x:
			for(int i = 0 ; i < list.Count - 1 ; i++)
			{
				for(int j = i + 1 ; j < list.Count ; j++ )
				{
					if(list[i].position.x > list[j].position.x)
					{
						Transform t = list[i];
						list[i] = list[j];
						list[j] = t;
					}
				}
			}
			return;		
		case SortType.y:
			break;
		case SortType.z:
			break;			
		case SortType.name:
			break;
		}
		return;	
	}
	void SelectNearest()
	{
		Selected = getNearest();
	}
	GameObject getNearest()
	{
		Transform parent;
		if(nodesParent)
			parent = nodesParent.transform;
		else
			parent = transform;
		Vector3 position = transform.position;
		float distance = float.MaxValue;
		GameObject go = null;
		// Uses squared distance; on ties the earlier child wins, and no children gives null.
		for(int i = 0 ; i < parent.childCount ; i++)
		{
			GameObject t = parent.GetChild(i).gameObject;
			float tmpDistance = (t.transform.position - position).sqrMagnitude;
			if(tmpDistance < distance) 
			{
				distance = tmpDistance;
				go = t;
			}
		}
		return go;
	}

	void DoScrollToSelected()
	{
		if(uigrid)
		{

			// The target is the negated local position times scale; for example, a child at local
			// x 200 with scale 0.5 gives a target x of -100.
			temp.x = -Selected.transform.localPosition.x * transform.localScale.x;
			temp.y = -Selected.transform.localPosition.y * transform.localScale.y;
			temp.z = -Selected.transform.localPosition.z * transform.localScale.z;
		}
		else
		{
			// The camera moves along the aligned axes in world space, with z pinned to its
			// starting depth.
			spring.worldSpace = true;
			temp = transform.position;
	
			if(alighn == Alighnment.Horizental)
			{
				temp.x = Selected.transform.position.x;
			    temp.z = startPosition.z ;
			}
			else if(alighn == Alighnment.Vertical)
			{
				temp.y = Selected.transform.position.y;
				temp.z = startPosition.z ;
			}
			else
			{
				temp.x = Selected.transform.position.x;
				temp.y = Selected.transform.position.y;
				temp.z = startPosition.z ;
			}
		}

		spring.target = temp;
		spring.strength = scrollStrength;
		spring.enabled = true;
		spring.ignoreTimeScale = true;

		// The scroll request ends once the selected child is also the nearest, and Update then
		// returns to nearest-child selection.
		if(getNearest()==Selected)
			doScroll = false;

	}
	void doScale(GameObject go,Vector3 scale,float time)
	{
		// Punches the scale for the given time while ignoring time scale; the callbacks are named
		// by string and get -1.
		iTween.PunchScale(go,iTween.Hash("amount", scale,"name","","time",time,"delay",0f,"looptype", iTween.LoopType.none,"oncomplete", "iTweenOnComplete", "oncompleteparams", -1,"onstart", "iTweenOnStart","onstartparams", -1,"ignoretimescale", true));
	}
	
	void onSelect()
	{
		GameObject parent = nodesParent;
		if(parent == null)
			parent = gameObject;
		for(int i = 0 ; i < parent.transform.childCount ; i++)
		{
			// Saves the child's index under its parent, not its index in SortedChilds.
			if(parent.transform.GetChild(i).gameObject == selected)
			{
				PlayerPrefsWrapper.SetInt(name + "_selected",i);
				break;
			}
		}
		if(selected.active)
			selected.SendMessage("OnSelectItem");
		foreach(GameObject go in forwardOnSelect)
		{
			// Forward targets receive the selected object as the message argument, and inactive
			// ones are skipped.
			if(go.active)
				go.SendMessage("OnSelectItem",selected);
		}
		}
	void onUnSelect()
	{
		oldSelected.SendMessage("OnUnSelectItem");
	}
	public void Clear()
	{
		GameObject parent = nodesParent;
		if(parent == null)
			parent = gameObject;
		// Children are destroyed through Destroy, while the sorted list is emptied at once.
		foreach(Transform t in parent.transform)
		{
			Destroy(t.gameObject);
		}
		SortedChilds.Clear();
	}
}
