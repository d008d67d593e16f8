/*
 * Holds one persistent controller that is created on first access to Instance and owns the loading
 * overlay used for scene changes. Adding the component runs Awake at once, so the overlay prefab
 * is instantiated and the locale is loaded before Instance returns. A scene change plays the
 * overlay's transition-in and loads the scene only in its completion callback; OnLevelWasLoaded
 * then rescales the overlay to the new screen.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class MainController : MonoBehaviour
{
    private static MainController instance;
    public CloudSpawn loadingOverlay;

    private enum Scenes { Intro, Saga, Game };

    public static MainController Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("Main Controller");
                instance = go.AddComponent<MainController>();
            }
            return instance;
        }
    }

    private void OnApplicationQuit()
    {
        UserData.Instance.Save(false);
    }

    public void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            Singleton<AudioManager>.Instance.StopMusic();
        }
        else
        {
            // On resume, music resumes only when IsUserMusicPlaying is false; pausing always stops
            // it.
            if (!Singleton<AudioManager>.Instance.IsUserMusicPlaying())
            {
                Singleton<AudioManager>.Instance.ResumeMusic();
            }
        }
    }

    public void InitLoadingOverlay()
    {

        GameObject go = Resources.Load<GameObject>("Prefabs/LoadingOverlay");
        GameObject overlayObject = GameObject.Instantiate(go, Vector3.zero, Quaternion.identity) as GameObject;
        loadingOverlay = overlayObject.GetComponent<CloudSpawn>();
    }

    public void StartSceneTransition(string sceneName)
    {
        Singleton<UIInputManager>.Instance.EnableScreenRotation(true);

        loadingOverlay.StartTransitionIn(() =>
        {
            Application.LoadLevel(sceneName);
        });

    }

    public void ShowLoadingOverlay(Action action)
    {
        loadingOverlay.StartTransitionIn(action);
    }

    public void RemoveLoadingOverlay(Action action)
    {
        loadingOverlay.StartTransitionOut(action);
    }



    public void Init()
    {
    }

    protected void Awake()
    {
        InitLoadingOverlay();

        // Keeps the controller, and with it the loadingOverlay reference, across scene loads.
        DontDestroyOnLoad(gameObject);

        string language = Locale.DetectLocale();
        Locale.LoadLocale(language);

        // Must run after InitLoadingOverlay and LoadLocale, because it needs both the overlay and
        // the loaded strings.
        loadingOverlay.gameObject.GetComponentInChildren<TextMesh>().text = Locale.GetString("LOADING");
    }

    // Use this for initialization
    protected void Start()
    {

    }

    private void OnLevelWasLoaded(int level)
    {
        loadingOverlay.ScaleToScreen();
        Debug.Log("[MainController] loaded level " + level);
    }
}
