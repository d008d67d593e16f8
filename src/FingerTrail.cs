/*
 * Moves a finger trail to a target with iTween, while Activate and Deactivate switch its trail
 * renderer and child particle system on and off.
 */
using UnityEngine;

public class FingerTrail : MonoBehaviour {
	
	public float travelTime = 1.5f;
	public iTween.EaseType travelType = iTween.EaseType.easeOutExpo;
	
	private Vector3 targetPos;
	private float initialDistance = 0;
	
    private ParticleSystem ps;
    private TrailRenderer tr;

	void Awake()
    {
        // Needs a child "trail" holding a TrailRenderer and, under it, a child "main_drop" holding
        // a ParticleSystem.
        tr = transform.FindChild("trail").
            GetComponent<TrailRenderer>();
		ps = transform.FindChild("trail/main_drop").
            GetComponent<ParticleSystem>();
	}
    
    public void Activate()
    {
        tr.enabled = true;
        ps.Play();
    }
    
    public void Deactivate()
    {
        tr.enabled = false;
        ps.Stop();
    }
    
    public void StartMoving(Vector3 target, Color color, bool lowParticleCount = true)
    {
        ps.Play();
        
        targetPos = target;
        initialDistance = (targetPos - transform.position).magnitude;
        
        // set the movement tween to start
        iTween.MoveTo(gameObject, iTween.Hash("position", target, "time", travelTime, 
		        "oncomplete", "OnTweenFinished", "onupdate", "OnTweenUpdate", 
              "easetype", travelType));
	}
}
