// A plain stand-in for the Unity engine: its maths types. System.Numerics does the quaternion work.
namespace UnityEngine
{
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		static public Vector3 up { get { return new Vector3(0.0f, 1.0f, 0.0f); } }
		public float sqrMagnitude { get { return x*x+y*y+z*z; } }
		public float magnitude { get { return System.MathF.Sqrt(sqrMagnitude); } }
		/// <summary>
		/// Any index other than 0 or 1 gives z here, whereas Unity's indexer throws for an index
		/// outside 0 to 2.
		/// </summary>
		public float this[int i] { get { return i == 0 ? x : (i == 1 ? y : z); } }

		public void Normalize()
		{
			this = magnitude > 0.00001f ? this/magnitude : new Vector3();
		}

		static public float Dot(Vector3 a, Vector3 b)
		{
			return a.x*b.x+a.y*b.y+a.z*b.z;
		}

		static public Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			return a+(b-a)*System.Math.Clamp(t, 0.0f, 1.0f);
		}

		static public Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x+b.x, a.y+b.y, a.z+b.z); }
		static public Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x-b.x, a.y-b.y, a.z-b.z); }
		static public Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x*f, a.y*f, a.z*f); }
		static public Vector3 operator *(float f, Vector3 a) { return a*f; }
		static public Vector3 operator /(Vector3 a, float f) { return new Vector3(a.x/f, a.y/f, a.z/f); }
	}

	public struct Quaternion
	{
		internal System.Numerics.Quaternion m_Value;

		static public Quaternion identity { get { return new Quaternion { m_Value = System.Numerics.Quaternion.Identity }; } }

		// Degrees, applied about z, then x, then y.
		static public Quaternion Euler(float x, float y, float z)
		{
			float toRad = System.MathF.PI/180.0f;
			return new Quaternion { m_Value = System.Numerics.Quaternion.CreateFromYawPitchRoll(y*toRad, x*toRad, z*toRad) };
		}

		static public Quaternion Inverse(Quaternion q)
		{
			return new Quaternion { m_Value = System.Numerics.Quaternion.Inverse(q.m_Value) };
		}

		// The rotation that turns +z to face the direction, with no roll.
		static public Quaternion LookRotation(Vector3 forward)
		{
			forward.Normalize();
			float toDeg = 180.0f/System.MathF.PI;
			return Euler(-System.MathF.Asin(forward.y)*toDeg, System.MathF.Atan2(forward.x, forward.z)*toDeg, 0.0f);
		}

		static public Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion { m_Value = a.m_Value*b.m_Value };
		}

		static public Vector3 operator *(Quaternion q, Vector3 v)
		{
			System.Numerics.Vector3 r = System.Numerics.Vector3.Transform(new System.Numerics.Vector3(v.x, v.y, v.z), q.m_Value);
			return new Vector3(r.X, r.Y, r.Z);
		}
	}

	public struct Matrix4x4
	{
		internal System.Numerics.Matrix4x4 m_Value;

		static public Matrix4x4 identity { get { return new Matrix4x4 { m_Value = System.Numerics.Matrix4x4.Identity }; } }

		static public Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			System.Numerics.Matrix4x4 scale = System.Numerics.Matrix4x4.CreateScale(s.x, s.y, s.z);
			System.Numerics.Matrix4x4 move = System.Numerics.Matrix4x4.CreateTranslation(pos.x, pos.y, pos.z);
			return new Matrix4x4 { m_Value = scale*System.Numerics.Matrix4x4.CreateFromQuaternion(q.m_Value)*move };
		}
	}

	static public class Mathf
	{
		public const float PI = System.MathF.PI;

		static public float Max(float a, float b)
		{
			return System.MathF.Max(a, b);
		}

		static public float Sin(float f)
		{
			return System.MathF.Sin(f);
		}
	}

	static public class Random
	{
		static private System.Random s_Random = new System.Random();

		/// <summary>
		/// The result lies in [min, max), since NextDouble never reaches 1, while Unity's float
		/// Range can return max itself.
		/// </summary>
		static public float Range(float min, float max)
		{
			return min+(float)s_Random.NextDouble()*(max-min);
		}

		// The upper bound is excluded.
		static public int Range(int min, int max)
		{
			return s_Random.Next(min, max);
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		static public Color Lerp(Color from, Color to, float t)
		{
			t = System.Math.Clamp(t, 0.0f, 1.0f);
			return new Color(from.r+(to.r-from.r)*t, from.g+(to.g-from.g)*t, from.b+(to.b-from.b)*t, from.a+(to.a-from.a)*t);
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			direction.Normalize();
			this.direction = direction;
		}

		public Vector3 GetPoint(float distance)
		{
			return origin+direction*distance;
		}
	}

	public struct Plane
	{
		private Vector3 m_vNormal;
		private Vector3 m_vPoint;

		public Plane(Vector3 normal, Vector3 point)
		{
			m_vNormal = normal;
			m_vPoint = point;
		}

		// True when the ray meets the plane ahead of its origin, at distance enter.
		public bool Raycast(Ray ray, out float enter)
		{
			float along = Vector3.Dot(ray.direction, m_vNormal);
			enter = along == 0.0f ? 0.0f : Vector3.Dot(m_vPoint-ray.origin, m_vNormal)/along;
			return enter > 0.0f;
		}
	}
}
