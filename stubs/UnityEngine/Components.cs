// Stand-in for the Unity engine's built-in components and assets: Camera, Canvas, Sprite, audio,
// particles and the Animator with its controller as plain data.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>
		/// No tag is checked here: any Camera that FindObjectOfType gives is returned, while
		/// Unity's Camera.main is the first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return FindObjectOfType<Camera>(); } }
	}

	public class Canvas : Behaviour
	{
		public int sortingOrder;
	}

	/// <summary>Blank art: a sprite has a name and nothing else.</summary>
	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	public class AudioClip : Object
	{
		public float length;
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1;
	}

	/// <summary>Plays its clip for the clip's length, a looping one until Stop.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		float played = -1;

		public bool isPlaying { get { return played >= 0; } }
		public void Play() { played = clip == null ? -1 : 0; }
		public void Stop() { played = -1; }

		internal void Tick(float dt)
		{
			if (played < 0) return;
			played += dt;
			if (played >= clip.length && !loop) played = -1;
		}
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class ParticleEmitter : Component
	{
		public int emitted;
		public void Emit() { emitted++; }
	}

	public struct AnimatorStateInfo
	{
		readonly string state;
		public float length { get; }
		public float normalizedTime { get; }

		internal AnimatorStateInfo(string state, float length, float normalizedTime)
		{
			this.state = state;
			this.length = length;
			this.normalizedTime = normalizedTime;
		}

		public bool IsName(string name) { return state == name; }
	}

	/// <summary>
	/// The controller as data: states (length in seconds, loop or the state that follows, events at
	/// normalized times naming a method) and transitions taken when a bool parameter is true. The
	/// first state added is the default one.
	/// </summary>
	public class RuntimeAnimatorController : Object
	{
		public class State
		{
			public string name;
			public float length;
			public bool loop;
			public string next;
			public (float time, string method)[] events;
		}

		internal readonly List<State> states = new List<State>();
		internal readonly List<(string from, string parameter, string to)> transitions = new List<(string, string, string)>();

		public RuntimeAnimatorController(string name) { this.name = name; }

		public void AddState(string name, float length, bool loop = false, string next = null, params (float time, string method)[] events)
		{
			states.Add(new State { name = name, length = length, loop = loop, next = next, events = events.OrderBy(e => e.time).ToArray() });
		}

		public void AddTransition(string from, string boolParameter, string to) { transitions.Add((from, boolParameter, to)); }
		internal State Find(string name) { return states.FirstOrDefault(s => s.name == name); }
	}

	public class Animator : Behaviour
	{
		[SerializeField] RuntimeAnimatorController controller;
		public float speed = 1;
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		RuntimeAnimatorController.State current;
		float normalizedTime;

		/// <summary>Setting it restarts the animator in the controller's default state.</summary>
		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return controller; }
			set
			{
				controller = value;
				current = null;
				parameters.Clear();
			}
		}

		public void SetBool(string name, bool value) { parameters[name] = value ? 1 : 0; }
		public bool GetBool(string name) { return Get(name) != 0; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { return Get(name); }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { return (int)Get(name); }
		float Get(string name) { return parameters.TryGetValue(name, out var v) ? v : 0; }

		RuntimeAnimatorController.State State
		{
			get
			{
				if (current == null && controller != null) Enter(controller.states.FirstOrDefault());
				return current;
			}
		}

		void Enter(RuntimeAnimatorController.State state)
		{
			current = state;
			normalizedTime = 0;
		}

		public void Play(string stateName) { if (controller != null) Enter(controller.Find(stateName) ?? State); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			var s = State;
			// layerIndex is ignored, since this animator has a single layer.
			return new AnimatorStateInfo(s?.name, s == null ? 0 : s.length, normalizedTime);
		}

		internal void Tick(float dt)
		{
			var s = State;
			if (s == null) return;
			// A transition is taken at once, with no blend and no exit time, and only when one
			// bool is true; Unity's transitions can blend over a duration, wait for an exit time
			// and test floats, ints and triggers.
			foreach (var t in controller.transitions)
				if (t.from == s.name && GetBool(t.parameter))
				{
					Enter(controller.Find(t.to));
					s = current;
					break;
				}
			if (speed == 0 || s.length <= 0) return;
			var previous = normalizedTime;
			normalizedTime += dt * speed / s.length;
			foreach (var e in s.events)
			{
				if (e.time < previous || e.time >= normalizedTime) continue;
				foreach (var mb in gameObject.GetComponents<MonoBehaviour>()) Engine.Send(mb, e.method);
				if (current != s) return;
			}
			if (normalizedTime < 1) return;
			// A looping state wraps back below 1 here, while Unity's normalizedTime keeps counting
			// up, its integer part being the number of loops done.
			if (s.loop) normalizedTime -= (int)normalizedTime;
			else if (s.next != null) Enter(controller.Find(s.next));
			else normalizedTime = 1;
		}
	}
}
