// A plain stand-in for the Unity engine: the built-in components. No renderer, no physics engine, no sound.
using System.Collections.Generic;

namespace UnityEngine
{
	// An axis-aligned box of its object's scale at its position, for Physics.Raycast.
	public class Collider : Component
	{
		public bool enabled = true;
	}

	public enum ForceMode
	{
		VelocityChange
	}

	// The frame loop moves it by its velocity; nothing collides.
	public class Rigidbody : Component
	{
		public Vector3 velocity;

		public void AddForce(Vector3 force, ForceMode mode)
		{
			velocity += force;
		}
	}

	public class Material
	{
		private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

		public void SetColor(string name, Color c)
		{
			m_Colors[name] = c;
		}
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public class TextMesh : Component
	{
		public string text;
	}

	// A perspective camera looking along its forward, over the whole screen.
	public class Camera : Behaviour
	{
		public float fieldOfView = 60.0f;

		private Vector3 GetSpan()
		{
			float tan = System.MathF.Tan(fieldOfView*0.5f*Mathf.PI/180.0f);
			return new Vector3(tan*Screen.width/Screen.height, tan, 1.0f);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 span = GetSpan();
			Vector3 dir = new Vector3((p.x*2.0f/Screen.width-1.0f)*span.x, (p.y*2.0f/Screen.height-1.0f)*span.y, 1.0f);
			return new Ray(transform.position, transform.rotation*dir);
		}

		// Pixels from the bottom left; z is the depth in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 span = GetSpan();
			Vector3 v = Quaternion.Inverse(transform.rotation)*(p-transform.position);
			return new Vector3((v.x/(v.z*span.x)+1.0f)*0.5f*Screen.width, (v.y/(v.z*span.y)+1.0f)*0.5f*Screen.height, v.z);
		}
	}

	public class AudioClip : Object
	{
	}

	// Records each clip played, for the host to show.
	public class AudioSource : Behaviour
	{
		static public List<string> s_Played = new List<string>();
		public AudioClip clip;

		public void Play()
		{
			PlayOneShot(clip);
		}

		public void PlayOneShot(AudioClip c)
		{
			s_Played.Add(c.name);
		}
	}
}
