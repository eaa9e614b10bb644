/*
 * Builds the mesh for one CubeGen patch. GenMesh samples a grid over the patch's part of a cube
 * face, bends it onto a sphere, scales it, orients it by side and lifts it by sampled height, then
 * builds triangle indices and per-vertex normals. The state field is shared with the main thread,
 * which sets Aborted through Collect or CubeGen; GenMesh checks it after each row. Vertex, normal
 * and uv buffers are allocated once from MeshResolution.
 */
using UnityEngine;
using System;

public class MeshGenV1 : IMeshGenerator {
	
	public GenState state;
	public Color32[] tempColors;
	public Vector2[] uvs;
	public int[] tris;
	public Vector3[] verts;
	/// <summary>
	/// These hold one extra row and column past the patch edge. They are sampled only so that edge
	/// normals can be computed and are not part of the mesh.
	/// </summary>
	public Vector3[] vertStripH;
	public Vector3[] vertStripV;
	public Vector3[] normals;
	
	public MeshGenV1()
	{
		int vertLength = RenderSettings.Instance.MeshResolution;		
		verts = new Vector3[vertLength * vertLength];
		vertStripH = new Vector3[vertLength + 1];
		vertStripV = new Vector3[vertLength + 1];
		normals = new Vector3[vertLength * vertLength];
		uvs = new Vector2[vertLength * vertLength];

	}
	#region IMeshGenerator implementation
	public	GenState State {
		get {
			return state;
		}
		set {
			state = value;
		}
	}
	public	int[] Tris {
		get {
			return tris;
		}
		set {
			tris = value;
		}
	}
	public	Vector3[] Verts {
		get {
			return verts;
		}
		set {
			verts = value;
		}
	}
	public	Vector3[] Normals {
		get {
			return normals;
		}
		set {
			normals = value;
		}
	}
	public	Vector2[] Uvs {
		get {
			return uvs;
		}
		set {
			uvs = value;
		}
	}
	public	Vector4[] Tangents {
		get {
			return null;
		}
	}
	
	public	void Collect()
	{
		// Collecting during generation flags it to stop; otherwise it returns to Idle for reuse.
		// Locked with the end of GenMesh, so an abort can't land after Done and leave it Aborted.
		lock (this)
		{
			if(state == GenState.Generating)
			{
				state = GenState.Aborted;
			}else
			{
				state = GenState.Idle;
			}
		}
	}
	
