/*
 * Plays a two-level campaign to the end screen and checks the score texts and saved PlayerPrefs
 * values shown there, then follows the Restart, Exit and Continue buttons. Finish loads both
 * levels and runs the first to its end, so each test starts from the same end screen.
 */
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
	/// <summary>
	/// Path prefix for every end-screen object under the panels root.
	/// </summary>
	const string End = Scene.Panels + "UI_PanelEndScreen/";

	static string Text(string _Path) { return GameObject.Find(_Path).GetComponent<SpriteText>().Text; }

	void Finish()
	{
		// First level ends at x 40 and holds collectables at (20, 28) and (30, 13); the run picks
		// up only one of them.
		Load(MakeLevel(90, Env(40, 11, 45, 30, "End"), Col(20, 28), Col(30, 13)), MakeLevel(90, Env(60, 11, 65, 30, "End")));
		StartLevel();
		Frames(200);
		Assert.Equal("UpdateEndScreen", GameState());
	}

	[Fact]
	public void EndSavesTheBestScoreShowsTheTotalsAndRestartReplays()
	{
		Finish();

		Assert.Equal("01/02", Text("HUDCamera/InGame/Score/CollectableText"));
		// One of two collectables gives 50 percent and a 5,000 bonus; total and high score are
		// that bonus plus the run score, formatted with thousands separators.
		Assert.Equal("1/2 = 50% = 5,000", Text(End + "End_ScoreBonusText"));
		float fBest = 5000 + m_Scene.Player.GetScore();
		Assert.Equal(fBest.ToString("#,0"), Text(End + "End_TotalText"));
		Assert.Equal(fBest.ToString("#,0"), Text(End + "End_HighScoreText"));
		Assert.Equal(10, m_Scene.Game.m_EndScreenMenu.transform.localPosition.z);
		Assert.Equal(fBest, PlayerPrefs.GetFloat("Level 0 BestScore"));
		// The saved current level is 1, the index of the next level.
		Assert.Equal(1, PlayerPrefs.GetInt("Level 0 Current"));

		Click(End + "Btn_Restart");
		Frames(20);
		Assert.Equal("UpdateRun", PlayerState());
		Assert.Equal(0, m_Scene.LevelManager.CurrentLevel);
		Assert.True(PlayerX() < 20);
		Frames(200);
		Assert.Equal("UpdateEndScreen", GameState());
		Click(End + "Btn_Exit");
		Frames(10);
		Assert.Equal("UpdateMenu", GameState());
		Assert.True(m_Scene.LevelManager.InStartMenu);
	}

	[Fact]
	public void ContinueLoadsTheNextLevelAndAfterTheLastReturnsToTheMenu()
	{
		Finish();
		// Continue loads level index 1, shown to the player as Level 2; Continue after that last
		// level returns to the menu.
		Click(End + "Btn_Continue");
		Frames(20);
		Assert.Equal("UpdateInGame", GameState());
		Assert.Equal("UpdateRun", PlayerState());
		Assert.Equal(1, m_Scene.LevelManager.CurrentLevel);
		Assert.Equal("Level 2", Text("HUDCamera/InGame/Score/LevelText"));

		Frames(200);
		Assert.Equal("UpdateEndScreen", GameState());
		Click(End + "Btn_Continue");
		Frames(10);
		Assert.Equal("UpdateMenu", GameState());
	}
}
