// Stand-in for Unity's audio (UnityEngine): no sound; a source plays for its clip's length (1 s unless told).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; } = 1f;
		public int samples { get { return (int)(length * frequency); } }
		public int frequency { get; set; } = 44100;
		public int channels { get; set; } = 2;
	}

	public sealed class AudioSource : Behaviour
	{
		float m_startTime = -1f;
		bool m_paused;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public int priority { get; set; } = 128;
		public float spatialBlend { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public bool ignoreListenerPause { get; set; }

		public float time
		{
			get { return m_startTime < 0f ? 0f : Time.time - m_startTime; }
			set { m_startTime = Time.time - value; }
		}

		public bool isPlaying
		{
			get
			{
				if (m_paused || m_startTime < 0f || clip == null) return false;
				// Pitch is ignored when timing the clip here, while Unity plays faster at a higher
				// pitch.
				return loop || Time.time - m_startTime < clip.length;
			}
		}

		public void Play() { m_paused = false; m_startTime = Time.time; }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { m_paused = false; m_startTime = Time.time + delay; }
		public void Stop() { m_paused = false; m_startTime = -1f; }
		public void Pause() { m_paused = true; }
		public void UnPause() { m_paused = false; }
		/// <summary>
		/// One-shots do nothing here, unlike Unity, which plays the clip on this source.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
