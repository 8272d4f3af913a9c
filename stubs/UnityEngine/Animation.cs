// Stand-in for Unity's Animation, Animator and ParticleSystem (UnityEngine): nothing moves on screen, but playing lasts as long as the clip (1 s unless told) so code waiting on isPlaying goes on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public float frameRate { get; set; } = 30f;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; } = true;
	}

	public sealed class AnimationState : TrackedReference
	{
		internal Animation m_owner;
		internal float m_startTime = -1f;

		public string name { get; set; }
		public AnimationClip clip { get; set; }
		public bool enabled { get; set; }
		public float weight { get; set; } = 1f;
		public float speed { get; set; } = 1f;
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 1f; } }

		// time since Play, scaled by speed
		public float time
		{
			get { return m_startTime < 0f ? 0f : (Time.time - m_startTime) * speed; }
			set { m_startTime = Time.time - (speed != 0f ? value / speed : value); }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		internal bool Loops
		{
			get
			{
				WrapMode w = wrapMode != WrapMode.Default ? wrapMode : m_owner.wrapMode != WrapMode.Default ? m_owner.wrapMode : clip != null ? clip.wrapMode : WrapMode.Default;
				return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever;
			}
		}

		internal bool Playing
		{
			get { return enabled && m_startTime >= 0f && (Loops || time < length); }
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public AnimationCullingType cullingType { get; set; }
		public bool animatePhysics { get; set; }

		// every clip asked for by name exists, 1 s long, unless a view or the code gave one
		AnimationState State(string name)
		{
			if (name == null) name = clip != null ? clip.name : "default";
			AnimationState s;
			if (!m_states.TryGetValue(name, out s))
			{
				AnimationClip c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
				s = new AnimationState { name = name, clip = c, m_owner = this };
				m_states[name] = s;
			}
			return s;
		}

		/// <summary>
		/// An unknown name makes a new 1 s state here, unlike Unity, whose indexer returns null.
		/// </summary>
		public AnimationState this[string name] { get { return State(name); } }

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_states.Values) if (s.Playing) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s;
			return name != null && m_states.TryGetValue(name, out s) && s.Playing;
		}

		public bool Play() { return Play(null, PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { return Play(null, mode); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

		public bool Play(string animation, PlayMode mode)
		{
			// Every other state stops whatever the mode or layer, while Unity's StopSameLayer
			// stops only states on the same layer.
			foreach (AnimationState other in m_states.Values) other.enabled = false;
			AnimationState s = State(animation);
			s.enabled = true;
			s.m_startTime = Time.time;
			// Always true here, even for a name no clip has, while Unity returns false when the
			// clip can't be played.
			return true;
		}

		/// <summary>
		/// Switches at once with no fade, unlike Unity, which blends over fadeLength.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
		/// <summary>
		/// Plays at once instead of waiting for the current clip to end as Unity's queue does.
		/// </summary>
		public AnimationState PlayQueued(string animation) { Play(animation); return State(animation); }
		public AnimationState PlayQueued(string animation, QueueMode queue) { Play(animation); return State(animation); }
		public AnimationState CrossFadeQueued(string animation) { Play(animation); return State(animation); }
		/// <summary>
		/// Blending does nothing here, while Unity fades the state's weight.
		/// </summary>
		public void Blend(string animation) { }
		public void Blend(string animation, float targetWeight) { }
		public void Blend(string animation, float targetWeight, float fadeLength) { }

		public void Stop()
		{
			foreach (AnimationState s in m_states.Values) { s.enabled = false; s.m_startTime = -1f; }
		}

		public void Stop(string name)
		{
			AnimationState s;
			if (name != null && m_states.TryGetValue(name, out s)) { s.enabled = false; s.m_startTime = -1f; }
		}

		public void Rewind() { foreach (AnimationState s in m_states.Values) if (s.m_startTime >= 0f) s.m_startTime = Time.time; }
		public void Rewind(string name) { AnimationState s; if (m_states.TryGetValue(name, out s) && s.m_startTime >= 0f) s.m_startTime = Time.time; }
		public void Sample() { }

		public AnimationClip GetClip(string name) { return State(name).clip; }
		public int GetClipCount() { return m_states.Count; }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			AnimationState s = State(newName);
			s.clip = clip;
		}

		public void RemoveClip(string clipName) { m_states.Remove(clipName); }

		public IEnumerator GetEnumerator() { return new List<AnimationState>(m_states.Values).GetEnumerator(); }
	}

	public class RuntimeAnimatorController : Object
	{
		/// <summary>
		/// Always empty here, unlike Unity, which lists the controller's clips.
		/// </summary>
		public AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
	}

	public struct AnimatorStateInfo
	{
		internal string m_name;
		internal float m_normalizedTime;
		internal float m_length;

		public float normalizedTime { get { return m_normalizedTime; } }
		public float length { get { return m_length; } }
		public bool loop { get { return false; } }
		public float speed { get { return 1f; } }
		public int shortNameHash { get { return Animator.StringToHash(m_name ?? ""); } }
		public int fullPathHash { get { return Animator.StringToHash("Base Layer." + (m_name ?? "")); } }
		public int nameHash { get { return fullPathHash; } }

		public bool IsName(string name)
		{
			if (name == null || m_name == null) return false;
			return name == m_name || name == "Base Layer." + m_name || Animator.StringToHash(name) == shortNameHash;
		}

		public bool IsTag(string tag) { return false; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
		readonly Dictionary<int, string> m_names = new Dictionary<int, string>();
		string m_state = "";
		float m_stateStart;

		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public bool applyRootMotion { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public int layerCount { get { return 1; } }

		// a fixed hash of a name (FNV-1a), the same in every run
		public static int StringToHash(string name)
		{
			unchecked
			{
				uint h = 2166136261;
				foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
				return (int)h;
			}
		}

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			m_state = stateName ?? "";
			m_names[StringToHash(m_state)] = m_state;
			// The layer is ignored here, unlike Unity, and every state counts as 1 s long, so the
			// normalized time is used as seconds.
			m_stateStart = Time.time - (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
		}

		public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, 0f); }

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			string n;
			Play(m_names.TryGetValue(stateNameHash, out n) ? n : stateNameHash.ToString(), layer, normalizedTime);
		}

		internal void Restart() { m_stateStart = Time.time; }

		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.m_name = m_state;
			info.m_normalizedTime = (Time.time - m_stateStart) * speed;
			// Always 1 s with no loop wrap, so normalizedTime keeps growing past 1, while Unity
			// reports the clip's length.
			info.m_length = 1f;
			return info;
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		/// <summary>
		/// Never in transition here because CrossFade switches at once, while Unity reports a
		/// transition while fading.
		/// </summary>
		public bool IsInTransition(int layerIndex) { return false; }

		// a trigger is kept until reset; setting it names no state here
		public void SetTrigger(string name) { m_params[StringToHash(name)] = true; }
		public void SetTrigger(int id) { m_params[id] = true; }
		public void ResetTrigger(string name) { m_params.Remove(StringToHash(name)); }
		public void ResetTrigger(int id) { m_params.Remove(id); }
		public void SetBool(string name, bool value) { m_params[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { m_params[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { object v; return m_params.TryGetValue(id, out v) && v is bool b && b; }
		public void SetInteger(string name, int value) { m_params[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { m_params[id] = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { object v; return m_params.TryGetValue(id, out v) && v is int i ? i : 0; }
		public void SetFloat(string name, float value) { m_params[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { m_params[id] = value; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { object v; return m_params.TryGetValue(id, out v) && v is float f ? f : 0f; }
		/// <summary>
		/// These do nothing here, unlike Unity, which rebinds or steps the animation.
		/// </summary>
		public void Rebind() { }
		public void Update(float deltaTime) { }
	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1,
		CullCompletely = 2
	}

	public sealed class ParticleSystem : Component
	{
		float m_startTime = -1f;
		bool m_paused;

		public float duration { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public float startLifetime { get; set; } = 1f;
		public float startDelay { get; set; }
		public float startRotation { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float playbackSpeed { get; set; } = 1f;
		public float simulationSpeed { get; set; } = 1f;
		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;
		public int maxParticles { get; set; } = 1000;
		public ParticleSystemSimulationSpace simulationSpace { get; set; }
		/// <summary>
		/// One particle while playing and none otherwise, while Unity counts live particles.
		/// </summary>
		public int particleCount { get { return isPlaying ? 1 : 0; } }
		internal float m_shapeRadius = 1f;

		public float time
		{
			get { return m_startTime < 0f ? 0f : Time.time - m_startTime; }
			set { m_startTime = Time.time - value; }
		}

		public bool isPlaying
		{
			get { return !m_paused && m_startTime >= 0f && (loop || Time.time - m_startTime < duration); }
		}

		public bool isStopped { get { return !isPlaying && !m_paused; } }
		public bool isPaused { get { return m_paused; } }
		public bool isEmitting { get { return isPlaying; } }

		public ShapeModule shape { get { return new ShapeModule(this); } }
		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			m_paused = false;
			m_startTime = Time.time;
			if (withChildren) foreach (ParticleSystem p in Children()) { p.m_paused = false; p.m_startTime = Time.time; }
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			// IsAlive turns false at once here, while Unity's default Stop only ends emission and
			// IsAlive stays true until live particles die.
			m_startTime = -1f;
			m_paused = false;
			if (withChildren) foreach (ParticleSystem p in Children()) { p.m_startTime = -1f; p.m_paused = false; }
		}

		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { m_paused = true; if (withChildren) foreach (ParticleSystem p in Children()) p.m_paused = true; }
		/// <summary>
		/// Clear and Simulate do nothing here, while Unity removes or advances particles.
		/// </summary>
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Simulate(float t) { }
		public void Simulate(float t, bool withChildren) { }
		public void Simulate(float t, bool withChildren, bool restart) { }
		public void Emit(int count) { if (m_startTime < 0f) m_startTime = Time.time; }
		public bool IsAlive() { return isPlaying; }
		public bool IsAlive(bool withChildren) { return isPlaying; }

		List<ParticleSystem> Children()
		{
			List<ParticleSystem> list = new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>(true));
			list.Remove(this);
			return list;
		}

		public struct ShapeModule
		{
			readonly ParticleSystem m_ps;
			internal ShapeModule(ParticleSystem ps) { m_ps = ps; }
			public float radius { get { return m_ps != null ? m_ps.m_shapeRadius : 0f; } set { if (m_ps != null) m_ps.m_shapeRadius = value; } }
			/// <summary>
			/// Always reports enabled and ignores the setter here, unlike Unity.
			/// </summary>
			public bool enabled { get { return true; } set { } }
		}

		public struct MainModule
		{
			readonly ParticleSystem m_ps;
			internal MainModule(ParticleSystem ps) { m_ps = ps; }
			public float duration { get { return m_ps.duration; } set { m_ps.duration = value; } }
			public bool loop { get { return m_ps.loop; } set { m_ps.loop = value; } }
			public float startSizeMultiplier { get { return m_ps.startSize; } set { m_ps.startSize = value; } }
			public float startSpeedMultiplier { get { return m_ps.startSpeed; } set { m_ps.startSpeed = value; } }
			public float startLifetimeMultiplier { get { return m_ps.startLifetime; } set { m_ps.startLifetime = value; } }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem m_ps;
			internal EmissionModule(ParticleSystem ps) { m_ps = ps; }
			public bool enabled { get { return m_ps.enableEmission; } set { m_ps.enableEmission = value; } }
		}
	}

	public sealed class ParticleSystemRenderer : Renderer { }
}
