/*
 * Flies a particle trail to a target with iTween. StartMoving begins the move and the drop
 * emission. The per-frame update shortens drop lifetimes as the target nears and fires a one-time
 * burst that removes the butterfly. On arrival, emission stops and the object returns to the pool
 * half a second later.
 */
using UnityEngine;
using System.Collections;

public class ButterflyTrail : MonoBehaviour {
	
	public ParticleSystem  dropEmitter;
	public ParticleSystem  explosionParticles;
	public ParticleSystem  flashParticles;

	protected float burstDistance;
	public float burstDistanceMin = 1.0f;
	public float burstDistanceMax = 2.0f;
	
	public float travelTime = 1.5f;
	public iTween.EaseType  travelType = iTween.EaseType.easeOutExpo;
	
	public float dropEmissionRate = 15.0f;
	private bool explode;
    private Vector3 targetPos;
    private float initialDistance;
    
    public Transform  butterflyContainer;
    public GameObject butterfly;
	
	public Transform cachedTransform;
	
	void Awake() {
		cachedTransform = transform;
		iTween.Init(gameObject);
		explosionParticles.enableEmission = false;
		explosionParticles.enableEmission = false;
		flashParticles.enableEmission = false;
		dropEmitter.enableEmission = false;
		
		// Distance from the target at which the burst fires, picked per instance so trails do not
		// burst together.
		burstDistance = Random.Range(burstDistanceMin, burstDistanceMax);
		
		explode = false;
	}
	
	void OnTweenFinished() {
		dropEmitter.enableEmission = false;
		
		StartCoroutine(DelayedDestroy());
	}
	
	IEnumerator DelayedDestroy() {
		yield return new WaitForSeconds(0.5f);
        ObjectPoolManager.Instance.Destroy(PoolId.ButterflyTrail, gameObject);
	}
    
    void OnTweenUpdate()
    {
        float curDistance = (targetPos - cachedTransform.position).magnitude;
        // Lifetime scales with the share of the path still left, plus 0.15 s: with travelTime 1.5
        // and half the distance left, 1.5 × 0.5 + 0.15 = 0.9 s.
        dropEmitter.startLifetime = travelTime * (curDistance/initialDistance) + 0.15f;

        // explode is set by StartMoving and cleared here, so the burst and the butterfly removal
        // happen once per flight.
        if (curDistance < burstDistance && explode)
        {
			explosionParticles.enableEmission = true;
			explosionParticles.Emit(30);
			
			flashParticles.enableEmission = true;
			flashParticles.Emit(1);

            Object.Destroy(butterfly.gameObject);
            explode = false;
        }
    }
	
	public void StartMoving(Vector3 target, bool lowParticleCount = true) {
		
        targetPos = target;
        initialDistance = (targetPos - cachedTransform.position).magnitude;
        
        if (lowParticleCount)
        {
            // With the default 15 this gives 5 per second. When lowParticleCount is false, the
            // rate is left as it was.
            dropEmitter.emissionRate = dropEmissionRate / 3.0f;
        }
        
		dropEmitter.enableEmission = true;
		dropEmitter.startLifetime = travelTime;
		iTween.MoveTo(gameObject, iTween.Hash("position", target, "time", travelTime, 
			"oncomplete", "OnTweenFinished", "onupdate", "OnTweenUpdate", "easetype", travelType));
		
		explode = true;
	}
	
}
