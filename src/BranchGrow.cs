/*
 * Animates a branch growing in. Reset hides every child sprite. StartGrowthAnim shows them again
 * and scales each chain segment up from zero in turn, and the leaves and flowers under each
 * segment pop in after random extra delays. Every piece also fades from shineColor to its own
 * color over a longer time. Awake runs iTween.Init on every animated object and hides the sprites,
 * so the branch stays invisible until StartGrowthAnim.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// This script assumes that the background components need to stay still so it only deals with scaling.
/// </summary>
public class BranchGrow : MonoBehaviour {
    
    public iTween.EaseType leafGrowType;
    public iTween.EaseType flowerGrowType;
    
	public GameObject[] growChain;
	
	public float branchGrowTime = 0.5f;
	public float branchGrowDelay = 0.9f;
	public iTween.EaseType branchGrowType = iTween.EaseType.linear;
	
	public float leafGrowTime = 0.5f;
	public float leafMinDelay = 0.7f;
	public float leafMaxDelay = 1.0f;
	
	public float flowerGrowTime = 0.5f;
	public float flowerMinDelay = 1.2f;
	public float flowerMaxDelay = 1.6f;
	
	public Color shineColor;
	public iTween.EaseType colorEaseType = iTween.EaseType.easeInOutQuad;
	public float shineTimeFactor = 3.0f;
	
	void Awake() {
		for(int i = 0; i < growChain.Length; i++)
		{
			GameObject obj = growChain[i];
			iTween.Init(obj);
            // Only direct children of a child named "leaves" or "flowers" are animated, and a
            // segment without either grows alone.
            Transform leaves = obj.transform.FindChild("leaves");
			Transform flowers = obj.transform.FindChild("flowers");
			if(leaves != null)
			{
				foreach(Transform trans in leaves)
				{
					iTween.Init(trans.gameObject);
				}
			}
			if (flowers != null)
			{
				foreach(Transform trans in flowers)
				{
					iTween.Init(trans.gameObject);
				}
			}
		}
		Reset ();
	}
	
	public void Reset() {
		
		// turn off the sprite renderers
		SpriteRenderer[] renderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer renderer in renderers)
        {
            renderer.enabled = false;
        }	
	}
	
	void Start() {
		
	}
	
	/// <summary>
	/// Waits delay seconds, then starts a ColorFrom tween with args. StartGrowthAnim does not use
	/// this and passes its delays straight to iTween.
	/// </summary>
	public IEnumerator DelayedColorTween(GameObject target, Hashtable args, float delay) {
		yield return new WaitForSeconds(delay);
		
		iTween.ColorFrom(target, args);
	}
	
	public void StartGrowthAnim() {
        
		// turn on the sprite renderers
		SpriteRenderer[] renderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer renderer in renderers)
        {
            renderer.enabled = true;
        }
		
		// start the main branch animation & the leaf/flower animation
		for(int i = 0; i < growChain.Length; i++)
		{
			GameObject obj = growChain[i];
			Transform leaves = obj.transform.FindChild("leaves");
			Transform flowers = obj.transform.FindChild("flowers");
			
			// Segments start half a branchGrowDelay apart: with the default 0.9, segment 0 starts
			// at once, segment 1 at 0.45 s and segment 2 at 0.9 s.
			float delayTime = branchGrowDelay * i / 2f;
			
			iTween.ScaleFrom(growChain[i], 
                             iTween.Hash("scale", Vector3.zero, 
			            "time", branchGrowTime, 
			            "easetype", branchGrowType, 
			            "delay", delayTime));
			
			// The shine lasts shineTimeFactor times the growth time, 0.5 × 3 = 1.5 s by default.
			// With includechildren false, leaves and flowers keep the color tweens they get below.
			iTween.ColorFrom(growChain[i], 
			           iTween.Hash("color", shineColor, 
			            "time", branchGrowTime * shineTimeFactor,
			            "easetype", colorEaseType,
			            "delay", delayTime,
			            "includechildren",false));
			if(leaves != null)
			{
				foreach(Transform trans in leaves)
				{
					// By default leaves wait a random 0.7–1.0 s beyond their segment's delay, so
					// they appear after the segment's 0.5 s growth ends, each at a slightly
					// different moment.
					float delayTimeLeaf = delayTime + Random.Range(leafMinDelay, leafMaxDelay);
					iTween.ScaleFrom(trans.gameObject, iTween.Hash("scale", Vector3.zero, 
			            "time", leafGrowTime, "delay", delayTimeLeaf,
			                             "easetype",leafGrowType));
					iTween.ColorFrom(trans.gameObject, 
			           iTween.Hash("color", shineColor, 
			            "time", leafGrowTime * shineTimeFactor,
			            "easetype", colorEaseType,
			            "delay", delayTimeLeaf,
			            "includechildren",false));
				}
			}
			if(flowers != null)
			{
				foreach(Transform trans in flowers)
				{
					// Flowers use a later 1.2–1.6 s window by default, so they follow the leaves.
					float delayTimeFlower = delayTime + Random.Range(flowerMinDelay, flowerMaxDelay);
					iTween.ScaleFrom(trans.gameObject, iTween.Hash("scale", Vector3.zero, 
			            "time", flowerGrowTime, "delay", delayTimeFlower,
			                             "easetype",flowerGrowType));
					iTween.ColorFrom(trans.gameObject, 
			           iTween.Hash("color", shineColor, 
			            "time", flowerGrowTime * shineTimeFactor,
			            "easetype", colorEaseType,
			            "delay", delayTimeFlower,
			            "includechildren",false));
				}
			}
		}
	}
	
	void Update() {
		
	}
}
