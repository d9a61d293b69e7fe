// Stand-in for Unity's engine (UnityEngine): time, input, screen, application, saved prefs, log and random.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum KeyCode { Return = 13, Escape = 27, Space = 32, LeftControl = 306 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum iPhoneGeneration { Unknown, iPhone3GS, iPhone4, iPodTouch4Gen, iPad1Gen }

	public static class iPhoneSettings
	{
		/// <summary>
		/// Always Unknown in this stub, unlike Unity, which reports the device model on iOS.
		/// </summary>
		public static iPhoneGeneration generation { get { return iPhoneGeneration.Unknown; } }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeScale = 1;
	}

	public static class Input
	{
		internal static List<KeyCode> s_KeysDown = new List<KeyCode>();
		internal static List<Touch> s_Touches = new List<Touch>();

		public static Touch[] touches { get { return s_Touches.ToArray(); } }
		public static bool GetKeyDown(KeyCode _Key) { return s_KeysDown.Contains(_Key); }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1024 by 768 in this stub, unlike Unity, which reports the real screen or window
		/// size.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	public static class Application
	{
		public static int targetFrameRate;
		public static bool isPlaying { get; set; }

		/// <summary>
		/// Only prints the URL, where Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string _Url) { Console.WriteLine("[url] " + _Url); }

		/// <summary>
		/// Prints and sets a flag for the host instead of ending the player as Unity does.
		/// </summary>
		public static void Quit()
		{
			Console.WriteLine("[quit]");
			Host.HasQuit = true;
		}

		public static void LoadLevelAdditive(string _Name) { Host.LevelLoader(_Name); }
	}

	public static class Debug
	{
		public static void Log(object _Message) { Console.WriteLine("[log] " + _Message); }
	}

	public static class Random
	{
		private static System.Random s_Random = new System.Random();

		public static int Range(int _iMin, int _iMax) { return s_Random.Next(_iMin, _iMax); }
	}

	// Kept in memory; Save writes them to Host.PrefsFile, which is read back at the next start.
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> s_Values = new Dictionary<string, object>();

		public static bool HasKey(string _Key) { return s_Values.ContainsKey(_Key); }
		public static void SetFloat(string _Key, float _fValue) { s_Values[_Key] = _fValue; }
		public static void SetInt(string _Key, int _iValue) { s_Values[_Key] = _iValue; }
		public static float GetFloat(string _Key) { object o; return s_Values.TryGetValue(_Key, out o) && o is float ? (float)o : 0; }
		public static int GetInt(string _Key) { object o; return s_Values.TryGetValue(_Key, out o) && o is int ? (int)o : 0; }

		public static void Save()
		{
			List<string> aLines = new List<string>();
			foreach (KeyValuePair<string, object> p in s_Values)
				aLines.Add((p.Value is int ? "i\t" : "f\t") + ((IFormattable)p.Value).ToString(null, CultureInfo.InvariantCulture) + "\t" + p.Key);
			File.WriteAllLines(Host.PrefsFile, aLines);
		}

		internal static void Load()
		{
			s_Values.Clear();
			if (!File.Exists(Host.PrefsFile)) return;
			foreach (string sLine in File.ReadAllLines(Host.PrefsFile))
			{
				string[] aParts = sLine.Split('\t');
				if (aParts[0] == "i") s_Values[aParts[2]] = int.Parse(aParts[1], CultureInfo.InvariantCulture);
				else s_Values[aParts[2]] = float.Parse(aParts[1], CultureInfo.InvariantCulture);
			}
		}
	}
}
