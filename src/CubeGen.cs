/*
 * A quadtree patch of one cube face of a planet. It requests a mesh and a texture from
 * ThreadPooler, polls those jobs every fifth frame, and once both are applied it marks itself
 * Ready, starts the root's populators and gives back its thread slot. DynamicSubdiv calls
 * SubDivide and Reduce. SubDivide spawns four hidden children over the quarters of subRect, and
 * Split swaps the parent's renderer for theirs only once all four are Ready.
 */
using UnityEngine;
using System;

public class CubeGen : MonoBehaviour {

	/// <summary>
	/// This is a per-job state machine. It shadows the global GenState that the generators use,
	/// which is why those are written global::GenState.
	/// </summary>
	enum GenState {None, Requested, Started, Done};

	public bool distort = true;
	public Mesh mesh;
	public Side side;
	public IPlanetSampler planet;

	public bool Ready;
	public bool AutoGenTexture = true;

	public bool GenHeightOffset = true;
	public int SubDivs = 1;
	public CubeGen[] children;
	private TextureGenerator texGen;
	private IMeshGenerator meshGen;
	PlanetSettings settings;
	public bool Splitting;
	int lastRes = 0;
	/// <summary>
	/// These counters are shared by every patch. At most one finished texture and one finished mesh
	/// are applied per frame, and LateUpdate resets both to 0.
	/// </summary>
	public static int DoneTexThisUpdate = 0;
	public static int DoneMeshThisUpdate = 0;
	/// <summary>
	/// This is the part of the face the patch covers: x and y are the offset, and width and height
	/// are the size. MeshGenV1 reads it to place vertices.
	/// </summary>
	public Rect subRect;
	int updatefreq = 5;
	public IPopulator[] populators;

	GenState texState;
	GenState meshState;


	int updatecounter = 0;
	// Use this for initialization
	void Start () {
		planet = (IPlanetSampler)transform.root.GetComponent(typeof(IPlanetSampler));
		settings = transform.root.GetComponent<PlanetSettings>();
		renderer.material = settings.material;
		
		mesh = new Mesh();
		Splitting = false;
		Ready = false;
		GenMesh();
		GenTexture();
		// A random start phase spreads the polling of sibling patches over different frames.
		updatecounter = UnityEngine.Random.Range(0, updatefreq);
		
		if(SubDivs == 0 || SubDivs == 1)
		{
			foreach(var populator in transform.root.GetComponents(typeof(IPopulator))) {
				Debug.Log(populator);
				
			}
		
			// Only the top levels fetch populators from the root. Deeper patches inherit the array
			// from their parent in SubDivide.
			populators = Array.ConvertAll(transform.root.GetComponents(typeof(IPopulator)), x => (IPopulator)x);
			

		}
	}
	
	// Update is called once per frame
	void Update () {
		
		updatecounter ++;
		updatecounter = updatecounter % updatefreq;
		if (updatecounter == 0) {
			UpdateTextureGen ();
			UpdateMeshGen ();
		if (Splitting) {
				Split ();
			}
		}
	}
	
	void OnDestroy()
	{
		// This returns the thread slot and marks any job still held as Aborted, then frees the
		// patch's own texture and mesh.
		if(GotThread)
		{
			RenderSettings.Instance.CurrentThreads--;
			GotThread = false;
		}
		if(texGen != null)
			texGen.state = global::GenState.Aborted;
		if(meshGen != null)
			meshGen.State = global::GenState.Aborted;
		Destroy(renderer.material.mainTexture);
		Destroy(mesh);
	}
	
