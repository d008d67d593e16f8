/*
 * Fades a loading overlay (a background, loading text and an optional particle system) in and out
 * by tweening this object's color between white and a transparent white. Once the tween has had
 * time to finish, it runs the caller's callback. Full transitions and pause transitions both hand
 * their callback to CallActionDelayed, which also deactivates the background after an Out
 * transition. While the overlay is shown, the "PowersCamera" is lowered in depth and the board's
 * tutorial pointer and text move to the "Powers" layer; ShowPowers reverses both after a fade out.
 * The visible and pause flags carry the overlay state between calls, and ScaleToScreen refits the
 * overlay when the screen or main camera size changes.
 */
using UnityEngine;
using System.Collections;


public class CloudSpawn : MonoBehaviour
{
    /// <summary>
    /// Tells CallActionDelayed whether to hide the background after the wait; only Out does.
    /// </summary>
    private enum TransitionType
    {
        In,
        Out
    }
    /// <summary>
    /// World-space size of the overlay art; ScaleToScreen compares the camera's visible extent
    /// against these to get the overlay's uniform scale.
    /// </summary>
    protected const float referenceWidth = 18.432f;
    protected const float referenceHeight = 13.823999f;

    public float transitionInTime;
    public iTween.EaseType transitionInType;
    public float transitionOutTime;
    public iTween.EaseType transitionOutType;
    public GameObject loadingText;
    public GameObject background;

    public bool visible, pause;

    public ParticleSystem particles;

    /// <summary>
    /// Screen size and orthographic size seen at the last rescale. -1 can never match a real screen
    /// size, so the first ScaleToScreen call always recalculates.
    /// </summary>
    protected int oldScreenWidth = -1;
    protected int oldScreenHeight = -1;
    protected float camera_size = -1;

    protected float x_scale = 1.0f;
    protected float y_scale = 1.0f;

    /// <summary>
    /// White with zero alpha: the target color for every fade out, and applied instantly in Awake
    /// so the overlay starts invisible.
    /// </summary>
    private static Color transparency = new Color( 1, 1, 1, 0f );

    void Awake()
    {
                loadingText.SetActive(true);
                background.SetActive(true);
        visible = false;
        pause = false;
        
        // Registers the object with iTween, then snaps its color to transparency with a
        // zero-length tween.
        iTween.Init(gameObject);
        // Survives scene loads, so a transition started in one scene can finish its fade and
        // callback in the next.
        DontDestroyOnLoad(this.gameObject);
        iTween.ColorTo(this.gameObject, transparency, 0);
                
        // Rescales on screen size changes; the handler is removed again in OnDestroy.
        Singleton<ScreenSizeListener>.Instance.OnScreenSizeChangedSecondary += OnScreenSizeChanged;
        ScaleToScreen();
    }
    
    public void InitClouds()
                                                                         
    {
    }
    
    /// <summary>
    /// Full fade in: resets both flags, plays the loading sound, shows text and background, tweens
    /// to opaque white and restarts the particles. The callback runs after transitionInTime + 0.1
    /// here plus another 0.1 in CallActionDelayed, e.g. 0.5 s becomes 0.7 s and then the end of
    /// that frame.
    /// </summary>
    public void StartTransitionIn( System.Action action )
    {
        pause = false;
        visible = false;

        Singleton<AudioManager>.Instance.PlaySfx( AudioManager.SoundList.loading_panel_sfx , false );
        loadingText.SetActive(true);
        background.SetActive(true);
        
        iTween.ColorTo(this.gameObject, iTween.Hash("color", Color.white, "time", transitionInTime, "easetype", transitionInType));

        if (particles != null)
        {
            particles.gameObject.SetActive(true);
            particles.enableEmission = true;
            particles.Play();
        }

        // Drops the camera named "PowersCamera" to depth -1 so it renders before other cameras;
        // ShowPowers raises it to 1 after a fade out.
        Camera game_camera = null;
        {
            GameObject camera = GameObject.Find( "PowersCamera" );
            if ( camera != null )
            {
                game_camera = camera.camera;
            }
        }

        if ( game_camera != null )
        {
            game_camera.depth = -1;
        }

        ConnectGame game = null;
        {
            GameObject board = GameObject.Find( "Board" );
            if ( board != null )
            {
                game = board.GetComponent<ConnectGame>();
            }
        }
                
        // Moves every descendant of the tutorial pointer and text, inactive ones included, onto
        // the "Powers" layer; ShowPowers later moves them to "DimingMask".
        if ( game != null )
        {
            if ( game.tutorialPointer != null )
            {
                foreach ( Transform trans in game.tutorialPointer.GetComponentsInChildren<Transform>(true) )
                {
                    trans.gameObject.layer = LayerMask.NameToLayer( "Powers" );
                }
            }
            if ( game.tutorialText != null )
            {
                foreach ( Transform trans in game.tutorialText.GetComponentsInChildren<Transform>(true) )
                {
                    trans.gameObject.layer = LayerMask.NameToLayer( "Powers" );
                }
            }
        }
        StartCoroutine( CallActionDelayed( action, TransitionType.In, transitionInTime + 0.1f ) );
    }
    
