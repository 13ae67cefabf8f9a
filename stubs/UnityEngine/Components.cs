// A plain stand-in for the engine, not the engine: the components and assets the scripts call.
namespace UnityEngine
{
	/// <summary>
	/// A body that the plain physics moves along its own forward, at one speed (m/s).
	/// </summary>
	public class Rigidbody : Component
	{
		internal float mfSpeed;

		public Vector3 centerOfMass;
		public Vector3 angularVelocity;  // kept only: nothing here turns a body
		public Vector3 velocity
		{
			get { return transform.rotation * Vector3.forward * mfSpeed; }
			// only the part along the body's forward is kept
			set { mfSpeed = transform.InverseTransformDirection(value).z; }
		}
	}

	/// <summary>
	/// A camera; nothing is rendered.
	/// </summary>
	public class Camera : Component
	{
		public float fieldOfView = 60;
	}

	/// <summary>
	/// A sound source; nothing is played.
	/// </summary>
	public class AudioSource : Component
	{
		private float mfVolume = 1;

		public float pitch = 1;
		public float volume { get { return mfVolume; } set { mfVolume = System.Math.Clamp(value, 0f, 1f); } }
	}

	/// <summary>
	/// A line of text on the screen.
	/// </summary>
	public class GUIText : Component
	{
		public string text = "";
	}

	/// <summary>
	/// What draws an object; nothing is drawn.
	/// </summary>
	public class Renderer : Component
	{
		public Material material;
	}

	/// <summary>
	/// What draws a mesh.
	/// </summary>
	public class MeshRenderer : Renderer {}

	/// <summary>
	/// A material with its texture.
	/// </summary>
	public class Material : Object
	{
		public Texture mainTexture;
	}

	/// <summary>
	/// A texture's size.
	/// </summary>
	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	/// <summary>
	/// A blank placeholder texture of a given size: no pixels.
	/// </summary>
	public class Texture2D : Texture
	{
		public Texture2D(int iWidth, int iHeight) { width = iWidth; height = iHeight; }
	}

	/// <summary>
	/// Smoke that is on while emit is set.
	/// </summary>
	public class ParticleEmitter : Component
	{
		public bool emit;
	}

	/// <summary>
	/// Holds the mesh of an object.
	/// </summary>
	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	/// <summary>
	/// Vertices, triangles and uvs of a shape.
	/// </summary>
	public class Mesh : Object
	{
		public Vector3[] vertices;
		public int[] triangles;
		public Vector2[] uv;

		public void RecalculateNormals()
		{
			// nothing is lit here, so no normals are kept
		}
	}
}
