/*
 * Runs the animated title sequence shown at startup. Awake initialises shared systems, swaps in
 * the current locale's title sprites and hides the animated pieces. Start loads the save and asks
 * for the loading overlay to be removed. In that callback it starts the music and, on first run, a
 * purchases notice whose confirmation starts the sequence. StartIntroSequence launches five
 * coroutines whose delays all count from the same call, so their timings fit together only through
 * the constants passed in.
 */
using UnityEngine;
using System.Collections;

public class Intro : MonoBehaviour {
	public const string IAP_DISCLAIMER_SHOWN = "IAPDisclaimerShown";

	public GameObject cyteraLogoImage;
	public GameObject logoImage;
	public GameObject shineLogoImage;
	public GameObject smallLogoImage;
	public GameObject shineSmallLogoImage;
	public GameObject[] gems;
	public GameObject[] butterflies;
	public GameObject wandTrail;
	public GameObject wand;

	public float displayTime = 1.0f; 
	
	
	void Awake() 
	{
		Application.targetFrameRate = GlobalVars.fpsLimit;

		MainController.Instance.Init();

		NotificationsSystem.NotificationInit();
		logoImage.GetComponent<SpriteRenderer>().sprite = Locale.GetTitleSprite();
		shineLogoImage.GetComponent<SpriteRenderer>().sprite = Locale.GetTitleSprite();
		smallLogoImage.GetComponent<SpriteRenderer>().sprite = Locale.GetShortTitleSprite();
		shineSmallLogoImage.GetComponent<SpriteRenderer>().sprite = Locale.GetShortTitleSprite();

		// Alpha 0 is the start state that the fade coroutines bring up to 1.
		logoImage.GetComponent<SpriteRenderer>().renderer.material.color = new Color(1, 1, 1, 0);
		cyteraLogoImage.GetComponent<SpriteRenderer>().renderer.material.color = new Color(1, 1, 1, 0);
		smallLogoImage.GetComponent<SpriteRenderer>().renderer.material.color = new Color(1, 1, 1, 0);

		for(int positionIndex = 0; positionIndex < gems.Length; positionIndex++)
		{
			// Gems and butterflies stay opaque but inactive until GemsFadeIn turns them on; only
			// the butterflies then fade out.
			gems[positionIndex].GetComponent<SpriteRenderer>().renderer.material.color = new Color(1, 1, 1, 1);
			gems[positionIndex].SetActive(false);
		}

		for(int positionIndex = 0; positionIndex < butterflies.Length; positionIndex++)
		{
			butterflies[positionIndex].GetComponent<SpriteRenderer>().renderer.material.color = new Color(1, 1, 1, 1);
			butterflies[positionIndex].SetActive(false);
		}

		// Only the access to each Instance matters here; the returned values are discarded.
		Singleton<UIManager>.Instance.GetCurrentWindow();
		Singleton<ScreenSizeListener>.Instance.GetType();
	}

	private void Start()
	{
		// Tries the second save file only when loading the first reports failure.
		if(!UserData.Instance.Load("userdata.dat"))
		{
			UserData.Instance.Load("userdatab.dat");
		}

		wand.SetActive(false);
		MainController.Instance.RemoveLoadingOverlay(delegate
		{
			Singleton<AudioManager>.Instance.SetMusic("game_music");
			Singleton<AudioManager>.Instance.PlayMusic();

			// GetInt returns 0 for a missing key, so the notice shows until the key holds 1; its
			// confirmation then starts the sequence.
			if(PlayerPrefs.GetInt(IAP_DISCLAIMER_SHOWN) != 1)
			{
				string title = Locale.GetWrappedString("PURCHASES_WARNING_TITLE", 20);
				string message = Locale.GetWrappedString("PURCHASES_WARNING_GENERIC", 28);
				Singleton<UIManager>.Instance.ShowIAPConfirmationMessage(title, message, () => {StartIntroSequence();});
			}
			else
			{
				StartIntroSequence();
			}
		});

		// These run in the same frame as the removal request, before any of the sequence's delays
		// elapse, so the trail and shine layers start hidden.
		wandTrail.GetComponent<SpriteRenderer>().renderer.material.color = new Color(1, 1, 1, 0);
		shineLogoImage.SetActive(false);
		shineSmallLogoImage.SetActive(false);
	}

	private void StartIntroSequence()
	{
		// Timeline from this call: title fades 0–0.8 s, gems from 0.8 s, small logo 2.8–3.6 s,
		// wand from 3.6 s, main menu at 5.8 s while the wand is still moving.
		StartCoroutine(WaitAndLoadNextScene(5.8f));
		StartCoroutine(TitleFadeIn(0.0f, 0.8f));
		StartCoroutine(GemsFadeIn(0.8f, 0.4f));
		StartCoroutine(SmallLogoFadeIn(2.8f, 0.8f));			
		StartCoroutine(WandMove(3.6f, 0.8f, 2.2f, 0.8f, 0.8f));
	}
	
	public void LateUpdate() 
	{
		Singleton<UIInputManager>.Instance.UpdateInput();
		Singleton<AudioManager>.Instance.CheckUserMusic();
	}
	
	private IEnumerator TitleFadeIn(float waitTime, float time)
	{
		yield return new WaitForSeconds(waitTime);
		iTween.FadeTo(cyteraLogoImage, 1f, time);
		iTween.FadeTo(logoImage, 1f, time);
	}

