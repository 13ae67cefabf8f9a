// A plain stand-in for the engine, not the engine: colliders, wheels and a plain physics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Something that touches; the host says when it does.
	/// </summary>
	public class Collider : Component {}

	/// <summary>
	/// The friction of a wheel, as a stiffness.
	/// </summary>
	public struct WheelFrictionCurve
	{
		public float stiffness;
	}

	/// <summary>
	/// Where a wheel meets the ground.
	/// </summary>
	public struct WheelHit
	{
		public Collider collider;
		public Vector3 point;
		public float sidewaysSlip;
	}

	/// <summary>
	/// Where a ray met the ground.
	/// </summary>
	public struct RaycastHit
	{
		public Vector3 point;
	}

	/// <summary>
	/// A point where two objects touched.
	/// </summary>
	public struct ContactPoint
	{
		public Vector3 point;
	}

	/// <summary>
	/// What hit an object, and where.
	/// </summary>
	public class Collision
	{
		public Transform transform;
		public ContactPoint[] contacts;
	}

	/// <summary>
	/// A wheel that drives and brakes the Rigidbody above it.
	/// </summary>
	public class WheelCollider : Collider
	{
		public float radius;
		public float suspensionDistance;
		public float motorTorque;
		public float brakeTorque;
		public float steerAngle;
		public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1 };
		public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1 };

		public float rpm { get; internal set; }

		internal Rigidbody mpBody
		{
			get
			{
				for (Transform pt = transform; pt != null; pt = pt.parent)
				{
					if (pt.rigidbody != null)
					{
						return pt.rigidbody;
					}
				}
				return null;
			}
		}

		public bool GetGroundHit(out WheelHit sHit)
		{
			sHit = new WheelHit();
			Vector3 vCentre = transform.position;
			if (Math.Abs(vCentre.y) > radius + suspensionDistance)
			{
				return false;
			}
			sHit.collider = Host.mpCollGround;
			sHit.point = new Vector3(vCentre.x, 0, vCentre.z);
			Rigidbody pBody = mpBody;
			float fSpeed = pBody == null ? 0 : pBody.mfSpeed;
			sHit.sidewaysSlip = (float)Math.Abs(steerAngle * Math.PI / 180) * fSpeed / sidewaysFriction.stiffness;
			return true;
		}
	}

	/// <summary>
	/// The plain physics: flat ground at y = 0, bodies moved by their wheels' torques.
	/// </summary>
	public static class Physics
	{
		public static bool Raycast(Vector3 vOrigin, Vector3 vDirection, out RaycastHit sHit, float fDistance)
		{
			sHit = new RaycastHit();
			float fDown = -vDirection.y / vDirection.magnitude;
			if (vOrigin.y < 0 || fDown <= 0 || vOrigin.y / fDown > fDistance)
			{
				return false;
			}
			sHit.point = vOrigin + vDirection * (vOrigin.y / fDown / vDirection.magnitude);
			return true;
		}

		internal static void Step(float fDeltaTime)
		{
			List<WheelCollider> apWheels = Host.All<WheelCollider>();
			foreach (Rigidbody pBody in Host.All<Rigidbody>())
			{
				List<WheelCollider> apMine = apWheels.FindAll(p => p.mpBody == pBody);
				float fMotor = 0;
				float fBrake = 0;
				foreach (WheelCollider pWheel in apMine)
				{
					fMotor += pWheel.motorTorque;
					fBrake += pWheel.brakeTorque;
				}
				// torque speeds up, brakes slow towards a stop
				float fSpeed = pBody.mfSpeed + fMotor / 25 * fDeltaTime;
				float fStop = fBrake / 25 * fDeltaTime;
				pBody.mfSpeed = fSpeed > 0 ? Math.Max(0, fSpeed - fStop) : Math.Min(0, fSpeed + fStop);
				foreach (WheelCollider pWheel in apMine)
				{
					pWheel.rpm = pBody.mfSpeed / (2 * (float)Math.PI * pWheel.radius) * 60;
				}
				pBody.transform.position = pBody.transform.position + pBody.velocity * fDeltaTime;
			}
		}
	}
}
