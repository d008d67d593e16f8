/*
 * Moves the bird across a fly zone: x advances by verticalSpeed per second and wraps from
 * flyZoneEndX to flyZoneStartX, while y drifts up or down by horizontalSpeed. The counters count
 * frames, not seconds: one holds the bird still for a random start delay, and the other re-picks
 * the drift every verticalChangeInterval frames.
 */
using UnityEngine;

public class Birds : MonoBehaviour 
{
    public float hSpeedAscending = 0.01f; 
    public float hSpeedDescending = 0.01f;
	public float verticalSpeed = 5f;
	private int horizontalDirection = 1; 
	public int verticalChangeInterval = 50; 
	public int birdStartDelay;
	private int maxStartDelay;

    public float flyZoneStartX;
    public float flyZoneBotomY;
    public float flyZoneEndX;
    public float flyZoneTopY;

    private Vector3 birdPositon;
	private float horizontalSpeed;
	private int verticalChangeCounter;
	private int birdDelayCounter;

	void Start()
	{
		birdDelayCounter = 0;
		horizontalSpeed = hSpeedAscending; 
		// The inspector's birdStartDelay becomes the upper bound, and the delay actually used is a
		// random frame count below it.
		maxStartDelay = birdStartDelay;
		birdStartDelay = Random.Range (0, maxStartDelay); 
	}

	// Update is called once per frame
	void Update() {


		birdDelayCounter += 1;
		if (birdDelayCounter < birdStartDelay)
			return;
		verticalChangeCounter = verticalChangeCounter + 1 ;

		if (verticalChangeCounter == verticalChangeInterval) 
		{
			if (Random.Range (0,2) > 0) 
			{
				horizontalDirection = - horizontalDirection; 
			}
			if (horizontalDirection < 0)
				horizontalSpeed = hSpeedAscending;
			else 
				horizontalSpeed = hSpeedDescending;

			verticalChangeCounter = 0 ;
		}
		birdPositon = transform.localPosition;
		birdPositon.x += verticalSpeed * Time.deltaTime;
		if( birdPositon.x > flyZoneEndX){
			birdPositon.x = flyZoneStartX;
			// On wrap the bird waits again at flyZoneStartX for a freshly drawn delay.
			birdDelayCounter = 0;
			birdStartDelay = Random.Range (0, maxStartDelay);
		}
        birdPositon.y += horizontalSpeed * Time.deltaTime * horizontalDirection;

        if (birdPositon.y < flyZoneBotomY || birdPositon.y > flyZoneTopY)
        {
            horizontalDirection = -horizontalDirection;
            verticalChangeCounter = 0;
        }
        transform.localPosition = birdPositon;
    }
}
