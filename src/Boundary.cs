/*
 * Holds a pair of 2D limits, min and max, both starting at the origin.
 */
using UnityEngine;

public class Boundary {
	
	public Vector2 min = Vector2.zero;
	public Vector2 max = Vector2.zero;
	
}
