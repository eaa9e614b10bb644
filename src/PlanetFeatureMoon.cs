using UnityEngine;

public class PlanetFeatureMoon : MonoBehaviour, IPlanetFeature {
	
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
		prefab = (GameObject)Resources.Load("Features/Moon");
	}
	
	public void OnDestroy() {
		// The moon is never parented to the planet, so it must be destroyed here or it would
		// outlive the planet.
		Destroy(obj);
	}
	
	public void Start() {
		if (_EDITOR_CreateOnStart)
			Create();
		
	}
	
	public void Create() {
		if (!Active || !enabled)
			return;
		
		//! Get size from planet sampler.
		IPlanetSampler sampler = (IPlanetSampler)GetComponent(typeof(IPlanetSampler));
		
		//! Instantiate.
		obj = (GameObject)Instantiate(prefab);
		
		//! Resize moon.
		//!  1% Planet, 20% Total size.
		((IPlanetSampler)obj.GetComponent(typeof(IPlanetSampler))).Size = sampler.Size * Random.Range(0.01f, 0.2f);
		
		//! Set the target to be this planet.
		obj.GetComponent<Orbit>().target = transform;
		// Distance is in world units. For example, Size 10, SurfaceHeight 2, factor 1.5 and scale
		// 3 give 12 × 1.5 × 3 = 54.
		obj.GetComponent<Orbit>().distance = ((sampler.Size + sampler.SurfaceHeight) * Random.Range(1.2f, 2f)) * transform.localScale.x;
		obj.GetComponent<Orbit>().deg = Random.Range(0f, 360f);
		obj.transform.localScale = transform.localScale;
		
		//! Hide moon until planet is created.
		obj.SetActive(false);
		//! Wait until the planet has finished base generation.
		waitingUntilDone = true;
	}
	
	public void Update() {
		if (waitingUntilDone && GetComponent<PlanetSettings>().baseGenerated) {
			waitingUntilDone = false;
			obj.SetActive(true);
		}
	}
}
