// Stand-in for Unity's Animator, Animation and AnimationCurve: parameters, triggers and the played state are kept; no events fire.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length = 1f;
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		public float normalizedTime;
	}

	/// <summary>A played state's normalizedTime runs with time over its clip's length (1 s without a clip).</summary>
	public class Animator : Behaviour
	{
		private static readonly Dictionary<int, string> hashed = new Dictionary<int, string>();
		public RuntimeAnimatorController runtimeAnimatorController = new RuntimeAnimatorController();
		public float speed = 1f;
		/// <summary>Parameter values by name; a set trigger stays true until ResetTrigger.</summary>
		public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public string state { get; private set; }
		private float _stateTime;

		public static int StringToHash(string name)
		{
			int h = name.Aggregate(17, (a, ch) => unchecked(a * 31 + ch));
			hashed[h] = name;
			return h;
		}

		public void SetTrigger(string name) { parameters[name] = true; }
		public void SetTrigger(int id) { SetTrigger(hashed[id]); }
		public void ResetTrigger(string name) { parameters.Remove(name); }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }

		/// <summary>As in Unity, playing the state that is still playing does not restart it; a finished one starts again.</summary>
		public void Play(string stateName)
		{
			if (state == stateName && GetCurrentAnimatorStateInfo(0).normalizedTime < 1f) return;
			state = stateName;
			_stateTime = Time.time;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			var clip = runtimeAnimatorController == null ? null : runtimeAnimatorController.animationClips.FirstOrDefault(c => c != null && c.name == state);
			float length = clip != null && clip.length > 0f ? clip.length : 1f;
			return new AnimatorStateInfo { normalizedTime = (Time.time - _stateTime) * speed / length };
		}
	}

	public class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
	}

	/// <summary>Hermite curve through its keys, clamped outside them (Unity's default wrap).</summary>
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];

		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (time > b.time) continue;
				float d = b.time - a.time, s = (time - a.time) / d, s2 = s * s, s3 = s2 * s;
				return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * d * a.outTangent + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * d * b.inTangent;
			}
			return keys[keys.Length - 1].value;
		}
	}
}
