/*
 * Stores control points and evaluates a uniform Catmull-Rom spline through them. Global t is split
 * into segments of width delta_t, which is 1 over the point count. Neighbour indices are clamped,
 * so the first and last points repeat at the ends. At least one point must be added before
 * interpolating.
 */
using UnityEngine;
using System.Collections.Generic;

public class CatmullRomSplines{
	
	List<Vector3>	vp;
	float			delta_t;
	
	public CatmullRomSplines() {
		vp 		= new List<Vector3>();
	}
	
	public void AddPoint(Vector3 v) {
		vp.Add (v);
		delta_t = 1.0f / (float) vp.Count;
		
	}
	
	int bound(int pp) {
        if(pp < 0)
            return 0;
        if(vp.Count - 1 <= pp)
            return (vp.Count - 1);
        return pp;
    }
	
	public void GetInterpolatedPoint(float t, out Vector3 v) {
		
		// Example with 4 points: delta_t is 0.25, and t 0.6 gives pp 2 and localt 0.4. It uses
		// points 1, 2, 3 and 3, the last one clamped from 4.
		int pp = (int) (t/delta_t);
		
		int i_0 = pp - 1;
		i_0 	= bound(i_0);
		
		int i_1 = pp;
		i_1 	= bound(i_1);
		
		int i_2 = pp + 1;
		i_2 	= bound(i_2);
		
		int i_3 = pp + 2;
		i_3 	= bound(i_3);
		
		float localt 	= (t - delta_t * pp) / delta_t;
		
		eq(localt, vp[i_0], vp[i_1], vp[i_2], vp[i_3], out v);
	}
	
	int GetNumPoints() {
		return vp.Count;
	}
	
	Vector3 GetPoint(int n) {
		return vp[n];
	}
	
	/// <summary>
	/// Standard basis weights: t=0 returns p2 and t=1 returns p3.
	/// </summary>
	void eq(float t, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, out Vector3 v) {
        float t2 = t * t;
        float t3 = t2 * t;
        float b1 = 0.5f * ((-t3 + 2 * t2) - t);
        float b2 = 0.5f * ((3 * t3 - 5 * t2) + 2);
        float b3 = 0.5f * ((-3 * t3 + 4 * t2) + t);
        float b4 = 0.5f * (t3 - t2);
        v = (p1 * b1 + p2 * b2 + p3 * b3 + p4 * b4);
    }
	
}
