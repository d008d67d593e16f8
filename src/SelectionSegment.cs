/*
 * Draws one animated piece of a selection line as a two-point LineRenderer whose texture scrolls
 * every frame. Normal and double modes set the width and the scroll speed.
 */
using UnityEngine;

public class SelectionSegment : MonoBehaviour 
{
	public float lineWidth;
	public float speedX = 1.6f;
	public float speedY = 0f;
	
	private LineRenderer lr;
	
	private Vector2 offset = new Vector2(0, 0);
	
	private float _lineWidth;
	private float _speedX;
	private float _speedY;
	
	private Color lineColor;

    public ParticleSystem selectionParticles;
	
	void Awake() 
	{
		lr = GetComponent<LineRenderer>();
        SetModeNormal();
		
		// Switches to the renderer's second material, so the LineRenderer needs at least two.
		lr.material = lr.materials[1];
	}
	
	void Update ()
	{
		offset.x += _speedX * Time.deltaTime;
		offset.y += _speedY * Time.deltaTime;
		
		lr.material.SetTextureOffset("_MainTex", offset);	
	}
	
	public void SetPoints(Vector3 start, Vector3 end)
	{
		lr.SetVertexCount(2);
		lr.SetPosition(0, start);
		lr.SetPosition(1, end);
	}
	
	public void SetColor(Texture tex)
	{
		lr.material.SetTexture("_MainTex", tex);
	}
	
	public void SetModeNormal()
	{
		_lineWidth = lineWidth;
		_speedX = speedX;
		_speedY = speedY;
		
		lr.SetWidth(_lineWidth, _lineWidth);
	}
	
	public void SetModeDouble()
	{
		// Both modes copy from the public settings each time, so switching is not cumulative:
		// double mode turns speedX 1.6 into 3.2 and makes the width 1.2 times larger.
		_lineWidth = lineWidth * 1.2f; // +20% size
		_speedX = speedX * 2.0f; // 2x speed forward
		_speedY = speedY * 2.0f; // 2x speed right
		
		lr.SetWidth(_lineWidth, _lineWidth);
	}

    public void DelayedDestroy()
    {
        selectionParticles.enableEmission = false;
        ObjectPoolManager.Instance.Destroy(PoolId.SelectionSegment, gameObject);
    }
}
