/*
 * Each physics step, moves the object along its own forward and right axes from input.
 */
using UnityEngine;

public class Camera_Move : MonoBehaviour {

	public float speed = 1.0f;
	 
	void FixedUpdate () {

		transform.position += transform.forward * (speed*Input.GetAxis("Vertical")) +
		transform.right * (speed*Input.GetAxis("Horizontal"));
	
	}
}
