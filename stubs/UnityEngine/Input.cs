// Stand-in for the Unity engine (UnityEngine): Input, Touch, TouchPhase, KeyCode. No touches, keys or mouse unless a caller sets them (the player presses a key or the mouse button for a frame, or puts one finger down and lifts it).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode { Return = 13, Escape = 27 }

	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
		/// <summary>The one finger the player puts down or lifts in this frame (its click on a 3D object), or null.</summary>
		public static Touch? Finger { get; set; }
		public static int touchCount { get { return Finger.HasValue ? 1 : 0; } }
		public static Touch[] touches { get { return Finger.HasValue ? new[] { Finger.Value } : new Touch[0]; } }
		public static Touch GetTouch(int index) { if (index != 0 || !Finger.HasValue) throw new ArgumentException("Index out of bounds."); return Finger.Value; }
		public static float GetAxis(string axisName) { return 0f; }
		public static bool GetMouseButton(int button) { return false; }
		/// <summary>The left button pressed for one frame (the player's click), or not.</summary>
		public static bool MouseDown { get; set; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && MouseDown; }
		/// <summary>The key the player presses for one frame (its "key" command), or null.</summary>
		public static KeyCode? KeyDown { get; set; }
		public static bool GetKeyDown(KeyCode key) { return KeyDown == key; }
	}
}
