// Stand-in for Unity's math types (UnityEngine can't run here): Vector3, Vector2, Quaternion, Mathf,
// Random, Ray and Plane, with Unity's meanings; quaternion work is handed to System.Numerics.
using N = System.Numerics;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;
		public static readonly Vector3 zero = new Vector3(0, 0, 0), up = new Vector3(0, 1, 0), forward = new Vector3(0, 0, 1);
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		public static bool operator ==(Vector3 a, Vector3 b) => Dot(a - b, a - b) < 1e-10f;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public float magnitude => Mathf.Sqrt(Dot(this, this));
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static float Angle(Vector3 a, Vector3 b) {
			float d = a.magnitude * b.magnitude;
			return d < 1e-15f ? 0 : Mathf.Acos(Mathf.Clamp(Dot(a, b) / d, -1, 1)) * Mathf.Rad2Deg;
		}
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
	}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
	}

	public struct Quaternion {
		public float x, y, z, w;
		public static readonly Quaternion identity = new Quaternion(0, 0, 0, 1);
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		N.Quaternion n => new N.Quaternion(x, y, z, w);
		static Quaternion Q(N.Quaternion q) => new Quaternion(q.X, q.Y, q.Z, q.W);
		// Turns z, then x, then y, as Unity does.
		public static Quaternion Euler(float x, float y, float z) {
			return Q(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));
		}
		public Vector3 eulerAngles {
			get {
				Vector3 f = this * Vector3.forward, u = this * Vector3.up, r = this * new Vector3(1, 0, 0);
				return new Vector3(Deg(Mathf.Asin(Mathf.Clamp(-f.y, -1, 1))), Deg(Mathf.Atan2(f.x, f.z)), Deg(Mathf.Atan2(r.y, u.y)));
			}
		}
		static float Deg(float rad) => (rad * Mathf.Rad2Deg % 360 + 360) % 360;
		public static Quaternion operator *(Quaternion a, Quaternion b) => Q(a.n * b.n);
		public static Vector3 operator *(Quaternion q, Vector3 v) {
			N.Vector3 r = N.Vector3.Transform(new N.Vector3(v.x, v.y, v.z), q.n);
			return new Vector3(r.X, r.Y, r.Z);
		}
		public static Quaternion Inverse(Quaternion q) => Q(N.Quaternion.Inverse(q.n));
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => Q(N.Quaternion.Slerp(a.n, b.n, Mathf.Clamp01(t)));
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => Q(N.Quaternion.Lerp(a.n, b.n, Mathf.Clamp01(t)));
		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			Vector3 a = axis.normalized;
			return Q(N.Quaternion.CreateFromAxisAngle(new N.Vector3(a.x, a.y, a.z), angle * Mathf.Deg2Rad));
		}
		public static Quaternion LookRotation(Vector3 f) {
			return Euler(-Mathf.Asin(f.normalized.y) * Mathf.Rad2Deg, Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg, 0);
		}
		public static float Angle(Quaternion a, Quaternion b) {
			float d = System.Math.Min(Mathf.Abs(N.Quaternion.Dot(a.n, b.n)), 1);
			return d > 1 - 1e-6f ? 0 : Mathf.Acos(d) * 2 * Mathf.Rad2Deg;
		}
	}

	public static class Mathf {
		public const float Deg2Rad = (float)System.Math.PI / 180, Rad2Deg = 180 / (float)System.Math.PI;
		public static float Abs(float f) => System.Math.Abs(f);
		public static float Sign(float f) => f >= 0 ? 1 : -1;
		/// <summary>
		/// System.Math.Clamp throws when min is greater than max, whereas Unity's Mathf.Clamp does
		/// not throw.
		/// </summary>
		public static float Clamp(float f, float min, float max) => System.Math.Clamp(f, min, max);
		public static float Clamp01(float f) => Clamp(f, 0, 1);
		public static float Sqrt(float f) => System.MathF.Sqrt(f);
		public static float Tan(float f) => System.MathF.Tan(f);
		public static float Asin(float f) => System.MathF.Asin(f);
		public static float Acos(float f) => System.MathF.Acos(f);
		public static float Atan2(float y, float x) => System.MathF.Atan2(y, x);
		public static int FloorToInt(float f) => (int)System.Math.Floor(f);
		public static int RoundToInt(float f) => (int)System.Math.Round(f);
	}

	public static class Random {
		static System.Random r = new System.Random();
		/// <summary>
		/// This stub has only a setter, while Unity's Random.seed can also be read.
		/// </summary>
		public static int seed { set { r = new System.Random(value); } }
		// The top is excluded for ints and included for floats.
		public static int Range(int min, int max) => max <= min ? min : r.Next(min, max);
		public static float Range(float min, float max) => min + (max - min) * r.Next(16777217) / 16777216f;
	}

	public struct Ray {
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float distance) => origin + direction * distance;
	}

	public struct Plane {
		public Vector3 normal;
		public float distance;
		public Plane(Vector3 normal, Vector3 point) { this.normal = normal.normalized; distance = -Vector3.Dot(this.normal, point); }
		public bool Raycast(Ray ray, out float enter) {
			float v = Vector3.Dot(ray.direction, normal);
			enter = Mathf.Abs(v) < 1e-6f ? 0 : (-Vector3.Dot(ray.origin, normal) - distance) / v;
			return enter > 0;
		}
	}
}
