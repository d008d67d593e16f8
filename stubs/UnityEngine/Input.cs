// Stand-in for the Unity engine: Input, fed by the host; presses, keys and the wheel last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static bool held, pressed, released;
		static float wheel;
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly Touch[] touches = new Touch[0];

		/// <summary>Screen pixels from the bottom left; set by the host.</summary>
		public static Vector3 mousePosition { get; set; }
		public static int touchCount { get { return touches.Length; } }

		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && pressed; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && released; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? wheel : 0f; }

		/// <summary>Host: holds or releases mouse button 0; the change is seen as Down or Up during the next frame.</summary>
		public static void SetMouseButton(bool down)
		{
			pressed |= down && !held;
			released |= !down && held;
			held = down;
		}

		/// <summary>Host: the key is down during the next frame.</summary>
		public static void PressKey(KeyCode key) { keysDown.Add(key); }

		/// <summary>Host: the "Mouse ScrollWheel" axis during the next frame.</summary>
		public static void Scroll(float amount) { wheel += amount; }

		internal static void EndFrame()
		{
			pressed = released = false;
			wheel = 0f;
			keysDown.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			held = false;
			mousePosition = Vector3.zero;
		}
	}
}
