/*
 * Scene-wide singleton holding render and threading settings: Awake registers the first instance
 * in Instance and destroys any later duplicate component. Other code asks IsThreadFree, which
 * compares CurrentThreads with ThreadLimit, and OnGUI prints the current thread count in a color
 * for its load. Update handles debug keys: F3 toggles wireframe, applied in OnPreRender; F4 and F5
 * set sun shadows; 8 re-inits the thread pool. The menu properties switch effects on child
 * components only when their value changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class RenderSettings : MonoBehaviour
{
	public static RenderSettings Instance;

	public int ThreadLimit = 3;
	
	public int TextureRes;
	
	public int MeshResolution = 80; // the maximum mesh resolution we'll allow; this is tied to mesh density tick options in the menu
	
	public int MaxSubDiv = 9; // Maximum octree subdivisions, essentially max LOD, 10 is outrageously high but doable 
	
	public int CurrentThreads;
	
	public float secondsAhead = 5f; // how far ahead of the ship, in seconds, tiles look when deciding to split
	
	private ThreadPooler pool;
	
	public GameObject ship;
	public bool dovfx;

	public Material debugMat;

	public List<GameObject> vfx;
	public Light sun;

	public bool wireframe;
	public bool dodebug;
	
	
	/// <summary>
	/// These start false, so a first setter call with true enables the effects, while a first call
	/// with false does nothing.
	/// </summary>
	private bool bloom, aa, particles, shadows; // actual values
	private bool grass = true, features = true;
	
	// Init values
	public void Awake()
	{
		if (Instance != null)
		{
			Debug.LogError("A RenderSettings already exists! There can only be one!",this.gameObject);
			// Destroys only this component, not its GameObject; Instance keeps pointing at the
			// first one.
			Destroy(this);
			return;
		}
			
		RenderSettings.Instance = this;
		pool = new ThreadPooler();
		
		if ( ship == null) 
		{
			ship = GameObject.Find("Space_Shooter"); // can't serialize this, needs a hard date
		}
	}
	
	// controls how quickly parent quads split, limits engine lag
	public bool IsThreadFree()
	{
		// True while fewer than ThreadLimit threads run, e.g. 2 of 3 is free and 3 of 3 is not.
		return CurrentThreads < ThreadLimit;
	}
	
	public void OnGUI()
	{
	
		GUI.color = Color.red; //threads maxxed out
		// White at 0, green at 1 or 2, and red otherwise, from the default set above.
		if (CurrentThreads == 0) { 
			GUI.color = Color.white; // bone idle
		}	
	
		else if (CurrentThreads <= 2) {
			GUI.color = Color.green;
		}
		
		else if (CurrentThreads == ThreadLimit) { // thread maxxed out
			GUI.color = Color.red;
		}
		
		
		
		GUI.Label(new Rect(0,200,400,400),CurrentThreads.ToString());
	
	}
	
	private void UpdateVFX() 
	{
		foreach (GameObject go in vfx) {
			go.SetActive(dovfx);
		}
			
		if (dovfx) {
			sun.shadows = LightShadows.Hard;

		}
		else {
			sun.shadows = LightShadows.None;

		}
		
		
		foreach (PostEffectsBase effBase in GetComponentsInChildren<PostEffectsBase>()) 
		{
			effBase.enabled = dovfx;
		}
		
	}

	void OnPreRender () 
	{          
		GL.wireframe = wireframe;
	}
	
	public void Update() {
		if (Input.GetKeyDown(KeyCode.F3)) {
			wireframe = !wireframe;
		}
		// GetKey, not GetKeyDown: the shadow mode is set on every frame the key is held.
		if (Input.GetKey(KeyCode.F4)) 
		{
			sun.shadows = LightShadows.None;
		}
		if (Input.GetKey(KeyCode.F5)) 
		{
			sun.shadows = LightShadows.Hard;
		}
		if (Input.GetKey(KeyCode.Alpha8)) {
			pool.Init();
		}
	
	
	}	
	
	#region menu hookups
	
	public bool Bloom {
		get { return bloom; }
		set {
			if (bloom != value) {
				bloom = value;
				foreach (var effect in GetComponentsInChildren<Bloom>()) {
					effect.enabled = value;
				}
			}
		}
	}
	
	public bool AA {
		get { return aa; }
		set {
			if (aa != value) 
			{
				aa = value;
				foreach (var effect in GetComponentsInChildren<AntialiasingAsPostEffect>()) {
					effect.enabled = value;
				}
			}
		}
	}
	public bool Shadows {
		get { return shadows; }
		set {
			if (shadows != value) {
				shadows = value;
				if (value) {
					sun.shadows = LightShadows.Hard;
				} else {
					sun.shadows = LightShadows.None;
				}
			}
		}
	}

	public bool Particles {
		get { return particles ; }
		set {
			if (particles != value) {
				particles = value;
				// The searches include inactive children, so disabled particle parts are switched
				// too.
				Array.ForEach(ship.GetComponentsInChildren(typeof(ParticleRenderer), true) ,
					delegate(Component x) {
						x.active = value;
					});
				Array.ForEach(ship.GetComponentsInChildren(typeof(ParticleAnimator), true) ,
					delegate(Component x) {
						x.active = value;
					});
				Array.ForEach(ship.GetComponentsInChildren(typeof(ParticleEmitter), true) ,
					delegate(Component x) {
						x.active = value;
					});
			}
		}
	}
		
	/// <summary>
	/// Grass and Features only store the value; unlike the other properties, they act on nothing
	/// themselves.
	/// </summary>
	public bool Grass {
		get { return grass; }
		set {
			grass = value;
		}
	}
	
	public bool Features {
		get { return features; }
		set {
			features = value;
		}
	}
	
	#endregion
}
