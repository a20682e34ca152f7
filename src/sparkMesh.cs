/*
 * Draws a pool of simple quad particles without a particle system. Each frame, Update emits
 * emitionRate new parts, draws the live ones with Graphics.DrawMesh, and then removes the dead
 * ones. A part ages and moves along its own forward axis using real time scaled by its speed. The
 * quad mesh is built from the sibling sparkEffect size, and it runs in edit mode too.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class sparkMesh : MonoBehaviour {
		
	public Mesh mesh;
	public Material mat;
	/// <summary>
	/// Builds a flat quad spanning plus and minus size on X and Z, lifted 0.01 units, from two
	/// triangles. It needs a sparkEffect on the same object.
	/// </summary>
	void Reset() {
		Vector2 size = GetComponent<sparkEffect>().size;
		mesh = new Mesh();
		mesh.name = "Scripted_Plane_New_Mesh";
		mesh.vertices = new Vector3[] {
			new Vector3( - size.x, 0.01f, - size.y),
			new Vector3( size.x, 0.01f, - size.y),
			new Vector3( size.x, 0.01f, size.y),
			new Vector3( - size.x, 0.01f, size.y)
		}; 
	    mesh.uv = new Vector2[] {
			new Vector2( 0, 0),
			new Vector2( 0, 1),
			new Vector2( 1, 1),
			new Vector2( 1, 0)
		}; 
	    mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
	    mesh.RecalculateNormals ();
	}
	void Start () {
		Reset();

	}
	public int emitionRate;

	public float size = 0.5f;
	public float speed = 1f;
	public float life = 1f;

	public Vector3 angleOffset = Vector3.zero;
	
	public Vector3 angleMinRange = Vector3.zero;
	public Vector3 angleMaxRange = Vector3.one * 360f;
	
	public void Emit(int amount=1) {
		Emit(transform.position,amount);
	}
	/// <summary>
	/// Random.Range with ints excludes the upper bound, so scale is size divided by 1 to 9, life is
	/// 1 to 9 times life, and speed is 5 to 9 times speed. The pool check runs before each add, so
	/// the pool can reach 101 parts.
	/// </summary>
	public void Emit(Vector3 pos,int amount) {
		for(;amount>0;amount--) {
			if(parts.Count>100) {
				return;
			}
			part p = new part(
						pos,
						Quaternion.Euler(angleOffset) * Quaternion.Euler(
							Random.Range(angleMinRange.x,angleMaxRange.x),
							Random.Range(angleMinRange.y,angleMaxRange.y),
							Random.Range(angleMinRange.z,angleMaxRange.z)
						),
						Vector3.one /(float)Random.Range(1,10) * size,
						Random.Range(1,10)*life,
						Random.Range(5,10)*speed,
						this
						);
			parts.Add(p);
		}
	}
	
	/// <summary>
	/// Adds one part with explicit values, but only while fewer than 100 exist.
	/// </summary>
	public void Emit(Vector3 pos,Quaternion rot,Vector3 size,float life,float speed) {
		if(parts.Count<100) {
			part p = new part(pos,rot,size,life,speed,this);
			parts.Add(p);
		}
	}
	
	void Draw() {
		foreach(part p in parts) {
			p.draw();
		}
	}
	
	public class part {
		Vector3 pos;
		Quaternion rot;
		Vector3 size;
		float life;
		float speed;
		sparkMesh aowner;
		float sTime;
		/// <summary>
		/// The start time is real time, so parts keep ageing while Time.timeScale is zero.
		/// </summary>
		public part(Vector3 Pos,Quaternion Rot,Vector3 Size,float Life,float Speed,sparkMesh Aowner) {
			pos = Pos;
			rot = Rot;
			size = Size;
			life = Life;
			speed = Speed;
			aowner = Aowner;
			sTime = Time.realtimeSinceStartup;
		}
		
		/// <summary>
		/// DrawMesh queues the quad for the current frame only, so each part must be drawn again
		/// every frame.
		/// </summary>
		public void draw(int layer=0) {
			update();
			if(life<0f) 
				return;
			
			Matrix4x4 m = Matrix4x4.TRS(pos,rot,size);
			Graphics.DrawMesh(aowner.mesh,m,aowner.mat,layer);
			
		}
		void update() {
			// Speed scales both ageing and movement. With speed 5 and 0.02 s of real time, dTime
			// is 0.1, so life drops by 0.1 and the part moves 0.1 units forward.
			float dTime = (Time.realtimeSinceStartup-sTime) * speed;
			sTime = Time.realtimeSinceStartup;
			
			life-=dTime;
			if(life<0f) 
				return;
			Vector3 dir = rot * Vector3.forward;
			
			pos += dir * dTime ;
		}
		public bool isDied() {
			return life<0f;
		}
		
	}
	
	List<part> parts = new List<part>();
	
	void CleanUp() {
		// Steps back after each removal so that the next part is not skipped.
		for(int i=0;i<parts.Count;i++) {
			if(parts[i].isDied()) {
				parts.RemoveAt(i);
				i--;
			}
		}
	}
	
	void Update () {
		// Order matters: parts made this frame are drawn at once, and parts that died during Draw
		// are removed afterwards.
		Emit(emitionRate );
		Draw();
		CleanUp();
	
	}
}
