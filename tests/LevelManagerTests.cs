/*
 * Bakes small made-up levels through the level loader and checks what the level manager builds
 * under "LevelData 1": one child per chunk, wall meshes named by chunk, type and ID with their
 * layers, EnvInfo and colliders, and Bonus objects for collectables. The last test sets Position
 * and calls Refresh by hand, with no frames run, to check which chunks are active and what the
 * visible-object queries, hiding by ID and Spawn give.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelManagerTests : GameTest
{
	/// <summary>
	/// Reaches a baked wall by its path: chunk index, then the wall's type number and ID as written
	/// in its name.
	/// </summary>
	static GameObject Wall(int _iChunk, int _iType, int _iID)
	{
		return GameObject.Find("LevelData 1").transform.FindChild("Level 0 - " + _iChunk + "/WallMesh Type " + _iType + " ID " + _iID).gameObject;
	}

	/// <summary>
	/// Walks a chunk's whole subtree and gathers each object carrying a Bonus, which is how baked
	/// collectables are told apart from walls.
	/// </summary>
	static List<GameObject> Collectables(int _iChunk)
	{
		List<GameObject> aFound = new List<GameObject>();
		GameObjUtil.PassAll(GameObject.Find("LevelData 1").transform.GetChild(_iChunk).gameObject, o => { if (o.GetComponent<Bonus>() != null) aFound.Add(o); });
		return aFound;
	}

	[Fact]
	public void BakesChunksWallsAndCollectables()
	{
		Load(MakeLevel(200, Env(20, 11, 25, 30, "Red"), Env(100, 11, 105, 30, "TeleportIn", "start"), Env(120, 11, 125, 30, "Red"), Col(45, 28), Col(150, 13)));

		// Bakes through the hook Application.LoadLevelAdditive uses, by the name "Level1"; the
		// made-up level was handed to Load as the only level.
		Host.LevelLoader("Level1");

		// Three chunk objects for a 200-degree level: the walls at 20° and 120° and the
		// collectables at 45° and 150° fall in chunks 0 and 1, and chunk 2 gets no collectable.
		Assert.Equal(3, GameObject.Find("LevelData 1").transform.childCount);
		// Red is wall type 1 on layer 11, and its IDs start at 200000 in file order, as Level
		// numbers them; type 6 is TeleportIn (600000, layer 16) and type 7 the start TeleportOut
		// (ID 1, layer 17).
		GameObject pRed = Wall(0, 1, 200000);
		Assert.Equal(11, pRed.layer);
		Assert.Equal(EnvTypes.Red, pRed.GetComponent<EnvInfo>().Type);
		Assert.NotEmpty(pRed.GetComponent<EnvInfo>().Poly);
		Assert.NotEmpty(pRed.GetComponent<MeshCollider>().sharedMesh.triangles);
		Assert.Equal(11, Wall(1, 1, 200001).layer);
		EnvInfo pTeleport = Wall(1, 6, 600000).GetComponent<EnvInfo>();
		Assert.Equal(16, pTeleport.gameObject.layer);
		// The TeleportIn marked "start" leads to ID 1, the start TeleportOut that MakeLevel adds.
		Assert.Equal(1, pTeleport.IDDestination);
		Assert.Equal(17, Wall(0, 7, 1).layer);
		// The collectable at 45° and 28 from the centre is baked at (-28, 0, 0).
		Near(new Vector3(-28, 0, 0), Assert.Single(Collectables(0)).transform.position);
		Assert.Single(Collectables(1));
		Assert.Empty(Collectables(2));
	}

	// A wall wider than tall, with texture coordinates of its own: the texture turns and spans it once each way.
	[Fact]
	public void LocalTexCoordsSpanAWideWallOnce()
	{
		Load(MakeLevel(200, Env(20, 11, 45, 13, "Blue")));
		// Turned on for wall type 2, Blue, before the bake below so that its meshes are built with
		// it.
		m_Scene.LevelManager.m_WallRenderSettings[2].m_LocalSpaceTexCoords = true;

		Host.LevelLoader("Level1");

		// The Blue wall spans 25° of arc but only 2 units of radius, so it is wider than tall; its
		// UVs reaching 1 on both axes means the texture covers it exactly once each way.
		Vector2[] aUV = Wall(0, 2, 300000).GetComponent<MeshFilter>().sharedMesh.uv;
		Assert.Equal(1, aUV.Max(v => v.x), 4);
		Assert.Equal(1, aUV.Max(v => v.y), 4);
	}

	[Fact]
	public void StreamsTheFourChunksFromPositionAndKeepsHiddenWallsUntilSpawn()
	{
		// 540 degrees gives six chunks: Red at 100° and the collectable at 110° sit in chunk 1,
		// Blue at 200° in chunk 2, and the collectable at 460° in chunk 5.
		Load(MakeLevel(540, Env(100, 11, 105, 30, "Red"), Env(200, 11, 205, 30, "Blue"), Col(110, 13), Col(460, 13)));
		LevelManager l = m_Scene.LevelManager;
		l.InStartMenu = false;
		l.Position = 95;
		l.Refresh();

		Transform pRoot = GameObject.Find("LevelData 1").transform;
		bool[] aActive = new bool[6];
		for (int i = 0; i < 6; i++) aActive[i] = pRoot.GetChild(i).gameObject.active;
		// At Position 95, chunks 1 to 4 are on and 0 and 5 are off.
		Assert.Equal(new[] { false, true, true, true, true, false }, aActive);
		GameObject pRed = Assert.Single(l.GetAllVisibleRed());
		Assert.Single(l.GetAllVisibleBlue());
		Assert.Single(l.GetAllVisibleCollectable());
		Assert.Equal(EnvTypes.TeleportOut, l.FindTeleportOut(1).Type);
		// 600000 names no TeleportOut in this level, so the lookup gives null.
		Assert.Null(l.FindTeleportOut(600000));

		// Hiding by ID takes the Red wall out of the visible list and deactivates it at the next
		// Refresh, though its chunk stays active.
		l.HideByID(200000);
		l.Position = 100;
		l.Refresh();
		Assert.Empty(l.GetAllVisibleRed());
		Assert.False(pRed.active);

		// Spawn brings the hidden wall back at the next Refresh.
		l.Spawn(100);
		l.Refresh();
		Assert.True(pRed.active);
		Assert.Single(l.GetAllVisibleRed());

		// At 300, chunk 1 goes off and chunk 5 comes on, so the single visible collectable is now
		// the one at 460°.
		l.Position = 300;
		l.Refresh();
		Assert.False(pRoot.GetChild(1).gameObject.active);
		Assert.True(pRoot.GetChild(5).gameObject.active);
		Assert.Single(l.GetAllVisibleCollectable());
	}
}
