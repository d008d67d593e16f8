/*
 * Reveals board decoration in three stages of BranchGrow groups: Reset hides them all and rewinds,
 * and each Evolve call starts the next group's growth.
 */
using UnityEngine;
using System.Collections;

public class BoardEvolution : MonoBehaviour {
	
	public BranchGrow[] step1Sprites;
	public BranchGrow[] step2Sprites;
	public BranchGrow[] step3Sprites;
	
	private int step;
	private BranchGrow[][] evoSprites = new BranchGrow[3][];
	
	public float stepDelay = 0.5f;
	
	void Awake() {
		evoSprites[0] = step1Sprites;
		evoSprites[1] = step2Sprites;
		evoSprites[2] = step3Sprites;
		Reset ();
	}
	
	public void Reset() {
		step = 0;
		for(int i = 0; i < 3; i++)
		{
			foreach(var sp in evoSprites[i])
			{
				sp.Reset();
			}
		}
	}
	
	public void Evolve() {
		// Past the third stage this returns at once, so EvolveAll after one manual Evolve runs
		// stages two and three only.
		if (step >= evoSprites.Length) return;
		var sprites = evoSprites[step];
		foreach (var sp in sprites) {
			sp.StartGrowthAnim();
		}
		
		step++;
	}
	
	public void EvolveAll() {
		StartCoroutine("EvolveSteps");
	}
	
	IEnumerator EvolveSteps()
	{
		for(int i = 0; i < 3; i++)
		{
			Evolve();
			yield return new WaitForSeconds(0.8f);
		}
	}
}
