/*
 * Waits for the player to pick a plain coloured tile with no attached effect, then plays a teddy
 * animation over it and attaches a LineDestroyEffect set to both directions. UpdatePowerup accepts
 * the pick once per activation, spawns the teddy and calls ActionStarted. The UpdateTeddy
 * coroutine then runs a fixed timeline of puffs and trails and shrinks and restores the menu icon.
 * At the end it destroys its temporary objects and calls Finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Teddy : UIPowerup
{
	
	// Properties you can edit
	
	public GameObject teddyPrefab;
	public GameObject puffPrefab;
	public GameObject trailPrefab;

	protected List<BlockerBreakTile> tilesToBreak = new List<BlockerBreakTile>();

	private void Awake ()
	{
	}

	protected override void OnActivate()
	{
		base.OnActivate();
	}

	public override void ActivateIcon(bool activate)
	{
		if (activate)
		{
			// The down flag stops repeated calls from growing the icon twice. The x value is used
			// for both axes, so a scale of 1 becomes 1.1 on activation and returns to 1 on
			// release.
			if (!down)
				gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x + 0.1f ,gameObject.transform.localScale.x + 0.1f,1);
			down = true;
			GameObject glow = transform.Find("PoweupGlow").gameObject;
			GameObject glow1 = transform.Find("PoweupGlow1").gameObject;
			glow.SetActive(true);
			glow1.SetActive(true);
		}
		else
		{
			if (down)
				gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x - 0.1f,gameObject.transform.localScale.x - 0.1f,1);
			down = false;
			GameObject glow = transform.Find("PoweupGlow").gameObject;
			GameObject glow1 = transform.Find("PoweupGlow1").gameObject;
			glow.SetActive(false);
			glow1.SetActive(false);
		}
		// With an Animator, the two bools drive the glow animation. Without one, the base version
		// runs; because down is already set, it only toggles the glow and swaps sprites.
		Animator anim = GetComponentInChildren<Animator>();
		if(anim != null)
		{
            anim.SetBool("Start_Power_Up", activate );
            anim.SetBool("End_Power_Up", !activate );
		}else	
			base.ActivateIcon(activate);
	}

	public override void UpdatePowerup()
	{
		if(inputDone )
			return;
		
		BaseTile t = gameLogic.GetValidPowerupTile();
		
		// The exact type comparison refuses tiles of any NormalTile subclass, as well as
		// colourless tiles and tiles already carrying an effect.
		if(t != null && t.canBeDestroyed && t.attachedEffect == null && t.TileColor != TileColors.None && t.GetType() == typeof(NormalTile))
		{
			t.Selected = true;
			inputDone = true;
			Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.power_up_teddy_sfx, false);
			// Placed five units toward the camera so the teddy draws in front of the board.
			GameObject teddy = Instantiate(teddyPrefab,t.transform.position + Vector3.back * 5, Quaternion.identity) as GameObject;
			ActionStarted();	
			StartCoroutine(UpdateTeddy(teddy,t));
		}
	}

	protected IEnumerator UpdateTeddy(GameObject teddy,BaseTile t)
	{
		GameObject icon = transform.Find("MouseIconTeddy/teddy").gameObject;
		// Shrinks the menu icon to 60 percent of 0.84 while the action runs; it is scaled back to
		// 0.84 near the end.
		iTween.ScaleTo(icon,Vector3.one*0.84f*0.6f,0.3f);

		yield return new WaitForSeconds(0.05f);

		ParticleSystem trail = teddy.GetComponentInChildren<ParticleSystem>();
		if(trail != null)
		{
			trail.Play();
		}
		
		yield return new WaitForSeconds(3.25f);

		GameObject puff = Instantiate(puffPrefab,new Vector3(teddy.transform.position.x,teddy.transform.position.y,teddy.transform.position.z),Quaternion.identity) as GameObject;
		puff.GetComponent<ParticleSystem>().Play();

		// The effect is only attached to the tile here, not triggered.
		LineDestroyEffect lde = gameLogic.SpawnLineDestroyEffect(t.GridPos);
		lde.SetDirections(true,true);
		t.attachedEffect = lde;

		yield return new WaitForSeconds(0.925f);

		Destroy(puff);

		GameObject puff2 = Instantiate(puffPrefab,new Vector3(teddy.transform.position.x - 1.5f,teddy.transform.position.y + 1.85f,teddy.transform.position.z),Quaternion.identity) as GameObject;
		puff2.GetComponent<ParticleSystem>().Play();

		GameObject topTrail = Instantiate(trailPrefab,new Vector3(teddy.transform.position.x - 1.5f,teddy.transform.position.y + 1.85f,teddy.transform.position.z),Quaternion.identity) as GameObject;
		topTrail.GetComponent<ParticleSystem>().Play();

		// The top trail follows a three-point path up and to the left of the teddy over 0.3 s.
		Vector3 dest = new Vector3(teddy.transform.position.x - 5.5f,teddy.transform.position.y + 4.5f,teddy.transform.position.z);
		Vector3[] top_path = new Vector3[]{puff2.transform.position,new Vector3(teddy.transform.position.x - 3.5f ,teddy.transform.position.y + 4f,teddy.transform.position.z),dest};
		iTween.MoveTo(topTrail,iTween.Hash("position",dest,"time",0.3f,"path",top_path));

		yield return new WaitForSeconds(0.02f);
		

		Destroy(teddy);
		// Releases the selection mark set when the tile was picked.
		t.Selected =false;

		iTween.ScaleTo(icon,Vector3.one*0.84f,0.3f);

		yield return new WaitForSeconds(1f);
		Destroy(topTrail);
		
		Destroy(puff2);
		Finished();


	}


}
