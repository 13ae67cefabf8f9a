// A plain stand-in for the engine, not the engine: a transform in a parent chain.
namespace UnityEngine
{
	/// <summary>
	/// Place, turn and scale of a game object; a child keeps its pose relative to its parent
	/// (scale is not passed on).
	/// </summary>
	public class Transform : Component
	{
		private Vector3 mvLocalPosition;
		private Quaternion mqLocalRotation = Quaternion.identity;
		private Vector3 mvLocalScale = new Vector3(1, 1, 1);
		private Transform mptParent;

		public Vector3 position
		{
			get { return mptParent == null ? mvLocalPosition : mptParent.position + mptParent.rotation * mvLocalPosition; }
			set { mvLocalPosition = mptParent == null ? value : mptParent.rotation.Inverse() * (value - mptParent.position); }
		}

		public Quaternion rotation
		{
			get { return mptParent == null ? mqLocalRotation : mptParent.rotation * mqLocalRotation; }
			set { mqLocalRotation = mptParent == null ? value : mptParent.rotation.Inverse() * value; }
		}

		public Vector3 localScale { get { return mvLocalScale; } set { mvLocalScale = value; } }

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }

		public Vector3 localEulerAngles
		{
			get { return mqLocalRotation.eulerAngles; }
			set { mqLocalRotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		public Vector3 up { get { return rotation * new Vector3(0, 1, 0); } }

		public Transform parent
		{
			get { return mptParent; }
			set
			{
				// keep the world pose under the new parent
				Vector3 vPosition = position;
				Quaternion qRotation = rotation;
				mptParent = value;
				position = vPosition;
				rotation = qRotation;
			}
		}

		public void Rotate(float fX, float fY, float fZ)
		{
			// about the local axes
			mqLocalRotation = mqLocalRotation * Quaternion.Euler(fX, fY, fZ);
		}

		public void LookAt(Vector3 vTarget)
		{
			// turn the forward axis onto the target, keeping the world's up
			Vector3 vDir = vTarget - position;
			float fLen = vDir.magnitude;
			if (fLen > 0)
			{
				rotation = Quaternion.Euler(Mathf.Deg(System.Math.Asin(-vDir.y / fLen)), Mathf.Deg(System.Math.Atan2(vDir.x, vDir.z)), 0);
			}
		}

		public Vector3 InverseTransformDirection(Vector3 vDir) { return rotation.Inverse() * vDir; }
	}
}
