/*
 * Keeps the game's dialog windows: at startup it loads every window prefab from a resources folder
 * and later creates windows by type. The Show methods create a window and attach the caller's
 * callbacks to its closed and default-button events. The window then reports back through
 * OnWindowShown and OnWindowClosed, which keep a list used as a stack and the currentWindow field
 * up to date. A newly shown window is placed 10 units lower in z than the window it covers, and
 * the covered window loses onTop. The store entry points show a timed message instead when the
 * store can't open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIManager : Singleton<UIManager>
{
    /// <summary>
    /// OnWindowShown sends this as the first argument of the navigation analytics event; nothing
    /// here clears it, so the last value set is reported until a new one is assigned.
    /// </summary>
    string lastButtonPressed = null;

    public string LastButtonPressed
    {
        get
        {
            return lastButtonPressed;
        }
        set
        {
            lastButtonPressed = value;
        }
    }

    public bool teaiInchisDinIcs;

    /// <summary>
    /// Close callback of the most recent StoreMenu opened through ShowWindow or
    /// ShowInteractiveWindow, stored as passed, including null.
    /// </summary>
    public System.Action lastShopCloseAction;

    /**********************************************************************************************/
	/************************************* Window Stack *******************************************/
	/*  Used to keep track of all the opened windows in order of them opening.                    */

	/// <summary>
	/// Adds the window passed as parameter to the navigation stack
	/// </summary>
    public void PushWindow( UIWindowBase window )
    {
        // The end of the list is the top of the stack; List.Add accepts the same window twice.
        windowsStack.Add(window);
    }
	/// <summary>
	/// Returns the last added window from the navigation stack
	/// </summary>
    public UIWindowBase PopWindow()
    {
        // Reads the top without removing it; OnWindowClosed relies on this after RemoveWindow has
        // already dropped the closing window. An empty stack logs and yields null.
        int l = windowsStack.Count;
        if (l > 0)
        {
            UIWindowBase window = windowsStack[l - 1];

            return window;
        }
        Debug.Log("UIManager: no more windows on stack");
        return null;
    }
	/// <summary>
	/// Removes a window from the navigation stack
	/// </summary>
    public void RemoveWindow(UIWindowBase window)
    {
        // Removes only the first matching entry and does nothing when the window isn't listed.
        windowsStack.Remove(window);
    }
    
    public void CloseAllWindows()
    {
        // Each pass only asks the current window to close. The loop advances only when that window
        // reports back through OnWindowClosed, which shrinks the stack and moves currentWindow to
        // the next window, until either runs out.
        while (windowsStack.Count > 0 && null != currentWindow)
            CloseCurrentWindow();

    }
	/// <summary>
	/// Returns the currently opened window
	/// </summary>
	public UIWindowBase GetCurrentWindow()
    {
        return currentWindow;
    }

    /// <summary>
    /// The action replaces the window's OnWindowClosed delegate rather than adding to it, so
    /// handlers attached by the Show methods are dropped. With no window open, the action runs at
    /// once, so the caller's continuation happens either way.
    /// </summary>
    public void CloseCurrentWindow(Action action)
    {
        if (null != currentWindow)
        {
            if (null != action)
                currentWindow.OnWindowClosed = action;
            CloseCurrentWindow();
        } else if (null != action)
        {
            action();
        }
    }

    /// <summary>
    /// Only starts the close; the stack bookkeeping happens when the window calls OnWindowClosed.
    /// </summary>
    public void CloseCurrentWindow()
	{
        if (null != currentWindow)
            currentWindow.Close();
    }

    public bool HasActiveWindow()
    {
        return currentWindow != null;
    }

    /**********************************************************************************************/
    /************************************* Window Bookkeeping *************************************/
    /*   OnWindowShown -  called by UIWindow.Open at the end of the animation                    */
    /*   OnWindowClosed - called by UIWindow.Close at the beginning of the animation             */
    /*   Both used to change between active windows.                                             */

    /// <summary>
    /// Common method to be called by every window when it finished opening.
    /// Pushes the window in the navigation stack and sets it as the current window.
    /// Any other opened window is set as onTop = false
    /// </summary>
    public void OnWindowShown(UIWindowBase window)
    {
        Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.panel_in_sfx);

        Debug.Log("UIManager: OnWindowShown - " + window.GetType());

        if(currentWindow != null)
        {
            Debug.Log("OnWindowShown received with a window already active");
            currentWindow.onTop = false;
            // Keeps x and y but puts the new window 10 z units below the current one. Both start
            // at z -6 from CreateWindow, so a second window goes to -16 and a third to -26.
            window.transform.position = new Vector3(window.transform.position.x, window.transform.position.y, currentWindow.transform.position.z - 10);
        }
        // Captured before the push so the analytics event can name the window being left; the
        // event is skipped when the stack was empty.
        lastWindow = GetCurrentWindow();
        PushWindow(window);
        currentWindow = window;
        window.onTop = true;

        if(lastWindow != null)
            Analytics.LogEventNavigationAction(LastButtonPressed, lastWindow.name, window.name);
    }
	/// <summary>
	/// Common method to be called by every window when it starts closing.
	/// Removes the window from the navigation stack, sets the current window to the last opened one and sets if as onTop.
	/// </summary>
    public void OnWindowClosed(UIWindowBase window)
    {
        Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.panel_out_sfx);

        Debug.Log("UIManager: OnWindowClosed - " + window.GetType());

        // A non-current window is still removed below. The current window then becomes whatever is
        // last in the list, which stays the same window when another one closed underneath it.
        if (currentWindow != window)
        {
            Debug.Log("OnWindowClosed received from non-current window");
        }

        RemoveWindow(window);

        // Example: with stack [A, B, C] and C current, closing C leaves [A, B], and B becomes
        // current and onTop. If B closed instead, the stack becomes [A, C] and C stays current.
        currentWindow = PopWindow();
        if (currentWindow != null)
            currentWindow.onTop = true;
    }
    /**********************************************************************************************/
    /*************************************** Instancing *******************************************/
    /*  Store and intstance window prefabs here:                                                  */

    GameObject[] uiPrefabs;
    /// <summary>
    /// Maps the exact runtime type of each prefab's UIWindowBase component to that prefab;
    /// CreateWindow looks windows up by their generic type argument.
    /// </summary>
    Dictionary<System.Type, GameObject> windowDictionary;
    /// <summary>
    /// Shown windows in opening order, with the last entry on top; shared by the stack methods and
    /// both window callbacks.
    /// </summary>
    List<UIWindowBase> windowsStack = new List<UIWindowBase>();
    /// <summary>
    /// Window that was current just before the latest OnWindowShown; used only for the navigation
    /// event there.
    /// </summary>
    UIWindowBase lastWindow;
    UIWindowBase currentWindow;

	Vector3 defaultWindowPos = new Vector3(0f, 0f, -6f);

    /// <summary>
    /// Every prefab in UIPrefabs/Dialogs needs a UIWindowBase component, since its GetType is the
    /// key. If two prefabs' components share a type, only the one loaded later stays in the
    /// dictionary.
    /// </summary>
    void LoadUIPrefabs()
    {
        uiPrefabs = Resources.LoadAll<GameObject>("UIPrefabs/Dialogs");
        windowDictionary = new Dictionary<System.Type, GameObject>(uiPrefabs.Length);

        foreach (GameObject go in uiPrefabs)
        {
            UIWindowBase windowBase = go.GetComponent<UIWindowBase>();
            windowDictionary[windowBase.GetType()] = go;
        }
    }

    /// <summary>
    /// Only instantiates; the window enters the stack when it calls OnWindowShown after opening.
    /// The dictionary indexer throws KeyNotFoundException when no prefab of exactly type T was
    /// loaded, and a subclass never matches its base type's prefab.
    /// </summary>
    protected T CreateWindow<T>() where T : UIWindowBase
	{
		// Windows created here will be positioned at (0f, 0f, -6f)
        Type t = typeof(T);

        GameObject prefab = windowDictionary[t];

		GameObject goWindow = Instantiate(prefab, defaultWindowPos, Quaternion.identity) as GameObject;
        
        T uiWindow = goWindow.GetComponent<T>();

        return uiWindow;
        
    }
    /**********************************************************************************************/
	#region Window Instancing
    public T ShowWindow<T>( Action closeAction = null) where T : UIWindowBase
    {        
        // Handlers are added with +=, so any already set on the prefab stay attached. The returned
        // window has not run Start yet, so callers can still configure it, as ShowStoreMenu does.
        T window = CreateWindow<T>();

        if (null != closeAction)
        {
            window.OnWindowClosed += closeAction;
        }

        if (typeof(T) == typeof(StoreMenu))
        {
            lastShopCloseAction = closeAction;
        }

        // Logs the page view with the instance's name as soon as the window is created, before it
        // has opened.
        Analytics.LogEventPageView(window.name, string.Empty, string.Empty);

        return window;
    }

    /// <summary>
    /// Works like ShowWindow but also binds defaultAction to the window's default button. It logs
    /// no page view and returns nothing, so callers can't configure the window further.
    /// </summary>
    public void ShowInteractiveWindow<T>( Action closeAction, Action defaultAction) where T : UIInteractiveWindow
    {

        T window = CreateWindow<T>();

        if(null != closeAction)
        {
            window.OnWindowClosed += closeAction;
        }

        if (null != defaultAction)
        {
            window.OnDefaultButton += defaultAction;
        }

        if (typeof(T) == typeof(StoreMenu))
        {
            lastShopCloseAction = closeAction;
        }

    }

    /// <summary>
    /// A duration of zero or less keeps the prefab's value. A force_z of 0 keeps the default spawn
    /// depth of -6, so a z of exactly 0 can't be forced. These settings land before the window's
    /// Start schedules its close.
    /// </summary>
    public void ShowTimedMessage(string text, Action action = null, string layer = "Default", int force_z = 0, float duration = -1)
    {
        UITimedMessage window = CreateWindow<UITimedMessage>();

        if (duration > 0)
            window.duration = duration;

        window.SetText(text);
        if (null != action)
        {
            window.OnWindowClosed += action;
        }

        // The layer goes on the root and its direct children only, since enumerating a Transform
        // yields only its immediate children; deeper objects keep their prefab layer.
        window.gameObject.layer = LayerMask.NameToLayer(layer);
        foreach (Transform t in window.gameObject.transform)
        {
            if(t == null)
                continue;
            t.gameObject.layer = LayerMask.NameToLayer(layer);
        }

        if (force_z != 0)
        {
            window.gameObject.transform.position = new Vector3(window.gameObject.transform.position.x,
                                                                window.gameObject.transform.position.y,
                                                                force_z);
        }
    }

    /// <summary>
    /// Same layer and depth handling as the first ShowTimedMessage, without a duration override.
    /// </summary>
    public void ShowWinMessage(string text, Action action = null, string layer = "Default", int force_z = 0)
    {
        UIWinMessage window = CreateWindow<UIWinMessage>();

        window.SetText(text);
        if (null != action)
        {
            window.OnWindowClosed += action;
        }

        window.gameObject.layer = LayerMask.NameToLayer(layer);
        foreach (Transform t in window.gameObject.transform)
        {
            if (t == null)
                continue;
            t.gameObject.layer = LayerMask.NameToLayer(layer);
        }

        if (force_z != 0)
        {
            window.gameObject.transform.position = new Vector3(window.gameObject.transform.position.x,
                                                                window.gameObject.transform.position.y,
                                                                force_z);
        }
    }

    /// <summary>
    /// Same pattern as ShowWinMessage, for the free-fall message window.
    /// </summary>
    public void ShowFreeFallMessage(string text, Action action = null, string layer = "Default", int force_z = 0)
    {
        UIFreeFallMessage window = CreateWindow<UIFreeFallMessage>();

        window.SetText(text);
        if (null != action)
        {
            window.OnWindowClosed += action;
        }

        window.gameObject.layer = LayerMask.NameToLayer(layer);
        foreach (Transform t in window.gameObject.transform)
        {
            if (t == null)
                continue;
            t.gameObject.layer = LayerMask.NameToLayer(layer);
        }

        if (force_z != 0)
        {
            window.gameObject.transform.position = new Vector3(window.gameObject.transform.position.x,
                                                                window.gameObject.transform.position.y,
                                                                force_z);
        }
    }

    /// <summary>
    /// A float second argument selects this overload. Unlike the other overload, it always applies
    /// the duration, even zero or negative, and never overrides the depth.
    /// </summary>
    public void ShowTimedMessage(string text, float duration, Action action = null, string layer = "Default")
    {
        UITimedMessage window = CreateWindow<UITimedMessage>();

        window.duration = duration;
        window.SetText(text);
        if (null != action)
        {
            window.OnWindowClosed += action;
        }

        window.gameObject.layer = LayerMask.NameToLayer(layer);
        foreach ( Transform t in window.gameObject.transform)
        {
            if (t == null)
                continue;
            t.gameObject.layer = LayerMask.NameToLayer(layer);
        }
    }

    public void ShowConfirmationMessage(string title, string message, Action action)
    {
        ConfirmMessage confirmMessage = CreateWindow<ConfirmMessage>();

        confirmMessage.SetText(title, message);

        if (null != action)
        {
            confirmMessage.OnWindowClosed += action;
        }
    }

    /// <summary>
    /// The flag is written when the message is shown, not when it is confirmed or closed.
    /// </summary>
    public void ShowIAPConfirmationMessage(string title, string message, Action action)
    {
        ConfirmMessage confirmMessage = CreateWindow<ConfirmMessage>();

        confirmMessage.SetText(title, message);

        PlayerPrefs.SetInt("IAPDisclaimerShown", 1);

        if (null != action)
        {
            confirmMessage.OnWindowClosed += action;
        }
    }

    public void ShowInGameMenu(Action action = null)
    {
        ShowWindow<InGameMenu>(action);
    }

    public void ShowExitConfirmation(Action action = null)
    {
        ShowWindow<ExitConfirm>(action);
    }

    public void ShowLevelCompleteDialog(Action action = null)
    {
        ShowWindow<LevelComplete>(action);
    }

    /// <summary>
    /// playAction is bound to the window's default button and closeAction to its close event; the
    /// FTUE event fires only when currentLevel is 1.
    /// </summary>
    public void ShowLevelPrompt(Action playAction, Action closeAction, int currentLevel)
    {
        LevelPlay window = CreateWindow<LevelPlay>();
        if (null != closeAction)
        {
            window.OnWindowClosed += closeAction;
        }

        if (null != playAction)
        {
            window.OnDefaultButton += playAction;
        }

        if(currentLevel == 1)
        {
            Analytics.LogGameActionFTUE(Analytics.FTUEvent.level_1_node_button_pressed);
        }
    }
    /// <summary>
    /// Opens the store only when the device has network access, in-app purchases are enabled and
    /// the product list has arrived. Every other case shows a timed message instead and passes
    /// closeAction to it, so the caller's callback runs when that message closes. In those cases
    /// the loading overlay is also told to transition out when force_close_overlay is set.
    /// </summary>
    public void ShowStoreMenu(Action closeAction, int tab, bool force_close_overlay = true)
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            ShowTimedMessage(Locale.GetWrappedString("LOGIN_FAILED_TEXT", 32), closeAction, "Default", 0, -1);
            if(force_close_overlay)
                MainController.Instance.loadingOverlay.StartPauseTransitionOut();
        }
        else
        {
            if (InAppPurchase.Instance.IsInAppPurchaseEnabled())
            {
                if (InAppPurchase.Instance.IsProductListReceived())
                {
                    StoreMenu storeMenu = ShowWindow<StoreMenu>(null);
                    // Set right after creation, before the window's Start runs.
                    storeMenu.force_close_overlay = force_close_overlay;
                    // Added after ShowWindow with a null action, so lastShopCloseAction is set to
                    // null for this path.
                    storeMenu.OnWindowClosed += closeAction;
                    storeMenu.SetTab(tab);
                }
                else
                {
                    ShowTimedMessage(Locale.GetWrappedString("STORE_WAITING_TEXT", 22), closeAction, "Default", 0, -1);
                    if (force_close_overlay)
                        MainController.Instance.loadingOverlay.StartPauseTransitionOut();
                }
            }
            else
            {
                ShowTimedMessage(Locale.GetWrappedString("GPLAY_P_UNAVAILABLE", 22),closeAction, "Default", 0, -1);
                if (force_close_overlay)
                    MainController.Instance.loadingOverlay.StartPauseTransitionOut();
            }
        }
    }
    
    /// <summary>
    /// Same checks and fallbacks as the tab overload, except that the tab comes from the store
    /// window itself, so it can only be looked up once the window exists.
    /// </summary>
    public void ShowStoreMenu(Action closeAction, Powerup.Types powerupId, bool force_close_overlay = true)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ShowTimedMessage(Locale.GetWrappedString("LOGIN_FAILED_TEXT", 32), closeAction, "Default", 0, -1);
            if (force_close_overlay)
                MainController.Instance.loadingOverlay.StartPauseTransitionOut();
        }
        else if (InAppPurchase.Instance.IsInAppPurchaseEnabled())
        {
            if (InAppPurchase.Instance.IsProductListReceived())
            {
                StoreMenu storeMenu = ShowWindow<StoreMenu>(null);
                storeMenu.force_close_overlay = force_close_overlay;
                int tab = storeMenu.GetPowerUpTab(powerupId);
                storeMenu.OnWindowClosed += closeAction;
                storeMenu.SetTab(tab);
            }
            else
            {
                ShowTimedMessage(Locale.GetWrappedString("STORE_WAITING_TEXT", 22), closeAction, "Default", 0, -1);
                if (force_close_overlay)
                    MainController.Instance.loadingOverlay.StartPauseTransitionOut();
            }
        }
        else
        {
            ShowTimedMessage(Locale.GetWrappedString("GPLAY_P_UNAVAILABLE", 22), closeAction, "Default", 0, -1);
            if (force_close_overlay)
                MainController.Instance.loadingOverlay.StartPauseTransitionOut();
        }
    }

    /// <summary>
    /// Duration is applied only when positive, as in the first ShowTimedMessage.
    /// </summary>
    public void ShowLostLife(Action action = null, float duration = -1)
    {
        LostLife window = CreateWindow<LostLife>();

        if (duration > 0)
            window.duration = duration;

        if (null != action)
        {
            window.OnWindowClosed += action;
        }
    }
    #endregion   
	
    /// <summary>
    /// Loads the prefabs here so CreateWindow can find them. DontDestroyOnLoad keeps this object,
    /// and with it the window stack, across scene loads.
    /// </summary>
    void Awake()
    {
        LoadUIPrefabs();
        DontDestroyOnLoad(this.gameObject);
    }
}
