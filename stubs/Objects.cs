// Stand-in for Unity's object model (UnityEngine can't run here): Object, GameObject, Component,
// Transform and the engine components the game's scripts use.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		public string name;
		/// <summary>
		/// Only a GameObject can be copied here, and any other Object fails the cast, while Unity's
		/// Instantiate also copies a component along with its object.
		/// </summary>
		public static Object Instantiate(Object original) => Engine.Copy((GameObject)original);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject g = Engine.Copy((GameObject)original);
			g.transform.position = position;
			g.transform.rotation = rotation;
			return g;
		}
		// Takes effect at the end of the frame.
		public static void Destroy(Object obj) => Engine.destroyed.Add(obj);
		public static T FindObjectOfType<T>() where T : Component =>
			Engine.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		internal bool active = true;
		internal List<Component> components = new List<Component>();
		public Transform transform;
		public GameObject(string name) {
			this.name = name;
			AddComponent<Transform>();
			Engine.objects.Add(this);
		}
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Only the flag flips, with no OnEnable or OnDisable calls, which Unity makes.
		/// </summary>
		public void SetActive(bool value) => active = value;
		public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());
		internal Component Attach(Component c) {
			c.go = this;
			if(c is Transform) {
				// A RectTransform takes the place of the plain Transform.
				if(transform != null)
					components.Remove(transform);
				transform = (Transform)c;
				components.Insert(0, c);
			}
			else
				components.Add(c);
			return c;
		}
		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>() where T : Component =>
			components.OfType<T>().Concat(transform.children.Where(t => t.gameObject.active).SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray();
		/// <summary>
		/// Only whole names match, while Unity's Find also accepts a path with slashes.
		/// </summary>
		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public string tag => go.tag;
		public T GetComponent<T>() where T : Component => go.GetComponent<T>();
		public T[] GetComponentsInChildren<T>() where T : Component => go.GetComponentsInChildren<T>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Collider collider => GetComponent<Collider>();
		public AudioSource audio => GetComponent<AudioSource>();
		public Animation animation => GetComponent<Animation>();
	}

	public class WaitForSeconds {
		public float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class MonoBehaviour : Component {
		internal bool awoken, started;
		internal List<Routine> routines = new List<Routine>();
		internal class Routine {
			public string name;
			public IEnumerator e;
			public long frame;
			public double until;
		}
		// A coroutine runs at once up to its first yield.
		public void StartCoroutine(IEnumerator e) => Run(e, null);
		public void StartCoroutine(string methodName) => Run((IEnumerator)Engine.Method(this, methodName).Invoke(this, null), methodName);
		public void StopCoroutine(string methodName) => routines.RemoveAll(r => r.name == methodName);
		void Run(IEnumerator e, string name) {
			Routine r = new Routine { name = name, e = e };
			if(e.MoveNext()) {
				Wait(r);
				routines.Add(r);
			}
		}
		static void Wait(Routine r) {
			WaitForSeconds w = r.e.Current as WaitForSeconds;
			r.frame = Engine.frame;
			r.until = Engine.clock + (w == null ? 0 : w.seconds);
		}
		internal void Resume() {
			foreach(Routine r in routines.ToArray())
				if(routines.Contains(r) && r.frame < Engine.frame && Engine.clock >= r.until - 1e-6) {
					if(r.e.MoveNext())
						Wait(r);
					else
						routines.Remove(r);
				}
		}
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);
		Transform p;
		internal List<Transform> children = new List<Transform>();
		// Setting the parent keeps the world position and rotation. The parent's scale is not applied.
		public Transform parent {
			get => p;
			set {
				Vector3 pos = position;
				Quaternion rot = rotation;
				if(p != null)
					p.children.Remove(this);
				p = value;
				if(p != null)
					p.children.Add(this);
				position = pos;
				rotation = rot;
			}
		}
		public Vector3 position {
			get => p == null ? localPosition : p.position + p.rotation * localPosition;
			set => localPosition = p == null ? value : Quaternion.Inverse(p.rotation) * (value - p.position);
		}
		public Quaternion rotation {
			get => p == null ? localRotation : p.rotation * localRotation;
			set => localRotation = p == null ? value : Quaternion.Inverse(p.rotation) * value;
		}
		public Vector3 eulerAngles => rotation.eulerAngles;
		public Vector3 forward => rotation * Vector3.forward;
	}

	public class RectTransform : Transform {
		public Vector2 offsetMax;
	}

	public enum RigidbodyConstraints { None = 0, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
	public enum ForceMode { Force, Impulse, VelocityChange }

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public float mass = 1;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		public Vector3 position { get => transform.position; set => transform.position = value; }
		// The velocity becomes the move over the step, as for a kinematic move.
		public void MovePosition(Vector3 to) {
			if(Time.deltaTime > 0)
				velocity = (to - position) / Time.deltaTime;
			position = to;
		}
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += Change(force, mode);
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => angularVelocity += Change(torque, mode);
		Vector3 Change(Vector3 f, ForceMode mode) {
			return mode == ForceMode.VelocityChange ? f : mode == ForceMode.Impulse ? f / mass : f / mass * Engine.dt;
		}
	}

	public class Collider : Component {
		public bool enabled = true, isTrigger;
		internal virtual Vector3 Size => new Vector3(1, 1, 1);
	}
	public class BoxCollider : Collider {
		public Vector3 size = new Vector3(1, 1, 1);
		internal override Vector3 Size => size;
	}
	public class Collision {
		public GameObject gameObject;
		public Rigidbody rigidbody;
	}

	public class Renderer : Component {
		public bool enabled = true;
	}

	public class AudioClip : Object { }
	public class AudioSource : Component {
		public AudioClip clip;
		public float pitch = 1;
		public bool isPlaying;
		public List<AudioClip> oneShots { get; } = new List<AudioClip>();
		/// <summary>
		/// isPlaying stays set until Stop or Pause, whereas in Unity it turns false when the clip
		/// ends.
		/// </summary>
		public void Play() => isPlaying = true;
		public void Pause() => isPlaying = false;
		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
	}

	public class ParticleSystem : Component {
		public bool isPlaying;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class AnimationState {
		public string name;
		public float time, speed = 1, length;
		internal bool playing;
		internal AnimationState Copy() => (AnimationState)MemberwiseClone();
	}
	// States advance with scaled time; reaching its length stops and rewinds a state.
	public class Animation : Component {
		public List<AnimationState> states = new List<AnimationState>();
		public string lastPlayed;
		public AnimationState this[string name] => states.Find(s => s.name == name);
		public void Add(string name, float length) { states.Add(new AnimationState { name = name, length = length }); }
		/// <summary>
		/// Other states keep playing and an unknown name throws, whereas Unity's Play stops the
		/// other states in its layer and returns false.
		/// </summary>
		public void Play(string name) {
			this[name].playing = true;
			lastPlayed = name;
		}
		public void Stop(string name) {
			this[name].playing = false;
			this[name].time = 0;
		}
		public bool IsPlaying(string name) => this[name].playing;
		internal void Advance(float dt) {
			foreach(AnimationState s in states)
				if(s.playing && (s.time += dt * s.speed) >= s.length - 1e-4f)
					Stop(s.name);
		}
	}

	public class CanvasGroup : Component {
		public float alpha = 1;
		public bool blocksRaycasts = true;
	}

	public class Camera : Component {
		public float fieldOfView = 60;
		/// <summary>
		/// The screen size is fixed and the ray starts at the camera, whereas Unity uses the
		/// camera's pixel size and starts the ray on the near plane.
		/// </summary>
		const float width = 800, height = 480;
		public static Camera main => Engine.objects.FirstOrDefault(o => o.tag == "MainCamera" && o.activeInHierarchy)?.GetComponent<Camera>();
		public Ray ScreenPointToRay(Vector3 p) {
			float t = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			Vector3 d = new Vector3((2 * p.x / width - 1) * t * width / height, (2 * p.y / height - 1) * t, 1);
			return new Ray(transform.position, transform.rotation * d);
		}
	}
}