	/// <summary>
	/// With gemTime 0.4 and a start at 0.8 s, gems 0 and 4 appear at 0.8 s, 1 and 3 at 1.4 s, and 2
	/// at 2.0 s; each butterfly starts fading 0.2 s after its gem. Both arrays need at least five
	/// entries.
	/// </summary>
	private IEnumerator GemsFadeIn(float waitTime, float gemTime)
	{
		yield return new WaitForSeconds(waitTime);
		gems[0].SetActive(true);
		gems[4].SetActive(true);
		butterflies[0].SetActive(true);
		butterflies[4].SetActive(true);
		yield return new WaitForSeconds(gemTime / 2);
		iTween.ColorTo(butterflies[0], new Color(1, 1, 1, 0), gemTime);
		iTween.ColorTo(butterflies[4], new Color(1, 1, 1, 0), gemTime);
		yield return new WaitForSeconds(gemTime);

		gems[1].SetActive(true);
		gems[3].SetActive(true);
		butterflies[1].SetActive(true);
		butterflies[3].SetActive(true);
		yield return new WaitForSeconds(gemTime / 2);
		iTween.ColorTo(butterflies[1], new Color(1, 1, 1, 0), gemTime);
		iTween.ColorTo(butterflies[3], new Color(1, 1, 1, 0), gemTime);
		yield return new WaitForSeconds(gemTime);

		gems[2].SetActive(true);
		butterflies[2].SetActive(true);
		yield return new WaitForSeconds(gemTime / 2);
		iTween.ColorTo(butterflies[2], new Color(1, 1, 1, 0), gemTime);
	}

	private IEnumerator SmallLogoFadeIn(float waitTime, float time)
	{
		yield return new WaitForSeconds(waitTime);
		iTween.FadeTo(smallLogoImage, 1f, time);
	}

	/// <summary>
	/// Screen rotation is locked from the start of the sequence until 3.6 + 0.6 + 0.1 + 2.0 + 0.1 +
	/// 0.8 = 7.2 s later.
	/// </summary>
	private IEnumerator WandMove(float waitTime, float backTime, float forwardTime, float fadeTime, float stopTime)
	{
		Singleton<UIInputManager>.Instance.DisableScreenRotation(true);
		yield return new WaitForSeconds(waitTime);

		ParticleSystem timeParticles = wand.transform.FindChild("SparksTime").GetComponent<ParticleSystem>();
		timeParticles.enableEmission = false;

		wand.SetActive(true);

		float worldScreenHeight = Camera.main.orthographicSize * 2f;
		float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

		// Shifts the wand 0.75 left, then pulls it back 0.3 more over 0.6 s while the stick tilts
		// to 50 degrees.
		wand.transform.position = new Vector3(wand.transform.position.x - 0.75f, wand.transform.position.y, wand.transform.position.z);

		iTween.MoveTo(wand, wand.transform.position - new Vector3(0.3f, 0, 0), 0.6f);
		iTween.RotateTo(wand.transform.FindChild("Stick").gameObject, new Vector3(0, 0, 50), 0.6f);
		yield return new WaitForSeconds(0.6f);

		wand.GetComponentInChildren<ParticleSystem>().Play();
		iTween.MoveTo(wand, wandTrail.transform.position, forwardTime);
		iTween.RotateTo(wand.transform.FindChild("Stick").gameObject, new Vector3(0, 0, -40), forwardTime);
		shineSmallLogoImage.SetActive(true);
		shineLogoImage.SetActive(true);
		StartCoroutine(LogoShine(1f, 20));
		yield return new WaitForSeconds(0.1f);

		timeParticles.enableEmission = true;
		timeParticles.Play();
		// With the 0.1 s waits around it this spans exactly forwardTime, so the stick fades out
		// when the move to the trail ends.
		yield return new WaitForSeconds(forwardTime - 0.2f);

		yield return new WaitForSeconds(0.1f);

		iTween.FadeTo(wand.transform.FindChild("Stick").gameObject, 0f, fadeTime);
		yield return new WaitForSeconds(stopTime);

		Singleton<UIInputManager>.Instance.EnableScreenRotation(true);
	}

	private IEnumerator LogoShine(float totalTime, float timeSteps)
	{
		// With 1 s in 20 steps, each step waits 0.05 s and shifts the shine offset by (-0.05,
		// 0.05), taking it from (0.6, -0.6) to (-0.4, 0.4) across both logos.
		float timeSlice = totalTime / timeSteps;
		Vector2 speed = (Vector2.up - Vector2.right) / timeSteps;
		Vector2 offset = new Vector2(0.6f, -0.6f);
		Vector2 small_offset = new Vector2(0.6f, -0.6f);

		for(int i = 0; i < timeSteps; i++)
		{
			offset += speed;
			small_offset += speed;
			shineLogoImage.gameObject.GetComponent<SpriteRenderer>().renderer.materials[0].SetTextureOffset("_ShineTex", offset);
			shineSmallLogoImage.gameObject.GetComponent<SpriteRenderer>().renderer.materials[0].SetTextureOffset("_ShineTex", small_offset);
			yield return new WaitForSeconds(timeSlice);
		}
		shineLogoImage.SetActive(false);
		shineSmallLogoImage.SetActive(false);
	}

	IEnumerator WaitAndLoadNextScene(float time) 
	{
		yield return new WaitForSeconds(time);
		Singleton<UIManager>.Instance.ShowWindow<MainMenu>(null);
		Analytics.LogEventAddAction();
	}
}
