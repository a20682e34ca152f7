/*
 * Extension helpers for Unity Rects and Textures: uniform scaling, a texture-sized rect at the
 * origin, a containment test, corner points, and an overlap test built from those corners.
 */
using UnityEngine;

public static class mathUtiles 
{
    static public Rect Scale(this Rect bounds, float sval)
    {
        Rect res = bounds;
        res.x *= sval;
        res.y *= sval;
        res.width *= sval;
        res.height *= sval;
        return res;
    }

    static public Rect bounds(this Texture tex)
    {
        return new Rect(0, 0, tex.width, tex.height);
    }

    static public bool Contains(this Rect r1, Rect r2)
    {
        // r2 must lie wholly inside r1, and shared edges count as inside: r1 (0,0,10,10) contains
        // r2 (5,5,5,5) because 5+5 is not above xMax 10.
        if (r2.x < r1.x || r2.y < r1.y || r2.width + r2.x > r1.xMax || r2.height + r2.y > r1.yMax)
            return false;
        return true;
    }

    static public Vector2 TopLeft(this Rect rect)
    {
        return new Vector2(rect.xMin, rect.yMin);
    }

    static public Vector2 TopRight(this Rect rect)
    {
        return new Vector2(rect.xMax, rect.yMin);
    }

    static public Vector2 buttomRight(this Rect rect)
    {
        return new Vector2(rect.xMax, rect.yMax);
    }

    static public Vector2 buttomLeft(this Rect rect)
    {
        return new Vector2(rect.xMin, rect.yMax);
    }

    static public bool Collide(this Rect r1, Rect r2)
    {
        // The Vector2 arguments bind to Unity's own Rect.Contains(Vector2), not the Rect overload
        // above. Overlap is reported when any corner of either rect falls in the other.
        return r1.Contains(r2.TopLeft()) || 
            r1.Contains(r2.buttomRight()) || 
            r1.Contains(r2.TopRight()) || 
            r1.Contains(r2.buttomLeft()) ||

            r2.Contains(r1.TopLeft()) ||
            r2.Contains(r1.buttomRight()) ||
            r2.Contains(r1.TopRight()) ||
            r2.Contains(r1.buttomLeft()) ;
    }
}
