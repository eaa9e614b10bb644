/*
 * Spawns a water object as a child of the planet, scaled by the sampler's Size, and keeps it
 * hidden until PlanetSettings reports base generation done; Create raises a flag that Update polls
 * each frame.
 */
using UnityEngine;

public class PlanetFeatureWater : MonoBehaviour, IPlanetFeature {
	
	public GameObject prefab;
	public bool _EDITOR_CreateOnStart;
	private GameObject obj;
	public bool waitingUntilDone = false;
	
	private bool _active = true;
	public bool Active {
		get { return _active; }
		set { _active = value; }
	}
	
	public void Awake() {
		prefab = (GameObject)Resources.Load("Features/Water");
	}
	
	public void Start() {
		if (_EDITOR_CreateOnStart)
			Create();
	}
	
	public void Create() {
		if (!Active)
			return;

		obj = (GameObject)Instantiate(prefab);
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		float radius = ((IPlanetSampler)GetComponent(typeof(IPlanetSampler))).Size;
		// Local scale follows the parent, so a Size of 50 gives a uniform 50 relative to the
		// planet's own scale.
		obj.transform.localScale = new Vector3(radius, radius, radius);
		
		obj.SetActive(false);
		waitingUntilDone = true;
	}
	
	public void Update() {
		if (waitingUntilDone && GetComponent<PlanetSettings>().baseGenerated) {
			waitingUntilDone = false;
			obj.SetActive(true);
		}
	}
}
