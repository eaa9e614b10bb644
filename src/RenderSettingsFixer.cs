/*
 * Each frame, fits the camera clip planes and shadow distance to how far this object is from the
 * planet's surface, using the sizes from the planet's IPlanetSampler; missing references are
 * looked up in the scene.
 */
using UnityEngine;
using System.Linq;

// Adjusts based on atmo height
public class RenderSettingsFixer : MonoBehaviour
{
	public PlanetSettings planet;
	
	public Camera cam;

	public float DistanceToPlanet;
	
	public float DistanceToSurface;
	
	private IPlanetSampler sampler;

	void Start()
	{
		if (planet == null) 
		{ 
			Debug.LogWarning("Planet not set!!", this.gameObject);
			planet = GameObject.FindObjectOfType<PlanetSettings>();
		}
		
		sampler = planet.GetComponent(typeof(IPlanetSampler)) as IPlanetSampler;
		
		if (cam == null) 
		{
			Debug.Log("Cam not set!", this.gameObject);
			cam = GameObject.Find("Main Camera").camera;
		}
		
	}
	
	void Update()
	{	
	
		if (planet == null) 
		{ 
			Debug.LogWarning("Planet still not set!", this.gameObject);
			planet = GameObject.FindObjectOfType<PlanetSettings>();
			sampler = planet.GetComponent(typeof(IPlanetSampler)) as IPlanetSampler;
		}
		
		Vector3 pos = this.transform.position;
		Vector3 plan = planet.transform.position;
		
		float fullsize = sampler.Size + sampler.SurfaceHeight;
		
		DistanceToPlanet = Vector3.Distance(pos,plan);
		
		// Half of Size plus SurfaceHeight is taken as the outer radius, e.g. 1000 + 100 puts the
		// surface 550 from the center.
		DistanceToSurface = DistanceToPlanet - (fullsize/2);

		// Near plane grows with altitude but never drops below 1: 5000 above the surface gives 50.
		cam.nearClipPlane = Mathf.Max(1, DistanceToSurface / 100);
		
		cam.farClipPlane = DistanceToPlanet * 1.5f;

		QualitySettings.shadowDistance = (DistanceToSurface);
		
	}
	
}
