// Stand-in for Unity's Time (UnityEngine): frame times of the player loop, in real time.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public sealed class Time
	{
		static readonly Stopwatch s_clock = Stopwatch.StartNew();
		static double s_lastFrame = -1;
		static float s_deltaTime;
		static float s_unscaledDeltaTime;
		static float s_time;
		static float s_unscaledTime;
		static float s_timeScale = 1f;
		static int s_frameCount;
		static float s_levelLoadTime;

		public static float deltaTime { get { return s_deltaTime; } }
		public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
		/// <summary>
		/// Returns the raw deltaTime with no smoothing, unlike Unity, which smooths it over recent
		/// frames.
		/// </summary>
		public static float smoothDeltaTime { get { return s_deltaTime; } }
		public static float time { get { return s_time; } }
		public static float unscaledTime { get { return s_unscaledTime; } }
		/// <summary>
		/// Same as time here, while in Unity fixedTime moves forward in fixedDeltaTime steps of the
		/// physics loop.
		/// </summary>
		public static float fixedTime { get { return s_time; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }
		public static float timeSinceLevelLoad { get { return s_time - s_levelLoadTime; } }
		public static int frameCount { get { return s_frameCount; } }
		public static int renderedFrameCount { get { return s_frameCount; } }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = Math.Max(0f, value); }
		}

		internal static void BeginFrame()
		{
			double now = s_clock.Elapsed.TotalSeconds;
			double dt = s_lastFrame < 0 ? 1.0 / 60.0 : now - s_lastFrame;
			s_lastFrame = now;
			if (dt > maximumDeltaTime) dt = maximumDeltaTime;
			if (dt < 0) dt = 0;
			s_unscaledDeltaTime = (float)dt;
			s_deltaTime = (float)dt * s_timeScale;
			s_unscaledTime += s_unscaledDeltaTime;
			s_time += s_deltaTime;
			s_frameCount++;
		}

		internal static void LevelLoaded()
		{
			s_levelLoadTime = s_time;
		}

		internal static void Reset()
		{
			s_lastFrame = -1;
			s_deltaTime = 0f;
			s_unscaledDeltaTime = 0f;
			s_time = 0f;
			s_unscaledTime = 0f;
			s_timeScale = 1f;
			s_levelLoadTime = 0f;
		}
	}
}
