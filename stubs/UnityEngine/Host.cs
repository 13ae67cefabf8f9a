// A plain stand-in for the engine, not the engine: the host side that holds the scene and runs its
// frames. Not engine API: it is for the start in example/ and for the tests.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Holds the running scene and runs it a frame at a time: Start, one physics step with its
	/// queued messages, Update, LateUpdate, OnGUI for Layout and Repaint, then what Destroy marked
	/// goes.
	/// </summary>
	public static class Host
	{
		/// <summary>
		/// One texture drawn in the last Repaint, with the turn of GUI.matrix it was drawn under.
		/// </summary>
		public class Drawn
		{
			public Texture mpTexture;
			public Rect mRect;
			public float mfTurn;
		}

		/// <summary>
		/// A trigger or collision message waiting for the next physics step.
		/// </summary>
		private class Message
		{
			public GameObject mpGObj;
			public string msName;
			public object mpArg;
		}

		public static List<GameObject> mapGObjs = new List<GameObject>();
		public static List<Drawn> mapDrawn = new List<Drawn>();
		public static Collider mpCollGround;  // the flat ground at y = 0
		public static int miFrameCount;
		internal static List<Object> mapDestroyed = new List<Object>();
		private static List<Message> mapMessages = new List<Message>();

		public static void Empty()
		{
			mapGObjs.Clear();
			mapDrawn.Clear();
			mapDestroyed.Clear();
			mapMessages.Clear();
			Input.mapHeld.Clear();
			Input.mapHeldLastFrame.Clear();
			mpCollGround = null;
			miFrameCount = 0;
		}

		public static void SetInput(string sName, float fValue) { Input.mapHeld[sName] = fValue; }

		public static void SetScreen(int iWidth, int iHeight)
		{
			Screen.width = iWidth;
			Screen.height = iHeight;
		}

		// a prefab: out of the running scene, only its copies run
		public static void KeepOut(GameObject pGObj) { mapGObjs.Remove(pGObj); }

		// OnTriggerEnter, OnTriggerStay or OnCollisionEnter for the behaviours of pGObj
		public static void Queue(GameObject pGObj, string sMessage, object pArg)
		{
			mapMessages.Add(new Message { mpGObj = pGObj, msName = sMessage, mpArg = pArg });
		}

		public static List<T> All<T>() where T : Component
		{
			List<T> apFound = new List<T>();
			foreach (GameObject pGObj in mapGObjs)
			{
				foreach (Component pComp in pGObj.mapComps)
				{
					if (pComp is T)
					{
						apFound.Add((T)pComp);
					}
				}
			}
			return apFound;
		}

		public static void RunFrame()
		{
			foreach (MonoBehaviour pBehaviour in All<MonoBehaviour>())
			{
				if (!pBehaviour.mbStarted)
				{
					pBehaviour.mbStarted = true;
					Send(pBehaviour, "Start", null);
				}
			}

			SendAll("FixedUpdate");
			Physics.Step(Time.deltaTime);
			List<Message> apMessages = mapMessages;
			mapMessages = new List<Message>();
			foreach (Message pMessage in apMessages)
			{
				if (pMessage.mpGObj)
				{
					foreach (Component pComp in pMessage.mpGObj.mapComps.ToArray())
					{
						if (pComp is MonoBehaviour && ((MonoBehaviour)pComp).mbStarted)
						{
							Send((MonoBehaviour)pComp, pMessage.msName, pMessage.mpArg);
						}
					}
				}
			}

			SendAll("Update");
			SendAll("LateUpdate");
			Event.mpCurrent.type = EventType.Layout;
			GUI.matrix = new Matrix4x4();
			SendAll("OnGUI");
			mapDrawn.Clear();
			Event.mpCurrent.type = EventType.Repaint;
			GUI.matrix = new Matrix4x4();
			SendAll("OnGUI");

			foreach (Object pObj in mapDestroyed)
			{
				pObj.mbDestroyed = true;
				GameObject pGObj = pObj as GameObject;
				if (pGObj != null)
				{
					mapGObjs.Remove(pGObj);
					foreach (Component pComp in pGObj.mapComps)
					{
						pComp.mbDestroyed = true;
					}
				}
			}
			mapDestroyed.Clear();
			Input.mapHeldLastFrame = new Dictionary<string, float>(Input.mapHeld);
			miFrameCount++;
		}

		private static void SendAll(string sMessage)
		{
			// only behaviours started this frame or before
			foreach (MonoBehaviour pBehaviour in All<MonoBehaviour>())
			{
				if (pBehaviour.mbStarted)
				{
					Send(pBehaviour, sMessage, null);
				}
			}
		}

		private static void Send(MonoBehaviour pBehaviour, string sMessage, object pArg)
		{
			// private or not, as the engine does
			MethodInfo pMethod = pBehaviour.GetType().GetMethod(sMessage, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (pMethod != null)
			{
				pMethod.Invoke(pBehaviour, pMethod.GetParameters().Length == 0 ? null : new object[] { pArg });
			}
		}
	}
}
