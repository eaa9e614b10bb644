/*
 * Swaps the culling masks of two cameras when cam1's near clip plane crosses 2. The flag makes
 * each mask pair be assigned once per crossing instead of on every frame.
 */
using UnityEngine;

public class DoubleCamController : MonoBehaviour {

	public LayerMask Cam1normalLayers;
	public LayerMask Cam1closeLayers;
	public LayerMask Cam2normalLayers;
	public LayerMask Cam2closeLayers;

	public Camera cam1;
	public Camera cam2;
	
	public bool currentCamModeNormal = true;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(currentCamModeNormal)
		{
			if(cam1.nearClipPlane > 2f)
			{
				currentCamModeNormal = false;
				cam1.cullingMask = Cam1normalLayers;
				cam2.cullingMask = Cam2normalLayers;
			}
		}else
		{
			if(cam1.nearClipPlane < 2f)
			{
				currentCamModeNormal = true;
				cam1.cullingMask = Cam1closeLayers;
				cam2.cullingMask = Cam2closeLayers;
			}
		}
	}
}
