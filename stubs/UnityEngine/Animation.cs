// Stand-in for Unity's Animation, AnimationClip and Animator with its state infos: keep the clips and parameters they are given and play nothing.
// The one thing the Animator plays: a controller asset may list states ("states": name, tag, length, and the int parameter
// and value whose setting enters the state, as an any-state transition would); the Animator enters such a state when the
// parameter is set to that value, and the state's normalizedTime advances with time at the Animator's speed.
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
		internal List<AnimatorControllerState> states = new List<AnimatorControllerState>();
	}

	/// <summary>A state of a controller asset, entered when the int parameter is set to the value.</summary>
	internal class AnimatorControllerState
	{
		public string name;
		public string tag;
		public float length = 1f;
		public string parameter;
		public int value;
	}

	public struct AnimatorStateInfo
	{
		internal AnimatorStateInfo(int nameHash, int tagHash, float normalizedTime, float length)
		{
			this.nameHash = nameHash;
			this.tagHash = tagHash;
			this.normalizedTime = normalizedTime;
			this.length = length;
			loop = false;
		}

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
		// The controller's state entered last, its normalized time when the speed last changed, and that time.
		AnimatorControllerState state;
		float stateTime;
		float stateTimeAt;
		float speedValue = 1f;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed
		{
			get { return speedValue; }
			set { stateTime = StateTime(); stateTimeAt = Time.time; speedValue = value; }
		}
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
			if (runtimeAnimatorController == null || !(value is int)) return;
			AnimatorControllerState entered = runtimeAnimatorController.states.Find(s => StringToHash(s.parameter) == id && s.value == (int)value);
			if (entered != null && entered != state)
			{
				state = entered;
				stateTime = 0f;
				stateTimeAt = Time.time;
			}
		}

		float StateTime()
		{
			return state == null ? 0f : stateTime + (Time.time - stateTimeAt) * speedValue / state.length;
		}

		public void SetInteger(string name, int value) { Set(StringToHash(name), value); }
		public void SetInteger(int id, int value) { Set(id, value); }
		public int GetInteger(int id) { return parameters.TryGetValue(id, out object v) && v is int i ? i : 0; }
		public void SetFloat(string name, float value) { Set(StringToHash(name), value); }
		public void SetFloat(int id, float value) { Set(id, value); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return state == null ? new AnimatorStateInfo() : new AnimatorStateInfo(StringToHash(state.name), StringToHash(state.tag), StateTime(), state.length);
		}
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(); }
		public bool IsInTransition(int layerIndex) { return false; }
	}
}
