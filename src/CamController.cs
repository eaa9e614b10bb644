/*
 * Switches the camera between three movement scripts on the same object by number key: 1 orbits, 2
 * flies freely and 3 follows the ship. Each setter enables one script and disables the other two.
 */
using UnityEngine;

public class CamController : MonoBehaviour {
	
	
	// Use this for initialization
	void Start () {
	
	}
	enum CameraMode {None = 0, Free = 1}
	// Update is called once per frame
	void Update () {
		// GetKey is true on every frame the key is held, so the setter runs each frame and just
		// reassigns the same flags.
		if(Input.GetKey(KeyCode.Alpha1))
		{
			SetCamOrbit();
		}
		if(Input.GetKey(KeyCode.Alpha2))
		{
			SetCamFree();
		}
		if(Input.GetKey(KeyCode.Alpha3))
		{
			SetCamShip();
		}
	}
	
	void SetCamOrbit()
	{
		gameObject.GetComponent<CameraFly>().enabled = false;
		gameObject.GetComponent<MouseOrbit>().enabled = true;
		// The orbit starts at the camera's current distance from the world origin, so its radius
		// matches where the camera already is.
		gameObject.GetComponent<MouseOrbit>().distance = Vector3.Distance(transform.position,Vector3.zero);
		gameObject.GetComponent<SmoothCamFollow>().enabled = false;
	}
	
	void SetCamFree()
	{
		gameObject.GetComponent<CameraFly>().enabled = true;
		gameObject.GetComponent<MouseOrbit>().enabled = false;
		gameObject.GetComponent<SmoothCamFollow>().enabled = false;
	}
	
	void SetCamShip()
	{
		gameObject.GetComponent<CameraFly>().enabled = false;
		gameObject.GetComponent<MouseOrbit>().enabled = false;
		gameObject.GetComponent<SmoothCamFollow>().enabled = true;
	}
}
