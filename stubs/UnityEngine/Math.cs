// A plain stand-in for the engine, not the engine: the value types and maths the scripts call.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A point or size on the screen.
	/// </summary>
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float fX, float fY) { x = fX; y = fY; }
	}

	/// <summary>
	/// A point or direction in the world.
	/// </summary>
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float fX, float fY, float fZ) { x = fX; y = fY; z = fZ; }

		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }

		internal static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
	}

	/// <summary>
	/// A turn; Euler angles are degrees applied z, then x, then y, and read back each in 0..360.
	/// </summary>
	public struct Quaternion
	{
		internal float x;
		internal float y;
		internal float z;
		internal float w;

		internal Quaternion(float fX, float fY, float fZ, float fW) { x = fX; y = fY; z = fZ; w = fW; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion Euler(float fX, float fY, float fZ)
		{
			return AboutAxis(0, 1, 0, fY) * AboutAxis(1, 0, 0, fX) * AboutAxis(0, 0, 1, fZ);
		}

		private static Quaternion AboutAxis(float fX, float fY, float fZ, float fDegrees)
		{
			double dHalf = fDegrees * Math.PI / 360;
			float fSin = (float)Math.Sin(dHalf);
			return new Quaternion(fX * fSin, fY * fSin, fZ * fSin, (float)Math.Cos(dHalf));
		}

		public Vector3 eulerAngles
		{
			get
			{
				// read off the rotation matrix of y * x * z
				double dSinX = Math.Clamp(-2 * (y * z - w * x), -1f, 1f);
				double dY, dZ;
				if (Math.Abs(dSinX) < 0.99999)
				{
					dY = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
					dZ = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
				}
				else
				{
					// straight up or down: the whole yaw goes on y
					dY = Math.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
					dZ = 0;
				}
				return new Vector3(Mathf.Deg(Math.Asin(dSinX)), Mathf.Deg(dY), Mathf.Deg(dZ));
			}
		}

		internal Quaternion Inverse() { return new Quaternion(-x, -y, -z, w); }

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 vAxis = new Vector3(q.x, q.y, q.z);
			Vector3 vTwice = Vector3.Cross(vAxis, v) * 2;
			return v + vTwice * q.w + Vector3.Cross(vAxis, vTwice);
		}
	}

	/// <summary>
	/// The GUI's matrix: nothing is drawn here, so only its turn, in degrees, is kept.
	/// </summary>
	public struct Matrix4x4
	{
		internal float mfTurn;
	}

	/// <summary>
	/// A rectangle on the screen.
	/// </summary>
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;
	}

	/// <summary>
	/// The maths helpers the scripts call.
	/// </summary>
	public static class Mathf
	{
		public static float Abs(float f) { return Math.Abs(f); }

		public static float Lerp(float fFrom, float fTo, float fT) { return fFrom + (fTo - fFrom) * Math.Clamp(fT, 0f, 1f); }

		public static float LerpAngle(float fFrom, float fTo, float fT)
		{
			// the short way round
			float fDelta = ((fTo - fFrom) % 360 + 540) % 360 - 180;
			return Lerp(fFrom, fFrom + fDelta, fT);
		}

		public static int RoundToInt(float f) { return (int)Math.Round(f); }

		internal static float Deg(double dRadians)
		{
			float fDegrees = (float)(dRadians * 180 / Math.PI) % 360;
			return fDegrees < 0 ? fDegrees + 360 : fDegrees;
		}
	}
}
