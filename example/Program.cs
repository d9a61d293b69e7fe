// Plays the game from typed commands, one a line: the engine's loop, run a frame of 1/60 s at a time.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// One Host.Step per frame advances game time by about 0.0167 s at a time scale of 1, so
	/// "frames 60" runs one second.
	/// </summary>
	public const float FrameTime = 1.0f / 60.0f;

	public static TextAsset LevelFile(string _Name)
	{
		// Level files are read from a Levels folder next to the executable, named after the level
		// plus ".txt"; ReadAllText throws if the file is missing.
		return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Levels", _Name + ".txt")));
	}

	public static Scene LoadGame(string _PrefsFile)
	{
		// Reset must come first: it empties the object and behaviour lists, so only what
		// Scene.Load builds next takes part in the frames.
		Host.Reset(_PrefsFile);
		// Array order matters: Scene.LoadLevel turns "LevelN" into index N-1, so "Level1" has to
		// sit at index 0.
		return Scene.Load(LevelFile("LevelMenu"), new[] { LevelFile("Level1"), LevelFile("Level2"), LevelFile("Level3") });
	}

	public static void Frames(int _iCount)
	{
		// Stops early once the game quits, leaving the remaining frames unrun.
		for (int i = 0; i < _iCount && !Host.HasQuit; i++) Host.Step(FrameTime);
	}

	public static void Main()
	{
		Scene s = LoadGame(Path.Combine(AppContext.BaseDirectory, "prefs.txt"));
		Console.WriteLine("Commands: frames N | key NAME | touch X Y | click PATH | slide PATH VALUE | print");
		string sLine;
		while (!Host.HasQuit && (sLine = Console.ReadLine()) != null)
		{
			// Splitting at the first space only keeps the rest as one argument, e.g. "click A/B C"
			// gives ["click", "A/B C"]; a blank line gives [""], which case "" skips.
			string[] aParts = sLine.Trim().Split(' ', 2);
			// A missing argument, a bad number or a path that Find does not resolve throws here,
			// and the error is printed instead of ending the loop.
			try
			{
				switch (aParts[0])
				{
				case "frames": Frames(int.Parse(aParts[1])); break;
				// Step clears input after each frame, so the key counts as pressed for exactly
				// this one frame.
				case "key": Host.PressKey(Enum.Parse<KeyCode>(aParts[1])); Frames(1); break;
				case "touch":
					string[] aXY = aParts[1].Split(' ');
					Host.Touch(float.Parse(aXY[0], CultureInfo.InvariantCulture), float.Parse(aXY[1], CultureInfo.InvariantCulture));
					Frames(1);
					break;
				// Find returns only active objects, so clicking a hidden button throws and is
				// reported as an error; no frame is run.
				case "click": GameObject.Find(aParts[1]).GetComponent<UIButton>().Click(); break;
				case "slide":
					// The value is the last word, so the path may itself contain spaces, e.g.
					// "A/Btn Bar 0.5" gives path "A/Btn Bar" and value 0.5.
					int iSpace = aParts[1].LastIndexOf(' ');
					GameObject.Find(aParts[1].Substring(0, iSpace)).GetComponent<UISlider>().Slide(float.Parse(aParts[1].Substring(iSpace + 1), CultureInfo.InvariantCulture));
					break;
				case "print": Print(s); break;
				case "": break;
				default: Console.WriteLine("unknown command: " + aParts[0]); break;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
		}
	}

	public static string StateName(State _State)
	{
		if (_State == null) return "none";
		// Names the state by its Update method, or by its Enter method when it has no Update.
		return (_State.Update != null ? _State.Update : (Delegate)_State.Enter).Method.Name;
	}

	public static string PathOf(GameObject _Obj)
	{
		// Builds a path by recursion up to the root, e.g. "HUDCamera/InGame/Score/ScoreText".
		return _Obj.transform.parent == null ? _Obj.name : PathOf(_Obj.transform.parent.gameObject) + "/" + _Obj.name;
	}

	// Shown: active, and not on a page that the menu has moved away (z = -100).
	public static bool OnScreen(GameObject _Obj)
	{
		for (Transform t = _Obj.transform; t != null; t = t.parent)
			if (!t.gameObject.active || t.localPosition.z == -100) return false;
		return true;
	}

	// A menu page on screen: where the menu puts the page it shows (z = 10).
	public static bool PageShown(GameObject _Page)
	{
		return _Page.transform.localPosition.z == 10 && OnScreen(_Page);
	}

	public static void Print(Scene s)
	{
		LevelManager l = s.LevelManager;
		Console.WriteLine("game: " + StateName(s.Game.GetCurrentState()) + "  player: " + StateName(s.Player.GetCurrentState()));
		// Only a page that is both on screen and placed at z = 10 is listed; the pause menu below
		// is judged by its own active flag alone.
		foreach (GameObject pPage in new[] { s.Game.m_MainMenu, s.Game.m_OptionMenu, s.Game.m_PanelChapter1, s.Game.m_PanelChapter2, s.Game.m_EndScreenMenu })
			if (PageShown(pPage)) Console.WriteLine("page: " + pPage.name);
		if (s.Game.m_PauseMenu.active) Console.WriteLine("page: " + s.Game.m_PauseMenu.name);
		// The level is shown counting from 1, so a CurrentLevel of 0 prints "1".
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "level: {0}  position: {1:F1}  player: {2:F2} from the centre, {3}",
			l.InStartMenu ? "menu" : (l.CurrentLevel + 1).ToString(), l.Position, s.Player.transform.position.magnitude, s.Player.m_IsRed ? "red" : "blue"));
		// FindObjectsOfType already skips inactive objects; OnScreen also checks their ancestors
		// and the z = -100 position.
		foreach (SpriteText pText in GameObject.FindObjectsOfType(typeof(SpriteText)))
			if (OnScreen(pText.gameObject)) Console.WriteLine("text " + PathOf(pText.gameObject) + " = \"" + pText.Text + "\"");
		foreach (UIProgressBar pBar in GameObject.FindObjectsOfType(typeof(UIProgressBar)))
			if (OnScreen(pBar.gameObject)) Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "progress {0} = {1:F2}", PathOf(pBar.gameObject), pBar.Value));
		// A line is printed for each active object of a tutorial, so a tutorial with two shown
		// objects prints twice.
		foreach (TutorialInfo pTutorial in l.m_Tutorials)
			foreach (PlayAnimOnObj pObj in pTutorial.m_Objects)
				if (pObj.Obj.active) Console.WriteLine("tutorial: " + pTutorial.m_Name);
		// The music's AudioSource sits on the same object as the MusicManager; the sound volume
		// comes from the player's SFX source.
		AudioSource pMusic = s.Music.GetComponent<AudioSource>(), pSFX = s.Player.SFXSource;
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "music: {0}  volume {1:F2}  sound volume {2:F2}",
			pMusic.isPlaying ? pMusic.clip.name : "none", pMusic.volume, pSFX.volume));
	}
}
