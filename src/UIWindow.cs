/*
 * A UIWindowBase window that fits itself to the screen, fades in and out with iTween, and closes
 * on Escape while it is on top. Start localizes child TextMesh strings if asked, starts the
 * fade-in from transparent, subscribes to ScreenSizeListener and runs ScaleToScreen. ScaleToScreen
 * recomputes a uniform scale only when the screen size differs from the last one it saw.
 * StartClosing fades to transparent and lets iTween call the inherited Close when the fade ends;
 * subclasses can turn on scale for a grow-in and shrink-out and can override the virtual steps.
 */
using System;
using UnityEngine;

public class UIWindow : UIWindowBase
{
	/// <summary>
	/// World-unit size the layout targets in landscape; ScaleToScreen swaps the two values for
	/// portrait screens.
	/// </summary>
	protected const float referenceWidth = 18.432f;
	protected const float referenceHeight = 13.824f;
	
	public bool autoLocalized = false;
    public float transitionInTime = 0.0f;
    public iTween.EaseType transitionInType;
    public float transitionOutTime = 0.0f;
    public iTween.EaseType transitionOutType;

    /// <summary>
    /// Off unless a subclass sets it; when on, the window grows from a tenth of its size on first
    /// show and shrinks back to a tenth while closing.
    /// </summary>
    protected bool scale = false;

    public ParticleSystem particles;

    /// <summary>
    /// -1 means no size seen yet, so the first ScaleToScreen always recomputes and can tell that it
    /// is the first call.
    /// </summary>
    protected int oldScreenWidth = -1;
    protected int oldScreenHeight = -1;
    /// <summary>
    /// The fitted scale is kept so the closing shrink can aim at a tenth of it.
    /// </summary>
    protected float x_scale = 1;
    protected float y_scale = 1;

    /// <summary>
    /// White with zero alpha; both fades tween from or toward this colour.
    /// </summary>
    static private Color transparency = new Color(1f, 1f, 1f, 0f);

    virtual public void ScaleToScreen()
    {
        if (oldScreenWidth != Screen.width || oldScreenHeight != Screen.height)
        {
            float targetWidth;
            float targetHeight;
            
            if (Screen.width > Screen.height)
            {
                targetWidth = referenceWidth;
                targetHeight = referenceHeight;
            }
            else
            {
                targetWidth = referenceHeight;
                targetHeight = referenceWidth;
            }
                       
            float screenHeightInUnits = Camera.main.orthographicSize * 2;
            float screenWidthInUnits = screenHeightInUnits / Screen.height * Screen.width;

            // Example: orthographic size 5 on a 1920×1080 screen gives 10 units high and about
            // 17.78 wide, so xScale ≈ 0.965 and yScale ≈ 0.723, and the smaller, 0.723, keeps the
            // whole layout visible without stretching.
            float xScale = screenWidthInUnits / targetWidth;
            float yScale = screenHeightInUnits / targetHeight;
            float minScale = xScale < yScale ? xScale : yScale;	// We maintain aspect ratio: use the smaller scale

            transform.localScale = new Vector3(minScale, minScale, 1f);

            x_scale = transform.localScale.x;
            y_scale = transform.localScale.y;

            // Only on the first fit does the grow-in start at a tenth of the fitted scale and
            // tween up to it over transitionInTime.
            if (oldScreenWidth == -1 && oldScreenHeight == -1)
            {
                if (scale)
                {
                    transform.localScale = new Vector3(x_scale / 10, y_scale / 10, 1f);
                    iTween.ScaleTo(gameObject, new Vector3(x_scale, y_scale, 1f), transitionInTime);
                }
            }

            oldScreenWidth = Screen.width;
            oldScreenHeight = Screen.height;
        }
    }

    override protected void Start()
    {
        base.Start();

        if (autoLocalized)
        {
            InitLocalizedStrings();
        }

        iTween.Init(gameObject);
        // ColorFrom animates from transparent up to the current colours, which gives the fade-in.
        iTween.ColorFrom(gameObject, iTween.Hash("color", transparency, "time", transitionInTime, "easetype", transitionInType));
        // OnDestroy removes this handler again.
        Singleton<ScreenSizeListener>.Instance.OnScreenSizeChanged += OnScreenSizeChanged;
        ScaleToScreen();
    }
    
    public void OnScreenSizeChanged(int w, int h)
    {
        ScaleToScreen();
    }

    virtual protected void Update()
    {
        // Only the window marked onTop reacts to Escape, which Unity also reports for the Android
        // back button.
        if (onTop && Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackButton();
        }
    }

    virtual protected void OnBackButton()
    {
        StartClosing();
    }

    protected void InitLocalizedStrings()
    {
        TextMesh[] texts = transform.GetComponentsInChildren<TextMesh>();

        foreach (TextMesh text in texts)
        {
            // The current text serves as the lookup key and is replaced by its translation, so a
            // second call would look up already translated text.
            text.text = Locale.GetString(text.text);
        }
    }

    virtual public void StartClosing()
    {
        // When the fade ends, iTween invokes the method named Close on this object, which is the
        // base Close that unregisters and destroys the window.
        iTween.ColorTo(gameObject, iTween.Hash("color", transparency, "time", transitionOutTime, "easetype", transitionOutType, "oncomplete", "Close"));
        
        if (particles != null)
        {
            particles.enableEmission = false;
            particles.Stop();
            // The particles are detached so that destroying the window does not remove the ones
            // still on screen.
            particles.gameObject.transform.parent = null;
            
			ParticleSystem.Particle[] _particles = new ParticleSystem.Particle[particles.particleCount];
			int numParticles = particles.GetParticles(_particles);

			for (int i = 0; i < numParticles; i++)
			{
				// Every live particle gets transitionOutTime as its remaining lifetime, so they
				// die out together with the fade.
				_particles[i].lifetime = transitionOutTime;
			}

			particles.SetParticles(_particles, numParticles);

            // The detached particle object is removed once the fade time has passed.
            Destroy(particles.gameObject, transitionOutTime);
        }

        if (scale)
        {
            iTween.ScaleTo(gameObject, new Vector3(x_scale / 10, y_scale / 10, 1f), transitionOutTime);
        }
    }

    public void StartClosing(System.Action action)
    {
        // Replaces any callback already set rather than adding to it.
        OnWindowClosed = action;
        StartClosing();
    }

    protected virtual void OnDestroy()
    {
        // Unsubscribes only when a ScreenSizeListener instance exists.
        if (Singleton<ScreenSizeListener>.HasInstance())
        {
            Singleton<ScreenSizeListener>.Instance.OnScreenSizeChanged -= OnScreenSizeChanged;
        }
    }
}
