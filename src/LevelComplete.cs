/*
 * Win window for a finished level. Start sets the overlay flags, wires the buttons, and scores the
 * result as 0 to 3 stars against the level's milestones. It then stops the star-burst particles,
 * records the stars' full scale and collapses them to zero. Next it starts one coroutine:
 * DisplayPowerupGained on fairy godmother levels, DisplayStars otherwise. Scores and the win
 * message are shown at once, while the coroutine plays over later frames.
 */
using UnityEngine;
using System.Collections;

public class LevelComplete : UIInteractiveWindow {
	public UITextButton continueButton;
	public Sprite fullStar;
	public Sprite emptyStar;

	private int totalStars;
	private Transform starContainer;
	private Vector3 finalScale;

	Transform starBurst;

	public SpriteRenderer powerupIcon;

	public TextMesh powerupRewarded;

	public TextMesh winMessage;

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start () {
			
		// These overlay flags are set before base.Start, which reads open_overlay when opening the
		// window.
		close_overlay = false;
		
		open_overlay = true;
		close_overlay_on_default = false;

		base.Start ();

		continueButton.OnPress += OnContinueButton;
		continueButton.SetText( Locale.GetString("CONTINUE"));

		closeButton.OnPress += OnCloseButton;

		totalStars = getNumberOfStars ();

		starContainer = transform.FindChild ("StarContainer");
		starBurst = transform.FindChild ("StarBurst");

		// The burst particles are stopped so nothing plays until a star or powerup reaches them.
		ParticleSystem[] particles = starBurst.GetComponentsInChildren<ParticleSystem> ();
		for (int i = 0; i < particles.Length; i++) {
			particles [i].Stop ();
				}

		// finalScale must be read from the first star before HideAllStars zeroes every scale;
		// reversed, the stars would lerp to zero.
		Transform firstStar = starContainer.GetChild (0);
		finalScale = new Vector3 (firstStar.localScale.x, firstStar.localScale.y, firstStar.localScale.z);
		HideAllStars ();

		powerupIcon.enabled=false;
		powerupRewarded.text = string.Empty;

		if (LevelManager.CurrentLevelIsFGM ()) {
			StartCoroutine( DisplayPowerupGained() );
		} else {
			StartCoroutine( DisplayStars ());
		}
		
		DisplayScores ();
		
		string message = string.Empty;
		
		// Zero stars falls to the default and gets the same message as one star.
		switch (totalStars) {
		case 1:
			message = Locale.GetString("END_SHORT_WIN");
			break;
		case 2:
			message = Locale.GetString("END_SHORT_WIN_GOOD");
			break;
		case 3:
			message = Locale.GetString("END_SHORT_WIN_GREAT");
			break;
		default:
			message = Locale.GetString("END_SHORT_WIN");
			break;
		}
		
		winMessage.text = message;

		// The level_1_completed event is logged for every completed level, tagged with the current
		// index.
		Analytics.LogGameActionFTUE (Analytics.FTUEvent.level_1_completed_successfully, LevelManager.CurrentLevelIndex () );

		
	}

	private void OnContinueButton ()
	{
		// Continue clears teaiInchisDinIcs and closes the window, while the close button only sets
		// it to true.
		Singleton<UIManager>.Instance.teaiInchisDinIcs = false;

		Analytics.LogGameActionFTUE (Analytics.FTUEvent.level_1_continue_button_pressed, LevelManager.CurrentLevelIndex () );

		StartClosing();

	}

	private void OnCloseButton ()
	{
		Singleton<UIManager>.Instance.teaiInchisDinIcs = true;
		
	}
	
	/// <summary>
	/// Counts the milestones the score reaches; starMilestones needs at least three entries. With
	/// milestones 100, 200, 300 and a score of 250, i = 0 and i = 1 pass, so the result is 2. A
	/// score under 100 gives 0.
	/// </summary>
	private int getNumberOfStars () {

		int score = GameObject.Find ("Board").GetComponent<ConnectGame> ().levelData.totalScore;
		int[] milestones = GameObject.Find ("Board").GetComponent<ConnectGame> ().levelData.starMilestones;

		int nStars = 0;

		for (int i=0; i<3; i++) {
			if(score >= milestones[i])
				nStars = i+1;
		}

		return nStars;
	}

