// A plain stand-in for the engine, not the engine: the object model the scripts call.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Base of all that the scene holds; reads as false once null or destroyed.
	/// </summary>
	public class Object
	{
		internal bool mbDestroyed;

		public virtual string name { get; set; }

		public static implicit operator bool(Object pObj) { return (object)pObj != null && !pObj.mbDestroyed; }

		public static Object Instantiate(Object pOriginal, Vector3 vPosition, Quaternion qRotation)
		{
			// a copy of the game object with copies of its components, started next frame
			GameObject pGObjFrom = (GameObject)pOriginal;
			GameObject pGObjNew = new GameObject(pGObjFrom.name + "(Clone)");
			foreach (Component pComp in pGObjFrom.mapComps)
			{
				if (pComp is Transform)
				{
					continue;
				}
				Component pCopy = (Component)pComp.MemberwiseClone();
				pCopy.mpGObj = pGObjNew;
				if (pCopy is MonoBehaviour)
				{
					((MonoBehaviour)pCopy).mbStarted = false;
				}
				pGObjNew.mapComps.Add(pCopy);
			}
			pGObjNew.transform.localScale = pGObjFrom.transform.localScale;
			pGObjNew.transform.position = vPosition;
			pGObjNew.transform.rotation = qRotation;
			return pGObjNew;
		}

		public static void Destroy(Object pObj)
		{
			// goes at the end of the frame
			Host.mapDestroyed.Add(pObj);
		}
	}

	/// <summary>
	/// A part of a game object, with the shortcuts to its neighbours on the same object.
	/// </summary>
	public class Component : Object
	{
		internal GameObject mpGObj;

		public GameObject gameObject { get { return mpGObj; } }
		public override string name { get { return mpGObj.name; } set { mpGObj.name = value; } }
		public Transform transform { get { return mpGObj.transform; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public T GetComponent<T>() where T : Component { return mpGObj.GetComponent<T>(); }
	}

	/// <summary>
	/// A script; the host calls its messages by name.
	/// </summary>
	public class MonoBehaviour : Component
	{
		internal bool mbStarted;
	}

	/// <summary>
	/// An object of the scene: a transform and the components added to it.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal List<Component> mapComps = new List<Component>();
		private Transform mptTransform;

		public GameObject() : this("New Game Object") {}

		public GameObject(string sName)
		{
			name = sName;
			mptTransform = AddComponent<Transform>();
			Host.mapGObjs.Add(this);
		}

		public Transform transform { get { return mptTransform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public T GetComponent<T>() where T : Component
		{
			foreach (Component pComp in mapComps)
			{
				if (pComp is T)
				{
					return (T)pComp;
				}
			}
			return null;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(string sClassName)
		{
			// a script is found by its class name among the loaded assemblies
			foreach (Assembly pAssembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type pType = pAssembly.GetType(sClassName);
				if (pType != null)
				{
					return AddComponent(pType);
				}
			}
			return null;
		}

		private Component AddComponent(Type pType)
		{
			Component pComp = (Component)Activator.CreateInstance(pType);
			pComp.mpGObj = this;
			mapComps.Add(pComp);
			return pComp;
		}
	}
}
