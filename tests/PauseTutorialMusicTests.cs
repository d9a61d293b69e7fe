/*
 * Drives the game through its input, frame-stepping and UI-click helpers to check three behaviours
 * from the outside: Escape freezes the run and ducks audio until Resume, a tutorial object appears
 * partway through a level and is hidden once the menu is reached, and the music playlist moves
 * from intro clip to loop clip to the next song. Each test begins with Load, and the run tests
 * then call StartLevel before sending keys or counting frames.
 */
using UnityEngine;
using Xunit;

public class PauseTutorialMusicTests : GameTest
{
	[Fact]
	public void EscapePausesResumeRestoresAndEscapeAgainReturnsToTheMenu()
	{
		Load();
		StartLevel();
		AudioSource pMusic = m_Scene.Music.GetComponent<AudioSource>();
		Key(KeyCode.Escape);
		// The position is sampled after Escape, so the 30 paused frames must leave it unchanged
		// while time scale is 0.
		float fPosition = m_Scene.LevelManager.Position;
		Frames(30);

		Assert.Equal(0, Time.timeScale);
		Assert.Equal(fPosition, m_Scene.LevelManager.Position);
		// Music and player effects are ducked to 0.1 while paused, compared to 4 decimal places.
		Assert.Equal(0.1f, pMusic.volume, 4);
		Assert.Equal(0.1f, m_Scene.Player.SFXSource.volume, 4);
		Assert.True(m_Scene.Game.m_PauseMenu.active);

		Click("HUDCamera/PauseMenu/Btn_Resume");
		Frames(10);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(1, pMusic.volume);
		Assert.False(m_Scene.Game.m_PauseMenu.active);
		Assert.True(m_Scene.LevelManager.Position > fPosition);

		// Escape followed by the in-game Restart button kills the player at once and must leave
		// time running at scale 1.
		Key(KeyCode.Escape);
		Click("HUDCamera/InGame/Btn_Restart");
		Frames(2);
		Assert.Equal("UpdateDeath", PlayerState());
		Assert.Equal(1, Time.timeScale);

		// Two Escapes in a row reach the menu state, and time scale and music volume are both back
		// to 1 there.
		Key(KeyCode.Escape);
		Key(KeyCode.Escape);
		Frames(1);
		Assert.Equal("UpdateMenu", GameState());
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(1, pMusic.volume);
	}

	[Fact]
	public void TutorialShowsOncePassedAndHidesInTheMenu()
	{
		// Level 180 units long with an End zone from x 150 to 155; the first tutorial entry's
		// first object starts inactive.
		Load(MakeLevel(180, Env(150, 11, 155, 30, "End")));
		StartLevel();
		GameObject pTutorial = m_Scene.LevelManager.m_Tutorials[0].m_Objects[0].Obj;
		Assert.False(pTutorial.active);

		Frames(50);
		Assert.True(pTutorial.active);
		Assert.True(pTutorial.animation.IsPlaying("Tuto_In"));

		Key(KeyCode.Escape);
		Key(KeyCode.Escape);
		Frames(1);
		Assert.False(pTutorial.active);
	}

	[Fact]
	public void PlaylistStartsAtTheFirstSongGoesFromIntroToLoopToTheNextSong()
	{
		Load();
		// The first song index is set before the first frame; in this playlist index 2 plays the
		// clip set named Comet, and the HUD shows the bare name.
		m_Scene.Music.mFirstSongToPlay = 2;
		AudioSource pSource = m_Scene.Music.GetComponent<AudioSource>();
		Frames(1);
		Assert.Equal("Intro_Comet", pSource.clip.name);
		Assert.Equal("Comet", m_Scene.Music.HUDSong.Text);

		// After 125 frames the intro clip has been replaced by its loop, and after 240 more frames
		// the next song's intro plays.
		Frames(125);
		Assert.Equal("Loop_Comet", pSource.clip.name);
		Frames(240);
		string sSecond = m_Scene.Music.GetName();
		Assert.NotEqual("Comet", sSecond);
		Assert.Equal("Intro_" + sSecond, pSource.clip.name);
		Assert.Equal(sSecond, m_Scene.Music.HUDSong.Text);

		m_Scene.Music.NextSong();
		Assert.NotEqual(sSecond, m_Scene.Music.HUDSong.Text);
		Assert.NotEqual("Comet", m_Scene.Music.HUDSong.Text);
		Assert.Equal("Intro_" + m_Scene.Music.HUDSong.Text, pSource.clip.name);
		// NextSong went one past the second song, so two PrevSong calls step back through it to
		// Comet and restart its intro.
		m_Scene.Music.PrevSong();
		m_Scene.Music.PrevSong();
		Assert.Equal("Comet", m_Scene.Music.HUDSong.Text);
		Assert.Equal("Intro_Comet", pSource.clip.name);
	}
}
