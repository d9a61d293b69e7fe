// Stand-in for Unity's engine (UnityEngine): the host's part of the engine, which the example and the tests drive.
// Step runs one frame of Unity's loop for the active MonoBehaviours: Awake and OnEnable once, Start before the
// first Update, then FixedUpdate (while time runs), Update and LateUpdate. The frame's input is cleared after it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		private static readonly string[] s_MethodNames = { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate" };
		private static Dictionary<Type, MethodInfo[]> s_Methods = new Dictionary<Type, MethodInfo[]>();
		private static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();

		// What Application.LoadLevelAdditive calls with the level's name.
		public static Action<string> LevelLoader;
		public static string PrefsFile;
		public static bool HasQuit;

		// Empties the scene, the input and the clocks, and reads the prefs saved in _PrefsFile.
		public static void Reset(string _PrefsFile)
		{
			GameObject.s_All.Clear();
			s_Behaviours.Clear();
			Input.s_KeysDown.Clear();
			Input.s_Touches.Clear();
			Time.time = Time.realtimeSinceStartup = Time.deltaTime = 0;
			Time.timeScale = 1;
			Application.isPlaying = true;
			HasQuit = false;
			PrefsFile = _PrefsFile;
			PlayerPrefs.Load();
		}

		public static void PressKey(KeyCode _Key) { Input.s_KeysDown.Add(_Key); }

		public static void Touch(float _fX, float _fY)
		{
			Input.s_Touches.Add(new Touch { position = new Vector2(_fX, _fY), phase = TouchPhase.Began });
		}

		internal static void Register(MonoBehaviour _Behaviour)
		{
			if (Array.Exists(MethodsOf(_Behaviour.GetType()), m => m != null)) s_Behaviours.Add(_Behaviour);
		}

		static MethodInfo[] MethodsOf(Type _Type)
		{
			MethodInfo[] aMethods;
			if (s_Methods.TryGetValue(_Type, out aMethods)) return aMethods;
			aMethods = new MethodInfo[s_MethodNames.Length];
			for (int i = 0; i < aMethods.Length; i++)
				for (Type t = _Type; t != typeof(MonoBehaviour) && aMethods[i] == null; t = t.BaseType)
					aMethods[i] = t.GetMethod(s_MethodNames[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			return s_Methods[_Type] = aMethods;
		}

		public static void Step(float _fDeltaTime)
		{
			Time.deltaTime = _fDeltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += _fDeltaTime;
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			MonoBehaviour[] aBehaviours = s_Behaviours.ToArray();
			foreach (MonoBehaviour b in aBehaviours)
			{
				if (b.m_Awoken || !IsRunning(b)) continue;
				b.m_Awoken = true;
				Call(b, 0);
				Call(b, 1);
			}
			foreach (MonoBehaviour b in aBehaviours)
			{
				if (b.m_Started || !b.m_Awoken || !IsRunning(b)) continue;
				b.m_Started = true;
				Call(b, 2);
			}
			for (int i = Time.timeScale > 0 ? 3 : 4; i < s_MethodNames.Length; i++)
				foreach (MonoBehaviour b in aBehaviours)
					if (b.m_Started && IsRunning(b)) Call(b, i);
			Input.s_KeysDown.Clear();
			Input.s_Touches.Clear();
		}

		static bool IsRunning(MonoBehaviour _Behaviour)
		{
			return !_Behaviour.m_Destroyed && _Behaviour.enabled && _Behaviour.gameObject.active;
		}

		static void Call(MonoBehaviour _Behaviour, int _iMethod)
		{
			MethodInfo pMethod = MethodsOf(_Behaviour.GetType())[_iMethod];
			if (pMethod != null) pMethod.Invoke(_Behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}
}
