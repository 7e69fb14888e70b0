// A plain stand-in for the Unity engine: the object tree. It renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool m_bDestroyed;

		static private bool Alive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.m_bDestroyed;
		}

		// A destroyed object compares equal to null, as the engine's objects do.
		static public bool operator ==(Object a, Object b)
		{
			return ReferenceEquals(Alive(a) ? a : null, Alive(b) ? b : null);
		}

		static public bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		static public implicit operator bool(Object o)
		{
			return Alive(o);
		}

		static public Object Instantiate(Object original)
		{
			// Only a GameObject can be passed here, as a component fails the cast; Unity instead
			// clones the whole object a component belongs to.
			return Engine.Clone((GameObject)original);
		}

		static public void Destroy(Object o)
		{
			// Likewise only a GameObject; Unity's Destroy also removes a single component, which
			// here fails the cast.
			Engine.s_Destroyed.Add((GameObject)o);
		}
	}

	public class GameObject : Object
	{
		public int layer;
		public Transform transform = new Transform();
		internal bool m_bActive = true;
		internal List<Component> m_Components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform.m_GameObject = this;
			Engine.s_Objects.Add(this);
		}

		public bool activeInHierarchy { get { return m_bActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public void SetActive(bool bActive)
		{
			m_bActive = bActive;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach(Component c in m_Components)
			{
				if(c is T)
				{
					return (T)c;
				}
			}
			return null;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			Attach(c);
			return c;
		}

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
			Engine.s_Components.Add(c);
		}

		static public GameObject Find(string name)
		{
			foreach(GameObject g in Engine.s_Objects)
			{
				if(g.name == name && g.activeInHierarchy)
				{
					return g;
				}
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public T GetComponent<T>() where T : Component
		{
			return m_GameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_bStarted;
	}

	// Position and rotation pass through the parents; scale does not.
	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1.0f, 1.0f, 1.0f);
		private Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();

		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if(m_Parent != null)
				{
					m_Parent.m_Children.Remove(this);
				}
				// Local position and rotation are kept, so the world pose moves with the new
				// parent; setting Unity's parent property keeps the world pose instead.
				m_Parent = value;
				if(value != null)
				{
					value.m_Children.Add(this);
				}
			}
		}

		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.position+m_Parent.rotation*localPosition; }
			set { localPosition = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation)*(value-m_Parent.position); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? localRotation : m_Parent.rotation*localRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation)*value; }
		}

		public Vector3 forward { get { return rotation*new Vector3(0.0f, 0.0f, 1.0f); } }

		public Transform GetChild(int i)
		{
			return m_Children[i];
		}

		public int GetChildCount()
		{
			return m_Children.Count;
		}

		public void Rotate(float x, float y, float z)
		{
			localRotation = localRotation*Quaternion.Euler(x, y, z);
		}

		public void LookAt(Vector3 target)
		{
			rotation = Quaternion.LookRotation(target-position);
		}
	}
}
