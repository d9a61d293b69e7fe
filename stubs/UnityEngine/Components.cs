// Stand-in for Unity's engine (UnityEngine): rendering, animation, particle and audio components and assets.
// Nothing is drawn: they keep the values the game sets, and a played sound prints a line.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }

	public class Texture : Object { }

	public class TextAsset : Object
	{
		public TextAsset(string _Text) { text = _Text; }
		public string text { get; private set; }
	}

	public class Material : Object
	{
		private Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();

		public Color color = Color.white;
		public Texture mainTexture;

		public void SetTextureOffset(string _Name, Vector2 _vOffset) { m_Offsets[_Name] = _vOffset; }
		public Vector2 GetTextureOffset(string _Name) { Vector2 v; m_Offsets.TryGetValue(_Name, out v); return v; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		public Material sharedMaterial;
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer { }

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Color[] colors;
		public Vector2[] uv, uv2;

		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; colors = null; uv = uv2 = null; }
		/// <summary>
		/// These do nothing in this stub, unlike Unity, which computes bounds and normals from the
		/// vertices.
		/// </summary>
		public void RecalculateBounds() { }
		public void RecalculateNormals() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Collider : Component { }

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;

		/// <summary>
		/// Both are empty here, unlike Unity, which clears the live particles or advances them by
		/// the given time.
		/// </summary>
		public void ClearParticles() { }
		public void Simulate(float _fTime) { }
	}

	public class AnimationState
	{
		public string name;
		public float time;
		public bool enabled;
	}

	// Keeps a state per clip that was played; nothing is animated.
	public class Animation : Behaviour, IEnumerable
	{
		private List<AnimationState> m_States = new List<AnimationState>();

		public bool IsPlaying(string _Name) { return m_States.Exists(s => s.enabled && s.name == _Name); }

		public bool Play() { return m_States.Count > 0 && Play(m_States[0].name); }

		public bool Play(string _Name)
		{
			AnimationState pState = m_States.Find(s => s.name == _Name);
			// A clip name that is not known is added as a new state and the call returns true,
			// unlike Unity, which returns false when there is no clip to play.
			if (pState == null) m_States.Add(pState = new AnimationState { name = _Name });
			foreach (AnimationState s in m_States) s.enabled = s == pState;
			return true;
		}

		public void PlayQueued(string _Name)
		{
			if (m_States.Find(s => s.name == _Name) == null) m_States.Add(new AnimationState { name = _Name });
		}

		public void Stop() { foreach (AnimationState s in m_States) { s.enabled = false; s.time = 0; } }
		public void Rewind() { foreach (AnimationState s in m_States) s.time = 0; }
		/// <summary>
		/// Empty here, unlike Unity, which applies the current animation state to the object.
		/// </summary>
		public void Sample() { }
		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
	}

	public struct Keyframe
	{
		public float time, value;

		public Keyframe(float _fTime, float _fValue) { time = _fTime; value = _fValue; }
	}

	// Evaluates linearly between its keys, and holds the end values outside them.
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] _Keys) { keys = _Keys; }

		public float Evaluate(float _fTime)
		{
			if (keys.Length == 0) return 0;
			if (_fTime <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				if (_fTime <= keys[i].time)
				{
					float fRatio = (_fTime - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
					return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * fRatio;
				}
			}
			return keys[keys.Length - 1].value;
		}
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string _Name, int _iLengthSamples, int _iChannels, int _iFrequency, bool _b3D, bool _bStream)
		{
			return new AudioClip { name = _Name, length = (float)_iLengthSamples / _iFrequency };
		}
	}

	public class AudioSource : Behaviour
	{
		private float m_StartTime = float.MinValue;

		public float volume = 1;
		public float pitch = 1;
		public AudioClip clip;

		// Playing until the clip's length has gone by, in real time.
		public bool isPlaying { get { return clip != null && Time.realtimeSinceStartup < m_StartTime + clip.length; } }

		public void Play()
		{
			m_StartTime = Time.realtimeSinceStartup;
			if (clip != null) Console.WriteLine("[sound] " + name + " plays " + clip.name);
		}

		public void Stop() { m_StartTime = float.MinValue; }

		public void PlayOneShot(AudioClip _Clip) { Console.WriteLine("[sound] " + name + " plays " + _Clip.name); }
	}
}
