/*
 * Base window: Awake calls Show, which applies Locale fonts and registers the window with
 * UIManager; Close unregisters it, runs OnWindowClosed if set and destroys the game object.
 */
using System;
using UnityEngine;

public abstract class UIWindowBase : MonoBehaviour
{
	public Action OnWindowClosed;

    public bool onTop = false;

    virtual protected void Awake()
	{
		Show();
	}

    virtual protected void Start()
    {
    }

    virtual public void Show()
    {
        Locale.SetFonts(gameObject);
        Singleton<UIManager>.Instance.OnWindowShown(this);
    }

    virtual public void Close()
    {
        Singleton<UIManager>.Instance.OnWindowClosed(this);
        if (OnWindowClosed != null)
            OnWindowClosed();

        Destroy(gameObject);
	}	
}
