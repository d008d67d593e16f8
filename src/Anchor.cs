/*
 * Pins the object to an edge, corner or centre of the main camera's view. DoAlign picks a screen
 * position from the two alignment enums, converts it to world space, keeps the object's own depth
 * and adds offset scaled by lossyScale. It runs in Start, on every Update and on a
 * ScreenSizeChanged message.
 */
using UnityEngine;

public class Anchor : MonoBehaviour
{
	public enum VAlign : int { Top = 0, Center = 1, Bottom = 2 }
	public enum HAlign : int { Left = 0, Center = 1, Right = 2 }
	
	public VAlign verticalAlign;
	public HAlign horizontalAlign;
	public Vector3 offset;
	
	Transform trans;

	void Awake()
	{
		trans = transform;
	}
	
	void Start()
	{
		DoAlign(Screen.width, Screen.height);
	}
	
	public void DoAlign(int w, int h)
	{
		Vector3 pos = trans.position;

		if (horizontalAlign == HAlign.Left)
		{
			pos.x = 0;
		}
		else if (horizontalAlign == HAlign.Center)
		{
			// Integer division, so an odd width of 1081 gives 540.
			pos.x = w / 2;
		}
		else if (horizontalAlign == HAlign.Right)
		{
			pos.x = w;
		}
		
		if (verticalAlign == VAlign.Bottom)
		{
			pos.y = 0;
		}
		else if (verticalAlign == VAlign.Center)
		{
			pos.y = h/ 2;
		}
		else if (verticalAlign == VAlign.Top)
		{
			pos.y = h;
		}
		
		pos = Camera.main.ScreenToWorldPoint(pos);
		pos.z = trans.position.z;
		trans.position = pos + Vector3.Scale(offset, transform.lossyScale);
	}
	
	void ScreenSizeChanged(int w, int h)
	{
		DoAlign(w, h);
	}

	void Update()
	{
		DoAlign(Screen.width, Screen.height);
	}
}
