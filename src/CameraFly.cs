/*
 * A free-flight camera: Shift and Space raise and lower a persistent forward speed, and A/D, W/S
 * and Q/E turn the camera at a rate that grows with that speed. The mouse adds rotation directly,
 * and the transform moves forward by the speed on every frame.
 */
using UnityEngine;

public class CameraFly : MonoBehaviour {

	/// <summary>
	/// This is distance per frame, not per second, because the Translate call below is not scaled
	/// by deltaTime. A negative value moves the camera backwards.
	/// </summary>
	public float currentSpeed;
	public float turnSpeed = 5f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKey(KeyCode.LeftShift))
		{
			currentSpeed+= Time.deltaTime*0.1f;
		}
		if(Input.GetKey(KeyCode.Space))
		{
			currentSpeed-= Time.deltaTime*0.1f;
		}
		
		if(Input.GetKey(KeyCode.D))
		{
			// The turn rate is scaled by speed + 1: at speed 0 it turns turnSpeed degrees per
			// second, and at speed 1 it turns twice that.
			transform.Rotate(Vector3.up,Time.deltaTime * turnSpeed * (currentSpeed + 1), Space.Self);
		}
		if(Input.GetKey(KeyCode.A))
		{
			transform.Rotate(Vector3.up,Time.deltaTime * -turnSpeed * (currentSpeed + 1), Space.Self);
		}
		if(Input.GetKey(KeyCode.W))
		{
			transform.Rotate(Vector3.left,Time.deltaTime * turnSpeed * (currentSpeed + 1), Space.Self);
		}
		if(Input.GetKey(KeyCode.S))
		{
			transform.Rotate(Vector3.left,Time.deltaTime * -turnSpeed * (currentSpeed + 1), Space.Self);
		}
		if(Input.GetKey(KeyCode.Q))
		{
			transform.Rotate(Vector3.forward,Time.deltaTime * turnSpeed * (currentSpeed + 1), Space.Self);
		}
		if(Input.GetKey(KeyCode.E))
		{
			transform.Rotate(Vector3.forward,Time.deltaTime * -turnSpeed * (currentSpeed + 1), Space.Self);
		}
		
		transform.Rotate(Vector3.right,-Input.GetAxis("Mouse Y"),Space.Self);
		transform.Rotate(Vector3.up,Input.GetAxis("Mouse X"),Space.Self);
		
		transform.Translate(Vector3.forward * currentSpeed,Space.Self);
		
	}
}
