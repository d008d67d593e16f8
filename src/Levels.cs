/*
 * Chooses and shows one chapter of the saga map. It finds the chapter holding the last unlocked
 * level by adding up each chapter's ChapterLevels child counts. It then instantiates that chapter
 * prefab under itself, sets the map's two background sprites and starts that chapter's music. The
 * next and previous buttons destroy the shown chapter and build its neighbour the same way.
 */
using UnityEngine;

public class Levels : MonoBehaviour {

	public GameObject[] ChapterList;
	private GameObject ActiveChapter;	
	public Sprite[] ChapterBackground;	
	public int ActiveChapterNo;	

	void Start () {
	}

	public void SelectActiveChapter() {
		SetActiveChapter(GetLastUnlockedChapter());
	}

	public int GetLastUnlockedChapter() {
		int chapter_no = 0;

		int latestLevelUnlocked = UserData.Instance.lastLevelUnlocked;
		int totalPreLevels = 0;

		for(int j=0; j<ChapterList.Length;j++)
		{
			// Running totals locate the chapter. With chapters of 20, 20 and 25 levels and level
			// 30 unlocked, the totals are 20 then 40, giving chapter 1. If no total reaches the
			// level, chapter 0 is kept.
			totalPreLevels += ChapterList[j].transform.FindChild("ChapterLevels").childCount;
			if(totalPreLevels >= latestLevelUnlocked) 
			{
				chapter_no = j;
				break;
			}
		}

		return chapter_no;
	}

	private void SetActiveChapter(int chapter) {

		ActiveChapter = Instantiate(ChapterList[chapter], transform.position,Quaternion.identity) as GameObject;			
		ActiveChapter.transform.parent = transform;
		ActiveChapter.transform.position = transform.position;
		ActiveChapter.transform.localScale = new Vector3(1f, 1f, 1f);

		SagaMap sagaMap =  transform.parent.GetComponent<SagaMap>();
		// Backgrounds come in pairs, top then bottom, so chapter 2 uses entries 4 and 5. Music for
		// chapter 0 is map_music_1.
		sagaMap.topImage.sprite = ChapterBackground[chapter * 2];
		sagaMap.bottomImage.sprite = ChapterBackground[chapter * 2 + 1];
			
		ActiveChapterNo = chapter;

		Singleton<AudioManager>.Instance.SetMusic("map_music_" + (chapter + 1));
		Singleton<AudioManager>.Instance.PlayMusic();
	}

	public void onNextButton() {
		if((ActiveChapterNo + 1) <= ChapterList.Length - 1) 
		{
			ActiveChapterNo = ActiveChapterNo + 1;
			GameObject.Destroy(ActiveChapter.gameObject);
			SetActiveChapter(ActiveChapterNo);
		}
	}

	public void onPrevButton() {
		if((ActiveChapterNo - 1) >=0) 
		{
			ActiveChapterNo = ActiveChapterNo - 1;
			GameObject.Destroy(ActiveChapter.gameObject);
			SetActiveChapter(ActiveChapterNo);
		}
	}

	public Vector3 GetLastLevelPosition(){
		LevelList levelList = ActiveChapter.transform.FindChild("ChapterLevels").GetComponent<LevelList>();
		return levelList.GetLastLevelPosition();
	}

	public LevelList GetLevelList(){
		return ActiveChapter.transform.FindChild("ChapterLevels").GetComponent<LevelList>();
	}

	void OnDestroy(){
		for( int i = 0; i < ChapterList.Length; i++ ){
			ChapterList[i] = null;
		}

		ChapterList = null;

		for( int i = 0; i < ChapterBackground.Length; i++ ){
			ChapterBackground[i] = null;
		}

		ChapterBackground = null;
	}
}
