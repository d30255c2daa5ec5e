/*
 * Turns the object every frame to face the main camera, with world up as its up.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour {

	void Update ()
	{
		transform.LookAt(Camera.main.transform, Vector3.up);
	}
}
