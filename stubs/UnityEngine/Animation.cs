// Stand-in for Unity's animation (Animation, Animator, AnimationCurve): they keep what is played and the parameters set, and move nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		/// <summary>Seconds; 0 for a blank clip. Settable in the stand-in only.</summary>
		public float length { get; set; }
	}

	[Serializable]
	public sealed class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1f;
	}

	/// <summary>The legacy Animation: a state plays from Play until Stop or until its clip's length (at its speed) has passed.</summary>
	public class Animation : Behaviour
	{
		public AnimationClip clip;
		[SerializeField] List<AnimationState> m_States = new List<AnimationState>();
		[NonSerialized] AnimationState m_Current;
		[NonSerialized] float m_Start;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state = m_States.Find(s => s.name == name);
				if (state == null && clip != null && clip.name == name) m_States.Add(state = new AnimationState { name = name, clip = clip });
				return state;
			}
		}

		public bool isPlaying => m_Current != null && isActiveAndEnabled && (Time.time - m_Start) * Mathf.Abs(m_Current.speed) < (m_Current.clip != null ? m_Current.clip.length : 0f);

		public bool Play() => clip != null && Play(clip.name);

		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null) return false;
			m_Current = state;
			m_Start = Time.time;
			return true;
		}

		public void Stop() => m_Current = null;
	}

	public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

	public struct AnimatorStateInfo
	{
		readonly string m_Name;

		public AnimatorStateInfo(string name, float normalizedTime)
		{
			m_Name = name;
			this.normalizedTime = normalizedTime;
		}

		public float normalizedTime { get; }

		public bool IsName(string name) => m_Name == name;
	}

	/// <summary>Keeps its parameters and, per layer, a weight and the state played. There is no controller: a state played lasts
	/// StateLength seconds, then the layer goes back to its entry state (named ""); no transition is ever under way.</summary>
	public class Animator : Behaviour
	{
		public const float StateLength = 1f;

		sealed class Layer
		{
			public float weight;
			public string state = "";
			public float start = Time.time;
		}

		public AnimatorCullingMode cullingMode;
		[NonSerialized] readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		[NonSerialized] readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		[NonSerialized] readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
		[NonSerialized] readonly List<Layer> m_Layers = new List<Layer> { new Layer { weight = 1f } };

		public void SetBool(string name, bool value) => m_Bools[name] = value;

		public bool GetBool(string name) => m_Bools.TryGetValue(name, out bool v) && v;

		public void SetTrigger(string name) => m_Bools[name] = true;

		public void ResetTrigger(string name) => m_Bools[name] = false;

		public void SetFloat(string name, float value) => m_Floats[name] = value;

		public void SetInteger(string name, int value) => m_Ints[name] = value;


		public int layerCount => m_Layers.Count;

		Layer LayerAt(int index)
		{
			while (m_Layers.Count <= index) m_Layers.Add(new Layer());
			return m_Layers[index];
		}

		public void SetLayerWeight(int layerIndex, float weight) => LayerAt(layerIndex).weight = weight;

		public float GetLayerWeight(int layerIndex) => layerIndex < m_Layers.Count ? m_Layers[layerIndex].weight : 0f;

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Layer l = LayerAt(Math.Max(layer, 0));
			if (l.state == stateName && float.IsNegativeInfinity(normalizedTime)) return;
			l.state = stateName;
			l.start = Time.time - Math.Max(normalizedTime, 0f) * StateLength;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Layer l = LayerAt(layerIndex);
			if (l.state != "" && Time.time - l.start >= StateLength)
			{
				l.state = "";
				l.start += StateLength;
			}
			return new AnimatorStateInfo(l.state, (Time.time - l.start) / StateLength);
		}

		public bool IsInTransition(int layerIndex) => false;
	}

	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	/// <summary>Evaluates linearly between its keys (sorted by time), clamped to the first and last key.</summary>
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];

		public AnimationCurve() { }

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = (Keyframe[])keys.Clone();
			Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time));
		}

		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (time <= b.time) return b.time > a.time ? Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time)) : b.value;
			}
			return keys[keys.Length - 1].value;
		}
	}
}
