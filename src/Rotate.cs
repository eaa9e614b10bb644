/*
 * Spins the object around its local Y axis at speed degrees per second.
 */
using UnityEngine;

class Rotate : MonoBehaviour
{
	public float speed;
	 
	public void Update()
	{
		transform.Rotate(0,speed*Time.deltaTime,0);
	}
}
