/*
 * Parses a text level asset line by line into a size, environment regions and collectable
 * positions. Each line is split on spaces and dispatched on its uppercased first word. COUNT lines
 * allocate the arrays, so they must come before the lines that fill them, and LEVELSIZE should
 * come before COUNT ENVCOL, whose default region uses Size. Region x values are converted from
 * radians to degrees, and each region type draws IDs from its own numeric range.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
public class Level
{
		public int Size;
		public Environment[] Environments;
		public Collectable[] Collectables;

		/// <summary>
		/// Maps a teleport name to an ID: "start" in any case is always 1; any other name gets its
		/// list position plus 2, and unseen names are appended. E.g. with list [a, b], "b" gives 3,
		/// while a new "c" is appended and gets 4.
		/// </summary>
		private int GenerateID (string sWord, List<string> sNameList)
		{
				if (sWord.ToLower () == "start") {
						return 1;
				}

				int iCount = 2;
				foreach (string word in sNameList) {
						if (word == sWord) {
								return iCount;				
						}
						++iCount;
				}
				sNameList.Add (sWord);
				return iCount;
		}

	/// <summary>
	/// The index in this array is cast to EnvTypes during parsing, so its order must follow that
	/// enum.
	/// </summary>
	public static string[] NameColTypes =new[]{"Normal","Red","Blue","Kill","Bonus","End","TeleportIn","TeleportOut","Revert","RevertOnce","RevertAndBouce","RevertAndBouceOnce"};
		public Level (TextAsset _Level)
		{
			// A null asset leaves Size at 0 and both arrays null.
			if(_Level == null) return; 
				List<string> aNameList = new List<string> ();
				using (StringReader pReader = new StringReader (_Level.text)) {
				int iOffTrain = 0;
				int iOffCollect = 0;

				// These bases keep per-type IDs in separate ranges: the first Red region gets
				// 200000, the next 200001, and so on.
				int iOffBonus = 100000;
				int iOffRed = 200000;
				int iOffBlue = 300000;
				int iOffRevert = 400000;
				int iOffRevertOnce = 500000;
				int iOffTeleportIn = 600000;

				string sLine = pReader.ReadLine ();
				while (sLine != null) {
						string[] aParts = sLine.Split (' ');
						aParts [0] = aParts [0].ToUpperInvariant ();
						if (aParts [0] == "LEVELSIZE") {
								// The value is read in radians, with a comma accepted as the
								// decimal point, and stored as rounded degrees. E.g. 3.14159
								// becomes 180.
								Size = Mathf.RoundToInt (float.Parse (aParts [1].Replace (',', '.'), CultureInfo.InvariantCulture) / Mathf.PI * 180);
						} else if (aParts [0] == "COUNT") {
								aParts [1] = aParts [1].ToUpper ();
								if (aParts [1] == "ENVCOL") {
										// One extra slot holds a default Normal region spanning x
										// 0 to Size and y 0 to 11. Parsed regions start at index
										// 1, so the count must cover every ENVCOL line.
										Environments = new Environment[int.Parse (aParts [2]) + 1];
										Environments[0] = new Environment();
										Environments[0].Start = new Vector2(0,0);
										Environments[0].End =  new Vector2(Size,11);
										Environments[0].Type = EnvTypes.Normal;
										iOffTrain = 1;
								} else if (aParts [1] == "COLLECTABLE") {
										Collectables = new Collectable[int.Parse (aParts [2])];
								}
						} else if (aParts [0] == "ENVCOL") {
								Environments [iOffTrain] = new Environment ();
								Environments [iOffTrain].Start = new Vector2 (float.Parse (aParts [1].Replace (',', '.'), CultureInfo.InvariantCulture), float.Parse (aParts [2].Replace (',', '.'), CultureInfo.InvariantCulture));
								Environments [iOffTrain].End = new Vector2 (float.Parse (aParts [3].Replace (',', '.'), CultureInfo.InvariantCulture), float.Parse (aParts [4].Replace (',', '.'), CultureInfo.InvariantCulture));
				
								Environments [iOffTrain].Start.x *= Mathf.Rad2Deg;
								Environments [iOffTrain].End.x *= Mathf.Rad2Deg;
								// Names are compared case-sensitively; if nothing matches, Type
								// stays at the enum's default value.
								for (int i=0; i<NameColTypes.Length; ++i) {
										if (aParts [5] == NameColTypes [i]) {
												Environments [iOffTrain].Type = (EnvTypes)i;
												break;
										}
								}

				
								switch (Environments [iOffTrain].Type) {
								case EnvTypes.Blue:
									Environments [iOffTrain].ID = iOffBlue++;
										break;
								case EnvTypes.Red:
									Environments [iOffTrain].ID = iOffRed++;
										break;
								case EnvTypes.Bonus:
									Environments [iOffTrain].ID = iOffBonus++;
										break;
								case EnvTypes.Revert:
									Environments [iOffTrain].ID = iOffRevert++;
										break;
								case EnvTypes.RevertAndBouce:
									Environments [iOffTrain].ID = iOffRevertOnce++;
										break;
								case EnvTypes.RevertAndBouceOnce:
									Environments [iOffTrain].ID = iOffRevertOnce++;
										break;
								case EnvTypes.RevertOnce:
									Environments [iOffTrain].ID = iOffRevert++;
										break;
								case EnvTypes.TeleportOut:
										// Exit regions take the ID of their name, so a TeleportIn
										// that names the same word gets this value as its
										// IDDestination.
										Environments [iOffTrain].ID = GenerateID (aParts [6], aNameList);
										Environments [iOffTrain].OutOffset = new Vector2 (float.Parse (aParts [7].Replace (',', '.'), CultureInfo.InvariantCulture), float.Parse (aParts [8].Replace (',', '.'), CultureInfo.InvariantCulture));
										Environments [iOffTrain].OutOffset.x *= Mathf.Rad2Deg;
										// After the x part is converted to degrees, the offset is
										// made absolute by adding the region's centre. E.g. Start
										// (10,0), End (20,4) and offset (0,1) give (15,3).
										Environments [iOffTrain].OutOffset = (Environments [iOffTrain].End - Environments [iOffTrain].Start) * 0.5f + Environments [iOffTrain].Start + Environments [iOffTrain].OutOffset;
										break;
								case EnvTypes.TeleportIn:
									Environments [iOffTrain].ID = iOffTeleportIn++;
									Environments [iOffTrain].IDDestination = GenerateID (aParts [6], aNameList);
										break;
								}

								++iOffTrain;
						} else if (aParts [0] == "COLLECTABLE") {
								// The number of COLLECTABLE lines must not exceed the count given
								// earlier.
								Collectables [iOffCollect].Pos = new Vector2 (float.Parse (aParts [1].Replace (',', '.'), CultureInfo.InvariantCulture), float.Parse (aParts [2].Replace (',', '.'), CultureInfo.InvariantCulture));
								++iOffCollect;
						}
						sLine = pReader.ReadLine ();
				}
				}
		}
}
