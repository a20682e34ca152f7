/*
 * Groups items under a named category, which may be marked optional.
 */
using UnityEngine;

public class ItemCategory
{
	public string name;
	public bool optional=false;
	public Item[] items;
}