    /// <summary>
    /// Full fade out: tweens to transparency, schedules ShowPowers for when the fade ends, and
    /// stops the particles.
    /// </summary>
    public void StartTransitionOut( System.Action action )
    {
        pause = false;
        visible = false;
        Singleton<AudioManager>.Instance.PlaySfx( AudioManager.SoundList.loading_panel_sfx , false );
        loadingText.SetActive(true);
        background.SetActive(true);
        iTween.ColorTo(this.gameObject, iTween.Hash("color", transparency, "time", transitionOutTime, "easetype", transitionOutType));
        
        // call show powers
        StartCoroutine( ShowPowers( transitionOutTime ) );

        if ( particles != null )
        {
            // Stops emission and cuts the remaining lifetime of every live particle to
            // transitionOutTime, so existing particles die out as the fade completes instead of
            // vanishing at once.
            particles.enableEmission = false;
            particles.Stop();
            // The array is sized to the current count; only the number GetParticles actually
            // copied is written back.
            ParticleSystem.Particle[] particleList = new ParticleSystem.Particle[particles.particleCount];
            int particleNumber = particles.GetParticles(particleList);
            for (int i = 0; i < particleNumber; ++i)
            {
               particleList[i].lifetime = transitionOutTime;
            }
            particles.SetParticles(particleList, particleNumber);
        }
        // CallActionDelayed adds 0.1 s to transitionOutTime, then hides the background before the
        // callback.
        StartCoroutine( CallActionDelayed( action, TransitionType.Out, transitionOutTime ) );
    }

    /// <summary>
    /// Waits time + 0.1 seconds and then for the end of that frame before acting. A null action is
    /// allowed and only skips the call.
    /// </summary>
    System.Collections.IEnumerator CallActionDelayed( System.Action action, TransitionType type, float time )
    {
        yield return new WaitForSeconds( time + 0.1f );
        yield return new WaitForEndOfFrame();
        if ( type == TransitionType.Out )
        {
                        // An Out transition always ends with the background hidden, even for a
                        // pause fade out that did not tween.
                        background.SetActive(false);
            if ( particles != null )
            {
                particles.gameObject.SetActive(true);
            }
        }
        if ( action != null )
        {
            action();
        }
    }

    /// <summary>
    /// Pause overlay: hides the loading text but shows the background. The fade, camera depth and
    /// layer changes happen only when the overlay is not already visible, so repeated calls do not
    /// restart the tween. The callback is still scheduled on every call, with no sound or
    /// particles, after transitionInTime + 0.1 s.
    /// </summary>
    public void StartPauseTransitionIn( System.Action action )
    {
        pause = true;
        loadingText.SetActive(false);
        background.SetActive(true);
        if ( !visible )
        {
            iTween.ColorTo(this.gameObject, iTween.Hash("color", Color.white, "time", transitionInTime, "easetype", transitionInType));

            Camera game_camera = null;
            {
                GameObject camera = GameObject.Find( "PowersCamera" );
                if ( camera != null )
                {
                    game_camera = camera.camera;
                }
            }
            
            if ( game_camera != null )
            {
                game_camera.depth = -1;
            }
            
            ConnectGame game = null;
            {
                GameObject board = GameObject.Find( "Board" );
                if ( board != null )
                {
                    game = board.GetComponent<ConnectGame>();
                }
            }
            
            if ( game != null )
            {
                if ( game.tutorialPointer != null )
                {
                    foreach ( Transform trans in game.tutorialPointer.GetComponentsInChildren<Transform>(true) )
                    {
                        trans.gameObject.layer = LayerMask.NameToLayer( "Powers" );
                    }
                }
                if ( game.tutorialText != null )
                {
                    foreach ( Transform trans in game.tutorialText.GetComponentsInChildren<Transform>(true) )
                    {
                        trans.gameObject.layer = LayerMask.NameToLayer( "Powers" );
                    }
                }
            }
        }
        visible = true;
        StartCoroutine( CallActionDelayed( action, TransitionType.In, transitionInTime ) );
    }
    
    /// <summary>
    /// Reverse of the pause fade in. The fade and ShowPowers run only if the overlay is visible;
    /// otherwise only the delayed callback and background hiding happen.
    /// </summary>
    public void StartPauseTransitionOut( System.Action action = null )
    {
        pause = false;
        loadingText.SetActive(false);
        background.SetActive(true);
        if ( visible )
        {
            iTween.ColorTo(this.gameObject, iTween.Hash("color", transparency, "time", transitionOutTime, "easetype", transitionOutType));
            
            // call show powers
            StartCoroutine( ShowPowers( transitionOutTime ) );
        }
        
        visible = false;
        StartCoroutine( CallActionDelayed( action, TransitionType.Out, transitionOutTime ) );
    }

