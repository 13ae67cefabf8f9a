// A plain stand-in for the engine, not the engine: time, screen, input, log and GUI drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Frame time: a fixed 0.02 s.
	/// </summary>
	public static class Time
	{
		public static float deltaTime { get { return 0.02f; } }
	}

	/// <summary>
	/// The window size, set by the host.
	/// </summary>
	public static class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }
	}

	/// <summary>
	/// Virtual axes and buttons by name, held by the host per frame; an axis counts as its button
	/// held while it is off zero.
	/// </summary>
	public static class Input
	{
		internal static Dictionary<string, float> mapHeld = new Dictionary<string, float>();
		internal static Dictionary<string, float> mapHeldLastFrame = new Dictionary<string, float>();

		public static float GetAxis(string sName)
		{
			float fValue;
			mapHeld.TryGetValue(sName, out fValue);
			return fValue;
		}

		public static bool GetButton(string sName) { return GetAxis(sName) != 0; }

		public static bool GetButtonUp(string sName)
		{
			// true in the one frame after it was let go
			float fLast;
			mapHeldLastFrame.TryGetValue(sName, out fLast);
			return fLast != 0 && !GetButton(sName);
		}
	}

	/// <summary>
	/// Log lines, to standard error.
	/// </summary>
	public static class Debug
	{
		public static void Log(object pMessage) { Console.Error.WriteLine(pMessage); }
		public static void LogError(object pMessage) { Console.Error.WriteLine(pMessage); }
	}

	/// <summary>
	/// The GUI pass that OnGUI runs in.
	/// </summary>
	public enum EventType
	{
		Layout,
		Repaint
	}

	/// <summary>
	/// The GUI event being handled.
	/// </summary>
	public class Event
	{
		internal static Event mpCurrent = new Event();

		public static Event current { get { return mpCurrent; } }
		public EventType type { get; internal set; }
	}

	/// <summary>
	/// GUI drawing: what a Repaint draws is kept for the host to show.
	/// </summary>
	public static class GUI
	{
		public static Matrix4x4 matrix;

		public static void DrawTexture(Rect sRect, Texture pTexture)
		{
			if (Event.current.type == EventType.Repaint)
			{
				Host.mapDrawn.Add(new Host.Drawn { mpTexture = pTexture, mRect = sRect, mfTurn = matrix.mfTurn });
			}
		}
	}

	/// <summary>
	/// GUI helpers.
	/// </summary>
	public static class GUIUtility
	{
		public static void RotateAroundPivot(float fAngle, Vector2 vPivot)
		{
			// where the pivot puts things is not kept, only the turn
			GUI.matrix.mfTurn += fAngle;
		}
	}
}
