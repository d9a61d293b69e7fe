using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on an empty engine with a prefs file of its own, and loads the scene as the example does.
public class GameTest : IDisposable
{
	protected string m_PrefsFile = Path.GetTempFileName();
	protected Scene m_Scene;

	/// <summary>
	/// Host is reset here and shared by every test, so parallel runs are turned off for the
	/// assembly.
	/// </summary>
	public GameTest() { Host.Reset(m_PrefsFile); }

	public void Dispose() { File.Delete(m_PrefsFile); }

	/// <summary>
	/// InvariantCulture writes a dot before decimals whatever the current culture is, and the
	/// Turkish test relies on that.
	/// </summary>
	static string Rad(float _fDegrees) { return (_fDegrees * Mathf.Deg2Rad).ToString(CultureInfo.InvariantCulture); }

	// An ENVCOL line, with x in degrees.
	protected static string Env(float _fX1, int _iY1, float _fX2, int _iY2, string _Type, string _Extra = "")
	{
		return "ENVCOL " + Rad(_fX1) + " " + _iY1 + " " + Rad(_fX2) + " " + _iY2 + " " + _Type + (_Extra == "" ? "" : " " + _Extra);
	}

	protected static string Col(float _fX, int _iY) { return "COLLECTABLE " + Rad(_fX) + " " + _iY; }

	// A level with an outer floor and the start at 10 degrees, 20 from the centre, with the lines given.
	protected static TextAsset MakeLevel(float _fSize, params string[] _Lines)
	{
		string[] aLines = new[] { Env(0, 30, _fSize, 32, "Normal"), Env(0, 47, 5, 48, "TeleportOut", "start " + Rad(7.5f) + " -27.5") }.Concat(_Lines).ToArray();
		// The COUNT lines are counted from the actual lines, so they stay in step with the extra
		// lines passed in.
		return new TextAsset("LEVELSIZE " + Rad(_fSize) + "\nCOUNT ENVCOL " + aLines.Count(l => l.StartsWith("ENVCOL"))
			+ "\nCOUNT COLLECTABLE " + aLines.Count(l => l.StartsWith("COLLECTABLE")) + "\n" + string.Join("\n", aLines));
	}

	protected void Load(params TextAsset[] _Levels)
	{
		// With no levels given, the whole game loads from the prefs file instead.
		m_Scene = _Levels.Length == 0 ? Program.LoadGame(m_PrefsFile) : Scene.Load(Program.LevelFile("LevelMenu"), _Levels);
	}

	protected static void Frames(int _iCount) { Program.Frames(_iCount); }

	// Runs frames until _Done, at most _iMax of them, and says how many it ran.
	protected static int FramesUntil(Func<bool> _Done, int _iMax)
	{
		int i = 0;
		for (; i < _iMax && !_Done(); i++) Frames(1);
		// Fails the test if _Done is still false after _iMax frames.
		Assert.True(_Done());
		return i;
	}

	protected static void Key(KeyCode _Key) { Host.PressKey(_Key); Frames(1); }

	protected static void Click(string _Path) { GameObject.Find(_Path).GetComponent<UIButton>().Click(); }

	// From the splash: Return opens the level selector, Return again plays the first level not passed.
	protected void StartLevel()
	{
		Frames(120);
		Key(KeyCode.Return);
		Frames(40);
		Key(KeyCode.Return);
		Frames(10);
		Assert.Equal("UpdateRun", PlayerState());
	}

	protected string GameState() { return Program.StateName(m_Scene.Game.GetCurrentState()); }

	protected string PlayerState() { return Program.StateName(m_Scene.Player.GetCurrentState()); }

	// Where the player is along the ring, in the degrees of the level file.
	protected float PlayerX()
	{
		Vector3 p = m_Scene.Player.transform.position;
		// Atan2(-x, y) measures counterclockwise from +y. Adding 720 keeps the left operand
		// positive, since C# % keeps its sign, so -30 past the start angle reads as 330.
		return (float)((Math.Atan2(-p.x, p.y) * 180 / Math.PI - m_Scene.LevelManager.StartAngle + 720) % 360);
	}

	protected static void Near(Vector3 _vExpected, Vector3 _vActual)
	{
		Assert.True((_vExpected - _vActual).magnitude < 0.01f, "expected " + _vExpected + ", got " + _vActual);
	}

	protected float PlayerRadius() { return m_Scene.Player.transform.position.magnitude; }
}
