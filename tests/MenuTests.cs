/*
 * Drives the shipped game from its splash through the menus as a player would, by running frames,
 * pressing keys and clicking buttons, then checks which page is shown, the game and player states
 * and the prefs. Clicks and slides act at once, while page changes are checked after 40 frames and
 * a level start after 10. Save writes best scores into the test's prefs file before Load, so the
 * selector's locks, progress and total score come from them.
 */
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>
	/// Path of the option panel's background, under which the music, sound and swap-control widgets
	/// sit.
	/// </summary>
	const string Option = Scene.Panels + "UI_PanelOption/Background/";

	// A part of a level's button on the level selector's page on screen.
	GameObject LevelButton(int _iButton, string _Part)
	{
		// The selector shows one chapter page at a time; this takes chapter 1 when it is shown and
		// chapter 2 otherwise.
		GameObject pPage = Program.PageShown(m_Scene.Game.m_PanelChapter1) ? m_Scene.Game.m_PanelChapter1 : m_Scene.Game.m_PanelChapter2;
		return pPage.transform.FindChild("Background/Btn_Levels/Btn_Level_" + _iButton + "/" + _Part).gameObject;
	}

	// Best scores as saved by an earlier run, for the shipped levels (3, 4 and 4 collectables).
	void Save(params float[] _aBestScores)
	{
		// Collectable counts of the three shipped levels; Current is saved as 0 for each.
		int[] aMax = { 3, 4, 4 };
		for (int i = 0; i < _aBestScores.Length; i++)
		{
			PlayerPrefs.SetFloat("Level " + i + " BestScore", _aBestScores[i]);
			PlayerPrefs.SetInt("Level " + i + " Current", 0);
			PlayerPrefs.SetInt("Level " + i + " Max", aMax[i]);
		}
		// Written before Load, so the game starts with these scores.
		PlayerPrefs.Save();
	}

	[Fact]
	public void SplashFadesToTheMainMenu()
	{
		Load();
		GameObject pFade = GameObject.Find("HUDCamera/MainMenu/Background");
		// After 45 frames the splash still waits with its fade fully opaque; by frame 70 the fade
		// has begun, and by 130 the fade object is off and the main menu runs.
		Frames(45);
		Assert.Equal("UpdateWaitTime", GameState());
		Assert.Equal(1, pFade.GetComponent<PackedSprite>().Color.a);

		Frames(25);
		Assert.True(pFade.GetComponent<PackedSprite>().Color.a < 1);
		Frames(60);
		Assert.False(pFade.active);
		Assert.Equal("UpdateMenu", GameState());
		Assert.Equal("EnterMenu", PlayerState());
		Assert.True(Program.PageShown(m_Scene.Game.m_MainMenu));
		Assert.True(m_Scene.LevelManager.InStartMenu);
		// The menu's own level data exists once the main menu is up.
		Assert.NotNull(GameObject.Find("LevelData Menu"));
	}

	[Fact]
	public void LevelSelectorPagesForwardAndBack()
	{
		Load();
		Frames(120);
		Click(Scene.Panels + "UI_PanelMain/Background/Btn_Play");
		Frames(40);
		Assert.True(Program.PageShown(m_Scene.Game.m_PanelChapter1));
		Assert.Equal("Total score", m_Scene.Game.m_GlobalTextScore.GetComponent<SpriteText>().Text);

		Click("HUDCamera/MainMenu/Btn_Next");
		Frames(40);
		Assert.True(Program.PageShown(m_Scene.Game.m_PanelChapter2));
		Assert.False(Program.PageShown(m_Scene.Game.m_PanelChapter1));
		Assert.Equal(1, m_Scene.Game.m_PageIndex);
		// On the second page the first button's disabled label reads "3", and the second button's
		// disabled part is off.
		Assert.Equal("3", LevelButton(0, "Btn_Disabled/Sprite_text").GetComponent<SpriteText>().Text);
		Assert.False(LevelButton(1, "Btn_Disabled").active);

		// Next on the last page keeps the index at 1, and Back returns to page 0.
		Click("HUDCamera/MainMenu/Btn_Next");
		Frames(40);
		Assert.Equal(1, m_Scene.Game.m_PageIndex);
		Click("HUDCamera/MainMenu/Btn_Back");
		Frames(40);
		Assert.True(Program.PageShown(m_Scene.Game.m_PanelChapter1));
		Assert.Equal(0, m_Scene.Game.m_PageIndex);
	}

	[Fact]
	public void EscapeAndReturnMoveThroughTheMenus()
	{
		Load();
		Frames(120);
		Click(Scene.Panels + "UI_PanelMain/Background/Btn_Options");
		Frames(40);
		Assert.True(Program.PageShown(m_Scene.Game.m_OptionMenu));

		// Escape leaves the options for the main menu; Return opens the selector, and Return again
		// starts level 0, since nothing is saved.
		Key(KeyCode.Escape);
		Frames(40);
		Assert.True(Program.PageShown(m_Scene.Game.m_MainMenu));
		Key(KeyCode.Return);
		Frames(40);
		Assert.True(Program.PageShown(m_Scene.Game.m_PanelChapter1));
		Key(KeyCode.Return);
		Frames(10);
		Assert.Equal("UpdateInGame", GameState());
		Assert.Equal(0, m_Scene.LevelManager.CurrentLevel);

		// From a game, two Escapes lead back to the main menu without quitting; a third on the
		// main menu sets HasQuit. Each Key call runs one frame.
		Key(KeyCode.Escape);
		Key(KeyCode.Escape);
		Frames(40);
		Assert.True(Program.PageShown(m_Scene.Game.m_MainMenu));
		Assert.False(Host.HasQuit);
		Key(KeyCode.Escape);
		Assert.True(Host.HasQuit);
	}

	[Fact]
	public void SlidersSetBothVolumesAndTheirPrefs()
	{
		Load();
		Frames(120);
		Click(Scene.Panels + "UI_PanelMain/Background/Btn_Options");
		// Slide sets the value and calls the change handler at once, so no frames run before the
		// checks.
		m_Scene.Obj(Option + "Btn_MusicBar").GetComponent<UISlider>().Slide(0.5f);
		m_Scene.Obj(Option + "Btn_SoundBar").GetComponent<UISlider>().Slide(0.25f);

		Assert.Equal(0.5f, m_Scene.Music.GetComponent<AudioSource>().volume);
		// The sound slider sets the player's SFX source and puts the "SoundTest" clip in it; both
		// volumes also go to prefs.
		Assert.Equal(0.25f, m_Scene.Player.SFXSource.volume);
		Assert.Equal("SoundTest", m_Scene.Player.SFXSource.clip.name);
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("MusicVolume"));
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("SFXVolume"));
	}

	[Fact]
	public void SwapControlTogglesAndIsSaved()
	{
		Load();
		Frames(120);
		Click(Scene.Panels + "UI_PanelMain/Background/Btn_Options");
		UIStateToggleBtn pToggle = m_Scene.Obj(Option + "Btn_SwapControl").GetComponent<UIStateToggleBtn>();
		// The toggle reads 1 at start and 0 once side control is on, so its state runs opposite to
		// GetSideControl.
		Assert.Equal(1, pToggle.StateNum);
		pToggle.Click();
		Assert.True(m_Scene.Game.GetSideControl());
		Assert.Equal(0, pToggle.StateNum);

		// Reset empties the scene but keeps the same prefs file, so the new load sees the saved
		// choice; the old toggle belonged to the cleared scene, so it is looked up again.
		Host.Reset(m_PrefsFile);
		Load();
		// One frame runs the new scene's Awake and Start before the setting is checked.
		Frames(1);
		Assert.True(m_Scene.Game.GetSideControl());
		pToggle = m_Scene.Obj(Option + "Btn_SwapControl").GetComponent<UIStateToggleBtn>();
		pToggle.Click();
		Assert.False(m_Scene.Game.GetSideControl());
	}

	[Fact]
	public void SelectorLocksUnlocksAndShowsProgressFromBestScores()
	{
		// The float.MinValue for level 2 marks it as not passed: the total below is just 10000 +
		// 2500.
		Save(10000, 2500, float.MinValue);
		Load();
		Frames(120);
		Click(Scene.Panels + "UI_PanelMain/Background/Btn_Play");
		Frames(40);

		// The selector opens on page index 1, whose first button is level 2, the first level not
		// passed.
		Assert.Equal(1, m_Scene.Game.m_PageIndex);
		Assert.Equal(12500, m_Scene.Game.GetGlobalScore());
		// The total is shown with a comma between thousands.
		Assert.Equal("12,500", m_Scene.Game.m_GlobalTotalScore.GetComponent<SpriteText>().Text);
		Assert.True(LevelButton(0, "Btn_Activated").active);
		Assert.Equal("3", LevelButton(0, "Btn_Activated/Progress/Sprite_text").GetComponent<SpriteText>().Text);
		Click("HUDCamera/MainMenu/Btn_Back");
		Frames(40);
		// Level 0 shows as full with progress 1, while level 1 is not full and shows 0.25.
		Assert.True(LevelButton(0, "Btn_Full").active);
		Assert.Equal(1, LevelButton(0, "Btn_Activated/Progress").GetComponent<UIProgressBar>().Value);
		Assert.False(LevelButton(1, "Btn_Full").active);
		Assert.Equal(0.25f, LevelButton(1, "Btn_Activated/Progress").GetComponent<UIProgressBar>().Value);

		// Clicking an unlocked level's button starts it: ten frames later, level 1 runs.
		LevelButton(1, "Btn_Activated").GetComponent<UIButton>().Click();
		Frames(10);
		Assert.Equal(1, m_Scene.LevelManager.CurrentLevel);
		Assert.Equal("UpdateRun", PlayerState());
	}

	[Fact]
	public void EveryLevelPassedOpensAndReturnStartsTheLastLevel()
	{
		// All three levels have scores, so none is left unpassed.
		Save(10000, 2500, 4000);
		Load();
		Frames(120);
		Key(KeyCode.Return);
		Frames(40);
		Assert.Equal(1, m_Scene.Game.m_PageIndex);
		Assert.True(LevelButton(0, "Btn_Activated").active);

		// With every level passed, Return starts the last one, level 2.
		Key(KeyCode.Return);
		Frames(10);
		Assert.Equal(2, m_Scene.LevelManager.CurrentLevel);
		Assert.Equal("UpdateRun", PlayerState());
	}

	[Fact]
	public void NothingSavedLocksAllButTheFirstLevel()
	{
		Load();
		Frames(120);
		Click(Scene.Panels + "UI_PanelMain/Background/Btn_Play");
		Frames(40);

		// With no prefs, the total is 0, only level 0 is unlocked and not full, and level 1 shows
		// its disabled button.
		Assert.Equal(0, m_Scene.Game.GetGlobalScore());
		Assert.True(LevelButton(0, "Btn_Activated").active);
		Assert.False(LevelButton(0, "Btn_Full").active);
		Assert.True(LevelButton(1, "Btn_Disabled").active);
		Assert.False(LevelButton(1, "Btn_Activated").active);
	}
}
