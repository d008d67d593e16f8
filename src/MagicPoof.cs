/*
 * Spins the object about its Y axis, RotationSpeed degrees per fixed step.
 */
using UnityEngine;

public class MagicPoof : MonoBehaviour {

	public float RotationSpeed = 0.1f;
	
	private float angle;

	void Start () {}	
	
	void FixedUpdate () 
	{
		transform.localRotation = Quaternion.Euler(0, angle, 0);
		angle += RotationSpeed;
	}
}
