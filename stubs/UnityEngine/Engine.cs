// A plain stand-in for the Unity engine: the frame loop, time, screen, input, GUI and ray casts.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static public class Engine
	{
		static internal List<GameObject> s_Objects = new List<GameObject>();
		static internal List<Component> s_Components = new List<Component>();
		static internal List<GameObject> s_Destroyed = new List<GameObject>();

		// Empties the scene, for a new one.
		static public void Reset()
		{
			s_Objects.Clear();
			s_Components.Clear();
			s_Destroyed.Clear();
			Input.s_Held.Clear();
			Input.s_Down.Clear();
			AudioSource.s_Played.Clear();
		}

		// One frame: scripts on active objects in creation order get Awake and Start once, then
		// Update; rigidbodies move; OnGUI; destroyed objects leave; key-downs clear.
		static public void Step(float deltaTime)
		{
			Time.deltaTime = deltaTime*Time.timeScale;
			foreach(Component c in s_Components.ToArray())
			{
				if(Runs(c) && !((MonoBehaviour)c).m_bStarted)
				{
					((MonoBehaviour)c).m_bStarted = true;
					Call(c, "Awake");
					Call(c, "Start");
				}
				if(Runs(c))
				{
					Call(c, "Update");
				}
			}
			foreach(Component c in s_Components)
			{
				if(c is Rigidbody && c.gameObject.activeInHierarchy)
				{
					c.transform.position += ((Rigidbody)c).velocity*Time.deltaTime;
				}
			}
			GUI.s_Drawn.Clear();
			foreach(Component c in s_Components.ToArray())
			{
				if(Runs(c))
				{
					Call(c, "OnGUI");
				}
			}
			foreach(GameObject g in s_Destroyed)
			{
				g.transform.parent = null;
				Remove(g);
			}
			s_Destroyed.Clear();
			Input.s_Down.Clear();
		}

		static private bool Runs(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			return b != null && b.enabled && b.gameObject.activeInHierarchy;
		}

		static private void Call(Component c, string method)
		{
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(m != null)
			{
				m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
		}

		static private void Remove(GameObject g)
		{
			g.m_bDestroyed = true;
			s_Objects.Remove(g);
			foreach(Component c in g.m_Components)
			{
				c.m_bDestroyed = true;
				s_Components.Remove(c);
			}
			foreach(Transform child in g.transform.m_Children)
			{
				Remove(child.gameObject);
			}
		}

		// Copies the object, its children and their components; fields that point into the
		// original's hierarchy point into the copy's.
		static internal GameObject Clone(GameObject original)
		{
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = Copy(original, copies);
			copy.name = original.name+"(Clone)";
			foreach(Object o in copies.Values)
			{
				foreach(FieldInfo f in o.GetType().GetFields())
				{
					if(f.GetValue(o) is Object v && copies.TryGetValue(v, out Object vCopy))
					{
						f.SetValue(o, vCopy);
					}
				}
			}
			return copy;
		}

		static private GameObject Copy(GameObject g, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject(g.name);
			copy.layer = g.layer;
			copy.m_bActive = g.m_bActive;
			CopyFields(g.transform, copy.transform);
			copies[g] = copy;
			foreach(Component c in g.m_Components)
			{
				Component cCopy = (Component)System.Activator.CreateInstance(c.GetType());
				CopyFields(c, cCopy);
				copy.Attach(cCopy);
				copies[c] = cCopy;
			}
			foreach(Transform child in g.transform.m_Children)
			{
				Copy(child.gameObject, copies).transform.parent = copy.transform;
			}
			return copy;
		}

		static private void CopyFields(Object from, Object to)
		{
			foreach(FieldInfo f in from.GetType().GetFields())
			{
				f.SetValue(to, f.GetValue(from));
			}
		}
	}

	static public class Time
	{
		static public float deltaTime;
		static public float timeScale = 1.0f;
	}

	static public class Screen
	{
		static public int width = 960;
		static public int height = 540;
	}

	public enum KeyCode
	{
		W,
		A,
		S,
		D,
		Escape,
		Mouse0
	}

	// Set from outside: the host presses and releases keys and moves the mouse.
	static public class Input
	{
		static public Vector3 mousePosition;
		static internal HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static internal HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

		static public bool GetKey(KeyCode key)
		{
			return s_Held.Contains(key);
		}

		static public bool GetKeyDown(KeyCode key)
		{
			return s_Down.Contains(key);
		}

		static public bool GetMouseButton(int button)
		{
			return GetKey(KeyCode.Mouse0+button);
		}

		static public void Press(KeyCode key)
		{
			if(s_Held.Add(key))
			{
				s_Down.Add(key);
			}
		}

		static public void Release(KeyCode key)
		{
			s_Held.Remove(key);
		}
	}

	public class GUISkin
	{
	}

	// Records the text drawn in the frame, for the host to show.
	static public class GUI
	{
		static public List<string> s_Drawn = new List<string>();
		static public GUISkin skin;
		static public Color color;
		static public Matrix4x4 matrix = Matrix4x4.identity;

		static public void Label(Rect r, string text)
		{
			s_Drawn.Add(text);
		}

		static public void Label(Rect r, string text, string style)
		{
			Label(r, text);
		}

		// True on the frame that mouse button 0 goes down inside the rect, placed through matrix.
		static public bool Button(Rect r, string text)
		{
			Label(r, text);
			System.Numerics.Matrix4x4 inverse;
			System.Numerics.Matrix4x4.Invert(matrix.m_Value, out inverse);
			System.Numerics.Vector2 p = System.Numerics.Vector2.Transform(new System.Numerics.Vector2(Input.mousePosition.x, Screen.height-Input.mousePosition.y), inverse);
			return Input.GetKeyDown(KeyCode.Mouse0) && p.X >= r.x && p.X < r.x+r.width && p.Y >= r.y && p.Y < r.y+r.height;
		}
	}

	static public class Physics
	{
		// True when the ray meets, within distance, an enabled collider of an active object on a
		// layer in the mask.
		static public bool Raycast(Ray ray, float distance, int layerMask)
		{
			foreach(Component c in Engine.s_Components)
			{
				Collider col = c as Collider;
				if(col != null && col.enabled && col.gameObject.activeInHierarchy && ((1 << col.gameObject.layer) & layerMask) != 0 && Meets(ray, distance, col.transform))
				{
					return true;
				}
			}
			return false;
		}

		static private bool Meets(Ray ray, float distance, Transform box)
		{
			float near = 0.0f;
			float far = distance;
			for(int i = 0; i < 3; i++)
			{
				float low = box.position[i]-box.localScale[i]*0.5f;
				float high = box.position[i]+box.localScale[i]*0.5f;
				if(ray.direction[i] == 0.0f)
				{
					if(ray.origin[i] < low || ray.origin[i] > high)
					{
						return false;
					}
					continue;
				}
				float t1 = (low-ray.origin[i])/ray.direction[i];
				float t2 = (high-ray.origin[i])/ray.direction[i];
				near = System.MathF.Max(near, System.MathF.Min(t1, t2));
				far = System.MathF.Min(far, System.MathF.Max(t1, t2));
			}
			return near <= far;
		}
	}
}
