/*
 * Shows frames per second in a TextMesh, averaged over each updateInterval and colored green,
 * yellow or red against two thresholds. The object persists across scene loads.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    public float updateInterval = 0.5f;
    public float yellowWarning = 20f;
    public float redWarning = 15f;

    private float accum = 0;
    private int frames = 0;
    private float timeleft;
    private TextMesh fpsText;

    void Start()
    {
        fpsText = GetComponent<TextMesh>();
        if (!fpsText) {
            Debug.Log("FPSDisplay needs a TextMesh component!");
            enabled = false;
            return;
        }

		timeleft = updateInterval;
		DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Each frame adds its instant rate, so 30 frames of 1/60 s at timeScale 1 average to 60
        // FPS.
        accum += Time.timeScale/Time.deltaTime;
        ++frames;
		
        if(timeleft <= 0.0) {

            float fps = accum/frames;
            string text = System.String.Format("{0:F2} FPS",fps);
            fpsText.text = text;
			
            // With the defaults, below 15 is red, 15 up to 20 is yellow, and anything higher is
            // green.
            if(fps < redWarning)
				fpsText.color = Color.red;
            else if(fps < yellowWarning)
                fpsText.color = Color.yellow;
			else
				fpsText.color = Color.green;

			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
        }
    }
}