    /// <summary>
    /// After the given delay, raises "PowersCamera" to depth 1 and moves the tutorial objects to
    /// "DimingMask", undoing the changes made at fade in. Objects that cannot be found are skipped.
    /// </summary>
    public IEnumerator ShowPowers( float time )
    {
        yield return new WaitForSeconds( time );
        Camera powersCamera = null;
        {
            GameObject camera = GameObject.Find( "PowersCamera" );
            if ( camera != null )
            {
                powersCamera = camera.camera;
            }
        }
        if ( powersCamera != null )
        {
            powersCamera.depth = 1;
        }
        ConnectGame game = null;
        {
            GameObject go = GameObject.Find( "Board" );
            if ( go != null )
            {
                game = go.GetComponent<ConnectGame>();
            }
        }
        if ( game != null )
        {
            if ( game.tutorialPointer != null )
            {
                foreach ( Transform trans in game.tutorialPointer.GetComponentsInChildren<Transform>(true) )
                {
                    trans.gameObject.layer = LayerMask.NameToLayer( "DimingMask" );
                }
            }
            if ( game.tutorialText != null )
            {
                foreach ( Transform trans in game.tutorialText.GetComponentsInChildren<Transform>(true) )
                {
                    trans.gameObject.layer = LayerMask.NameToLayer( "DimingMask" );
                }
            }
        }
    }

    /// <summary>
    /// Recomputes only when screen size or main camera size differ from the stored values. Example:
    /// orthographic size 5 on 1920x1080 gives a view of 10 by 17.78; being landscape, the ratios
    /// are 17.78 / 18.432 ≈ 0.965 and 10 / 13.824 ≈ 0.723. The smaller, 0.723, becomes the overlay
    /// scale so the art fits inside the view.
    /// </summary>
    public void ScaleToScreen( )
    {
        if ( oldScreenWidth != Screen.width || 
            oldScreenHeight != Screen.height || camera_size != Camera.main.orthographicSize )
        {
            float narrowReferenceDimension;
            float wideReferenceDimension;
            
            if (Screen.width > Screen.height)
            {
                narrowReferenceDimension = CloudSpawn.referenceWidth;
                wideReferenceDimension = CloudSpawn.referenceHeight;
            }
            else
            {
                narrowReferenceDimension = CloudSpawn.referenceHeight;
                wideReferenceDimension = CloudSpawn.referenceWidth;
            }
            
            float cameraReferenceHeight = Camera.main.orthographicSize * 2;
            float cameraReferenceWidth = (cameraReferenceHeight / Screen.height) * Screen.width;
            
            float narrowCameraRatio = cameraReferenceWidth / narrowReferenceDimension;
            float wideCameraRatio = cameraReferenceHeight / wideReferenceDimension;
            
            float cameraRatio = (narrowCameraRatio < wideCameraRatio) ? narrowCameraRatio : wideCameraRatio;
            
            transform.localScale = new Vector3( cameraRatio, cameraRatio, 1.0f );
            
            // GetComponentInChildren skips inactive objects, so an inactive background is
            // activated briefly to reach its sprite and deactivated again after measuring.
            bool backgroundWasHidden = false;
                SpriteRenderer backgroundRenderer = background.GetComponentInChildren<SpriteRenderer>();
                if (backgroundRenderer == null)
                {
                                        background.gameObject.SetActive(true);
                    backgroundWasHidden = true;
                    backgroundRenderer = background.GetComponentInChildren<SpriteRenderer>();
                }
            narrowCameraRatio = cameraReferenceWidth / backgroundRenderer.sprite.bounds.size.x;
            wideCameraRatio = cameraReferenceHeight / backgroundRenderer.sprite.bounds.size.y;
            
            // The background takes the larger ratio so it covers the whole view, cropping on one
            // axis. It is divided by cameraRatio, the scale just given to this object.
            float backGroundRatio = (narrowCameraRatio < wideCameraRatio) ? wideCameraRatio : narrowCameraRatio;
            background.transform.localScale = new Vector3( backGroundRatio / cameraRatio, backGroundRatio / cameraRatio, 1.0f);
                       
            if (backgroundWasHidden)
            {
                                background.gameObject.SetActive(false);
            }

            x_scale = 1;
            y_scale = 1;

            // Stored so later calls return early until something changes.
            oldScreenWidth = Screen.width;
            oldScreenHeight = Screen.height;
            camera_size = Camera.main.orthographicSize;
        }
    }
    
    /// <summary>
    /// Clears the stored size to force a full recalculation; w and h are not read, and Screen is
    /// queried directly.
    /// </summary>
    public void OnScreenSizeChanged( int w, int h )
    {
        oldScreenHeight = oldScreenWidth = -1;
        ScaleToScreen();
    }

    void OnDestroy()
    {
        // Unsubscribes only when the listener singleton exists.
        if (Singleton<ScreenSizeListener>.HasInstance())
        {
            Singleton<ScreenSizeListener>.Instance.OnScreenSizeChangedSecondary -= OnScreenSizeChanged;
        }
    }
}
