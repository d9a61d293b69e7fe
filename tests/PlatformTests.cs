/*
 * Builds small levels from collision boxes and named environment zones, runs the player into each
 * zone type and checks the state, position and visibility that follow. The Wall helper finds the
 * mesh generated for a given zone type in the loaded level data, so tests can check whether
 * one-shot zones are deactivated.
 */
using UnityEngine;
using Xunit;

public class PlatformTests : GameTest
{
	/// <summary>
	/// Walks every object under the level data and keeps the last whose name starts with the type's
	/// prefix; the trailing space stops type 1 from also matching types 10 to 19. Returns null when
	/// no wall of that type exists.
	/// </summary>
	GameObject Wall(int _iType)
	{
		GameObject pWall = null;
		GameObjUtil.PassAll(m_Scene.LevelManager.m_LevelData, o => { if (o.name.StartsWith("WallMesh Type " + _iType + " ")) pWall = o; });
		return pWall;
	}

	[Fact]
	public void KillZoneKillsAndDeathRollsBackToTheStart()
	{
		// Level 90 long with a collectable at (20, 28) picked up before the kill zone spanning x
		// 30 to 35.
		Load(MakeLevel(90, Col(20, 28), Env(30, 27, 35, 30, "Kill")));
		StartLevel();
		Frames(30);
		Assert.Equal(1, m_Scene.Player.GetCollectable());
		Frames(20);
		Assert.Equal("UpdateDeath", PlayerState());
		Assert.False(m_Scene.Player.PlayerRef.renderer.enabled);

		// Respawn takes 150 to 190 frames and puts the player back near x 10 with the collected
		// count reset to 0.
		Assert.InRange(FramesUntil(() => PlayerState() == "UpdateRun", 300), 150, 190);
		Assert.InRange(PlayerX(), 9, 11);
		Assert.Equal(0, m_Scene.Player.GetCollectable());
		Assert.True(m_Scene.Player.PlayerRef.renderer.enabled);
	}

	[Fact]
	public void TeleportInSendsThePlayerToItsTeleportOut()
	{
		// The TeleportIn zone at x 30 and the TeleportOut zone at x 200 share the gate parameter;
		// the out zone also carries two extra numbers.
		Load(MakeLevel(360, Env(30, 11, 35, 30, "TeleportIn", "gate"), Env(200, 47, 205, 48, "TeleportOut", "gate 0.1309 -27.5")));
		StartLevel();
		Frames(40);
		Assert.Equal("UpdateTeleport", PlayerState());

		FramesUntil(() => PlayerState() == "UpdateRun", 300);
		// The run resumes just past the out zone, around x 210.
		Assert.InRange(PlayerX(), 209, 211);
	}

	[Fact]
	public void TrampolineFlipsGravityAndVanishes()
	{
		Load(MakeLevel(90, Env(30, 27, 35, 30, "Bonus")));
		StartLevel();
		GameObject pTrampoline = Wall(4);
		Frames(60);

		Assert.False(pTrampoline.active);
		Assert.False(pTrampoline.GetComponent<EnvInfo>().Visible);
		Assert.InRange(PlayerRadius(), 12.5f, 13);
		Assert.False(m_Scene.Player.m_NegGravity);
	}

	[Theory]
	[InlineData("Revert", false, false)]
	[InlineData("RevertOnce", false, true)]
	[InlineData("RevertAndBouce", true, false)]
	[InlineData("RevertAndBouceOnce", true, true)]
	public void RevertsTurnTheRunAroundBounceAndVanishAsNamed(string _Type, bool _bBounce, bool _bOnce)
	{
		Load(MakeLevel(90, Env(30, 11, 35, 30, _Type)));
		StartLevel();
		// The wall type number is the index of the zone name in Level.NameColTypes, which is how
		// Wall finds the mesh built for this zone.
		GameObject pWall = Wall(System.Array.IndexOf(Level.NameColTypes, _Type));
		Frames(50);
		// Position is sampled after the wall at x 30 is reached; 30 frames later it must have
		// fallen, and the player sprite faces left.
		float fPosition = m_Scene.LevelManager.Position;
		Frames(30);

		Assert.True(m_Scene.LevelManager.Position < fPosition);
		Assert.Equal(-1, m_Scene.Player.PlayerRef.transform.localScale.x);
		// A bounce shows as a radius below 20; the Once variants deactivate their wall.
		Assert.Equal(_bBounce, PlayerRadius() < 20);
		Assert.Equal(_bOnce, !pWall.active);
	}

	[Theory]
	[InlineData("Red", false, true)]
	[InlineData("Red", true, false)]
	[InlineData("Blue", false, false)]
	[InlineData("Blue", true, true)]
	public void ColouredWallsStopThePlayerOfTheirColour(string _Wall, bool _bSwapToBlue, bool _bStopped)
	{
		Load(MakeLevel(90, Env(30, 11, 35, 30, _Wall)));
		StartLevel();
		// LeftControl switches the player to blue before the run reaches the wall.
		if (_bSwapToBlue) Key(KeyCode.LeftControl);
		Frames(80);

		// A stopped player stays left of the wall at x 30 and dies within 240 frames.
		Assert.Equal(_bStopped, PlayerX() < 30);
		if (_bStopped)
		{
			Frames(240);
			Assert.Equal("UpdateDeath", PlayerState());
		}
	}

	[Fact]
	public void SwappingColourInsideAWallExplodes()
	{
		Load(MakeLevel(90, Env(30, 11, 45, 30, "Red")));
		StartLevel();
		// Switching to blue lets the player into the red wall spanning x 30 to 45; switching back
		// while inside triggers the explode state, which turns into death after 85 to 95 frames.
		Key(KeyCode.LeftControl);
		Frames(50);
		Assert.InRange(PlayerX(), 30, 45);

		Key(KeyCode.LeftControl);
		Frames(1);
		Assert.Equal("UpdateNegExplode", PlayerState());
		Assert.InRange(FramesUntil(() => PlayerState() == "UpdateDeath", 120), 85, 95);
	}
}
