// Stand-in for Unity's Post Processing Stack v2 (with TND's FSR3 option): layers, volumes and profiles hold their settings and process nothing.
using System;
using System.Collections.Generic;
using TND.FSR;

namespace UnityEngine.Rendering.PostProcessing
{
	[Serializable]
	public abstract class ParameterOverride
	{
		public bool overrideState;
	}

	[Serializable]
	public class ParameterOverride<T> : ParameterOverride
	{
		public T value;

		public void Override(T x)
		{
			overrideState = true;
			value = x;
		}
	}

	[Serializable]
	public sealed class FloatParameter : ParameterOverride<float> { }

	[Serializable]
	public sealed class BoolParameter : ParameterOverride<bool> { }

	public class PostProcessEffectSettings : ScriptableObject
	{
		public BoolParameter enabled = new BoolParameter { overrideState = true, value = true };
	}

	public sealed class ColorGrading : PostProcessEffectSettings
	{
		public FloatParameter postExposure = new FloatParameter();
		public FloatParameter contrast = new FloatParameter();
	}

	public sealed class Vignette : PostProcessEffectSettings { }

	public sealed class Grain : PostProcessEffectSettings { }

	public sealed class ChromaticAberration : PostProcessEffectSettings { }

	public sealed class PostProcessProfile : ScriptableObject
	{
		public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

		public bool TryGetSettings<T>(out T outSetting) where T : class
		{
			foreach (PostProcessEffectSettings s in settings)
			{
				if (s is T t)
				{
					outSetting = t;
					return true;
				}
			}
			outSetting = null;
			return false;
		}

		public PostProcessEffectSettings AddSettings(PostProcessEffectSettings effect)
		{
			settings.Add(effect);
			return effect;
		}
	}

	/// <summary>A volume's profile is its shared profile, made (empty) on first use when it has none.</summary>
	public class PostProcessVolume : MonoBehaviour
	{
		public PostProcessProfile sharedProfile;
		public float weight = 1f;

		public PostProcessProfile profile
		{
			get
			{
				if (sharedProfile == null) sharedProfile = ScriptableObject.CreateInstance<PostProcessProfile>();
				// Gives the shared profile itself, so edits reach every volume sharing it, whereas
				// Unity's profile getter returns a copy made for this volume.
				return sharedProfile;
			}
			set { sharedProfile = value; }
		}
	}

	[Serializable]
	public sealed class FSR3
	{
		public FSR3_Quality qualityMode = FSR3_Quality.Quality;
		public float sharpness = 0.5f;
	}

	public class PostProcessLayer : MonoBehaviour
	{
		public enum Antialiasing { None, FastApproximateAntialiasing, SubpixelMorphologicalAntialiasing, TemporalAntialiasing, FSR3 }

		public Antialiasing antialiasingMode;
		public FSR3 fsr3 = new FSR3();
	}
}
