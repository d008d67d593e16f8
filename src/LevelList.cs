/*
 * Drives one chapter's level icons on the saga map. It reads unlock state and stars from UserData
 * into each child LevelIcon and puts a progress avatar over the newest unlocked level. It then
 * plays either a short walk to a newly unlocked level or a camera pan that reveals the whole
 * chapter. PopulateLevelList must run first, because it fills the sorted icon list that the other
 * methods index. The avatar is a child of this object, so child counts subtract one for it.
 * GlobalVars.unlockNextLevelAnim gates both animations, and each one clears it and raises
 * OnNextLevelTransition when it finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelList : MonoBehaviour {

	public const float PROGRESS_AVATAR_Y_OFFSET 	= 1.7f;
	public const float PROGRESS_AVATAR_SCALE 		= 2.3f;

	public GameObject progressAvatarPrefab;
	
	public Sprite[] starIcons;
	
	public Sprite levelIcon;
	public Sprite lockedLevelIcon;
	
	public Sprite currentlevelIcon;
	
	[System.NonSerialized]
	public LevelIcon iconToUnlock;
	
	private Vector3 lineCurPos;
	
	public GameObject unlockParticlePrefab;

	public int numStars 				= 0;

	public GameObject progressAvatar;
	public GameObject unlockParticle;

	public float particleTime = 0f;

	/// <summary>
	/// Icons sorted by levelNum. PopulateLevelList rebuilds this list and the other methods read
	/// it.
	/// </summary>
	private List<LevelIcon> icons = new List<LevelIcon>(100);

	public System.Action OnNextLevelTransition;

	/// <summary>
	/// PopulateLevelList sets this when the newly unlocked level is this chapter's first.
	/// StartSagaChapterAnimation then plays the chapter pan instead of the walk.
	/// </summary>
	public bool saga_chapter_animation = false;

	// Use this for initialization
	void Awake () {
	}
	
	// Use this for initialization
	void Start () {
	}
	
    /// <summary>
    /// Sorts icons by ascending level number, so a position in the list follows play order rather
    /// than hierarchy order.
    /// </summary>
    private static System.Comparison<LevelIcon> levelNumComparison = new System.Comparison<LevelIcon>((LevelIcon a, LevelIcon b) => a.levelNum - b.levelNum);
	public void PopulateLevelList(){
		// The progress avatar, once created, is appended after the icons as the last child, so
		// taking the first icon_count children skips it.
		int icon_count = transform.childCount;
		
		if(progressAvatar != null)
			icon_count--;

		numStars = 0;
		
		bool progress_avatar_set = false;

		icons.Clear();
		for(int i=0; i<icon_count; ++i) icons.Add(transform.GetChild(i).GetComponent<LevelIcon>());
		icons.Sort(levelNumComparison);
		
		for(int i=0; i<icon_count; ++i){
			LevelIcon icon = icons[i];

			// Unlocked levels show their stored stars, looked up by levelNum - 1, so the stored
			// stars are zero-based. Levels above 100 show "?" and keep their current sprite, and
			// their stars are not added to numStars.
			if( UserData.Instance.lastLevelUnlocked >= icon.levelNum ){
				if( icon.levelNum > 100 ){
					icon.numStars 	= UserData.Instance.GetLevelStars(icon.levelNum - 1);
					icon.isLocked 	= false;
					icon.SetLevelText("?");
				}
				else{
					icon.numStars 	= UserData.Instance.GetLevelStars(icon.levelNum - 1);
					icon.isLocked 	= false;
					numStars += icon.numStars;
					
					if(icon.levelNum == UserData.Instance.lastLevelUnlocked){
						icon.GetComponent<SpriteRenderer>().sprite = currentlevelIcon;
					}else{
						icon.GetComponent<SpriteRenderer>().sprite = levelIcon;
					}

					icon.SetLevelText( "" + icon.levelNum );
				}
			}else{
				// Locked levels above 100 still read their stored stars, while locked regular
				// levels are forced to zero stars.
				if( icon.levelNum > 100 ){
					icon.numStars 	= UserData.Instance.GetLevelStars(icon.levelNum - 1);
					icon.isLocked 	= true;
					icon.GetComponent<SpriteRenderer>().sprite = lockedLevelIcon;
					icon.SetLevelText("?");
				}else{
					icon.numStars 	= 0;
					icon.isLocked 	= true;
					icon.GetComponent<SpriteRenderer>().sprite = lockedLevelIcon;

					icon.SetLevelText( "" + icon.levelNum);
				}
			}
			// The avatar belongs over the newest unlocked level. An avatar that already exists is
			// not moved here.
			if(UserData.Instance.lastLevelUnlocked == icon.levelNum && !icon.isLocked) {
				progress_avatar_set = true;
				if (progressAvatar == null){
					progressAvatar = Instantiate(progressAvatarPrefab, icon.transform.position, Quaternion.identity) as GameObject;
					progressAvatar.transform.parent 		= gameObject.transform;
					progressAvatar.transform.localPosition 	= new Vector3(icon.transform.localPosition.x, icon.transform.localPosition.y + PROGRESS_AVATAR_Y_OFFSET, icon.transform.localPosition.z - 0.05f);
					
					// The avatar faces along the path: a negative x scale mirrors it when this
					// icon lies left of the previous one. The first icon has no predecessor, so
					// the direction to the next icon is used instead.
					if(i > 0) {
						float diff = icon.transform.position.x - icons[i-1].transform.position.x;
						if(diff < 0) { 
							progressAvatar.transform.localScale = new Vector3(-PROGRESS_AVATAR_SCALE, PROGRESS_AVATAR_SCALE, 1);
						}else {
							progressAvatar.transform.localScale = new Vector3(PROGRESS_AVATAR_SCALE, PROGRESS_AVATAR_SCALE, 1);
						}
					}else{
						float diff = icons[i+1].transform.position.x - icon.transform.position.x;
						if(diff < 0) {
							progressAvatar.transform.localScale = new Vector3(-PROGRESS_AVATAR_SCALE, PROGRESS_AVATAR_SCALE, 1);
						}else {
							progressAvatar.transform.localScale = new Vector3(PROGRESS_AVATAR_SCALE, PROGRESS_AVATAR_SCALE, 1);
						}
					}
				}
			}
		}
		
		// remove progress avatar if none imposed during previous states
		if(!progress_avatar_set && ((bool)progressAvatar)) {
			// DestroyImmediate takes the avatar out of the hierarchy at once, so the next
			// childCount no longer includes it. A deferred Destroy would leave it counted until
			// the end of the frame.
			DestroyImmediate(progressAvatar);
			progressAvatar=null; 
		}

		saga_chapter_animation = false;

		// Past the last level no chapter holds the new level (Levels falls back to chapter 0), so
		// there is no icon to unlock.
		if(UserData.Instance.lastLevelUnlocked > icons[icons.Count - 1].levelNum) GlobalVars.unlockNextLevelAnim = false;

		// The index assumes level numbers run consecutively from icons[0]. For example, icons 21
		// to 40 with level 25 unlocked give index 4. The avatar is placed over the previous level,
		// facing the new one, so the walk starts there.
		if(GlobalVars.unlockNextLevelAnim && UserData.Instance.lastLevelUnlocked > 1) {
			int icon_index = (UserData.Instance.lastLevelUnlocked - icons[0].levelNum);
			iconToUnlock = icons[icon_index];
			if(icon_index > 0) {
				lineCurPos = icons[icon_index - 1].transform.localPosition;
			}else {
				lineCurPos = icons[icon_index].transform.localPosition;
			}
			if(progressAvatar != null) {
				progressAvatar.transform.localPosition = new Vector3(lineCurPos.x, lineCurPos.y + PROGRESS_AVATAR_Y_OFFSET, progressAvatar.transform.localPosition.z);
				if(icon_index > 0){
					float diff = icons[icon_index].transform.position.x - icons[icon_index - 1].transform.position.x;
					if(diff < 0) { 
						progressAvatar.transform.localScale = new Vector3(-PROGRESS_AVATAR_SCALE, PROGRESS_AVATAR_SCALE, 1);
					}else {
						progressAvatar.transform.localScale = new Vector3(PROGRESS_AVATAR_SCALE, PROGRESS_AVATAR_SCALE, 1);
					}
				}
			}
		}

		// A new level that opens the chapter has no earlier icon to walk from. Only the flag is
		// set, and the chapter pan waits for StartSagaChapterAnimation.
		if (GlobalVars.unlockNextLevelAnim){
			if(UserData.Instance.lastLevelUnlocked != icons[0].levelNum) {
				StartCoroutine(UnlockLevelAnim());
			}else {
				saga_chapter_animation = true;
			}
		}
	}

	/// <summary>
	/// Repeats the avatar placement from PopulateLevelList, putting the avatar back over the level
	/// before the one being unlocked without changing which way it faces.
	/// </summary>
	public void UnlockLevel() {
		if(GlobalVars.unlockNextLevelAnim && UserData.Instance.lastLevelUnlocked > 1) 
		{
			int icon_index = (UserData.Instance.lastLevelUnlocked - icons[0].levelNum);
			if(icon_index > 0) {
				lineCurPos = icons[icon_index - 1].transform.localPosition;
			}else {
				lineCurPos = icons[icon_index].transform.localPosition;
			}
			if(progressAvatar != null) {
				progressAvatar.transform.localPosition = new Vector3(lineCurPos.x, lineCurPos.y + PROGRESS_AVATAR_Y_OFFSET, progressAvatar.transform.localPosition.z);
			}		
		}
	}

	/// <summary>
	/// Must follow PopulateLevelList, since it walks the icons list. starIcons is indexed directly
	/// by star count, so entry 0 is never read and the array needs an entry for the highest count.
	/// </summary>
	public void UpdateLevelListVisuals(){
		int icon_count = transform.childCount;
		
		if(progressAvatar != null)
			icon_count--;
		
		for(int i=0; i<icon_count; ++i){
			LevelIcon icon = icons[i];
			
			if(icon.numStars == 0) {
				icon.SetStarSprite(null);
			}else {
				icon.SetStarSprite(starIcons[icon.numStars]);
			}
		}
	}
	
	/// <summary>
	/// Waits 0.6 seconds, then moves the avatar from the previous icon to the new one by 0.05 of
	/// the way every 0.05 seconds, about one second in all. At index 0 it lerps from the icon to
	/// itself, so the avatar stays put.
	/// </summary>
	IEnumerator UnlockLevelAnim(){
		float t = 0;
		
		yield return new WaitForSeconds ( 0.3f );
		yield return new WaitForSeconds ( 0.3f );
		
		int icon_index = (UserData.Instance.lastLevelUnlocked - icons[0].levelNum);
		
		
		do {
			t += 0.05f;
			if(icon_index > 0) {
				lineCurPos = Vector3.Lerp(icons[icon_index - 1].transform.localPosition, iconToUnlock.transform.localPosition, t);
			}else {
				lineCurPos = Vector3.Lerp(icons[icon_index].transform.localPosition, iconToUnlock.transform.localPosition, t);
			}
			if(progressAvatar != null) {
				progressAvatar.transform.localPosition = new Vector3(lineCurPos.x, lineCurPos.y + PROGRESS_AVATAR_Y_OFFSET, progressAvatar.transform.localPosition.z);
			}
			yield return new WaitForSeconds(0.05f);
		} while (t < 1);
		iconToUnlock.gameObject.SetActive(true);
		
		if(unlockParticle != null) {
			Destroy(unlockParticle);
			unlockParticle=null;
		}
		unlockParticle = Instantiate(unlockParticlePrefab, iconToUnlock.transform.position, Quaternion.identity) as GameObject;
		// Parented beside this object rather than under it, so the icon child count is unchanged.
		unlockParticle.transform.parent = gameObject.transform.parent;
		
		// Update destroys the particle once particleTime counts down to zero. The transition fires
		// after a third of that time, about 1.67 seconds.
		particleTime = 5f;
		
		
		yield return new WaitForSeconds(particleTime / 3f);
		
		iconToUnlock = null;
		
		GlobalVars.unlockNextLevelAnim = false;
		// Expects a handler to be attached to OnNextLevelTransition by this point.
		OnNextLevelTransition();
	}

	public void StartSagaChapterAnimation(){
		if (saga_chapter_animation) {
			StartCoroutine (StartChapterAnim ());
		}
	}
	
	/// <summary>
	/// Hides the icons and the menu, then pans along the CameraPath nodes beside this object from
	/// the last node to the first. Icons fade back in during the pan, last level first.
	/// </summary>
	IEnumerator StartChapterAnim () {
		SagaMap map = (SagaMap)FindObjectOfType(typeof(SagaMap));
		SagaMenu menu = (SagaMenu)FindObjectOfType(typeof(SagaMenu));
		HideButtons();
		menu.HideButtons();
		
		Vector3 avatar_scale = Vector3.one;
		if(progressAvatar != null) {
			// The avatar is hidden through its alpha, and its scale is saved so both can be
			// restored after the pan.
			progressAvatar.renderer.material.color = new Color(1,1,1,0);
			avatar_scale = progressAvatar.transform.localScale;
		}
		Transform camera_path = transform.parent.Find("CameraPath");

		List<Transform> camera_nodes = new List<Transform>(camera_path.childCount);
		for(int i=0; i<camera_path.childCount; ++i) camera_nodes.Add(camera_path.GetChild(i));
		// Nodes are ordered by name as strings, so for example "Node10" sorts before "Node2".
		camera_nodes.Sort((t1,t2) => t1.name.CompareTo(t2.name));
		
		float time = 0;
		// The starting zoom is the screen's height-to-width ratio, never below 1. For example, a
		// 1080 by 1920 screen gives about 1.78.
		float max_zoom = 1f * Screen.height / Screen.width;
		if(max_zoom < 1f)
			max_zoom = 1f;


		float final_zoom = 1.1f * Screen.height / Screen.width;
		if(final_zoom < 1.1f)
			final_zoom = 1.1f;

		map.Zoom (max_zoom);
		map.CenterOnPoint (camera_nodes[camera_nodes.Count - 1].position);

		Singleton<UIInputManager>.Instance.DisableScreenRotation(true);

		yield return new WaitForSeconds (0.6f);


		// Calculate pan curves
		AnimationCurve x_curve 			= new AnimationCurve();
		AnimationCurve y_curve  		= new AnimationCurve();

		float total_distance 			= 0;
		float distance 					= 0;
		float pan_duration 				= 4f;

		// Keys are timed by distance travelled, so the pan moves at an even speed. Nodes 3 and 1
		// units apart give keys at 0, 3 and 4 seconds of the 4-second pan, starting at the last
		// node.
		for(int i=camera_nodes.Count - 1; i>0; --i) {
			total_distance += (camera_nodes[i].position - camera_nodes[i-1].position).magnitude;
		}
		for(int i=camera_nodes.Count - 1; i>0; --i) {
			x_curve.AddKey(pan_duration * distance / total_distance , camera_nodes[i].position.x);
			y_curve.AddKey(pan_duration * distance / total_distance , camera_nodes[i].position.y);
			distance += (camera_nodes[i].position - camera_nodes[i-1].position).magnitude;
		}

		x_curve.AddKey(pan_duration, camera_nodes[0].position.x);
		y_curve.AddKey(pan_duration, camera_nodes[0].position.y);
		
		Vector3 start_position = map.transform.position;

		for(int i=0; i<x_curve.length; ++i) {
			x_curve.SmoothTangents(i,0);
			y_curve.SmoothTangents(i,0);
		}

		float pan_time = 0;
		
		float time_step = 1/60f;

		// Each icon gets an equal share of the pan for its fade. With 20 icons, each fades in over
		// 0.2 seconds, and the next fade starts whenever time drops to zero.
		float icon_time = pan_duration/icons.Count;
		int icon_index = icons.Count - 1;
		time = 0;
		
		// Each step advances curve time by 1/60 second and waits that long, so the pan runs at
		// least about 4 seconds.
		while(pan_time < pan_duration) {
			pan_time += time_step;
			Vector3 localPoint = new Vector3( x_curve.Evaluate(pan_time), y_curve.Evaluate(pan_time), icons[0].transform.position.z);
			// The map is restored to its starting position each step because the curve points were
			// sampled from node positions with the map there. Centring is then measured from that
			// same position.
			map.transform.position = start_position;

			localPoint.x = Mathf.Round(localPoint.x * 100f) / 100f;
			localPoint.y = Mathf.Round(localPoint.y * 100f) / 100f;
			
			// Zoom grows linearly by 0.5 over the pan while the map centres on the curve point.
			map.Zoom( Mathf.Lerp(max_zoom, max_zoom + 0.5f, pan_time/pan_duration) );
			map.CenterOnPoint(localPoint);
			map.DoScale();
			
			if(time <= 0 && icon_index >= 0) {
				iTween.FadeTo(icons[icon_index].gameObject, 1, icon_time);
				iTween.FadeTo(icons[icon_index].levelText.gameObject, 1, icon_time);
				time += icon_time;
				icon_index--;
			}
			time -= time_step;
			yield return new WaitForSeconds(time_step);
		}

		menu.ShowButtons();

		Singleton<UIInputManager>.Instance.EnableScreenRotation(true);

		if(progressAvatar != null) {
			progressAvatar.renderer.material.color = new Color(1,1,1,1);
			progressAvatar.transform.localScale = avatar_scale;
		}

		if(unlockParticle != null) {
			Destroy(unlockParticle);
			unlockParticle=null;
		}
		// The closing particle plays on the chapter's first icon.
		unlockParticle = Instantiate(unlockParticlePrefab, icons[0].transform.position, Quaternion.identity) as GameObject;
		unlockParticle.transform.parent = gameObject.transform.parent;
		
		particleTime = 5f;

		yield return new WaitForSeconds(particleTime / 3f);

		iconToUnlock = null;
		
		GlobalVars.unlockNextLevelAnim = false;
		OnNextLevelTransition();
	}
	
	/// <summary>
	/// Returns the position of the last icon in the unlocked run that starts at the lowest level.
	/// It returns the first icon if that one is locked, and Vector3.zero when there are no icons.
	/// </summary>
	public Vector3 GetLastLevelPosition(){
		Vector3 pos = Vector3.zero;
		if(icons.Count > 0) { 
			pos = icons[0].transform.position;
		}
		
		for(int i=0; i<icons.Count; ++i){
			if(icons[i].isLocked) {
				return pos;
			}else {
				pos = icons[i].transform.position;
			}
			
		}
		
		return pos;
	}
	
	public void UpdateLevelLines(){
	}

	/// <summary>
	/// Makes icons and their texts invisible at once, ready for StartChapterAnim to fade them in.
	/// </summary>
	public void HideButtons()
	{
		for(int i=0; i<icons.Count; ++i){	
			icons[i].gameObject.renderer.material.color = new Color(1,1,1,0);
			iTween.FadeTo(icons[i].levelText.gameObject, 0, 0);
		}
	}

	public void FadeButtons() 
	{
		for(int i=0; i<icons.Count; ++i){			
			iTween.FadeTo(icons[i].gameObject, 0, 0.5f);
			iTween.FadeTo(icons[i].levelText.gameObject, 0, 0.5f);
		}
		if(progressAvatar != null) {
			iTween.FadeTo(progressAvatar, 0, 0.5f);
		}
	}

	/// <summary>
	/// Counts down the particle lifetime set by the animations and destroys the particle when it
	/// reaches zero.
	/// </summary>
	void Update  () {
		
		if(unlockParticle != null) {
			particleTime -= Time.deltaTime;
			
			if(particleTime <= 0) {
				particleTime = 0;
				Destroy(unlockParticle);
				unlockParticle=null;
			}
		}
	}
}
