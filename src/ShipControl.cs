/*
 * Flies the ship from input axes. A throttle in -1..1 scales maxSpeed, which eases toward a speed
 * that grows with distance to the surface.
 */
using UnityEngine;

public class ShipControl : MonoBehaviour {

	public float turnSpeed = 0;
	public float maxSpeed = 100;
	public float minSpeed = 5;
	public RenderSettingsFixer fix;
	public float targetspeed;
	// Use this for initialization
	void Start () {
	
	}
	
	/// <summary>
	/// This predicts a straight line along the current heading at the current speed. DynamicSubdiv
	/// uses it to split patches ahead of the ship.
	/// </summary>
	public Vector3 GetPositionIn(float seconds)
	{
		return transform.position + transform.forward * targetspeed * maxSpeed * seconds;
	}
	
	
	// Update is called once per frame
	void Update () {
		targetspeed += Input.GetAxis("Accel") * Time.deltaTime;
		targetspeed = Mathf.Clamp(targetspeed, -1, 1);
		
		transform.Rotate(new Vector3(Input.GetAxis("Pitch") * turnSpeed, 0, 0), Space.Self);
		transform.Rotate(new Vector3(0,Input.GetAxis("Yaw") * turnSpeed, 0), Space.Self);
		transform.Rotate(new Vector3(0,0,Input.GetAxis("Roll") * turnSpeed), Space.Self);
		// The target speed is 0.1 per unit of DistanceToSurface, with minSpeed as the floor: 5000
		// gives 500, and 20 gives 2, which becomes 5.
		maxSpeed = Mathf.Lerp(maxSpeed, Mathf.Max(minSpeed, 100 * (fix.DistanceToSurface * .001f)), 5 * Time.deltaTime);
		if(Input.GetKeyDown(KeyCode.Delete))
		{
			targetspeed = 0;
		}
		transform.Translate(new Vector3(0,0, targetspeed * maxSpeed * Time.deltaTime), Space.Self);
	}
}
