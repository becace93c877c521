// Stand-in for the Unity host (UnityEngine can't run here): Time, Input, PlayerPrefs, Application, and
// Engine, the host side: scene, copies, frame step, box physics.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Time {
		public static float time, deltaTime, unscaledDeltaTime = Engine.dt, timeScale = 1;
	}

	public enum TouchPhase { Began }
	public struct Touch {
		public TouchPhase phase;
		public int fingerId;
		public Vector2 position;
	}
	public static class Input {
		public static Vector3 acceleration, mousePosition;
		// Set by the host for the next frame.
		public static Touch[] touches = new Touch[0];
	}

	public static class PlayerPrefs {
		static Dictionary<string, int> ints = new Dictionary<string, int>();
		/// <summary>
		/// Values live only in memory for this run and are lost when it ends, unlike Unity, which
		/// keeps them between sessions.
		/// </summary>
		public static int GetInt(string key, int defaultValue) => ints.TryGetValue(key, out int v) ? v : defaultValue;
		public static void SetInt(string key, int value) => ints[key] = value;
	}

	public static class Application {
		public static int loadedLevel;
		// Takes effect at the end of the frame.
		public static void LoadLevel(int index) => Engine.pending = index;
	}

	public static class Engine {
		public const float dt = 1 / 60f;
		// The builders of the levels; a level without one loads empty.
		public static Dictionary<int, System.Action> levels = new Dictionary<int, System.Action>();
		public static List<GameObject> objects = new List<GameObject>();
		internal static HashSet<Object> destroyed = new HashSet<Object>();
		internal static int? pending;
		internal static long frame;
		internal static double clock;
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		// Takes an object with its children out of the scene, to be kept as a prefab.
		public static GameObject Prefab(GameObject g) {
			objects.Remove(g);
			foreach(Transform t in g.transform.children)
				Prefab(t.gameObject);
			return g;
		}

		public static void Load(int level) {
			Message("OnDestroy");
			objects.Clear();
			touching.Clear();
			Application.loadedLevel = level;
			if(levels.ContainsKey(level))
				levels[level]();
			Wake();
		}

		public static void Step() {
			Wake();
			frame++;
			Time.deltaTime = dt * Time.timeScale;
			clock += Time.deltaTime;
			Time.time = (float)clock;
			// FixedUpdate runs exactly once per frame with the frame's deltaTime, unlike Unity,
			// which runs it zero or more times per frame on a fixed timestep.
			if(Time.timeScale > 0) {
				Message("FixedUpdate");
				Physics();
			}
			Message("Update");
			foreach(MonoBehaviour m in Live<MonoBehaviour>())
				m.Resume();
			Message("LateUpdate");
			foreach(Animation a in Live<Animation>())
				a.Advance(Time.deltaTime);
			Input.touches = new Touch[0];
			Settle();
		}

		// End of frame: destroyed objects leave and a pending level loads.
		public static void Settle() {
			foreach(Object o in destroyed.ToList()) {
				GameObject g = o as GameObject;
				if(g != null) {
					g.transform.parent = null;
					Prefab(g);
				}
				else
					((Component)o).gameObject.components.Remove((Component)o);
			}
			destroyed.Clear();
			if(pending != null) {
				int level = pending.Value;
				pending = null;
				Load(level);
			}
		}

		static List<T> Live<T>() where T : Component {
			return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();
		}

		// Awake for new components, then Start, until none is left.
		static void Wake() {
			for(bool again = true; again; ) {
				again = false;
				foreach(MonoBehaviour m in Live<MonoBehaviour>())
					if(!m.awoken) {
						m.awoken = again = true;
						Send(m, "Awake", null);
					}
				if(!again)
					foreach(MonoBehaviour m in Live<MonoBehaviour>())
						if(!m.started && m.awoken) {
							m.started = again = true;
							Send(m, "Start", null);
						}
			}
		}

		internal static MethodInfo Method(object target, string name) {
			return target.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		}

		// Calls a message by name, as Unity does; an exception is logged and the frame goes on.
		static void Send(Component c, string name, object arg) {
			MethodInfo m = Method(c, name);
			try {
				if(m != null)
					m.Invoke(c, arg == null ? null : new[] { arg });
			}
			catch(TargetInvocationException e) {
				System.Console.Error.WriteLine(c.GetType().Name + "." + name + ": " + e.InnerException.Message);
			}
		}

		static void Message(string name) {
			foreach(MonoBehaviour m in Live<MonoBehaviour>())
				if(m.gameObject.activeInHierarchy)
					Send(m, name, null);
		}

		static void Send(GameObject g, string name, object arg) {
			foreach(MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToList())
				Send(m, name, arg);
		}

		static void Physics() {
			// Bodies only move by their velocity. No gravity is applied and touching colliders are
			// not pushed apart, unlike Unity.
			foreach(Rigidbody b in Live<Rigidbody>().Where(b => !b.isKinematic)) {
				if((b.constraints & RigidbodyConstraints.FreezePosition) == 0)
					b.position += b.velocity * Time.deltaTime;
				if((b.constraints & RigidbodyConstraints.FreezeRotation) == 0 && b.angularVelocity != Vector3.zero) {
					// Unity's default top angular speed, 7 radians a second.
					if(b.angularVelocity.magnitude > 7)
						b.angularVelocity = b.angularVelocity.normalized * 7;
					b.transform.rotation = Quaternion.AngleAxis(b.angularVelocity.magnitude * Time.deltaTime * Mathf.Rad2Deg, b.angularVelocity) * b.transform.rotation;
				}
			}
			List<Collider> cols = Live<Collider>().Where(c => c.enabled).ToList();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for(int i = 0; i < cols.Count; i++)
				for(int j = i + 1; j < cols.Count; j++) {
					Collider a = cols[i], b = cols[j];
					if(a.gameObject == b.gameObject || a.rigidbody == null && b.rigidbody == null || !Overlap(a, b))
						continue;
					now.Add((a, b));
					// Only the first frame of a contact sends a message. Unity also sends Stay and
					// Exit messages, which this stub never sends.
					if(touching.Contains((a, b)))
						continue;
					if(a.isTrigger || b.isTrigger) {
						Send(a.gameObject, "OnTriggerEnter", b);
						Send(b.gameObject, "OnTriggerEnter", a);
					}
					else {
						Send(a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject, rigidbody = b.rigidbody });
						Send(b.gameObject, "OnCollisionEnter", new Collision { gameObject = a.gameObject, rigidbody = a.rigidbody });
					}
				}
			touching = now;
		}

		// Axis-aligned boxes: the collider's size times the scale, at the object's position.
		static bool Overlap(Collider a, Collider b) {
			// Rotation is ignored, whereas Unity tests the collider's real, rotated shape.
			Vector3 d = a.transform.position - b.transform.position;
			Vector3 s = (Vector3.Scale(a.Size, a.transform.localScale) + Vector3.Scale(b.Size, b.transform.localScale)) / 2;
			return Mathf.Abs(d.x) < Mathf.Abs(s.x) && Mathf.Abs(d.y) < Mathf.Abs(s.y) && Mathf.Abs(d.z) < Mathf.Abs(s.z);
		}

		// Copies an object with its children and components; public fields are copied, and those
		// that point into the copied hierarchy point at the copies.
		internal static GameObject Copy(GameObject original) {
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = Clone(original, null, map);
			foreach(KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList()) {
				// Only public fields carry over and private fields keep their defaults, unlike
				// Unity's Instantiate, which also copies private fields marked SerializeField.
				foreach(FieldInfo f in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
					object v = f.GetValue(pair.Key);
					Object[] list = v as Object[];
					if(v is Object && map.ContainsKey((Object)v))
						v = map[(Object)v];
					else if(list != null) {
						list = (Object[])list.Clone();
						for(int i = 0; i < list.Length; i++)
							if(list[i] != null && map.ContainsKey(list[i]))
								list[i] = map[list[i]];
						v = list;
					}
					f.SetValue(pair.Value, v);
				}
				Animation a = pair.Value as Animation;
				if(a != null)
					a.states = a.states.ConvertAll(s => s.Copy());
			}
			return root;
		}

		static GameObject Clone(GameObject s, Transform parent, Dictionary<Object, Object> map) {
			GameObject g = new GameObject(s.name) { tag = s.tag, active = s.active };
			map[s] = g;
			map[s.transform] = g.transform;
			foreach(Component c in s.components.Where(c => !(c is Transform)))
				map[c] = g.Attach((Component)System.Activator.CreateInstance(c.GetType()));
			g.transform.parent = parent;
			g.transform.localPosition = s.transform.localPosition;
			g.transform.localRotation = s.transform.localRotation;
			g.transform.localScale = s.transform.localScale;
			foreach(Transform t in s.transform.children)
				Clone(t.gameObject, g.transform, map);
			return g;
		}
	}
}
