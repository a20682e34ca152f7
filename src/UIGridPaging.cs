/*
 * Draws one page marker per item of a target UIGridSelected and highlights the marker of the
 * selected item. Update rebuilds the markers whenever the target reference changes. It then
 * compares target.Selected with a cached value and, on a change, enables either the plain or the
 * selected texture of each marker. Markers are paired with SortedChilds by index. Each item has
 * two overlapping textures at the same spot, and locked cars or levels use the locked prefabs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIGridPaging : MonoBehaviour
{
	public UIGridSelected target;
	public GameObject page_icon,page_selected, page_icon_locked,page_selected_locked;
	public Vector2 offset;
	/// <summary>
	/// Starts as null after OnEnable, so the first Update after enabling always rebuilds the
	/// markers.
	/// </summary>
	UIGridSelected oldTarget;
	Vector3 temp;
	GameObject selected;
	Vector3 oldPosition;
	bool oldPositionInitialized;
	List<Page> pages;
	/// <summary>
	/// One marker: two overlapping textures, of which exactly one is enabled after a selection
	/// change.
	/// </summary>
	struct Page{
	public UITextureDynamic icon , selected;}
	
	GameObject p1,p2;
	void Awake(){
	}
	void OnEnable(){
	selected = null;
	oldTarget = null;
	}
	void Start()
	{		
	}
	/// <summary>
	/// Destroys all existing markers and creates a fresh pair for each non-null entry of
	/// target.SortedChilds, then shifts this transform back by half the total step.
	/// </summary>
	public void BuildPages() 
	{
		// With no items, any old markers are removed and the strip keeps its current position.
		if(target.SortedChilds.Count <= 0)
		{
			if(transform.GetChildCount()>0)
			{
				pages.Clear();
				foreach(Transform t in transform)
					Destroy(t.gameObject);
			}
			return;
		}
		if(pages == null){
			pages = new List<Page>();
		}
		pages.Clear();
		foreach(Transform t in transform)
			Destroy(t.gameObject);
		
		// The first build records the resting position; later builds restore it before shifting
		// again, so repeated rebuilds do not drift.
		if(!oldPositionInitialized)
		{
			oldPositionInitialized = true;
			oldPosition = transform.localPosition;
		}		
		else
		{
			transform.localPosition = oldPosition;
		}
		GameObject parent = target.nodesParent;
		if(parent == null)
		{
			parent = target.gameObject;
		}
		int childCount = target.SortedChilds.Count;
		Vector2 lastOffset = Vector2.zero;
		for(int i = 0 ; i < childCount ; i++)
		{
			// The slot position is computed and the step advanced before the null check, so a null
			// item leaves an empty gap but adds no page.
			Vector3 pos = Vector3.zero;
			pos.x += lastOffset.x;
			pos.y += lastOffset.y;
			lastOffset += offset;
			if(target.SortedChilds[i] == null)
				continue;
			CarInformations car = target.SortedChilds[i].GetComponent<CarInformations>();
			LevelInformation level = target.SortedChilds[i].GetComponent<LevelInformation>();
			// The locked check is true if either a car or a level component on the item reports
			// locked.
			if((car && car.isLocked) || (level && level.isLocked))
			{
				p1 = (GameObject) Instantiate(page_icon_locked);
				p2 = (GameObject) Instantiate(page_selected_locked);
				p1.transform.parent = transform;
				p2.transform.parent = transform;
				p1.transform.localPosition = pos;
				p1.transform.localScale = page_icon_locked.transform.localScale;
				p2.transform.localPosition = pos;
				p2.transform.localScale = page_selected_locked.transform.localScale;
			}
			else
			{
				p1 = (GameObject) Instantiate(page_icon);
				p2 = (GameObject) Instantiate(page_selected);
				p1.transform.parent = transform;
				p2.transform.parent = transform;
				p1.transform.localPosition = pos;
				p1.transform.localScale = page_icon.transform.localScale;
				p2.transform.localPosition = pos;
				p2.transform.localScale = page_selected.transform.localScale;
			}
			Page page = new Page();
			page.icon = p1.GetComponent<UITextureDynamic>();
			page.selected = p2.GetComponent<UITextureDynamic>();
			pages.Add(page);
		}
		temp = oldPosition;
		// For example, offset (20,0) and five items gives lastOffset (100,0); markers sit at local
		// x 0..80 and the strip moves left by 50 times its x scale.
		temp.x -= lastOffset.x * .5f * transform.localScale.x;
		temp.y -= lastOffset.y * .5f * transform.localScale.y;

		transform.localPosition = temp;
	}	
	void Update()
	{
		if(oldTarget != target){
			oldTarget = target;
			BuildPages();
		}
		// Only runs when the selection reference changes, not every frame.
		if (selected != target.Selected)
		{
			selected = target.Selected;
			for(int i = 0 ; i < target.SortedChilds.Count ; i++)
			{
				if(target.SortedChilds[i] == null)
					continue;
				// Skips items that have no marker, since pages can be shorter than SortedChilds
				// when items were null during the build.
				if(i>= pages.Count)
					continue;
				if(selected == target.SortedChilds[i].gameObject)
				{
					pages[i].icon.enabled = false;
					pages[i].selected.enabled = true;
				}
				else
				{
					pages[i].icon.enabled = true;
					pages[i].selected.enabled = false;
				}
			}
		}
	}
}
