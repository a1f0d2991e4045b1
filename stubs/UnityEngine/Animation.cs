// Stand-in for Unity's Animation, AnimationClip and Animator with its state infos: keep the clips and parameters they are given and play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public class Animation : Behaviour
	{
		// Replaced, never changed in place, so that a copy made by Instantiate keeps its own clips.
		Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();

		/// <summary>Nothing plays, so this is always false.</summary>
		public bool isPlaying { get { return false; } }

		public void AddClip(AnimationClip clip, string newName)
		{
			Dictionary<string, AnimationClip> copy = new Dictionary<string, AnimationClip>(clips);
			copy[newName] = clip;
			clips = copy;
		}

		public void RemoveClip(string clipName)
		{
			Dictionary<string, AnimationClip> copy = new Dictionary<string, AnimationClip>(clips);
			copy.Remove(clipName);
			clips = copy;
		}

		public bool Play() { return true; }

		public bool Play(string animation) { return clips.ContainsKey(animation); }

		public void Stop() { }
	}

	public class RuntimeAnimatorController : Object
	{
	}

	public struct AnimatorStateInfo
	{
		public int nameHash { get; }
		public int tagHash { get; }
		public float normalizedTime { get; }
		public float length { get; }
		public bool loop { get; }
	}

	public struct AnimatorTransitionInfo
	{
		public int nameHash { get; }
		public int userNameHash { get; }
	}

	public class Animator : Behaviour
	{
		// Replaced, never changed in place, so that a copy made by Instantiate keeps its own values.
		Dictionary<int, object> parameters = new Dictionary<int, object>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public int layerCount { get { return 1; } }

		/// <summary>A stable hash of a state or parameter name.</summary>
		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return h;
			}
		}

		void Set(int id, object value)
		{
			Dictionary<int, object> copy = new Dictionary<int, object>(parameters);
			copy[id] = value;
			parameters = copy;
		}

		public void SetInteger(string name, int value) { Set(StringToHash(name), value); }
		public void SetInteger(int id, int value) { Set(id, value); }
		public int GetInteger(int id) { return parameters.TryGetValue(id, out object v) && v is int i ? i : 0; }
		public void SetFloat(string name, float value) { Set(StringToHash(name), value); }
		public void SetFloat(int id, float value) { Set(id, value); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(); }
		public bool IsInTransition(int layerIndex) { return false; }
	}
}
