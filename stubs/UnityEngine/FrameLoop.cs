// The host's frame loop, which Unity runs and this stand-in exposes: RunFrame advances Time by a fixed step
// and calls, in Unity's order, Start (once), FixedUpdate, Update, the coroutines and Invokes, LateUpdate,
// then the destructions that Destroy scheduled. Application.LoadLevel destroys what is not kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class FrameLoop
	{
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();

		internal static void Add(MonoBehaviour b) { if (!behaviours.Contains(b)) behaviours.Add(b); }
		internal static void Remove(MonoBehaviour b) { behaviours.Remove(b); }

		internal static void ScheduleDestroy(Object obj, float at) { toDestroy.Add(new KeyValuePair<Object, float>(obj, at)); }

		static bool Runs(MonoBehaviour b) { return !b.destroyed && b.gameObject != null && b.isActiveAndEnabled; }

		/// <summary>Runs one frame.</summary>
		public static void RunFrame()
		{
			Time.Advance();
			MonoBehaviour[] current = behaviours.ToArray();
			foreach (MonoBehaviour b in current) if (Runs(b) && !b.started) b.RunStart();
			foreach (MonoBehaviour b in current) if (Runs(b)) b.CallByName("FixedUpdate");
			foreach (MonoBehaviour b in current) if (Runs(b)) b.CallByName("Update");
			foreach (MonoBehaviour b in current) if (Runs(b)) { b.RunInvocations(); b.RunCoroutines(); }
			foreach (MonoBehaviour b in current) if (Runs(b)) b.CallByName("LateUpdate");
			foreach (KeyValuePair<Object, float> d in toDestroy.ToArray())
			{
				if (d.Value > Time.time) continue;
				toDestroy.Remove(d);
				d.Key.DestroyNow();
			}
		}

		/// <summary>Runs frames until the condition holds or the limit passes; true when it held.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				RunFrame();
			}
			return condition();
		}

		public static void Run(int frames) { for (int i = 0; i < frames; i++) RunFrame(); }

		/// <summary>Tells every running script that the application was paused or resumed.</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in behaviours.ToArray()) if (Runs(b)) b.CallByName("OnApplicationPause", paused);
		}

		/// <summary>Destroys every object, kept or not, and sets Time back to zero: a new run of the host.</summary>
		public static void Reset()
		{
			foreach (GameObject go in GameObject.All.ToArray()) if (go.transform.parent == null) go.DestroyNow();
			GameObject.All.Clear();
			behaviours.Clear();
			toDestroy.Clear();
			Time.Reset();
		}

		internal static void UnloadScene()
		{
			foreach (GameObject go in GameObject.All.ToArray())
			{
				if (go.transform.parent == null && !go.keptOnLoad) go.DestroyNow();
			}
		}
	}

	public static class Time
	{
		public const float Step = 1f / 30f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get { return time; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float maximumDeltaTime { get; set; } = 0.3333f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = Step;
			unscaledTime += Step;
			realtimeSinceStartup += Step;
			deltaTime = Step * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