	public void GenMesh(CubeGen gen, IPlanetSampler planet)
	{
		try
		{
		state = GenState.Generating;
		int vertLength = RenderSettings.Instance.MeshResolution;
		float half = vertLength  / 2f;
		 
		var rect = gen.subRect;
		for (int x = 0; x < vertLength + 1; x++)
		{
			for (int y = 0; y < vertLength + 1; y++)
			{


				float height = 0.0f;
				// This is the grid position in face units: rect.x*(vertLength-1) offsets to the
				// patch, and x*rect.width steps within it, so a rect of width 0.5 spans half the
				// face.
				float xx = (rect.x * (vertLength - 1)) + x * rect.width;
				float yy = (rect.y * (vertLength - 1)) + y * rect.height;
				float zz = height;
											
				// This maps 0..vertLength-1 to -1..1. With vertLength 16, half is 8, so xx 0 gives
				// -1 and xx 15 gives 1. zz is 0, so dz is always -1, the flat face before
				// rotation.
				float dx = (xx- half + 0.5f)/(half - 0.5f);
				float dy = (yy - half + 0.5f)/(half - 0.5f);
				float dz = (zz - half + 0.5f)/(half - 0.5f);
				
				
				float nx = dx;
				float ny = dy;
				float nz = dz;
				
				if(gen.distort)
				{
					// This is the cube-to-sphere mapping. For example, corner (1,1,-1) becomes
					// three components of sqrt(1/3), which has length 1.
					ny = dy * Mathf.Sqrt(1-dx*dx/2-dz*dz/2+dx*dx*(dz*dz)/3);
					nx = dx * Mathf.Sqrt(1-dz*dz/2-dy*dy/2+dz*dz*(dy*dy)/3);
					nz = dz * Mathf.Sqrt(1-dy*dy/2-dx*dx/2+dy*dy*(dx*dx)/3);
				}
				
				
				
				ny*=planet.Size;
				nx*=planet.Size;
				nz*=planet.Size;
				///We have a spherical cube!
				Vector3 cur;
				// Each side permutes and flips the axes to turn this one face onto its own cube
				// face.
				switch (gen.side) {
				case Side.Top:
					cur = new Vector3(ny, -nz, nx);
						break;
				case Side.Bottom:
					cur = new Vector3(-ny, nz, nx);
					break;
				case Side.Left:
					cur = new Vector3(nx, -ny, nz);
					break;
				case Side.Right:
					cur = new Vector3(-nx, -ny, -nz);
					break;
				case Side.Front:
					cur = new Vector3(nz, -ny, -nx);
					break;
				case Side.Back:
					cur = new Vector3(-nz, -ny, nx);
					break;
				default:
					throw new InvalidOperationException("Unknown side!");
				}
				
				// Halving gives a radius of Size/2. The height offset pushes outward along the
				// unit direction by SurfaceHeight times the sampled height.
				cur *= 0.5f;
				if(gen.GenHeightOffset) {
					cur += planet.SurfaceHeight * cur.normalized * planet.GetHeight(cur.normalized);
				}
				
				if(x == vertLength)
				{
					vertStripH[y] = cur;
				}
				else if(y == vertLength)
				{
					vertStripV[x] = cur;
				}else{
					
					float xcoord = x / (float) (vertLength - 1);
					float ycoord = y / (float) (vertLength - 1);
					// Vertices are stored by x then y at index vertLength*x + y, with uv running
					// 0..1 over the vertLength-1 steps.
					uvs[vertLength * x +  y] = new Vector2(xcoord, ycoord);
					verts[vertLength * x + y] = cur;
				}
				
				
			
			}
			if(state == GenState.Aborted)
			{
				state = GenState.Idle;
				return;
			}
		}
		
		
	        // There are two triangles per grid cell, so vertLength 16 gives 15*15 cells and 1350
	        // indices.
	        var tri_length = (vertLength - 1) * (vertLength - 1) * 3 * 2;
		tris = new int[tri_length];
		var count = 0;
		for(int j = 0; j < vertLength - 1; ++j) {
			for(int i = 0; i < vertLength - 1; ++i ) {
				tris[count++]= j * vertLength + i;
				tris[count++]= (j + 1) * vertLength + i;
				tris[count++]= j * vertLength + i+1;
				tris[count++]= (j + 1) * vertLength + i;
				tris[count++]= (j + 1) * vertLength + i + 1;
				tris[count++]= j * vertLength + i+1;
			}
			if(state == GenState.Aborted)
			{
				state = GenState.Idle;
				return;
			}
		}
		for(int x = 0; x < vertLength; ++x) {
			for(int y = 0; y < vertLength; ++y) {
				var center = verts[vertLength * x +  y];
				// The normal is the cross product of the directions to the next vertex in x and in
				// y. The last column and row use the strip samples instead.
				var right = (x == vertLength - 1) ? (vertStripH[y] - center).normalized : (verts[vertLength * (x + 1) +  y] - center).normalized;
				var down = (y == vertLength -1) ? (vertStripV[x] - center).normalized : (verts[vertLength * x +  (y + 1)] - center).normalized;
				
				var normal = Vector3.Cross(right, down);
				
				normals[vertLength * x +  y] = normal.normalized;
			}
			if(state == GenState.Aborted)
			{
				state = GenState.Idle;
				return;
			}
		}
		}catch( Exception e)
		{
			Debug.Log("There was an error in meshgen");
			Debug.LogException(e);
			state = GenState.Aborted;
		}
		// A failed or aborted job ends Idle; otherwise Done.
		lock (this)
		{
			if(state == GenState.Aborted)
			{
				state = GenState.Idle;
			}else
			{
				state = GenState.Done;
			}
		}
	}
	#endregion
}