	public void SubDivide()
	{
		if(SubDivs > RenderSettings.Instance.MaxSubDiv)
		{
			return;
		}
		if(Ready)
		{
			
			if(children == null || children.Length == 0)
			{
				Splitting = true;
				children = new CubeGen[4];
				for (int quadrant = 0; quadrant < 4; quadrant++) {
					var go = new GameObject("Child" + quadrant);
					go.transform.parent = transform;
					go.transform.localScale = Vector3.one;
					go.transform.localPosition = Vector3.zero;
					go.transform.localRotation = Quaternion.identity;
					
					go.AddComponent<MeshFilter>();
					go.AddComponent<MeshRenderer>();
					go.AddComponent<DynamicSubdiv>();
					go.AddComponent<CubeGenDebug>();
					// The child stays hidden until Split shows it, so the parent keeps drawing
					// while its children generate.
					go.GetComponent<MeshRenderer>().enabled = false;
					children[quadrant] = go.AddComponent<CubeGen>();
					children[quadrant].populators = this.populators;
					children[quadrant].planet = planet;
					children[quadrant].side = side;
					children[quadrant].SubDivs = SubDivs + 1;
					children[quadrant].renderer.material = renderer.material;
					Rect childRect = subRect;
					childRect.width /= 2;
					childRect.height /=2;
					// Quadrant 0 sits at the origin, 1 is shifted in x, 2 in x and y, and 3 in y.
					// For example, subRect (0,0,1,1) gives child 2 the rect (0.5,0.5,0.5,0.5).
					if (quadrant == 1 || quadrant == 2) {
						childRect.x += childRect.width;
					}
					if (quadrant == 2 || quadrant == 3) {
						childRect.y += childRect.height;
					}
					children[quadrant].subRect = childRect;
				}
			}
		}
	}
	
	internal void Reduce()
	{
		Splitting = false;
		
		// This shows the patch again, then destroys its children through Release. Release
		// recurses, so every descendant aborts its jobs and returns its thread slot.
		GetComponent<MeshRenderer>().enabled = true;
		if(children != null)
		{
			foreach(var gen in children)
			{
				gen.Release();
				Destroy(gen.gameObject);
			}
		}
		children = null;
	}
	
	private void Release()
	{

		if(children != null)
		{
			foreach(var gen in children)
			{
				gen.Release();
				Destroy(gen.gameObject);
			}
		}
		children = null;
		if(GotThread)
		{
			RenderSettings.Instance.CurrentThreads--;
			GotThread = false;
		}
		if(texGen != null)
			texGen.state = global::GenState.Aborted;
		if(meshGen != null)
			meshGen.State = global::GenState.Aborted;
	}
	
	public void Split()
	{
		
		bool ready = true;
		foreach(var gen in children)
		{
			if (!gen.Ready) {
				ready = false;
				break;
				//We'll get called next frame hopefully..
			}
			
		}
		// The parent is hidden and the children are shown in the same call, so this area is drawn
		// by exactly one level at a time.
		if(ready)
		{
			GetComponent<MeshRenderer>().enabled = false;
			foreach(var gen in children)
			{
				gen.Activated();
			}
			Splitting = false;
		}
	}
	
	void Activated()
	{
		GetComponent<MeshRenderer>().enabled = true;
	}
	
	public bool GotThread;
	
	public void QueueTextureGeneration()
	{
		var gen = ThreadPooler.Instance.RequestTextureGen(this);
		if(gen != null)
		{
			texState = GenState.Started;
			texGen = gen;
		}
	}
	
	public void GetThread()
	{
		// A patch holds at most one slot of the global CurrentThreads count. CheckReady, Release
		// and OnDestroy give it back.
		if (GotThread) {
			return;
		}
		if (RenderSettings.Instance.IsThreadFree ()) {
			RenderSettings.Instance.CurrentThreads++;
			GotThread = true;
		}
	}
	
	public void UpdateTextureGen()
	{
		if(texState == GenState.Requested)
		{
			GetThread();
			QueueTextureGeneration();
		}else if(texState == GenState.Started)
		{
			TextureGenTryFinish();
		}
	}
	
	public void UpdateMeshGen()
	{
		if(meshState == GenState.Requested)
		{
			GetThread();
			QueueMeshGeneration();
		}else if(meshState == GenState.Started)
		{
			MeshGenTryFinish();
		}
	}
	
