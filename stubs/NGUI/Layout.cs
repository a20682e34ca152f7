// Stand-in for NGUI 2.x layout and dragging: UIGrid, UITable (lay out children), UIDragObject, UIDraggableCamera, UIDragCamera, and UICamera's event state.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;
	public bool sorted;
	public bool hideInactive = true;

	bool mStarted;

	void Start() { mStarted = true; Reposition(); }

	void Update() { if (repositionNow) { repositionNow = false; Reposition(); } }

	// Children in cells, filling lines of maxPerLine (0: one line), left to right and downwards.
	public void Reposition()
	{
		if (!mStarted) { repositionNow = true; return; }
		int x = 0, y = 0;
		foreach (Transform t in UITable.Children(transform, sorted, hideInactive))
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

public class UITable : MonoBehaviour
{
	public int columns;
	public Vector2 padding = Vector2.zero;
	public bool sorted;
	public bool hideInactive = true;
	public bool repositionNow;

	bool mStarted;

	void Start() { mStarted = true; Reposition(); }

	void LateUpdate() { if (repositionNow) { repositionNow = false; Reposition(); } }

	internal static List<Transform> Children(Transform parent, bool sorted, bool hideInactive)
	{
		var list = new List<Transform>();
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform t = parent.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return list;
	}

	// Rows of `columns` children (0: all in one row), each cell as wide as its column's widest child and as
	// tall as its row's tallest; a child's size is the bounds of its widgets, in this table's space.
	public void Reposition()
	{
		if (!mStarted) { repositionNow = true; return; }
		List<Transform> children = Children(transform, sorted, hideInactive);
		int n = children.Count, cols = columns > 0 ? columns : Mathf.Max(n, 1);
		var min = new Vector3[n];
		var max = new Vector3[n];
		var colWidth = new float[cols];
		var rowHeight = new float[(n + cols - 1) / cols + 1];
		for (int i = 0; i < n; ++i)
		{
			Bounds(children[i], out min[i], out max[i]);
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], max[i].x - min[i].x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], max[i].y - min[i].y);
		}
		float y = 0f;
		for (int row = 0, i = 0; i < n; ++row)
		{
			float x = 0f;
			for (int c = 0; c < cols && i < n; ++c, ++i)
			{
				Transform t = children[i];
				Vector3 p = t.localPosition;
				// Place the child's bounds at the cell's top-left corner inside the padding.
				t.localPosition = new Vector3(x + padding.x - min[i].x, -y - padding.y - max[i].y, p.z);
				x += colWidth[c] + padding.x * 2f;
			}
			y += rowHeight[row] + padding.y * 2f;
		}
	}

	// Bounds of the child's widgets in this table's space; no widgets: a point at the child.
	void Bounds(Transform child, out Vector3 min, out Vector3 max)
	{
		min = max = transform.InverseTransformPoint(child.position);
		bool any = false;
		foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>())
		{
			w.GetWorldCorners(out Vector3 a, out Vector3 b);
			a = transform.InverseTransformPoint(a);
			b = transform.InverseTransformPoint(b);
			Vector3 lo = V3.Min(a, b), hi = V3.Max(a, b);
			if (!any) { min = lo; max = hi; any = true; }
			else { min = V3.Min(min, lo); max = V3.Max(max, hi); }
		}
		// Relative to the child's own position, so the layout can move it.
		Vector3 at = transform.InverseTransformPoint(child.position);
		min -= at; max -= at;
	}
}

// Dragging this object moves target by the drag (scaled).
public class UIDragObject : MonoBehaviour
{
	public enum DragEffect { None, Momentum, MomentumAndSpring }

	public Transform target;
	public Vector3 scale = Vector3.one;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;

	void OnDrag(Vector2 delta)
	{
		if (!enabled || target == null) return;
		target.localPosition += new Vector3(delta.x * scale.x, delta.y * scale.y, 0f);
	}
}

// A camera moved by drags (through UIDragCamera); on release it is brought back inside rootForBounds' widgets.
public class UIDraggableCamera : MonoBehaviour
{
	public Transform rootForBounds;
	public Vector2 scale = Vector2.one;
	public UIDragObject.DragEffect dragEffect = UIDragObject.DragEffect.MomentumAndSpring;

	public void Press(bool isPressed)
	{
		if (isPressed)
		{
			SpringPosition sp = GetComponent<SpringPosition>();
			if (sp != null) sp.enabled = false;
		}
		else ConstrainToBounds(dragEffect == UIDragObject.DragEffect.None);
	}

	public void Drag(Vector2 delta)
	{
		transform.localPosition += new Vector3(-delta.x * scale.x, -delta.y * scale.y, 0f);
	}

	bool ConstrainToBounds(bool immediate)
	{
		if (rootForBounds == null) return false;
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in rootForBounds.GetComponentsInChildren<UIWidget>())
		{
			w.GetWorldCorners(out Vector3 a, out Vector3 b);
			if (!any) { min = a; max = b; any = true; }
			else { min = V3.Min(min, a); max = V3.Max(max, b); }
		}
		if (!any) return false;
		Vector3 pos = transform.position;
		Vector3 to = new Vector3(Mathf.Clamp(pos.x, min.x, max.x), Mathf.Clamp(pos.y, min.y, max.y), pos.z);
		if (to == pos) return false;
		if (immediate) { transform.position = to; return true; }
		SpringPosition sp = GetComponent<SpringPosition>();
		if (sp == null) sp = gameObject.AddComponent<SpringPosition>();
		sp.worldSpace = true;
		sp.target = to;
		sp.strength = 13f;
		sp.enabled = true;
		return true;
	}
}

// Forwards presses and drags on this object to draggableCamera.
public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;

	void OnPress(bool isPressed) { if (enabled && draggableCamera != null) draggableCamera.Press(isPressed); }

	void OnDrag(Vector2 delta) { if (enabled && draggableCamera != null) draggableCamera.Drag(delta); }
}

// Event state the game reads; the host sets it when it sends touches (OnPress, OnClick, OnDrag...) to objects.
public class UICamera : MonoBehaviour
{
	public static GameObject hoveredObject;
	public static Camera lastCamera;
	public static Vector2 lastTouchPosition = Vector2.zero;

	void Awake() { if (lastCamera == null) lastCamera = GetComponent<Camera>(); }
}

static class V3
{
	public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)); }
	public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)); }
}
