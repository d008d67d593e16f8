/*
 * Moves a particle emitter up a helix around a fixed vertical axis once startParticleEmitter is
 * called. It stops emitting after it climbs above maxEmitterHight.
 */
using UnityEngine;

public class MagicSpiral : MonoBehaviour 
{
	public float startAngle;

	public float ascendingSpeed = 100.0f;
	public float angularStep = 5.0f;
	public float rotationRadius = 10.0f;
	public float maxEmitterHight = 10.0f;
	public float rotationAxisX;
	public float rotationAxisZ;
    private float angle;
	private bool isEnabled;
	private Vector3 initialEmitterPos;
	
	
	void Start ()
	{
		angle = startAngle;
		isEnabled = false;
		initialEmitterPos = transform.position;
		GetComponent<ParticleSystem>().enableEmission = false;
	}
	
	public void startParticleEmitter()
	{
		// Returns to the position captured in Start so the spiral can be replayed; angle is not
		// reset.
		isEnabled = true;
		transform.position = initialEmitterPos;
		GetComponent<ParticleSystem>().enableEmission = true;
	}
	
	void FixedUpdate()
	{
		if(isEnabled)
		{
			Vector3 particlesPosition = transform.position;
			particlesPosition.y += ascendingSpeed;
			angle = angle + angularStep;
			// Mathf.Cos and Sin take radians, so angularStep 5 turns the emitter about 286 degrees
			// per fixed step. Height rises by ascendingSpeed per step, not scaled by time.
			particlesPosition.x = rotationAxisX + Mathf.Cos(angle) * rotationRadius;
			particlesPosition.z = rotationAxisZ + Mathf.Sin(angle) * rotationRadius;
			transform.position = particlesPosition;
			
			if(particlesPosition.y > maxEmitterHight)
			{
				isEnabled = false;
				GetComponent<ParticleSystem>().enableEmission = false;
			}
		}
	}
}