	public void TextureGenTryFinish() {
		// The texture is applied only when the job is Done and no other patch has uploaded a
		// texture this frame. Otherwise it waits for a later poll.
		if(texGen.state == global::GenState.Done && DoneTexThisUpdate == 0)
		{

			var tex = new Texture2D(RenderSettings.Instance.TextureRes, RenderSettings.Instance.TextureRes, TextureFormat.ARGB32, false);
			tex.wrapMode = TextureWrapMode.Clamp;
			tex.SetPixels32(texGen.tempColors);
			
			tex.Apply(false, true);
			renderer.material.mainTexture = tex;
			// _SubDiv is 1/2^(SubDivs+1): SubDivs 1 gives 0.25, and each deeper level halves it.
			renderer.material.SetFloat("_SubDiv", ((1.0f / Mathf.Pow(2, SubDivs + 1))));
			texGen.Collect();
			texGen = null;
			DoneTexThisUpdate++;
	
			texState = GenState.Done;
			CheckReady();
		}
	}
	
	void MeshGenTryFinish()
	{
		if(meshGen.State == global::GenState.Done && DoneMeshThisUpdate == 0)
		{

			mesh.vertices = meshGen.Verts;
			mesh.SetIndices(meshGen.Tris, MeshTopology.Triangles, 0);
			mesh.uv = meshGen.Uvs;
			if(meshGen.Tangents != null)
			mesh.tangents = meshGen.Tangents;
			// Bounds are recalculated from the new vertices before the collider below is sized to
			// them. DynamicSubdiv tests against that collider.
			mesh.RecalculateBounds();
			mesh.normals = meshGen.Normals;
			
			
			if (GetComponent<BoxCollider> () == null)
			{
				gameObject.AddComponent<BoxCollider>();
			}
			var col = GetComponent<BoxCollider>();
			col.center = mesh.bounds.center;
			col.size = mesh.bounds.size;

			
			// Collect resets the generator's state, and the reference is dropped so a later
			// request starts a new job.
			meshGen.Collect();
			meshGen = null;
			DoneMeshThisUpdate++;

			gameObject.GetComponent<MeshFilter>().mesh = mesh;
			
			meshState = GenState.Done;
			CheckReady();
		}

		
		
	}
	
	
	
	public void QueueMeshGeneration()
	{
		var gen = ThreadPooler.Instance.RequestMeshGen(this);
		if(gen != null)
		{
			meshState = GenState.Started;
			meshGen = gen;
		}		
	}


	
	public void GenMesh()
	{
		// A request while a job is Requested or Started is ignored with a warning. From None or
		// Done, the job restarts and Ready is cleared.
		if(meshState != GenState.None && meshState != GenState.Done)
		{
			Debug.LogWarning("Mesh gen requested when state" + meshState);
			return;
		}
		meshState = GenState.Requested;
		Ready = false;
	}
	
	
	public void GenTexture()
	{
		if(texState != GenState.None && texState != GenState.Done)
		{
			Debug.LogWarning("Texture gen requested when state" + texState);
			return;
		}
		texState = GenState.Requested;
		Ready = false;
	}
	
	public void CheckReady()
	{
		if (Ready) {
			return;
		}
		// Both jobs must be Done. The populators then start as coroutines on this patch, and the
		// thread slot is released.
		if (meshState == GenState.Done && texState == GenState.Done) {
			Ready = true;
			if (populators != null) {
				foreach (var populator in populators) {
		
					StartCoroutine (populator.Populate (this));
				}
			}
			if (GotThread) {
				RenderSettings.Instance.CurrentThreads--;
				GotThread = false;
			}
		}
	}
	
	
	public void LateUpdate()
	{
		DoneTexThisUpdate = 0;
		DoneMeshThisUpdate = 0;
	}
        
	
}
