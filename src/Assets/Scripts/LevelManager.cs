/*
 * Builds a ring-shaped level out of 90-degree chunks around this object and shows only the part
 * near the camera while playing. CreateLevel takes the parsed m_CurrentLevel and, chunk by chunk,
 * fills a polar grid of 18 five-degree columns by 49 radial rows (FillGrid). It turns that grid
 * into render meshes, collision meshes and 2D outlines for each wall type and ID, and adds
 * collectable instances. At run time, Update calls Refresh whenever Position, the menu/level
 * choice or the load state changes. Refresh loads the matching scene additively, binds its chunk
 * objects through LoadLevel and places the camera by angle. It keeps four chunks active from the
 * camera's chunk onward and refills the red, blue and collectable lists that the getters return.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : MonoBehaviour {
	public TextAsset Menu;
	public TextAsset[] Levels;
	public int CurrentLevel;
	/// <summary>
	/// Angle in degrees around the ring; the camera is rotated by it and each chunk covers fWidth
	/// (90) degrees of it.
	/// </summary>
	public float Position;
	public GameObject BackLayer1;
	public float BackLayerSpeed1 = 2.0f;
	public GameObject Collectable;
	/// <summary>
	/// Extra rotation added to every chunk when CreateLevel places it on the ring.
	/// </summary>
	public float StartAngle = 45.0f;
	public bool InStartMenu;
	public bool IsLoaded;
	public Level m_CurrentLevel;

	/// <summary>
	/// Starts at int.MaxValue so the first Refresh never matches a real index (0 and up) or the
	/// menu's -1, and always loads.
	/// </summary>
	private int m_CurrentLevelIndex = int.MaxValue;

	private GameObject[] m_CurrentObjects;
	private GameObject m_MainCamera;
	private Transform mCamTransform;
	public GameObject m_LevelData;
	public TutorialInfo[] m_Tutorials;

	/// <summary>
	/// Four-slot windows of chunk objects; slot 0 is the chunk holding the camera, and m_LastChunk
	/// keeps the previous window so chunks that leave it can be switched off.
	/// </summary>
	private GameObject[] m_LastChunk = new GameObject[4];
	private GameObject[] m_CurrentChunk = new GameObject[4];
	private List<GameObject> m_CurrentRed = new List<GameObject> (20);
	private List<GameObject> m_CurrentBlue = new List<GameObject> (20);
	private List<GameObject> m_CurrentCollectables = new List<GameObject> (20);
	/// <summary>
	/// Starts at float.MaxValue so the first Update sees a change and refreshes.
	/// </summary>
	private float mf_LastPositionUpdate = float.MaxValue;

	public Texture[] m_BackgroundImages;

	#region LevelMesh Creation

	private const int iGridMinY = 1;
	private const int iGridMaxY = 50;
	/// <summary>
	/// 49 radial rows, numbered 1 to 49; radius 50 is the outer limit and row 50 is never stored.
	/// </summary>
	private const int iGridSize = (iGridMaxY - iGridMinY);
	private const float fChunkSize = 5.0f;
	private const float fWidth = 90.0f;

	/// <summary>
	/// 90 / 5 = 18 columns of 5 degrees per chunk, so one grid holds 18 * 49 = 882 cells.
	/// </summary>
	private const int iLineChunk = (int)(fWidth / fChunkSize);
	private const int iChunk = iLineChunk * iGridSize;

	//Envirooment GRID Information
	private int[] grid = new int[iChunk];
	/// <summary>
	/// grid holds each cell's wall type (int.MaxValue when empty) and gridID its environment ID;
	/// cell (column x, row y) is stored at x * iGridSize + (y - iGridMinY), for example column 2,
	/// row 3 at 100.
	/// </summary>
	private int[] gridID = new int[iChunk];

	public struct EnvChunk {
		public Vector2 vMin, vMax;
	}

	private const int iMaxWallType = 12;
	/// <summary>
	/// Indexed by wall type number: FillGrid writes the type into the grid, and the mesh builders
	/// use it as the index here.
	/// </summary>
	public WallInfo [] m_WallRenderSettings = new WallInfo[] {
		new WallInfo("Normal"), new WallInfo("Red"), new WallInfo("Blue"), new WallInfo("Fire"), new WallInfo("Bonus"), new WallInfo("End"), new WallInfo("TeleportIn"), new WallInfo("TeleportOut")
	};
	/// <summary>
	/// Per-wall tiling keyed by GetWallKey(type, ID), filled at the start of CreateLevel and read
	/// by CreateWallMeshObject.
	/// </summary>
	private Dictionary<int, LocalTilingInfo> m_WallTilingDictionary = new Dictionary<int, LocalTilingInfo>();

	/// <summary>
	/// Indices into m_Tutorials for the loaded level.
	/// </summary>
	private List<int> mCurrentTutorials = new List<int>(5);
	#endregion


	#region [ GENERAL ]
	public void Awake() {
	}

	/// <summary>
	/// Gives the backdrop a random texture from m_BackgroundImages; it does nothing if any piece is
	/// missing.
	/// </summary>
	public void RefreshDynamicBackground() {
		if (BackLayer1 != null && m_BackgroundImages != null && m_BackgroundImages.Length > 0 && BackLayer1.renderer != null && BackLayer1.renderer.material != null) {
			BackLayer1.renderer.material.mainTexture = m_BackgroundImages[UnityEngine.Random.Range(0, m_BackgroundImages.Length)];
		}
	}

	public void Refresh() {
		// Stays false until the chunk objects are bound below. Update keeps calling Refresh while
		// it is false, so a scene whose LevelData object cannot be found yet is tried again on
		// later frames.
		IsLoaded = false;

		if (m_MainCamera == null) {
			m_MainCamera = GameObject.Find("Main Camera");
			mCamTransform = m_MainCamera.transform;
		}

		if (Levels == null) {
			return;
		}

		if (!InStartMenu) {
			// Reloads only when the requested level differs from the one held or none is held yet.
			if (m_CurrentLevelIndex != CurrentLevel || (m_CurrentLevel == null)) {
				// Clearing m_CurrentObjects makes LoadLevel below rebind chunks. Old LevelData
				// roots are destroyed before the next scene is added, so the name lookup in
				// LoadLevel does not find a previous level's object.
				m_CurrentObjects = null;
				DestroyAllLevels();

				m_CurrentLevelIndex = CurrentLevel;
				m_CurrentLevel = new Level(Levels[CurrentLevel]);

				// Scene names are 1-based: CurrentLevel 0 loads "Level1".
				Application.LoadLevelAdditive("Level" + (CurrentLevel + 1).ToString());

				//Load Backdrop
				if (BackLayer1 != null) {
					int i;
					// Hides every backdrop child, then shows one chosen at random and restarts its
					// animation.
					for(i = 0; i < BackLayer1.transform.childCount; i++) {
						BackLayer1.transform.GetChild(i).gameObject.SetActiveRecursively(false);
					}
					
					if (BackLayer1.transform.childCount > 0) {
						int iRand = UnityEngine.Random.Range(0, BackLayer1.transform.childCount);
						GameObject tempGO = BackLayer1.transform.GetChild(iRand).gameObject;
						tempGO.SetActiveRecursively(true);

						if(tempGO.animation != null) {
							tempGO.animation.Play();
						}
					}
				}

				//Load All Tutorial
				mCurrentTutorials.Clear();
				int iTuto = 0;
				// Collects this level's tutorial indices and marks them as not yet shown;
				// GetLevelTutorial returns this list.
				for(iTuto = 0; iTuto < m_Tutorials.Length; iTuto++) {
					if(m_Tutorials[iTuto].m_LevelIndex == m_CurrentLevelIndex) {
						m_Tutorials[iTuto].m_IsAlreadyShow = false;
						mCurrentTutorials.Add(iTuto);
					}
				}

				RefreshDynamicBackground();
			}

			if(m_CurrentObjects == null) {
				// On failure IsLoaded stays false, so Update retries next frame.
				if(!LoadLevel(m_CurrentLevelIndex)) {
					return;
				}
			}
		}else {
			// The menu uses index -1 with its own asset, scene and LevelData object.
			if(m_CurrentLevelIndex != -1 || (m_CurrentLevel == null)) {
				m_CurrentObjects = null;
				DestroyAllLevels();

				m_CurrentLevelIndex = -1;
				m_CurrentLevel = new Level(Menu);

				Application.LoadLevelAdditive("LevelMenu");

				//Load Backdrop
				if (BackLayer1 != null && BackLayer1.transform != null) {
					int i;
					for(i = 0; i < BackLayer1.transform.childCount; i++) {
						BackLayer1.transform.GetChild(i).gameObject.SetActiveRecursively(false);
					}
					
					if (BackLayer1.transform.childCount > 0) {
						int iRand = UnityEngine.Random.Range(0, BackLayer1.transform.childCount);
						GameObject tempGO = BackLayer1.transform.GetChild(iRand).gameObject;
						tempGO.SetActiveRecursively(true);
						if(tempGO.animation != null) {
							tempGO.animation.Play();
						}
					}
				}

				//Load All Tutorial
				mCurrentTutorials.Clear();
				int iTuto = 0;
				for(iTuto = 0; iTuto < m_Tutorials.Length; iTuto++) {
					if(m_Tutorials[iTuto].m_LevelIndex == m_CurrentLevelIndex) {
						m_Tutorials[iTuto].m_IsAlreadyShow = false;
						mCurrentTutorials.Add(iTuto);
					}
				}

				RefreshDynamicBackground();
			}

			if(m_CurrentObjects == null) {
				if(!LoadLevel(m_CurrentLevelIndex)) {
					return;
				}
			}
		}

		IsLoaded = true;

		// Finds the chunk that holds the camera. Position 200 gives floor(200 / 90) = 2, so the
		// window covers chunks 2 to 5. The menu always starts at chunk 0.
		int iCamPos = Mathf.FloorToInt(!InStartMenu ? (Position / fWidth) : 0);

		m_CurrentRed.Clear ();
		m_CurrentBlue.Clear ();
		m_CurrentCollectables.Clear ();
		
		// The camera sits at a fixed offset from this object and is rotated about it by Position
		// degrees around z, so changing Position orbits the camera around the ring.
		Vector3 cam_pos = new Vector3 (0, -18.0f, -200.0f);
		Quaternion rot = Quaternion.Euler (0, 0, Position);
		mCamTransform.position = rot * (cam_pos - this.transform.position) + this.transform.position;
		mCamTransform.rotation = rot * Quaternion.identity;

		//Generates 4 Chunks starting 0 closer to the player:
		if (iCamPos >= 0 && iCamPos < m_CurrentObjects.Length) {
			m_CurrentChunk [0] = m_CurrentObjects [iCamPos];
		} else {
			m_CurrentChunk [0] = null;
		}
		iCamPos += 1;
		if (iCamPos >= 0 && iCamPos < m_CurrentObjects.Length) {
			m_CurrentChunk [1] = m_CurrentObjects [iCamPos];
		} else {
			m_CurrentChunk [1] = null;
		}
		iCamPos += 1;
		if (iCamPos >= 0 && iCamPos < m_CurrentObjects.Length) {
			m_CurrentChunk [2] = m_CurrentObjects [iCamPos];
		} else {
			m_CurrentChunk [2] = null;
		}
		iCamPos += 1;
		if (iCamPos >= 0 && iCamPos < m_CurrentObjects.Length) {
			m_CurrentChunk [3] = m_CurrentObjects [iCamPos];
		} else {
			m_CurrentChunk [3] = null;
		}
		
		int i2;
		/* Disable non-used Chunk */
		for (i2 = 0; i2 < 4; i2++) {
			if(m_LastChunk[i2] != null) {
				bool bDisable = false;

				for(int iJ = 0; iJ < 4; iJ++) {
					if(m_CurrentChunk[iJ] == m_LastChunk[i2]) {
						bDisable = true;
						break;
					}
				}

				if(!bDisable) {
					m_LastChunk[i2].SetActiveRecursively(false);
				}
			}

			m_LastChunk[i2] = m_CurrentChunk[i2];
		}
		
		/* Enable new Chunk */
		for (i2 = 0; i2 < 4; i2++) {
			// Switches on the window's chunks and refills the red, blue and collectable lists
			// cleared above.
			UpdateChildObjects(m_CurrentChunk[i2]);
		}

		//Update DynamicBackground
		if (BackLayer1 != null && BackLayer1.transform != null) {
			// The backdrop turns the other way and more slowly: Position 90 with BackLayerSpeed1 2
			// gives -45 degrees.
			BackLayer1.transform.rotation = Quaternion.Euler (0, 0, (-Position / BackLayerSpeed1));
		}
	}

	public void OnEnable() {
		Refresh ();
	}

	public void OnDisable() {

	}

	/// <summary>
	/// Marks every wall and bonus as visible again. Their objects come back when a later Refresh
	/// passes over their chunk, which Update triggers once Position differs from the last refreshed
	/// value.
	/// </summary>
	public void Spawn(float _fPosition) {
		Position = _fPosition;
		SetAllVisible ();
	}

	public void HideByID(int _iID) {
		// Each object that GameObjUtil.PassAll passes to the delegate and whose EnvInfo has this
		// ID is marked hidden and switched off; Refresh keeps it off through UpdateChildObjects.
		GameObjUtil.PassAll(m_LevelData, delegate(GameObject _Obj) {
			EnvInfo _info = _Obj.GetComponent<EnvInfo>();
			if(_info != null && _info.ID == _iID) {
				_info.Visible = false;
				_Obj.active = false;
			}
		});
	}

	public Environment FindTeleportOut(int _iID) {
		// Linear scan; returns the first TeleportOut environment with this ID, or null.
		foreach(Environment _Env in m_CurrentLevel.Environments) {
			if(_Env.ID == _iID && _Env.Type == EnvTypes.TeleportOut)
				return _Env;
		}

		return null;
	}

	/// <summary>
	/// Returns the live list, which each Refresh clears and refills, so a held reference sees later
	/// changes.
	/// </summary>
	public List<GameObject> GetAllVisibleRed() {
		return m_CurrentRed;
	}

	public List<GameObject> GetAllVisibleBlue() {
		return m_CurrentBlue;
	}

	public List<GameObject> GetAllVisibleCollectable() {
		return m_CurrentCollectables;
	}

	/// <summary>
	/// Parses every level asset again on each call and returns one collectable count per entry of
	/// Levels, in the same order.
	/// </summary>
	public int[] GetAllMaxCollectableByLevel() {
		int [] Result = new int[Levels.Length];

		for (int i = 0; i < Result.Length; i++) {
			Level _Level = new Level(Levels[i]);
			Result[i] = _Level.Collectables.Length;
		}

		return Result;
	}

	/// <summary>
	/// Needs a level already parsed into m_CurrentLevel.
	/// </summary>
	public int GetCollectableCount() {
		return m_CurrentLevel.Collectables.Length;
	}
	#endregion

	/// <summary>
	/// Visits the children of each chunk under m_LevelData and sets Visible on its EnvInfo or, when
	/// there is none, on its Bonus; it changes no active state itself.
	/// </summary>
	private void SetAllVisible() {
		if (m_LevelData == null)
			return;

		int i;
		int iCount;
		int iCount2;
		int j;

		iCount = m_LevelData.transform.childCount;
		for (i = 0; i < iCount; i++) {
			Transform _Child = m_LevelData.transform.GetChild(i);
			iCount2 = _Child.childCount;
			for (j = 0; j < iCount2; j++) {
				GameObject _Obj = _Child.GetChild (j).gameObject;

				EnvInfo _Info = _Obj.GetComponent<EnvInfo>();
				if(_Info != null) {
					_Info.Visible = true;
					continue;
				}

				Bonus _Bonus = _Obj.GetComponent<Bonus>();
				if(_Bonus != null) {
					_Bonus.Visible = true;
					continue;
				}
			}
		}
	}

	private void UpdateChildObjects(GameObject _Obj) {
		if (_Obj == null)
			return;

		bool Active = false;
		// Records whether the chunk has just been switched on, so its children's animations can be
		// set to the current time.
		if (!_Obj.active) {
			_Obj.active = true;
			Active = true;
		}

		int i;
		int iMax = _Obj.transform.childCount; 
		for (i = 0; i < iMax; i++) {
			bool bActive = true;
			GameObject _Child = _Obj.transform.GetChild(i).gameObject;

			if(Active && _Child.animation != null) {
				foreach(AnimationState _State in _Child.animation) {
					_State.time = Time.time;
				}
			}

			// Hidden walls and bonuses are switched off. Visible red and blue walls and visible
			// bonuses go into the lists for the getters. Children with neither component stay
			// active.
			EnvInfo _info = _Child.GetComponent<EnvInfo> ();
			if (_info != null) {
				if (!_info.Visible) {
					bActive = false;
				} else {
					if(_info.Type == EnvTypes.Blue) {
						m_CurrentBlue.Add(_Child);
					}else if(_info.Type == EnvTypes.Red) {
						m_CurrentRed.Add(_Child);
					}
				}
			} else {
				Bonus _bonus = _Child.GetComponent<Bonus>();
				if(_bonus != null) {
					if(!_bonus.Visible) {
						bActive = false;
					}else {
						m_CurrentCollectables.Add(_Child);
					}
				}
			}

			// SetActiveRecursively runs only when the state actually changes.
			if (_Child.active != bActive){
				_Child.SetActiveRecursively(bActive);
			}
		} 
	}

	void Start () {
	
	}
	
	void Update () {
		// Refreshes when Position moved, when the menu/level choice no longer matches what is
		// loaded, when no level is held, or while the last load did not finish.
		if (this.mf_LastPositionUpdate != this.Position
		    || ((InStartMenu && m_CurrentLevelIndex != -1)
		    || ((!InStartMenu && m_CurrentLevelIndex != CurrentLevel) 
		    || m_CurrentLevel == null)) || !IsLoaded)
		{
			mf_LastPositionUpdate = Position;
			Refresh ();
		}
	}

	public bool LoadLevel(int _iLevelIndex) {
		// LevelData objects use a 1-based number ("LevelData 1" for index 0), while chunk children
		// keep the 0-based index ("Level 0 - 0"); the menu's chunks are "Level -1 - n".
		if (_iLevelIndex == -1) {
			m_LevelData = GameObject.Find ("LevelData Menu");
		} else {
			m_LevelData = GameObject.Find ("LevelData " + (_iLevelIndex + 1));
		}

		if (m_LevelData == null)
			return false;

		// Rounds the chunk count up: Size 200 gives ceil(200 / 90) = 3 chunks.
		int iChunks = Mathf.CeilToInt(m_CurrentLevel.Size / fWidth);
		m_CurrentObjects = new GameObject[iChunks];

		int i;
		for (i = 0; i < iChunks; i++) {
			m_CurrentObjects[i] = m_LevelData.transform.FindChild("Level " + _iLevelIndex + " - " + i).gameObject;
		}

		return true;
	}

	#region [LevelMesh Creation Function]

	/// <summary>
	/// Puts the wall type in the top 8 bits and the ID in the low 24: type 3 with ID 5 gives
	/// 0x03000005. Only the low 24 bits of the ID count, so IDs that differ only above them share a
	/// key.
	/// </summary>
	public static int GetWallKey(int _iType, int _iID) {
		return ((_iType & 0xFF) << 24) | (_iID & 0xFFFFFF);
	}

	/// <summary>
	/// Builds every chunk object of the held level under this object: per chunk it fills the grid,
	/// makes wall meshes, colliders and outlines per type and ID, adds collectables, then
	/// deactivates the chunk and rotates it into place.
	/// </summary>
	public void CreateLevel(int _iLevelIndex) {
		m_WallTilingDictionary.Clear();

		//Reset All Tutorial
		mCurrentTutorials.Clear();
		// Lists this level's tutorials but, unlike Refresh, leaves their shown flags alone.
		int iTuto = 0;
		for(iTuto = 0; iTuto < m_Tutorials.Length; iTuto++) {
			if(m_Tutorials[iTuto].m_LevelIndex == _iLevelIndex) {
				mCurrentTutorials.Add(iTuto);
			}
		}

		//Create Texture Offset
		for (int i = 0; i < iMaxWallType; i++) {
			m_WallRenderSettings[i].m_CurrentTiling1 = new Vector2(0, 1);
			m_WallRenderSettings[i].m_CurrentTiling2 = new Vector2(0, 1);
		}

		// For types with local-space texture coordinates, one tiling entry is made per type and
		// ID, taken from that wall's own extent. Later environments with the same key are skipped.
		foreach(Environment _Env in m_CurrentLevel.Environments) {
			if(m_WallRenderSettings[(int)_Env.Type].m_LocalSpaceTexCoords) {
				int _WallKey = GetWallKey((int)_Env.Type, _Env.ID);

				if(m_WallTilingDictionary.ContainsKey(_WallKey)) {
					continue;
				}
				
				LocalTilingInfo _NewInfo = new LocalTilingInfo();
				_NewInfo.vMultiplier = _Env.End - _Env.Start;
				// Flip is chosen when the wall is wider, counted in 5-degree columns, than it is
				// tall. Start (0,10) and End (30,12) give 30/5 = 6 > 2, so it flips with
				// multiplier (1/2, 5/30). Start (0,10) and End (10,30) give 2 > 20, which is
				// false, so the multiplier is (5/10, 1/20).
				_NewInfo.bFlip = (_NewInfo.vMultiplier.x / fChunkSize) > _NewInfo.vMultiplier.y;

				if(_NewInfo.bFlip) {
					_NewInfo.vMultiplier.x = 1.0f / _NewInfo.vMultiplier.y;
					_NewInfo.vMultiplier.y = fChunkSize / (_Env.End.x - _Env.Start.x);
					_NewInfo.vCurTiling1.Set(0, 0);
					_NewInfo.vCurTiling2.Set(0, 0);
				}else {
					_NewInfo.vMultiplier.x = fChunkSize / _NewInfo.vMultiplier.x;
					_NewInfo.vMultiplier.y = 1.0f / _NewInfo.vMultiplier.y;
					_NewInfo.vCurTiling1.Set(0, 1);
					_NewInfo.vCurTiling2.Set(0, 1);
				}

				m_WallTilingDictionary.Add(_WallKey, _NewInfo);
			}
		}

		int iChunks = Mathf.CeilToInt(m_CurrentLevel.Size / fWidth); 
		m_CurrentObjects = new GameObject[iChunks];

		for(int iChunk = 0 ; iChunk < iChunks; iChunk++) {
			// Any earlier chunk object with the same name under this object is destroyed first, so
			// rebuilding replaces it instead of duplicating it. The loop variable iChunk hides the
			// grid-size constant of the same name.
			Transform tempTransform = this.transform.FindChild("Level " + _iLevelIndex + " - " + iChunk);
			if(tempTransform != null) {
				GameObject.DestroyImmediate(tempTransform.gameObject);
			}

			//Create New Object
			GameObject _Obj = new GameObject ();
			_Obj.isStatic = true;
			_Obj.name = "Level " + _iLevelIndex + " - " + iChunk;
			_Obj.transform.parent = this.transform;

			//Create Mesh Object For Collision
			MeshCollider _Collider = _Obj.AddComponent<MeshCollider> ();
			// An empty placeholder that UpdateEnvColMesh replaces.
			_Collider.sharedMesh = new Mesh ();

			//Add EnvInfo
			_Obj.AddComponent<EnvInfo> ();

			//Disable child
			_Obj.active = false;

			m_CurrentObjects[iChunk] = _Obj;

			//Generate Grid
			FillGrid(iChunk * fWidth);

			// Type 0 is rendered for every ID (-1 matches any) into the chunk object itself, while
			// its collision is built only for type-0 cells with ID 0.
			CreateWallMeshObject(0, -1, _Obj);
			UpdateEnvColMesh(_Obj, 0, 0);

			// Every other type present in this chunk gets one child per distinct ID, on layer 10 +
			// type, with its own collider, EnvInfo and outline.
			for(int i = 1; i < Level.NameColTypes.Length; i++) {
				if(GetCountType(i) > 0) {
					int [] _IDList = GetIDByType(i);

					foreach(int _ID in _IDList) {
						GameObject _myGO = CreateWallMeshObject(i, _ID, _Obj);
						_myGO.isStatic = true;
						_myGO.layer = 10 + i;
						_myGO.active = true;

						_Collider = _myGO.AddComponent<MeshCollider> ();
						_Collider.sharedMesh = new Mesh ();

						EnvInfo _info = _myGO.AddComponent<EnvInfo> ();
						_info.ID = _ID;
						_info.Type = (EnvTypes)i;

						//Copy Properties From Map
						for(int _loop = 0; _loop < m_CurrentLevel.Environments.Length; _loop++) {
							if(m_CurrentLevel.Environments[_loop].ID == _ID) {
								_info.IDDestination = m_CurrentLevel.Environments[_loop].IDDestination;
								break;
							}
						}
						
						Update2DPoly(_info, i, _ID);
						UpdateEnvColMesh(_myGO, i, _ID);
					}
				}
			}

			#region Add Collectable
			if(this.Collectable != null) {
				// Collectable bounds are the chunk's 90-degree span, aligned down to 5 degrees,
				// and rows 1 to 50. The angles are converted to radians because collectable
				// positions are compared against them in radians.
				Vector2 vLowBound = new Vector2(Mathf.Floor((iChunk * fWidth) / fChunkSize) * fChunkSize, 1);
				Vector2 vHiBound = new Vector2(vLowBound.x + fWidth, iGridMaxY);
				
				int Count = m_CurrentLevel.Collectables.Length;

				vLowBound.x = vLowBound.x * Mathf.Deg2Rad;
				vHiBound.x = vHiBound.x * Mathf.Deg2Rad;

				for(int i = 0; i < Count; i++) {
					Vector2 _Pos = m_CurrentLevel.Collectables[i].Pos;

					if(_Pos.x < vLowBound.x || _Pos.x >= vHiBound.x) continue;
					if(_Pos.y < vLowBound.y || _Pos.y >= vHiBound.y) continue;

					// Makes the angle relative to the chunk start (PI/2 per chunk) and converts
					// from polar to local x/y the same way the wall meshes do, turning clockwise.
					// Chunk 1 with Pos (PI/2 + 0.1, 20) lands near (-2.0, 19.9).
					_Pos.x -= iChunk * (Mathf.PI / 2);
					_Pos = new Vector2(Mathf.Sin(-_Pos.x) * _Pos.y, Mathf.Cos(-_Pos.x) * _Pos.y);

					GameObject tempGO;

					tempGO = (GameObject)GameObject.Instantiate(Collectable);
					tempGO.transform.position = new Vector3(_Pos.x, _Pos.y, 0.0f);
					tempGO.transform.rotation = Quaternion.identity;
					tempGO.transform.parent = _Obj.transform;
				}
			}
			#endregion
				
			// The chunk is switched off and only then rotated to its place on the ring, fWidth *
			// iChunk + StartAngle degrees, carrying its meshes and collectables with it.
			_Obj.SetActiveRecursively (false);
			_Obj.transform.rotation = Quaternion.Euler (0, 0, fWidth * iChunk + StartAngle);
		}
	}

	public void DestroyAllLevels() {
		// Destroys every root object whose name starts with "LevelData", which covers both the
		// menu's object and the level objects.
		GameObject[] rootGameObjects = GameObjUtil.GetAllRootObjects ();

		foreach (GameObject _GO in rootGameObjects) {
			if(_GO.name.StartsWith("LevelData")) {
				GameObject.DestroyImmediate (_GO);
			}
		}
	}

	private void FillGrid(float position) {
		// Empties the grid: int.MaxValue is the empty type that no wall type matches.
		for(int i = 0; i < iChunk; i++) {
			grid[i] = int.MaxValue;
			gridID[i] = 0;
		}

		// The window starts at this chunk's angle, rounded down to a 5-degree column, and spans
		// fWidth degrees and rows 1 to 50.
		Vector2 vStartPos = new Vector2 (Mathf.Floor (position / fChunkSize) * fChunkSize, iGridMinY);
        Vector2 vEndPos = new Vector2(vStartPos.x + fWidth, iGridMaxY);

		Vector2 _Start = Vector2.zero, _End = Vector2.zero;

		int iCount = m_CurrentLevel.Environments.Length;
		for (int i = 0; i < iCount; i++) {
			_Start.x = Mathf.Max(vStartPos.x, m_CurrentLevel.Environments[i].Start.x);
			_End.x = Mathf.Min(vEndPos.x, m_CurrentLevel.Environments[i].End.x);
            if (_Start.x == _End.x) continue;

            _Start.y = Mathf.Max(vStartPos.y, m_CurrentLevel.Environments[i].Start.y);
            _End.y = Mathf.Min(vEndPos.y, m_CurrentLevel.Environments[i].End.y);

            int iMinY = Mathf.Max(Mathf.RoundToInt(_Start.y), iGridMinY);
            int iMaxY = Mathf.Min(Mathf.RoundToInt(_End.y), iGridMaxY);
            if (iMinY == iMaxY) continue;

            // Clipped edges become column numbers. Chunk 1 starts at 90, so an environment from
            // (100, 3.4) to (120, 10) fills columns round(10/5) = 2 to 5 and rows round(3.4) = 3
            // to 9. An environment outside the window gives min > max, and the loops add nothing.
            int iMinX = Mathf.RoundToInt((_Start.x - vStartPos.x) / fChunkSize);
            int iMaxX = Mathf.RoundToInt((_End.x - vStartPos.x) / fChunkSize);

			// Later environments overwrite earlier ones where they overlap.
			for (int x = iMinX; x < iMaxX; x++) {
				for (int y = iMinY; y < iMaxY; y++) {
					int iIndex = x * iGridSize + (y - iGridMinY);

					grid[iIndex] = (int)m_CurrentLevel.Environments[i].Type;
					gridID[iIndex] = m_CurrentLevel.Environments[i].ID;
				}
			}
		}
	}

	/// <summary>
	/// Builds one render mesh for wall type iWallType (and ID iWallID, or any ID when -1) over the
	/// current grid. Consecutive matching rows in a column merge into one quad, with UVs taken from
	/// running tiling offsets.
	/// </summary>
	private GameObject CreateWallMeshObject(int iWallType, int iWallID, GameObject parentObj) {
		WallInfo _WallSetting = m_WallRenderSettings[iWallType];

		Vector2 vCurrentTiling1 = _WallSetting.m_CurrentTiling1;
		Vector2 vCurrentTiling2 = _WallSetting.m_CurrentTiling2;
		Vector2 vUVTiling = _WallSetting.m_Tiling1;
		Vector2 vUVTiling2 = _WallSetting.m_Tiling2;
		LocalTilingInfo _Info = null;

		// Local-space walls scale their UV step by the wall's multiplier and start from the
		// offsets stored for that wall.
		if(_WallSetting.m_LocalSpaceTexCoords) {
			int iTilingInfoKey = GetWallKey(iWallType, iWallID);
			if(m_WallTilingDictionary.TryGetValue(iTilingInfoKey, out _Info)) {
				vCurrentTiling1 = _Info.vCurTiling1;
				vCurrentTiling2 = _Info.vCurTiling2;
				vUVTiling.x *= _Info.vMultiplier.x;
				vUVTiling.y *= _Info.vMultiplier.y;
				vUVTiling2.x *= _Info.vMultiplier.x;
				vUVTiling2.y *= _Info.vMultiplier.y;
			}
		}

		GameObject go = new GameObject();
		go.isStatic = true;
		go.name = "WallMesh Type " + iWallType + " ID " + iWallID;
		go.transform.parent = parentObj.transform;

		MeshFilter filter = go.AddComponent<MeshFilter>();
		filter.sharedMesh = new Mesh();

		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		renderer.castShadows = false;
		renderer.receiveShadows = false;

		go.renderer.sharedMaterial = _WallSetting.m_Material;
		go.layer = 10;

		List<Vector3> verts = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<Vector2> uvs2 = new List<Vector2>();
		List<Color> colors = new List<Color>();
		List<int> triangles = new List<int>();

		// Column edges lie on unit vectors at 5-degree steps turning clockwise from +y: p0 is the
		// column's start edge and p1 its end edge.
		float deg = 0;
		float step = 5 * Mathf.Deg2Rad;

		Vector2 p0 = new Vector2(Mathf.Sin(deg), Mathf.Cos(deg));
		Vector2 p1 = new Vector2(0.0f, 0.0f);

		int iTriIndex = 0;
		for(int l = 0; l < iLineChunk; l++) {
			deg -= step;

			p1.Set(Mathf.Sin(deg), Mathf.Cos(deg));

			//UVCoord
			if(_Info != null && _Info.bFlip) {
				vCurrentTiling1.x = 0; vCurrentTiling2.x = 0;
			}else {
				vCurrentTiling1.y = 1; vCurrentTiling2.y = 1;
			}

			bool bAdd = false;

			for(int i = 1; i < iGridMaxY; i++) {
				int iIndex = GetGridValue(l, i);
				int iIDIndex = GetGridIDValue(l, i);

				if(iIndex != iWallType || (iWallID != -1 && iIDIndex != iWallID)) {
					// Without local tiling, the texture keeps moving down over gaps, so rows keep
					// their place in a texture shared by the whole ring.
					if(_Info == null) {
						vCurrentTiling1.y -= vUVTiling.y;
						vCurrentTiling2.y -= vUVTiling2.y;
					}

					continue;
				}

				bAdd = true;

				int iStart = i;
				float fTileIndex = vCurrentTiling1.y;
				float fTileIndex2 = vCurrentTiling2.y;

				if(_Info != null && _Info.bFlip) {
					vCurrentTiling1.x += vUVTiling.x;
					vCurrentTiling2.x += vUVTiling2.x;
				}else {
					vCurrentTiling1.y -= vUVTiling.y;
					vCurrentTiling2.y -= vUVTiling2.y;
				}

				//Check Next Item
				while(i < iGridMaxY && GetGridValue(l, i + 1) == (iWallType) && (iWallID == -1 || GetGridIDValue(l, i + 1) == iWallID)) {
					i++;


					if(_Info != null && _Info.bFlip) {
						vCurrentTiling1.x += vUVTiling.x;
						vCurrentTiling2.x += vUVTiling2.x;
					}else {
						vCurrentTiling1.y -= vUVTiling.y;
						vCurrentTiling2.y -= vUVTiling2.y;
					}
				}
				
				//Store For Quad Creation
				Vector3 newP0 = p0 * iStart;
				Vector3 newP2 = p1 * iStart;
				Vector3 newP1 = p0 * (i + 1);
				Vector3 newP3 = p1 * (i + 1);

				verts.Add(newP0);
				verts.Add(newP1);
				verts.Add(newP2);
				verts.Add(newP3);

				colors.Add(_WallSetting.m_VertexColor);
				colors.Add(_WallSetting.m_VertexColor);
				colors.Add(_WallSetting.m_VertexColor);
				colors.Add(_WallSetting.m_VertexColor);

				if(_Info != null && _Info.bFlip) {
					uvs.Add(new Vector2(0, vCurrentTiling1.y)); 
					uvs.Add(new Vector2(vCurrentTiling1.x, vCurrentTiling1.y));
					uvs.Add(new Vector2(0, vCurrentTiling1.y + vUVTiling.y));
					uvs.Add(new Vector2(vCurrentTiling1.x, vCurrentTiling1.y + vUVTiling.y));

					uvs2.Add(new Vector2(0, vCurrentTiling2.y));
					uvs2.Add(new Vector2(vCurrentTiling2.x, vCurrentTiling2.y));
					uvs2.Add(new Vector2(0, vCurrentTiling2.y + vUVTiling2.y));
					uvs2.Add(new Vector2(vCurrentTiling2.x, vCurrentTiling2.y + vUVTiling2.y));
				}else {
					// Non-flipped v runs from the row where the run starts to the current offset.
					// With tiling (1,1), rows 1 and 2 empty and rows 3 to 5 filled, v goes from -1
					// to -4.
					uvs.Add(new Vector2(vCurrentTiling1.x, fTileIndex)); 
					uvs.Add(new Vector2(vCurrentTiling1.x, vCurrentTiling1.y));
					uvs.Add(new Vector2(vCurrentTiling1.x + vUVTiling.x, fTileIndex));
					uvs.Add(new Vector2(vCurrentTiling1.x + vUVTiling.x, vCurrentTiling1.y));

					uvs2.Add(new Vector2(vCurrentTiling2.x, fTileIndex2));
					uvs2.Add(new Vector2(vCurrentTiling2.x, vCurrentTiling2.y));
					uvs2.Add(new Vector2(vCurrentTiling2.x + vUVTiling2.x, fTileIndex2));
					uvs2.Add(new Vector2(vCurrentTiling2.x + vUVTiling2.x, vCurrentTiling2.y));
				}

				// Two triangles per quad over the four vertices added above: (0,2,1) and (2,3,1).
				triangles.Add(iTriIndex);
				triangles.Add(iTriIndex + 2);
				triangles.Add(iTriIndex + 1);

				triangles.Add(iTriIndex + 2);
				triangles.Add(iTriIndex + 3);
				triangles.Add(iTriIndex + 1);

				iTriIndex += 4;
			}

			//Set Continue
			p0 = p1;

			// Moves the texture across to the next column. Local-space walls move only after
			// columns they appear in. Offsets past 64 are reduced by 64 to keep them bounded.
			if(!_WallSetting.m_LocalSpaceTexCoords || bAdd) {
				if(_Info != null && _Info.bFlip) {
					vCurrentTiling1.y += vUVTiling.y; vCurrentTiling2.y += vUVTiling2.y;
					if(vCurrentTiling1.y > 64) vCurrentTiling1.y -= 64; 
					if(vCurrentTiling2.y > 64) vCurrentTiling2.y -= 64; 
				}else {
					vCurrentTiling1.x += vUVTiling.x; vCurrentTiling2.x += vUVTiling2.x;
					if(vCurrentTiling1.x > 64) vCurrentTiling1.x -= 64; 
					if(vCurrentTiling2.x > 64) vCurrentTiling2.x -= 64; 
				}
			}
		}

		_WallSetting.m_CurrentTiling1 = vCurrentTiling1;
		_WallSetting.m_CurrentTiling2 = vCurrentTiling2;

		// LocalTilingInfo is a reference held in m_WallTilingDictionary, so the same wall in the
		// next chunk continues from these offsets.
		if(_Info != null) {
			_Info.vCurTiling1 = vCurrentTiling1;
			_Info.vCurTiling2 = vCurrentTiling2;
		}

		filter.sharedMesh.Clear();
		// Vertices are set before triangles so every triangle index refers to an existing vertex;
		// colors and UVs have four entries per quad, matching the vertices.
		filter.sharedMesh.vertices = verts.ToArray();

		if(_WallSetting.m_GenVertexColor) {
			filter.sharedMesh.colors = colors.ToArray();
		}

		if(_WallSetting.m_GenTexCoord1) {
			filter.sharedMesh.uv = uvs.ToArray();
		}

		if(_WallSetting.m_GenTexCoord2) {
			filter.sharedMesh.uv2 = uvs2.ToArray();
		}

		filter.sharedMesh.triangles = triangles.ToArray();

		filter.sharedMesh.RecalculateBounds();

		return go;
	}

	/// <summary>
	/// Builds the 2D outline of one type and ID in the chunk's local frame. Inner corners are
	/// appended at the end and outer corners inserted at the front, so the list walks the outer
	/// edge backwards and the inner edge forwards. Rows 3 to 5 in columns 0 and 1 give outer end1,
	/// outer end0, outer start0, inner start0, inner end0, inner end1.
	/// </summary>
	private void Update2DPoly(EnvInfo info, int iColType, int iColID) {
		List<Vector2> vPoints = new List<Vector2>();

		Vector3 p0 = new Vector3 (); Vector3 p1 = new Vector3 ();
		Vector3 p2 = new Vector3 (); Vector3 p3 = new Vector3 ();

		float deg = 0;
		float step = 5 * Mathf.Deg2Rad;
		
		float lastSin = Mathf.Sin (deg), lastCos = Mathf.Cos (deg);
		float thisSin, thisCos;

		for(int l = 0; l < iLineChunk; l++) {
			deg -= step;

			thisSin = Mathf.Sin(deg);
			thisCos = Mathf.Cos(deg);

			// At row 1 the start edge's corners lie at radius 1 (p0) and 2 (p1), and the end
			// edge's at 1 (p2) and 2 (p3); each row then adds one unit along both edges.
			p0.x = lastSin * 1;
			p0.y = lastCos * 1;
			p1.x = lastSin * (1+1);
			p1.y = lastCos * (1+1);

			p2.x = thisSin * 1;
			p2.y = thisCos * 1;
			p3.x = thisSin * (1+1);
			p3.y = thisCos * (1+1);
			
			for(int i = 1; i < iGridMaxY; i++) {
				int iIndex = GetGridValue(l, i);
				int iIDIndex = GetGridIDValue(l, i);

				if(iIndex == iColType && iIDIndex == iColID) {
					// Inner start and end corners of the run, kept before the run is extended.
					Vector2 vTemp0 = p0;
					Vector2 vTemp1 = p2;

					//Check Next Item
					while(iIndex == GetGridValue(l, i + 1) && iColID == GetGridIDValue(l, i + 1)) {
						i++;

						p0.x += lastSin;
						p0.y += lastCos;
						p1.x += lastSin;
						p1.y += lastCos;

						p2.x += thisSin;
						p2.y += thisCos;
						p3.x += thisSin;
						p3.y += thisCos;
					}

					if(vPoints.Count == 0) {
						vPoints.Add(p1);
						vPoints.Add(vTemp0);
					}
					vPoints.Add(vTemp1);
					vPoints.Insert(0, p3);
				}

				// Advances all corners one row outward, whether or not the row matched.
				p0.x += lastSin;
				p0.y += lastCos;
				p1.x += lastSin;
				p1.y += lastCos;
				
				p2.x += thisSin;
				p2.y += thisCos;
				p3.x += thisSin;
				p3.y += thisCos;
			}

			lastSin = thisSin; lastCos = thisCos;
		}

		info.Poly = vPoints.ToArray ();
	}

	/// <summary>
	/// Rows or columns outside the grid return int.MaxValue, the same as empty, so neighbours past
	/// the chunk's edges count as empty.
	/// </summary>
	private int GetGridValue(int x, int y) {
		//left and top
		if (y < iGridMinY || y >= iGridMaxY) return int.MaxValue;
		if (x < 0 || x >= iLineChunk) return int.MaxValue;

		return grid [x * iGridSize + (y - iGridMinY)];
	}
	
	private int GetGridIDValue(int x, int y) {
		//left and top
		if (y < iGridMinY || y >= iGridMaxY) return int.MaxValue;
		if (x < 0 || x >= iLineChunk) return int.MaxValue;
		
		return gridID [x * iGridSize + (y - iGridMinY)];
	}

	/// <summary>
	/// Builds a closed collision strip for one type and ID from z -1 to +1. Each cell emits a face
	/// only toward a neighbour of a different type or ID, so cells with matching neighbours on all
	/// four sides add nothing. The result replaces the collider's mesh.
	/// </summary>
	private void UpdateEnvColMesh(GameObject obj, int iColType, int iColID) {
		MeshCollider _Collider = obj.GetComponent<MeshCollider> ();
		if (_Collider == null) {
			_Collider = obj.AddComponent<MeshCollider> ();
		}

		List<Vector3> verts = new List<Vector3>();
		List<int> triangles = new List<int>();

		Vector3 p0 = new Vector3();
		Vector3 p1 = new Vector3();
		Vector3 p2 = new Vector3();
		Vector3 p3 = new Vector3();

		int vertIndex = 0;
		int trisIndex = 0;

		float deg = 0;
		float step = 5 * Mathf.Deg2Rad;

		float lastSin = Mathf.Sin(deg), lastCos = Mathf.Cos(deg), thisSin, thisCos;

		/* Loop around 360 degrees */
		int l;
		for(l = 0; l < iLineChunk; l++)
		{
			deg -= step;
			thisSin = Mathf.Sin(deg);
			thisCos = Mathf.Cos(deg);

			p0.x = lastSin * 1;
			p0.y = lastCos * 1;
			p1.x = lastSin * 2;
			p1.y = lastCos * 2;

			p2.x = thisSin * 1;
			p2.y = thisCos * 1;
			p3.x = thisSin * 2;
			p3.y = thisCos * 2;
			
			/* Loop vertically */
			for(int i = 1; i < iGridMaxY; i++) {
				int iIndex = GetGridValue(l, i);
				int iIDIndex = GetGridIDValue(l, i);
				
				if(iIndex == iColType && iIDIndex == iColID) {
					// Top is the next row outward, bottom the next row inward, and left and right
					// are the previous and next columns.
					int iOtherTypeTop = GetGridValue(l, i + 1);
					int iOtherTypeBottom = GetGridValue(l, i - 1);
					int iOtherTypeLeft = GetGridValue(l - 1, i);
					int iOtherTypeRight = GetGridValue(l + 1, i);
					int iOtherIDTop = GetGridIDValue(l, i + 1);
					int iOtherIDBottom = GetGridIDValue(l, i - 1);
					int iOtherIDLeft = GetGridIDValue(l - 1, i);
					int iOtherIDRight = GetGridIDValue(l + 1, i);
					
					
					// Slots 0-3 are the cell's corners at z -1 and slots 4-7 the same corners at z
					// +1. A corner gets an index only when one of its two faces will be emitted,
					// so no triangle below refers to -1.
					int [] ArrayVertex = new int[] {
						-1, -1, -1, -1, -1, -1, -1, -1
					};

					if(iOtherTypeBottom != iColType || iOtherTypeLeft != iColType || iOtherIDBottom != iColID || iOtherIDLeft != iColID) {
						//Bottom-Left
						ArrayVertex[0] = vertIndex++;
					}
					
					if(iOtherTypeTop != iColType || iOtherTypeLeft != iColType || iOtherIDTop != iColID || iOtherIDLeft != iColID) {
						//Top-Left
						ArrayVertex[1] = vertIndex++;
					}

					if(iOtherTypeBottom != iColType || iOtherTypeRight != iColType || iOtherIDBottom != iColID || iOtherIDRight != iColID) {
						//Bottom-Right
						ArrayVertex[2] = vertIndex++;
					}

					if(iOtherTypeTop != iColType || iOtherTypeRight != iColType || iOtherIDTop != iColID || iOtherIDRight != iColID) {
						//Top-Right
						ArrayVertex[3] = vertIndex++;
					}
					
					if(iOtherTypeBottom != iColType || iOtherTypeLeft != iColType || iOtherIDBottom != iColID || iOtherIDLeft != iColID) {
						//Bottom-Left
						ArrayVertex[4] = vertIndex++;
					}
					
					if(iOtherTypeTop != iColType || iOtherTypeLeft != iColType || iOtherIDTop != iColID || iOtherIDLeft != iColID) {
						//Top-Left
						ArrayVertex[5] = vertIndex++;
					}
					
					if(iOtherTypeBottom != iColType || iOtherTypeRight != iColType || iOtherIDBottom != iColID || iOtherIDRight != iColID) {
						//Bottom-Right
						ArrayVertex[6] = vertIndex++;
					}
					
					if(iOtherTypeTop != iColType || iOtherTypeRight != iColType || iOtherIDTop != iColID || iOtherIDRight != iColID) {
						//Top-Right
						ArrayVertex[7] = vertIndex++;
					}

					/* Add Quads Information here */
					if(iOtherTypeBottom != iColType || iOtherIDBottom != iColID) {
						//Bottom Quad
						triangles.Add(ArrayVertex[4]);
						triangles.Add(ArrayVertex[2]);
						triangles.Add(ArrayVertex[0]);
						
						triangles.Add(ArrayVertex[4]);
						triangles.Add(ArrayVertex[6]);
						triangles.Add(ArrayVertex[2]);

						trisIndex += 6;
					}
					
					if(iOtherTypeTop != iColType || iOtherIDTop != iColID) {
						//Top Quad
						triangles.Add(ArrayVertex[5]);
						triangles.Add(ArrayVertex[1]);
						triangles.Add(ArrayVertex[3]);
						triangles.Add(ArrayVertex[3]);
						triangles.Add(ArrayVertex[7]);
						triangles.Add(ArrayVertex[5]);

						trisIndex += 6;
					}

					if(iOtherTypeLeft != iColType || iOtherIDLeft != iColID) {
						//Left Quad
						triangles.Add(ArrayVertex[0]);
						triangles.Add(ArrayVertex[1]);
						triangles.Add(ArrayVertex[4]);
						triangles.Add(ArrayVertex[1]);
						triangles.Add(ArrayVertex[5]);
						triangles.Add(ArrayVertex[4]);

						trisIndex += 6;
					}
					
					if(iOtherTypeRight != iColType || iOtherIDRight != iColID) {
						//Right Quad
						triangles.Add(ArrayVertex[6]);
						triangles.Add(ArrayVertex[3]);
						triangles.Add(ArrayVertex[2]);
						triangles.Add(ArrayVertex[6]);
						triangles.Add(ArrayVertex[7]);
						triangles.Add(ArrayVertex[3]);

						trisIndex += 6;
					}

					// Vertices are added in slot order 0 to 7, the same order the indices were
					// handed out above; the two orders must stay the same or indices point at the
					// wrong corners.
					if(ArrayVertex[0] != -1) {
						verts.Add(new Vector3(p0.x, p0.y, -1.0f));
					}
						
					if(ArrayVertex[1] != -1) {
						verts.Add(new Vector3(p1.x, p1.y, -1.0f));
					}
					
					if(ArrayVertex[2] != -1) {
						verts.Add(new Vector3(p2.x, p2.y, -1.0f));
					}
					
					if(ArrayVertex[3] != -1) {
						verts.Add(new Vector3(p3.x, p3.y, -1.0f));
					}
					
					if(ArrayVertex[4] != -1) {
						verts.Add(new Vector3(p0.x, p0.y, 1.0f));
					}
					
					if(ArrayVertex[5] != -1) {
						verts.Add(new Vector3(p1.x, p1.y, 1.0f));
					}
					
					if(ArrayVertex[6] != -1) {
						verts.Add(new Vector3(p2.x, p2.y, 1.0f));
					}
					
					if(ArrayVertex[7] != -1) {
						verts.Add(new Vector3(p3.x, p3.y, 1.0f));
					}
				}
				
				/* for next block */
				p0.x += lastSin;
				p0.y += lastCos;
				p1.x += lastSin;
				p1.y += lastCos;
				
				p2.x += thisSin;
				p2.y += thisCos;
				p3.x += thisSin;
				p3.y += thisCos;
			}
			lastSin = thisSin; lastCos = thisCos;
		}

		Mesh newMesh = new Mesh();
		newMesh.Clear();
		newMesh.vertices = verts.ToArray();
		newMesh.triangles = triangles.ToArray();
		newMesh.RecalculateNormals();
		newMesh.RecalculateBounds();

		// The old mesh is swapped out before it is destroyed, which also disposes of the empty
		// placeholder from CreateLevel.
		Mesh oldMesh = _Collider.sharedMesh;
		_Collider.sharedMesh = newMesh;
		if (oldMesh != null) {
			GameObject.DestroyImmediate (oldMesh);
		}
	}

	/// <summary>
	/// Counts grid cells of this type across the whole chunk grid.
	/// </summary>
	private int GetCountType(int iColType) {
		int iFind = 0;
		for(int i = 0; i < grid.Length; i++) {
			if(grid[i] == iColType) {
				iFind++;
			}
		}
		return iFind;
	}

	/// <summary>
	/// Returns each ID found among cells of this type once, in the order first seen.
	/// </summary>
	private int []GetIDByType(int iColType) {
		int index = -1;
		List<int> IDList = new List<int>(10);
		foreach(int _ID in gridID) {
			index++;
			if(iColType != grid[index]) continue;

			bool bFound = false;
			foreach(int _iID in IDList) {
				if(_ID == _iID) {
					bFound = true;
					break;
				}
			}
			
			if(!bFound) {
				IDList.Add(_ID);
			}
		}
		
		return IDList.ToArray();
	}
	#endregion

	/// <summary>
	/// Returns 0 until a level has been parsed.
	/// </summary>
	public float GetLevelSize() {
		if(m_CurrentLevel == null) {
			return 0.0f;
		}

		return m_CurrentLevel.Size;
	}

	/// <summary>
	/// Returns the live list that Refresh and CreateLevel rebuild.
	/// </summary>
	public List<int> GetLevelTutorial() {
		return mCurrentTutorials;
	}
}
