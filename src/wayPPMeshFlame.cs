/*
 * Builds a flame-like mesh along the child transforms of its object, one section per segment
 * between consecutive children. Start adds a MeshFilter and a MeshRenderer with the given material
 * when none exist, and caches the sibling wayPointsPath. generateMesh runs from Update and
 * OnDrawGizmos. With checkScore it rebuilds only when the number of leading scored lines changes,
 * and each section's size follows its line's score.
 */
using UnityEngine;

[RequireComponent(typeof(wayPointsPath))]
public class wayPPMeshFlame : MonoBehaviour {
	public float width = 1.0f;		// Width of the mesh
	public float height = 1.0f;
	public float maxUValue = 1;		// Max value of U
	public float vFactor = 1;
	public Material material;
	public Vector3 flameOffset = Vector3.zero;
	public bool checkScore = true;
	private float lastPathLength;
	public int lastPathCount;
	private wayPointsPath wpp;
	private float lastUTime;
	
	void Start () {		
		if (GetComponent<MeshFilter>() == null) {				 
			Mesh mesh = new Mesh ();
			mesh.name = "testMesh";
			mesh.Clear();
			var mesh_filter = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));
			mesh_filter.mesh = mesh;
			var mesh_renderer = (MeshRenderer)gameObject.AddComponent(typeof(MeshRenderer));
			mesh_renderer.renderer.material = material;			
		}
		wpp = GetComponent<wayPointsPath>();
	}
	
	float getPathLength() {
		if (transform.childCount < 2)
			return 0;	
		
		float length = 0;
		Transform point1 = transform.GetChild (0);
		for (int i = 1; i < transform.childCount; i++) {
			Transform point2 = transform.GetChild (i);
			
			length += (Vector3.Distance (point1.position, point2.position));
			// update last point
			point1 = point2;
		}		
		return length;	
	}
	
	int getPathCount() {
		if (transform.childCount < 2)
			return 0;
		// Counts lines from the start of the path up to the first one without a score. Without a
		// path component, every line counts.
		int nodesCount = 0;
		for (int i = 0; i < transform.childCount - 1; i++) {
			if (wpp != null && wpp.getLineScore(i) < 0)
				break;
			nodesCount ++;
		}
		return nodesCount;
		
	}
	
	void generateMesh () {		
		if (transform.childCount < 2)
			return;
		
		if (checkScore) {
			int nodesCount = getPathCount ();
			if (nodesCount == lastPathCount)
				return;
			lastPathCount = nodesCount;
		} else {
			lastPathCount = transform.childCount;
		}
		
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		mesh.Clear();		
		
		// The arrays hold twelve entries per counted line, but the loop fills one section fewer.
		// The last twelve entries stay zero, so their triangles all use vertex 0.
		int nodesCount1 =lastPathCount*12;
		Vector3[] vertices1 = new Vector3[nodesCount1];
		int[] indices = new int[nodesCount1];
		Vector2[] uvs1 = new Vector2[nodesCount1];
		
		Transform lastPoint = transform.GetChild (0);
		
		int pointCount = 0;
		float uStart = 0;
		float scoreLp = 0;
		
		for (int i = 1; i < lastPathCount; i++) {
			Transform point = transform.GetChild (i);
				
			// Higher line scores give smaller sections. Factors below 0.9 are halved and then
			// smoothed with the previous factor, starting from 0. For example, two lines scored 0
			// give factor 1 each, so scoreLp goes 0.5 then 0.75. A line scored 0.2 gives 0.8,
			// which is halved to 0.4.
			float score = checkScore?(1 - wpp.getLineScore(i-1)):1;
			
			if (score < 0.9)
				score /= 2;
			scoreLp = Mathf.Lerp(scoreLp, score, 0.5f);
			
			
			
			Vector3 dir1 = lastPoint.position - point.position;			
			
			Quaternion lookToLastq = Quaternion.LookRotation(dir1);
			// Turning the look direction 90 degrees about up gives a sideways frame. At inner
			// joints it is blended halfway with the neighbouring segment's direction, so the
			// offsets follow the bend of the path.
			Quaternion pToDirq = lookToLastq * Quaternion.AngleAxis(90,Vector3.up);
			Quaternion pToDirq1 = pToDirq;
			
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
				
			
			// U grows by the squared segment length times vFactor. A segment of length 2 with
			// vFactor 1 advances U by 4.
			float uEnd = uStart + dir1.sqrMagnitude * vFactor;
			
			Vector3 points_v1 = pToDirq * (Vector3.up * height * scoreLp);			
			Vector3 points_v0 =  pToDirq1 * (Vector3.up * height * scoreLp); 
			Vector3 points_h1 = pToDirq * (Vector3.forward * - width * scoreLp);					
			Vector3 points_h0 =  pToDirq1 * (Vector3.forward * - width * scoreLp);
			
			Vector3 hvV0 = points_v0 + points_h0;			
			Vector3 hvV1 = points_v1 + points_h1;
			
			vertices1 [pointCount] = lastPoint.position + hvV0 + flameOffset;
			vertices1 [pointCount + 1] = point.position + hvV1 + flameOffset;			
			vertices1 [pointCount + 2] = lastPoint.position + flameOffset;
			
			// Assign nodes and indices
			indices [pointCount + 2] = pointCount;
			// Each triangle spans from the path line (V 0) to the offset edge (V maxUValue). This
			// first pair takes its indices in reverse order, flipping its winding relative to the
			// mirrored pair below.
			indices [pointCount + 1] = pointCount + 1;
			indices [pointCount] = pointCount + 2;
			
			uvs1 [pointCount] = new Vector2 (uStart,maxUValue);
			uvs1 [pointCount+1] = new Vector2 (uEnd,maxUValue);	
			uvs1 [pointCount+2] = new Vector2 (uStart,0);						
			pointCount += 3;
			
			vertices1 [pointCount] = point.position + hvV1 + flameOffset;
			vertices1 [pointCount + 1] = point.position + flameOffset;
			vertices1 [pointCount + 2] = lastPoint.position + flameOffset;
			
			indices [pointCount + 2] = pointCount;			
			indices [pointCount + 1] = pointCount + 1;
			indices [pointCount] = pointCount + 2;
			
			uvs1 [pointCount] = new Vector2 (uEnd,maxUValue);
			uvs1 [pointCount+1] = new Vector2 (uEnd,0);	
			uvs1 [pointCount+2] = new Vector2 (uStart,0);
						
			pointCount += 3;
			
			// The second pair mirrors the sideways offset and keeps the upward part.
			hvV0 = points_v0 - points_h0;			
			hvV1 = points_v1 - points_h1;;
			
			vertices1 [pointCount] = lastPoint.position + hvV0 + flameOffset;
			vertices1 [pointCount + 1] = point.position + hvV1+ flameOffset;
			vertices1 [pointCount + 2] = lastPoint.position + flameOffset;
			
			// Assign nodes and indices
			indices [pointCount] = pointCount;
			indices [pointCount + 1] = pointCount + 1;
			indices [pointCount + 2] = pointCount + 2;						
			
			uvs1 [pointCount] = new Vector2 (uStart,maxUValue);
			uvs1 [pointCount+1] = new Vector2 (uEnd,maxUValue);	
			uvs1 [pointCount+2] = new Vector2 (uStart,0);
			
			pointCount += 3;
			
			vertices1 [pointCount] = point.position + hvV1 + flameOffset;
			vertices1 [pointCount + 1] = point.position + flameOffset;
			vertices1 [pointCount + 2] = lastPoint.position + flameOffset;
			
			indices [pointCount] = pointCount;			
			indices [pointCount + 1] = pointCount + 1;
			indices [pointCount + 2] = pointCount + 2;
			
			uvs1 [pointCount] = new Vector2 (uEnd,maxUValue);
			uvs1 [pointCount+1] = new Vector2 (uEnd,0);	
			uvs1 [pointCount+2] = new Vector2 (uStart,0);
			
			pointCount += 3;
			
			lastPoint = point;
				
			uStart = uEnd;
		}	
		
		// Positions were built in world space, so they are converted to this object's local space
		// before going into the mesh.
		for (int v = 0; v < pointCount; v++)
			vertices1 [v] = transform.InverseTransformPoint(vertices1 [v]);
		mesh.vertices = vertices1;
		mesh.uv = uvs1;
		mesh.triangles = indices;
		mesh.RecalculateNormals();
	}
	
	void OnDrawGizmos () {
		lastUTime = Time.time;
		// Rebuilding here keeps the mesh in step with the path while editing.
		generateMesh ();
	}
	
	void  Update (){	 
		generateMesh ();
	}
}