	private void HideAllStars () {
		for (int i = 0; i < starContainer.childCount; i++) {
			starContainer.GetChild(i).localScale = Vector3.zero;
		}
	}

	private void DisplayScores () {
		Singleton<AudioManager>.Instance.PlaySfx (AudioManager.SoundList.panel_displayscores_sfx, false);

		TextMesh scoreText = transform.FindChild ("TextScore").GetComponent<TextMesh> ();
		TextMesh bestScoreText = transform.FindChild ("TextBestScore").GetComponent<TextMesh> ();

		scoreText.text = Locale.GetString ("GAME_SCORE") + " " +  GameObject.Find ("Board").GetComponent<ConnectGame> ().levelData.totalScore.ToString ();
		// The best score is looked up with the current level index minus one.
		bestScoreText.text = Locale.GetString ("BEST_SCORE") + " " + UserData.Instance.GetLevelScore (LevelManager.CurrentLevelIsFGM (), LevelManager.CurrentLevelIndex () - 1).ToString ();
	}

	/// <summary>
	/// Every star gets its full or empty sprite first, so unearned stars also grow in, but as empty
	/// stars.
	/// </summary>
	private IEnumerator DisplayStars () {
		float t = 0.0f;
		int currStar = 0;

		for (int i = 0; i < starContainer.childCount; i++) {
			SpriteRenderer child = starContainer.GetChild (i).GetComponent<SpriteRenderer>();
			if (i + 1 <= totalStars) 
				child.sprite = fullStar;
			else
				child.sprite = emptyStar;
		}

		ParticleSystem[] starparticles = starBurst.GetComponentsInChildren<ParticleSystem> ();

		// Animates exactly three stars, so starContainer needs at least three children.
		while (currStar < 3) {
			Transform child = starContainer.GetChild (currStar);
			// The burst is moved just in front of the star and played only on a star's first step,
			// and only for earned stars.
			if (t == 0 && currStar + 1 <= totalStars) {
				Vector3 pos = child.transform.position;
				starBurst.transform.position = new Vector3 (pos.x, pos.y, pos.z - 2.1f);

				for (int i=0; i<starparticles.Length; i++)
					starparticles[i].Play();
			}

			// Vector3.Lerp clamps t to 1, so the scale reaches finalScale exactly and the equality
			// check below can pass.
			t += 3.0f * Time.deltaTime;
			child.localScale = Vector3.Lerp (Vector3.zero, finalScale, t);

			// Particle systems that have finished are stopped each step.
			for (int i=0; i<starparticles.Length; i++) {
				if (!starparticles[i].IsAlive())
					starparticles[i].Stop();
			}



			// A finished star holds for 0.5 s, then t resets for the next one.
			if (child.localScale == finalScale) {
				yield return new WaitForSeconds (0.5f);
				currStar++;
				t = 0.0f;
			}
			yield return new WaitForSeconds (0.015f);
		}

		yield return new WaitForSeconds (0.5f);

		// The burst object is deactivated once all three stars are in.
		starBurst.gameObject.SetActive (false);
	

	}

	/// <summary>
	/// Fairy godmother reward: powerupRewards is indexed by NumStars, so it needs an entry at that
	/// index, including 0. The "%1" in the text becomes the star count. After 0.5 s the powerup
	/// icon appears and the burst plays one unit along -z from it.
	/// </summary>
	private IEnumerator DisplayPowerupGained() {

		LevelData levelData = GameObject.Find ("Board").GetComponent<ConnectGame> ().levelData;
		int stars = levelData.NumStars ();
		string powerupName = levelData.powerupRewards [stars];


		string power_text = Locale.GetString ("STARS_REWARD_INFO_ONE");

		power_text = power_text.Replace ("%1", stars.ToString ());
		powerupRewarded.text = power_text;

		yield return new WaitForSeconds (0.5f);

		powerupIcon.sprite = PowerupManager.Instance.GetPowerupSprite (PowerupManager.Instance.GetTypeByString (powerupName));
		powerupIcon.enabled = true;

		starBurst.transform.position = powerupIcon.transform.position + Vector3.back;
		ParticleSystem[] starparticles = starBurst.GetComponentsInChildren<ParticleSystem> ();
		for (int i=0; i<starparticles.Length; i++)
			starparticles[i].Play();

	}
}
