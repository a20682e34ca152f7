/*
 * Builds a flat ribbon mesh along the object's child transforms, taking the first `length` percent
 * of them in order. Start adds a mesh, filter and renderer with a 2x2 colour texture when no
 * MeshFilter exists. Update calls generateMesh every frame, including in the editor, but the
 * rebuild is skipped unless path length, width, UV scale or sidedness changed. generateMesh writes
 * two triangles per segment (four if doubleSided) from world positions, converts them to local
 * space, and reassigns the result to any MeshCollider.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class wayPointsPathMesh : MonoBehaviour {
	public float width = 1.0f;		// Width of the mesh
	public bool doubleSided = false;
	/// <summary>
	/// Clamped to 0..100 on every rebuild, so inspector values outside that range are overwritten.
	/// </summary>
	public int length = 100;
	public Vector2 uvScale = Vector2.one;
	public Color color1 = Color.blue;
	public Color color2 = Color.red;
	public Color color3 = Color.black;
	public Color color4 = Color.white;
	/// <summary>
	/// Values from the last rebuild. lastPathWidth starts at 0, so with any nonzero width the first
	/// call always rebuilds.
	/// </summary>
	private float lastPathLength;
	private float lastPathWidth;
	private Vector2 lastuvScale = Vector2.one;
	private bool lastDoubleSided = false;
	
	// Use this for initialization
	void Start () {		
		if (GetComponent<MeshFilter>() == null) {				 
			Mesh mesh = new Mesh ();
			mesh.name = "testMesh";
			mesh.Clear();
			var mesh_filter = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));
			mesh_filter.mesh = mesh;
			var mesh_renderer = (MeshRenderer)gameObject.AddComponent(typeof(MeshRenderer));
			// SetPixel takes x then y, so color1 and color2 form the bottom row of the texture and
			// color3 and color4 the top row; Apply uploads the pixels.
			Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
			texture.SetPixel(0,0,color1);
			texture.SetPixel(1,0,color2);
			texture.SetPixel(0,1,color3);
			texture.SetPixel(1,1,color4);
			texture.Apply();
			mesh_renderer.renderer.material.mainTexture =  texture;
			mesh_renderer.renderer.material.shader = Shader.Find("Transparent/Diffuse");
		}
	}
	
	/// <summary>
	/// Sums the straight distances between consecutive children up to nodesCount; 0 or 1 gives 0.
	/// Children at (0,0,0), (3,0,0) and (3,4,0) with nodesCount 3 give 3 + 4 = 7.
	/// </summary>
	float getPathLength(int nodesCount) {
		if (transform.childCount < 2)
			return 0;	
		
		float length = 0;
		Transform point1 = transform.GetChild (0);
		for (int i = 1; i < nodesCount; i++) {
			Transform point2 = transform.GetChild (i);
			
			length += (Vector3.Distance (point1.position, point2.position));
			// update last point
			point1 = point2;
		}		
		return length;
	}
	
	void generateMesh () {
		if (transform.childCount < 2)
			return;
		
			length = Mathf.Clamp(length,0,100);
			// length is a percentage of children; 50 of 10 children uses 5, giving 4 segments.
			int nodesCount = length * transform.childCount / 100;
			float pathLength = getPathLength(nodesCount);
			// Skips rebuilding unless path length, width, UV scale or sidedness changed; moving
			// points at equal total length is not picked up.
			if (pathLength == lastPathLength && lastPathWidth == width && lastuvScale == this.uvScale && lastDoubleSided == doubleSided)
				return;
			lastPathLength = pathLength;
			lastPathWidth = width;
			this.lastuvScale = this.uvScale;
			lastDoubleSided = doubleSided;
			Mesh mesh = GetComponent<MeshFilter>().mesh;
			mesh.Clear();		
		
			// Each segment uses 6 unshared vertices per side; trailing slots stay zero as
			// degenerate triangles.
			int nodesCount1 =nodesCount*(doubleSided?12:6);
			Vector3[] vertices1 = new Vector3[nodesCount1];
			int[] indices = new int[nodesCount1];
			Vector2[] uvs1 = new Vector2[nodesCount1];
			Color[] colors = new Color[nodesCount1];				
			
			Transform lastPoint = transform.GetChild (0);
		
			int pointCount = 0;
			float uStart = 0;
			// The along-path coordinate goes into the UV's y component, scaled by uvScale.x, while
			// uvScale.y sets the across-path x component.
			float uValue = this.uvScale.x;
			
			
			
			// Both carry the previous segment's end coordinate into the next segment's start
			// vertices, so they always equal uStart.
			float prevStart = 0;			
			float prevSide = 0;
			for (int i = 1; i < nodesCount; i++) {
				Transform point = transform.GetChild (i);
				
				Vector3 dir1 = lastPoint.position - point.position;				
				
				Quaternion lookToLastq = Quaternion.LookRotation(dir1);
				// Turning the look direction 90 degrees about up gives the sideways axis for the
				// ribbon's edges.
				Quaternion pToDirq = lookToLastq * Quaternion.AngleAxis(90,Vector3.up);
				Quaternion pToDirq1 = pToDirq;
				
				// Tests childCount rather than nodesCount, so the last drawn segment's end still
				// bends toward the next child when length cuts the path short.
				if (i < transform.childCount-1) {
					Vector3 dir2 = point.position - transform.GetChild (i+1).position;
					Quaternion lookToNextq  = Quaternion.LookRotation(dir2);
					pToDirq1 = Quaternion.Lerp(lookToLastq,lookToNextq,0.5f) * Quaternion.AngleAxis(90,Vector3.up);		
				}
				if (i > 1) {
					Vector3 dir3 = transform.GetChild(i - 2).position - lastPoint.position;
					Quaternion lookToPrevq  = Quaternion.LookRotation(dir3);
					pToDirq = Quaternion.Lerp(lookToLastq,lookToPrevq,0.5f) * Quaternion.AngleAxis(90,Vector3.up);
				}
				
				// Edges sit at plus and minus this offset, so the ribbon is twice `width` across;
				// width 1 gives 2 units.
				Vector3 pointRotDir1 = pToDirq * Vector3.forward * width;
				Vector3 pointRotDir2 =  pToDirq1 * Vector3.forward * width;
				
				// A 5-unit segment with uvScale.x of 0.5 advances the coordinate by 2.5.
				float uEnd = uStart + dir1.magnitude * uValue;
				
				// Assign vertices
				
				vertices1 [pointCount] = lastPoint.position+ pointRotDir1;
				vertices1 [pointCount + 1] = point.position + pointRotDir2;				
				vertices1 [pointCount + 2] = lastPoint.position - pointRotDir1;
				
				// Assign nodes and indices
				indices [pointCount] = pointCount;
				indices [pointCount + 1] = pointCount + 1;
				indices [pointCount + 2] = pointCount + 2;
				uvs1 [pointCount] = new Vector2 (0,prevStart);
				uvs1 [pointCount+1] = new Vector2 (0,uEnd);	
				uvs1 [pointCount+2] = new Vector2 (this.uvScale.y,prevSide);						
				colors[pointCount] = new Color(1,0,0);
				colors[pointCount+1] = new Color(1,0,0);
				colors[pointCount+2] = new Color(1,0,0);						
				pointCount += 3;
				
				// Second triangle closes the quad: end on both sides, then start on the far side.
				vertices1 [pointCount] = point.position + pointRotDir2;
				vertices1 [pointCount + 1] = point.position - pointRotDir2;
				vertices1 [pointCount + 2] = lastPoint.position - pointRotDir1;
				
				indices [pointCount] = pointCount;			
				indices [pointCount + 1] = pointCount + 1;
				indices [pointCount + 2] = pointCount + 2;
				uvs1 [pointCount] = new Vector2 (0,uEnd);
				uvs1 [pointCount+1] = new Vector2 (this.uvScale.y,uEnd);	
				uvs1 [pointCount+2] = new Vector2 (this.uvScale.y,prevSide);
							
				colors[pointCount] = new Color(1,0,1);
				colors[pointCount+1] = new Color(1,0,1);
				colors[pointCount+2] = new Color(1,0,1);
				pointCount += 3;
				
				if (doubleSided)
				{
					vertices1 [pointCount] = lastPoint.position+ pointRotDir1;
					vertices1 [pointCount + 1] = point.position + pointRotDir2;
					vertices1 [pointCount + 2] = lastPoint.position - pointRotDir1;
					// Assign nodes and indices
					indices [pointCount] = pointCount + 2;
					indices [pointCount + 1] = pointCount + 1;
					indices [pointCount + 2] = pointCount;
					uvs1 [pointCount] = new Vector2 (0,prevStart);
					uvs1 [pointCount+1] = new Vector2 (0,uEnd);	
					uvs1 [pointCount+2] = new Vector2 (this.uvScale.y,prevSide);			
											
					
					colors[pointCount] = new Color(1,0,0);
					colors[pointCount+1] = new Color(1,0,0);
					colors[pointCount+2] = new Color(1,0,0);						
					pointCount += 3;
					
					vertices1 [pointCount] = point.position + pointRotDir2;
					vertices1 [pointCount + 1] = point.position - pointRotDir2;
					vertices1 [pointCount + 2] = lastPoint.position - pointRotDir1;
					
					indices [pointCount] = pointCount + 2;			
					indices [pointCount + 1] = pointCount + 1;
					indices [pointCount + 2] = pointCount;
					
					uvs1 [pointCount] = new Vector2 (0,uEnd);
					uvs1 [pointCount+1] = new Vector2 (this.uvScale.y,uEnd);	
					uvs1 [pointCount+2] = new Vector2 (this.uvScale.y,prevSide);
								
					colors[pointCount] = new Color(1,0,1);
					colors[pointCount+1] = new Color(1,0,1);
					colors[pointCount+2] = new Color(1,0,1);						
			
					pointCount += 3;
				}
				
				
				lastPoint = point;
				prevStart = uEnd;
				uStart = uEnd;	
				prevSide = prevStart;
			}	
			
			// Vertices were built from world positions and the mesh is drawn in local space; only
			// the written slots are converted, and the rest stay zero.
			for (int v = 0; v < pointCount; v++)
				vertices1 [v] = transform.InverseTransformPoint(vertices1 [v]);
			mesh.vertices = vertices1;
			mesh.uv = uvs1;
			mesh.triangles = indices;
			mesh.colors = colors;	
			mesh.RecalculateNormals();
			
			MeshCollider mc = GetComponent<MeshCollider>();
			if (mc) {
				// Clearing before reassigning makes the collider pick up the rebuilt mesh.
				mc.sharedMesh = null;
				mc.sharedMesh = mesh;
			}
	}
	
	void  Update (){	 
		generateMesh ();
	}
}
