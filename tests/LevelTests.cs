/*
 * Parses level text built by MakeLevel into a Level and checks its size, the order and IDs of its
 * environments and its collectables, also under a Turkish culture and with no file at all.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
	[Fact]
	public void ReadsSizeEnvironmentsIdsAndCollectables()
	{
		Level l = new Level(MakeLevel(180, Env(20, 11, 25, 30, "Red"), Env(30, 11, 35, 30, "Red"), Env(40, 11, 45, 30, "TeleportIn", "gate"),
			Env(60, 47, 65, 48, "TeleportOut", "gate 0 -20"), Env(70, 11, 75, 30, "TeleportIn", "start"), Col(50, 28)));

		Assert.Equal(180, l.Size);
		// Seven ENVCOL lines give eight environments: index 0 is a Normal one not in the text,
		// ending at (180, 11), and the outer floor written first lands at index 1.
		Assert.Equal(8, l.Environments.Length);
		Assert.Equal(EnvTypes.Normal, l.Environments[0].Type);
		Near(new Vector2(180, 11), l.Environments[0].End);
		Environment start = l.Environments[2];
		Assert.Equal(EnvTypes.TeleportOut, start.Type);
		Assert.Equal(1, start.ID);
		// (10, 20) is the wall's middle, (2.5°, 47.5), moved by the line's (7.5°, -27.5).
		Near(new Vector2(10, 20), start.OutOffset);
		// Red walls are numbered from 200000 in file order; TeleportIn from 600000.
		Assert.Equal(200000, l.Environments[3].ID);
		Assert.Equal(200001, l.Environments[4].ID);
		Near(new Vector2(20, 11), l.Environments[3].Start);
		Assert.Equal(EnvTypes.TeleportIn, l.Environments[5].Type);
		Assert.Equal(600000, l.Environments[5].ID);
		// The "gate" TeleportIn points to 2, the ID of the "gate" TeleportOut at index 6, while
		// the "start" one at index 7 points to 1.
		Assert.Equal(2, l.Environments[5].IDDestination);
		Assert.Equal(2, l.Environments[6].ID);
		Assert.Equal(1, l.Environments[7].IDDestination);
		Assert.Single(l.Collectables);
		// Environment points come back in degrees, but collectable positions stay in radians.
		Assert.Equal(50 * Mathf.Deg2Rad, l.Collectables[0].Pos.x, 4);
	}

	// Turkish: a comma before decimals, a dot between thousands, and a dotted upper-case i.
	[Fact]
	public void ReadsTheSameUnderATurkishLocale()
	{
		CultureInfo pCulture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("tr-TR");
		try
		{
			// The lower-case keyword must still match: under tr-TR, "i" upper-cases to "İ", so
			// culture-bound upper-casing would miss it, and the invariant dots in the numbers
			// would read as thousands separators.
			Level l = new Level(new TextAsset(MakeLevel(180, Col(50, 28)).text.Replace("LEVELSIZE", "LevelSize")));

			Assert.Equal(180, l.Size);
			Near(new Vector2(180, 32), l.Environments[1].End);
			Assert.Equal(50 * Mathf.Deg2Rad, l.Collectables[0].Pos.x, 4);
		}
		finally
		{
			// Restores the culture so later tests parse under the one they began with.
			CultureInfo.CurrentCulture = pCulture;
		}
	}

	[Fact]
	public void MissingFileGivesAnEmptyLevel()
	{
		// A null file gives size 0 and null arrays rather than empty ones.
		Level l = new Level(null);

		Assert.Equal(0, l.Size);
		Assert.Null(l.Environments);
		Assert.Null(l.Collectables);
	}
}
