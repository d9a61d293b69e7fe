/*
 * Runs the game's screen flow as a state machine with four states: a startup wait with a fade, the
 * menu, play and an end-of-level screen. Start builds each state from its update, enter and exit
 * callbacks, and SetNextState switches between them. Menu pages are swapped by a flip animation:
 * SetNextPageMenu sets the target page, and UpdateMenuEffect rotates the old and new pages until
 * m_CurrentPage equals m_NextPage. Progress and settings live in PlayerPrefs, where a level's
 * BestScore of float.MinValue marks it as not yet completed and keeps the next level locked.
 * End-screen buttons only record m_NextState, and UpdateEndScreen applies it once no page is
 * showing.
 */
using UnityEngine;

public class GameManager : StateMachineBehaviour
{
	/// <summary>
	/// Returns false for the four listed device generations and true for any other value.
	/// </summary>
	public static bool IsAFastPlatform()
	{
		return !(iPhoneSettings.generation == iPhoneGeneration.iPhone4
		|| iPhoneSettings.generation == iPhoneGeneration.iPodTouch4Gen
		|| iPhoneSettings.generation == iPhoneGeneration.iPad1Gen
		|| iPhoneSettings.generation == iPhoneGeneration.iPhone3GS);
	}

	/// <summary>
	/// Written by SpawnTo and read by EnterInGame, unless mbSkipLevelToLoad tells EnterInGame to
	/// keep the current level.
	/// </summary>
	private int m_LevelToLoad;
	/// <summary>
	/// Makes EnterMenu open the level selector instead of the start screen; EnterMenu clears it
	/// after use.
	/// </summary>
	private bool mbShowLevelSelector = false;

	public Player		m_Player;
	public LevelManager	m_LevelManager;

	public GameObject	m_MainMenu;
	public GameObject	m_PauseMenu;
	public GameObject	m_OptionMenu;
	public GameObject	m_EndScreenMenu;
	public	GameObject	m_PauseButton;
	public	GameObject	m_RestartButton;
	public	GameObject	m_HomeButton;
	public GameObject	m_GlobalTextScore;
	public GameObject	m_GlobalTotalScore;

	public GameObject	m_Score;
	public GameObject	m_ScoreText;
	public GameObject	m_CollectableText;
	public GameObject	m_LevelText;
	public GameObject	m_RightButton;
	public GameObject	m_LeftButton;

	public GameObject	m_ButtonLevelHome;

	public GameObject	m_GameCenter;
	public GameObject	m_About;

	public AudioClip	m_SFXTestSound;

	private UISlider	mMusicSlider;
	private UISlider	mSoundSlider;

	private SpriteText	m_SpriteScore;
	private SpriteText	m_SpriteCollectable;
	private SpriteText	m_LevelInfo;
	private State		m_WaitTime;
	private State		m_Menu;
	private State		m_InGame;
	private State		m_EndScreen;

	private GameObject	mTitle;
	private GameObject	mFXTop;

	private AudioSource	mMusicSource;
	private AudioSource	mSFXSource;

	public GameObject mEndScreenBack;

	/// <summary>
	/// Maps the normalized flip time (0 to 1) to flip progress in UpdateMenuEffect.
	/// </summary>
	public AnimationCurve m_NextPageTranstition;

	/// <summary>
	/// When true, the current page turns by +180 degrees and the incoming page comes from -180;
	/// when false, the signs are reversed.
	/// </summary>
	private bool					m_NextPageDirection;
	private GameObject				m_NextPage;
	private GameObject				m_CurrentPage;
	/// <summary>
	/// Holds m_NextPage from the previous UpdateMenu frame, so a page change is seen only once.
	/// </summary>
	private GameObject				m_LastNextPage;
	private float					m_NextPageCurrentTime;
	/// <summary>
	/// The rest rotation of every page, taken from the main menu in Start; each flip starts again
	/// from it.
	/// </summary>
	private Quaternion				m_PageOrigin;

	public float m_NextPageTotalTime = 0.5f;
	
	/// <summary>
	/// Pages are shown and hidden by moving them between these two positions instead of
	/// deactivating them.
	/// </summary>
	private Vector3					m_EnablePos = new Vector3(0, 0, 10);
	private Vector3					m_DisablePos = new Vector3(0, 0, -100);

	private float					mfWaitTime;
	private PackedSprite			mFadeScreen;
	private bool					mbInitHud;
	/// <summary>
	/// Requested pause state; UpdateInGame applies it through Time.timeScale.
	/// </summary>
	private bool					m_bShowPauseMenu;
	/// <summary>
	/// Stays false until the level reports loaded, so the player is spawned exactly once per level
	/// load.
	/// </summary>
	private bool					m_bPlayerSpawn;
	private Color					m_LastColor;

	public float					m_FirstStartWaitTime = 1;
	public float					m_FirstStartFadeTime = 0.25f;

	public int						ScoreRefreshFrameSpeed = 10;
	/// <summary>
	/// -1 forces the level label to be written on the first play frame; ExitInGame resets it.
	/// </summary>
	private int						m_LastTextLevel = -1;

	private int						m_LastCollectableCount = -1;
	private int						m_LastCollectableMax = -1;

	public Material m_ScoreRedMatFont;
	public Material m_ScoreGoldMatFont;
	public Material m_ScoreWhiteMatFont;

	public TextAsset m_ScoreRedFont;
	public TextAsset m_ScoreGoldFont;
	public TextAsset m_ScoreWhiteFont;

	public GameObject m_ButtonLevelBack;
	public GameObject m_ButtonLevelNext;
	public GameObject m_PanelChapter1;
	public GameObject m_PanelChapter2;
	/// <summary>
	/// Levels per selector page. The page count is rounded up, so 5 levels at 2 per page give 5/2 +
	/// 1 = 3 pages.
	/// </summary>
	public int m_LevelByChapter = 2;
	public int m_PageIndex = 0;
	/// <summary>
	/// Flipped on each GetFreeLevelPage call, so the two chapter panels take turns.
	/// </summary>
	private bool mbNextLevelPage;
	/// <summary>
	/// Page moves asked for while a flip was running: positive means forward, negative means back.
	/// UpdateMenu uses them up one at a time.
	/// </summary>
	private int miAddPageMove = 0;

	private bool mbCurrentSideControl;
	private bool mbIsSupportBackground;

	private UIStateToggleBtn		m_CheckSwapControl;
	private UIStateToggleBtn		m_CheckBackground;


	/// <summary>
	/// Target state chosen by an end-screen button; null means none is pending.
	/// </summary>
	private State					m_NextState;
	/// <summary>
	/// When true, EnterInGame leaves the loaded level, level position and player visibility as they
	/// are, and clears the flag.
	/// </summary>
	private bool					mbSkipLevelToLoad;

	/// <summary>
	/// Set by FinishBlendEndLevel; the end screen page flips in only after this is true.
	/// </summary>
	private bool					m_FinishEndLevel;
	public SpriteText				End_MultiText;
	public SpriteText				End_NegDegreeText;
	public string					End_SpecialMutli = "(∏-{0}/{1}*ℓ)*Ψ³ = {2}";
	public SpriteText				End_ScoreBonusText;
	public int						End_TotalBonusValue = 1000;
	public SpriteText				End_TotalText;
	public SpriteText				End_HighScoreText;
	public GameObject				PefectFX;
	public string					PefectFXAnimToPlay_4_3;
	public string					PefectFXAnimToPlay_16_9;
	public GameObject				NewHighScoreFX;
	public string					NewHighScoreFXAnimToPlay_4_3;
	public string					NewHighScoreFXAnimToPlay_16_9;
	private bool					m_ShowPerfect;
	private bool					m_ShowNewHighScore;

	public PlayAnimOnObj[]			EndScreenAnimatedObjects;
	public PlayAnimOnObj[]			EndScreenAnimatedObjects_16_9;
	public float					EndScreenAnimatedDelay = 0.5f;
	/// <summary>
	/// Counts up to EndScreenAnimatedDelay; UpdateEndScreen sets it to float.MinValue once the
	/// animations start, so they start only once.
	/// </summary>
	private float					mfAnimatedDelay;

	/// <summary>
	/// Countdown before the level position is moved; float.MaxValue means no countdown is running.
	/// </summary>
	private float					mfDeleteLevel = System.Single.MaxValue;
	/// <summary>
	/// Index of the tutorial shown last, or -1 when there is none to hide.
	/// </summary>
	private int						miLastTutorial = -1;

	public void OpenAboutLink()
	{
		Application.OpenURL("http://www.game-studio.example");
	}

	public void OpenZenvirenLink()
	{
		Application.OpenURL("https://soundcloud.com/example-artist");
	}

	/// <summary>
	/// Stores the level index and switches to play; EnterInGame reads m_LevelToLoad on entry.
	/// </summary>
	public void SpawnTo(int _iLevelIndex)
	{
		m_LevelToLoad = _iLevelIndex;
		SetNextState(m_InGame);
	}

	public void ShowPauseMenu()
	{
		m_bShowPauseMenu = true;
	}

	public void HidePauseMenu()
	{
		m_bShowPauseMenu = false;
	}

	public void ReturnToMainMenu()
	{
		SetNextState(m_Menu);
	}

	public void ShowLevelSelector()
	{
		// If the menu isn't the pending state, raise the flag and switch; EnterMenu then calls
		// back in here. Otherwise, open the page only when the menu is current and no flip is
		// running.
		if (GetNextState() != m_Menu)
		{
			mbShowLevelSelector = true;
			SetNextState(m_Menu);
		}
		else if (GetCurrentState() == m_Menu && IsInMenuTransition() == false)
		{
			// Opens the page that holds the first level not yet completed: with that level at
			// index 3 and 2 levels per page, the result is page 1.
			m_PageIndex = GetLastLevelPass() / m_LevelByChapter;
			GameObject lNewPage = GetFreeLevelPage();
			lNewPage.transform.localPosition = m_EnablePos;
			RefreshLevelSelectPage(lNewPage);
			SetNextPageMenu(lNewPage, false);

			// Page count rounded up, as in m_LevelByChapter.
			int levelPageMax = (m_LevelManager.Levels.Length / m_LevelByChapter) + ((m_LevelManager.Levels.Length % m_LevelByChapter) > 0 ? 1 : 0);
			ShowButtonByAnim(m_ButtonLevelBack, (m_PageIndex > 0));
			ShowButtonByAnim(m_ButtonLevelNext, (m_PageIndex < (levelPageMax - 1)));
			ShowButtonByAnim(m_ButtonLevelHome, true);
			ShowButtonByAnim(m_GameCenter, false);
			// The title animates out whenever a level page flips in.
			mTitle.animation.Play("Menu_TitleOut");
		}
	}

	public void ShowEndScreen()
	{
		SetNextState(m_EndScreen);
	}

	void Awake()
	{
		// Caps rendering at 60 frames per second.
		Application.targetFrameRate = 60;
	}

	// Use this for initialization
	void Start ()
	{
		// The audio sources must be found before InitSavegame, because it sets their volumes.
		mMusicSource = GameObject.Find("_MainMusicSource").GetComponent<AudioSource>();
		mSFXSource = GameObject.Find("_MainMusicSource/SFXSource").GetComponent<AudioSource>();
		m_CheckSwapControl = GameObject.Find("HUDCamera/MainMenu/UI_PanelManager/PanelMaster/UI_PanelOption/Background/Btn_SwapControl").GetComponent<UIStateToggleBtn>();
		InitSavegame();

		mFadeScreen = GameObject.Find("HUDCamera/MainMenu/Background").GetComponent<PackedSprite>();

		mMusicSlider = GameObject.Find("HUDCamera/MainMenu/UI_PanelManager/PanelMaster/UI_PanelOption/Background/Btn_MusicBar").GetComponent<UISlider>();
		mMusicSlider.AddValueChangedDelegate(MusicChange);

		mSoundSlider = GameObject.Find("HUDCamera/MainMenu/UI_PanelManager/PanelMaster/UI_PanelOption/Background/Btn_SoundBar").GetComponent<UISlider>();
		mSoundSlider.AddValueChangedDelegate(SoundChange);

		mTitle = GameObject.Find("HUDCamera/MainMenu/Title");

		// Captured before any page rotates, so it is the rest orientation.
		m_PageOrigin = m_MainMenu.transform.rotation;

		// Each state takes its update, enter and exit callbacks; the wait state has no exit
		// callback.
		m_WaitTime = new State(UpdateWaitTime, EnterWaitTime, null);
		m_Menu = new State(UpdateMenu, EnterMenu, ExitMenu);
		m_InGame = new State(UpdateInGame, EnterInGame, ExitInGame);
		m_EndScreen = new State(UpdateEndScreen, EnterEndScreen, ExitEndScreen);

		// The game starts in the wait state, which fades the screen in and then opens the menu.
		SetNextState(m_WaitTime);
	}

	void InitSavegame()
	{
		// One entry per level, holding that level's collectable count.
		int[] lAllLevelMaxCollectable = m_LevelManager.GetAllMaxCollectableByLevel();
		for (int i = 0; i < lAllLevelMaxCollectable.Length; i++)
		{
			// Level i
			string lLevelNameString = "Level " + i;
			// A level's three keys are reset when any key is missing or the stored Max no longer
			// matches the level's collectable count. A level whose count changes from 8 to 9
			// therefore loses its best score.
			if (PlayerPrefs.HasKey(lLevelNameString + " BestScore") == false || PlayerPrefs.HasKey(lLevelNameString + " Current") == false || PlayerPrefs.HasKey(lLevelNameString + " Max") == false || PlayerPrefs.GetInt(lLevelNameString + " Max") != lAllLevelMaxCollectable[i])
			{
				// float.MinValue is the marker for a level that was never completed, tested by
				// GetGlobalScore, RefreshLevelSelectPage and GetLastLevelPass.
				PlayerPrefs.SetFloat(lLevelNameString + " BestScore", float.MinValue);
				PlayerPrefs.SetInt(lLevelNameString + " Current", 0);
				PlayerPrefs.SetInt(lLevelNameString + " Max", lAllLevelMaxCollectable[i]);
			}
		}

		if (PlayerPrefs.HasKey("SideControl") == false)
			PlayerPrefs.SetInt("SideControl", 0);

		if (PlayerPrefs.HasKey("SupportBack") == false)
			PlayerPrefs.SetInt("SupportBack", 1);

		mbCurrentSideControl = PlayerPrefs.GetInt("SideControl") > 0;
		// Background support is always set to false here, whatever value SupportBack holds.
		mbIsSupportBackground = false;

		// Volumes default to full (1.0) on first run.
		if (PlayerPrefs.HasKey("MusicVolume") == false)
			PlayerPrefs.SetFloat("MusicVolume", 1.0f);
		if (PlayerPrefs.HasKey("SFXVolume") == false)
			PlayerPrefs.SetFloat("SFXVolume", 1.0f);

		mMusicSource.volume = PlayerPrefs.GetFloat("MusicVolume");
		mSFXSource.volume = PlayerPrefs.GetFloat("SFXVolume");
	}

	/// <summary>
	/// Adds up the stored best scores of completed levels, skipping the float.MinValue marker. A
	/// total of zero or less gives 0, so best scores of 500 and -200 plus one unplayed level give
	/// 300.
	/// </summary>
	public long GetGlobalScore()
	{
		// Summed in double, which avoids losing precision while adding many float scores.
		double lTotalScore = 0;
		for (int i = 0; i < m_LevelManager.Levels.Length; i++)
		{
			string lLevelNameString = "Level " + i;

			if (PlayerPrefs.HasKey(lLevelNameString + " BestScore") == true)
			{
				float lBestScore = PlayerPrefs.GetFloat(lLevelNameString + " BestScore");
				if (lBestScore != float.MinValue)
				{
					lTotalScore += lBestScore;
				}
			}
		}
		if (lTotalScore > 0)
		{
			return (long)lTotalScore;
		}
		else
		{
			return 0;
		}
	}

	/// <summary>
	/// Applies the slider value to the music source and stores it; PlayerPrefs is written to disk
	/// later, in ShowStartScreen or SwapControl.
	/// </summary>
	private void MusicChange(IUIObject obj)
	{
		UISlider lSlider = (UISlider)obj;

		mMusicSource.volume = lSlider.Value;

		PlayerPrefs.SetFloat("MusicVolume", lSlider.Value);
	}

	/// <summary>
	/// Applies and stores the effects volume, then restarts the test clip so each change can be
	/// heard at the new level.
	/// </summary>
	private void SoundChange(IUIObject obj)
	{
		UISlider lSlider = (UISlider)obj;

		mSFXSource.volume = lSlider.Value;

		PlayerPrefs.SetFloat("SFXVolume", lSlider.Value);

		// Sound Test
		if (mSFXSource != null)
		{
			mSFXSource.Stop();
			mSFXSource.clip = m_SFXTestSound;
			mSFXSource.Play();
		}
	}

	/// <summary>
	/// Treats the object's x scale as its shown state: 1 when shown, 0 when hidden. The in or out
	/// animation plays only when the object isn't already there, so repeated calls don't replay it.
	/// Null objects are ignored, and inactive ones are first reactivated so the animation can run.
	/// </summary>
	void ShowButtonByAnim(GameObject _Obj, bool _bShow)
	{
		if (_Obj == null)
			return;

		if (_Obj.active == false)
			_Obj.active = true;

		if (_bShow)
		{
			Vector3 vScale = _Obj.transform.localScale;
			if (vScale.x != 1.0f)
				_Obj.animation.Play("Menu_NextBackIn");
		}
		else
		{
			Vector3 vScale = _Obj.transform.localScale;
			if (vScale.x != 0.0f)
				_Obj.animation.Play("Menu_NextBackOut");
		}

	}

	/// <summary>
	/// Starts a flip toward _NewPage by resetting the timer. The new page is placed at the visible
	/// position and turned 180 degrees so it starts facing away. A null page is allowed: the
	/// current page then flips out with nothing coming in.
	/// </summary>
	void SetNextPageMenu(GameObject _NewPage, bool _bFromRight)
	{
		m_NextPageDirection = _bFromRight;
		m_NextPageCurrentTime = 0;
		m_NextPage = _NewPage;
		if (m_NextPage != null)
		{
			m_NextPage.transform.localPosition = m_EnablePos;
			m_NextPage.transform.rotation = m_PageOrigin;
			m_NextPage.transform.RotateAround(Vector3.forward, 180.0f * Mathf.Deg2Rad);
		}
	}

	/// <summary>
	/// Advances the flip by frame time times _fSpeedFactor. Past m_NextPageTotalTime, the old page
	/// is moved out of view and the new page becomes current at rest rotation. Before that, both
	/// pages are turned from the origin by the eased fraction. Returns true while the flip is still
	/// running.
	/// </summary>
	bool UpdateMenuEffect(float _fSpeedFactor)
	{
		if (m_NextPage != m_CurrentPage)
		{
			m_NextPageCurrentTime += Time.deltaTime * _fSpeedFactor;
			if (m_NextPageCurrentTime > m_NextPageTotalTime)
			{
				if (m_CurrentPage != null)
				m_CurrentPage.transform.localPosition = m_DisablePos;
				
				m_CurrentPage = m_NextPage;

				if (m_CurrentPage != null)
				m_CurrentPage.transform.rotation = m_PageOrigin;
			}
			else
			{
				// Example with direction true and an eased t of 0.5: the current page turns 90
				// degrees, and the next page turns 90 - 180 = -90. At t = 1 the next page reaches
				// 0 degrees, facing the front.
				float t = m_NextPageCurrentTime / m_NextPageTotalTime;
				t = m_NextPageTranstition.Evaluate(t);

				if (m_CurrentPage != null)
				{
					m_CurrentPage.transform.rotation = m_PageOrigin;
					m_CurrentPage.transform.RotateAround(Vector3.forward, ((m_NextPageDirection == true) ? 180.0f : - 180.0f) * Mathf.Deg2Rad * t);
				}

				if (m_NextPage != null)
				{
					m_NextPage.transform.rotation = m_PageOrigin;
					m_NextPage.transform.RotateAround(Vector3.forward, ((m_NextPageDirection == true) ? 180.0f : - 180.0f) * Mathf.Deg2Rad  * t + ((m_NextPageDirection == true) ? - 180.0f  : 180.0f) * Mathf.Deg2Rad);
				}
			}
		}
		return m_CurrentPage != m_NextPage;
	}

	bool IsInMenuTransition()
	{
		return m_NextPage != m_CurrentPage;
	}

	/// <summary>
	/// Hides the total-score labels, makes the fade overlay fully opaque and arms the one-time menu
	/// build.
	/// </summary>
	void EnterWaitTime(State _LastState)
	{
		// Close button
		ShowButtonByAnim(m_GlobalTextScore, false);
		ShowButtonByAnim(m_GlobalTotalScore, false);
		mFadeScreen.SetColor(new Color(mFadeScreen.Color.r, mFadeScreen.Color.g, mFadeScreen.Color.b, 1.0f));

		mfWaitTime = 0.0f;
		mbInitHud = true;
	}

	/// <summary>
	/// At half the wait, builds the menu once behind the opaque overlay with a null last state.
	/// After the full wait, fades the overlay out. With the defaults of 1 and 0.25, alpha is 0.5 at
	/// 1.125 seconds, and after 1.25 seconds the overlay is turned off and the menu state is
	/// requested.
	/// </summary>
	void UpdateWaitTime()
	{
		mfWaitTime += Time.deltaTime;
		
		if (mbInitHud == true && mfWaitTime > (m_FirstStartWaitTime * 0.5f))
		{
			mbInitHud = false;
			EnterMenu(null);
		}

		// Fade
		if (mfWaitTime > m_FirstStartWaitTime)
		{
			float lfValue = 1.0f - Mathf.Clamp01((mfWaitTime - m_FirstStartWaitTime) / m_FirstStartFadeTime);
			mFadeScreen.SetColor(new Color(mFadeScreen.Color.r, mFadeScreen.Color.g, mFadeScreen.Color.b, lfValue));
			
			// Go to menu when end fade
			if (mfWaitTime > (m_FirstStartWaitTime + m_FirstStartFadeTime))
			{
				mFadeScreen.gameObject.active = false;
				SetNextState(m_Menu);
			}
		}
	}

	/// <summary>
	/// Hides the last tutorial, parks every page out of view, makes all selector buttons animate
	/// out and clears the page tracking, so no flip is running.
	/// </summary>
	void EnterMenu(State _LastState)
	{
		HideLastTutorial();

		m_LevelManager.InStartMenu = true;
		m_Player.SpawnMenu();
		m_MainMenu.SetActiveRecursively(true);
		m_PanelChapter1.transform.localPosition = m_DisablePos;
		m_PanelChapter2.transform.localPosition = m_DisablePos;
		m_MainMenu.transform.localPosition = m_DisablePos;
		m_EndScreenMenu.transform.localPosition = m_DisablePos;
		m_OptionMenu.transform.localPosition = m_DisablePos;

		m_ButtonLevelBack.SetActiveRecursively(true);
		m_ButtonLevelNext.SetActiveRecursively(true);
		m_ButtonLevelHome.SetActiveRecursively(true);
		m_About.SetActiveRecursively(true);
		ShowButtonByAnim(m_ButtonLevelBack, false);
		ShowButtonByAnim(m_ButtonLevelNext, false);
		ShowButtonByAnim(m_ButtonLevelHome, mbShowLevelSelector);
		ShowButtonByAnim(m_GameCenter, false);
		ShowButtonByAnim(m_About, false);

		// A null last state marks the first build from the wait state: the touch buttons and score
		// labels are hidden and no page opens yet.
		if (_LastState == null)
		{
			m_RightButton.SetActiveRecursively(false);
			m_LeftButton.SetActiveRecursively(false);
			m_GlobalTextScore.SetActiveRecursively(false);
			m_GlobalTotalScore.SetActiveRecursively(false);
		}

		m_NextPageDirection = true;
		m_NextPage = m_CurrentPage = null;
		m_LastNextPage = null;
		m_NextPageCurrentTime = m_NextPageTotalTime;
		if (_LastState != null)
		{
			if (mbShowLevelSelector)
				ShowLevelSelector();
			else
				ShowStartScreen();
		}
		// The flag is used up here, whichever page was opened.
		mbShowLevelSelector = false;

	}

	void UpdateMenu()
	{
		// Flips faster while moves are queued: the speed is 1 + 4 * |queued|, so two queued moves
		// flip at 9x. Once a flip ends, one queued move is used up. At the first or last page the
		// move is still used up but no page changes.
		if (UpdateMenuEffect(1.0f + Mathf.Abs(miAddPageMove) * 4) == false && miAddPageMove != 0)
		{
			if (miAddPageMove > 0)
			{
				miAddPageMove -= 1;
				int levelPageMax = (m_LevelManager.Levels.Length / m_LevelByChapter) + ((m_LevelManager.Levels.Length % m_LevelByChapter) > 0 ? 1 : 0);
				if (m_PageIndex < (levelPageMax - 1))
					ShowNextLevelPage();
			}
			else
			{
				miAddPageMove += 1;
				if (m_PageIndex > 0)
					ShowLastLevelPage();
			}
		}

		// Return or Space goes from the main or options page to the level selector; from any other
		// page it starts the first level not yet completed.
		if (Input.GetKeyDown(KeyCode.Return) ||
			Input.GetKeyDown(KeyCode.Space))
		{
			if (m_NextPage == m_MainMenu || m_NextPage == m_OptionMenu)
				ShowLevelSelector();
			else
				SpawnTo(GetLastLevelPass());
		}

		// Escape goes back to the start screen, or quits the application when the main page is
		// already the target.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (m_NextPage != m_MainMenu)
				ShowStartScreen();
			else
				Application.Quit();
		}

		// The total-score labels are refreshed and shown only when coming to a chapter panel from
		// another page, so flipping between the two chapter panels doesn't replay them.
		if (m_LastNextPage != m_NextPage)
		{
			if (m_NextPage == m_PanelChapter1 || m_NextPage == m_PanelChapter2)
			{
				if (m_LastNextPage != m_PanelChapter1 && m_LastNextPage != m_PanelChapter2)
				{
					m_GlobalTotalScore.GetComponent<SpriteText>().Text = GetGlobalScore().ToString("#,0");
					ShowButtonByAnim(m_GlobalTextScore, true);
					ShowButtonByAnim(m_GlobalTotalScore, true);
				}
			}
			else
			{
				ShowButtonByAnim(m_GlobalTextScore, false);
				ShowButtonByAnim(m_GlobalTotalScore, false);
			}
		}

		m_LastNextPage = m_NextPage;
	}

	/// <summary>
	/// Parks every menu page, animates the selector buttons out and turns the touch buttons on for
	/// play.
	/// </summary>
	void ExitMenu(State _NewState)
	{
		m_PanelChapter1.transform.localPosition = m_DisablePos;
		m_PanelChapter2.transform.localPosition = m_DisablePos;
		m_MainMenu.transform.localPosition = m_DisablePos;
		m_EndScreenMenu.transform.localPosition = m_DisablePos;
		m_OptionMenu.transform.localPosition = m_DisablePos;
		ShowButtonByAnim(m_ButtonLevelBack, false);
		ShowButtonByAnim(m_ButtonLevelNext, false);
		ShowButtonByAnim(m_About, false);
		ShowButtonByAnim(m_GlobalTextScore, false);
		ShowButtonByAnim(m_GlobalTotalScore, false);
		
		m_ButtonLevelHome.SetActiveRecursively(false);
		m_MainMenu.SetActiveRecursively(false);
		m_LevelManager.InStartMenu = false;
		m_RightButton.SetActiveRecursively(true);
		m_LeftButton.SetActiveRecursively(true);
	}

	void EnterInGame(State _LastState)
	{
		// On a normal entry, loads the requested level at position 0 and hides the player until
		// UpdateInGame sees the level loaded. After an end-screen continue or restart, the level
		// is left as it is and m_bPlayerSpawn stays true, so the player isn't spawned again.
		if (mbSkipLevelToLoad == false)
		{
			m_LevelManager.CurrentLevel = m_LevelToLoad;
			m_LevelManager.Position = 0;
			m_LevelManager.Refresh();
			// Spawn Control
			m_bPlayerSpawn = false;
			m_Player.gameObject.active = false;
		}
		else
		{
			mbSkipLevelToLoad = false;
		}

		// Each entry into play starts unpaused, with the pause menu hidden and the pause and
		// restart buttons animating in.
		m_bShowPauseMenu = false;
		m_PauseMenu.active = false;
		if (m_PauseButton != null)
		{
			m_PauseButton.active = true;
			StopPlay(m_PauseButton.animation, "Menu_NextBackIn");
		}
		if (m_RestartButton != null)
		{
			m_RestartButton.active = true;
			StopPlay(m_RestartButton.animation, "Menu_NextBackIn");
		}
		if (m_HomeButton != null)
		{
			m_HomeButton.active = true;
		}
		if (m_Score != null)
		{
			m_Score.SetActiveRecursively(true);
		}
		if (m_ScoreText != null)
		{
			// The SpriteText components are fetched here; SetScore and SetCollectable do nothing
			// while they are null.
			m_SpriteScore = m_ScoreText.GetComponent<SpriteText>();
			// Emptied so that the change check in SetScore writes the first score.
			m_SpriteScore.Text = string.Empty;
		}
		if (m_CollectableText != null)
		{
			m_SpriteCollectable = m_CollectableText.GetComponent<SpriteText>();
			m_SpriteCollectable.Text = string.Empty;
		}
		if (m_LevelText != null)
		{
			m_LevelInfo = m_LevelText.GetComponent<SpriteText>();
			m_LevelInfo.Text = string.Empty;
		}
		
		// Touch control
		StopPlay(m_RightButton.animation, "In");
		StopPlay(m_LeftButton.animation, "In");
		// The button on the side chosen by GetSideControl takes the player's color and the other
		// one is white: when the setting is false, the left button is colored.
		m_LastColor = m_Player.GetColor();
		SetRecursivelyMatColor(GetSideControl() == false ? m_LeftButton : m_RightButton, m_LastColor);
		SetRecursivelyMatColor(GetSideControl() == false ? m_RightButton : m_LeftButton, Color.white);
	}

	void UpdateInGame()
	{
		// Handle spawn control
		if (m_LevelManager.IsLoaded == true && m_bPlayerSpawn == false)
		{
			m_bPlayerSpawn = true;
			m_Player.gameObject.active = true;
			m_Player.Spawn();
		}
		else if (m_LevelManager.IsLoaded == false)
		{
			return;
		}

		// Shown one-based: CurrentLevel 0 shows "Level 1". m_LastTextLevel keeps the string from
		// being rebuilt every frame.
		if (m_LevelManager.CurrentLevel != m_LastTextLevel)
		{
			m_LastTextLevel = m_LevelManager.CurrentLevel;
			m_LevelInfo.Text = "Level " + (m_LevelManager.CurrentLevel+1).ToString();
		}

		// Touch control Color refresh
		if (m_LastColor != m_Player.GetColor())
		{
			m_LastColor = m_Player.GetColor();
			SetRecursivelyMatColor(GetSideControl() == false ? m_LeftButton : m_RightButton, m_LastColor);
			// The idle animation restarts only in the player's first two spawn frames, not on
			// later color changes.
			if (m_Player.GetSpawnFrame() < 2)
				StopPlay((GetSideControl() == false ? m_LeftButton : m_RightButton).animation, "Idle");
		}

		// Handle key pause
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// The first Escape pauses the game; a second Escape while paused returns to the menu.
			if (m_bShowPauseMenu == false)
			{
				ShowPauseMenu();
			}
			else
			{
				ReturnToMainMenu();
			}
		}

		// Enable/Disable pause menu
		if (m_bShowPauseMenu == true && Time.timeScale != 0)
		{
			// The timeScale checks make each branch run once per change. While paused, the volumes
			// drop to 10%, and on resume they are reloaded from PlayerPrefs rather than scaled
			// back up.
			Time.timeScale = 0;
			m_PauseMenu.SetActiveRecursively(true);
			mMusicSource.volume *= 0.1f;
			mSFXSource.volume *= 0.1f;
			if (m_PauseButton != null)
			{
				m_PauseButton.active = false;
			}
		}
		else if (m_bShowPauseMenu == false && Time.timeScale != 1)
		{
			Time.timeScale = 1;
			m_PauseMenu.SetActiveRecursively(false);
			if (m_PauseButton != null)
			{
				m_PauseButton.active = true;
			}
			mMusicSource.volume = PlayerPrefs.GetFloat("MusicVolume");
			mSFXSource.volume = PlayerPrefs.GetFloat("SFXVolume");
		}


		// In game
		if (!m_bShowPauseMenu)
		{
			// Keyboard input plays the same press animations as touches: Space on the right
			// button, LeftControl on the left.
			if (Input.GetKeyDown(KeyCode.Space))
			{
				StopPlay(m_RightButton.animation, "Press");
			}
			if (Input.GetKeyDown(KeyCode.LeftControl))
			{
				StopPlay(m_LeftButton.animation, "Press");
			}
			foreach (var touch in Input.touches)
			{
				// Only touches in the bottom half of the screen count, because Unity measures
				// touch y from the bottom. A touch on the left half plays the right button's
				// press, and a touch on the right half plays the left button's press.
				if (touch.phase == TouchPhase.Began)
				{
					if (touch.position.y / Screen.height > 0.5f)
						continue;
					if (touch.position.x / Screen.width < 0.5f)
					{
						StopPlay(m_RightButton.animation, "Press");
					}
					else
					{
						StopPlay(m_LeftButton.animation, "Press");
					}
				}
			}
		}

		// Runs every frame in play, paused or not; both setters skip writes when the text hasn't
		// changed.
		SetScore(m_Player.GetScore());
		SetCollectable(m_Player.GetCollectable(), m_LevelManager.GetCollectableCount());
	}

	/// <summary>
	/// Restores volumes, timeScale and the pause menu, so leaving while paused doesn't leave the
	/// game frozen or quiet. When going to the end screen, the home, restart and score UI stay
	/// visible.
	/// </summary>
	void ExitInGame(State _NewState)
	{
		mMusicSource.volume = PlayerPrefs.GetFloat("MusicVolume");
		mSFXSource.volume = PlayerPrefs.GetFloat("SFXVolume");

		m_LastTextLevel = -1;

		StopPlay(m_RightButton.animation, "Out");
		StopPlay(m_LeftButton.animation, "Out");
		Time.timeScale = 1;
		m_PauseMenu.SetActiveRecursively(false);
		if (m_PauseButton != null)
		{
			StopPlay(m_PauseButton.animation, "Menu_NextBackOut");
		}
		if (_NewState != m_EndScreen && m_HomeButton != null)
		{
			m_HomeButton.active = false;
		}
		if (_NewState != m_EndScreen && m_RestartButton != null)
		{
			StopPlay(m_RestartButton.animation, "Menu_NextBackOut");
		}
		if (m_Score != null && _NewState != m_EndScreen)
		{
			m_Score.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// Formats the score with at least four digits: 42 becomes "0042" and -7 becomes "-0007".
	/// Scores of zero or more use the gold font and negative ones the red font. The font is swapped
	/// only when the material differs, and the text is set only when it changes.
	/// </summary>
	void SetScore(int score)
	{
		if (m_SpriteScore != null)
		{
			// Only append if changed
			string text = score.ToString("0000");
			if (text != m_SpriteScore.Text)
			{
				if (score >= 0)
				{
					if (m_SpriteScore.gameObject.renderer.material != m_ScoreGoldMatFont)
						m_SpriteScore.SetFont(m_ScoreGoldFont, m_ScoreGoldMatFont);
				}
				else
				{
					if (m_SpriteScore.gameObject.renderer.material != m_ScoreRedMatFont)
						m_SpriteScore.SetFont(m_ScoreRedFont, m_ScoreRedMatFont);
				}
				m_SpriteScore.Text = text;
			}
		}
	}

	/// <summary>
	/// Shows counts with at least two digits each, so 3 of 10 reads "03/10".
	/// </summary>
	void SetCollectable(int count, int max)
	{
		if (m_SpriteCollectable != null)
		{
			// Only append if changed
			if (m_LastCollectableCount != count || m_LastCollectableMax != max)
			{
				m_SpriteCollectable.Text = count.ToString("00") + "/" + max.ToString("00");
			}
		}
	}

	/// <summary>
	/// Rewinds every clip of the Animation to time 0 and samples it so the reset pose shows, then
	/// plays the named clip, which always starts the animation from its beginning.
	/// </summary>
	void StopPlay(Animation animations, string name)
	{
		bool lbIsNeedStop = false;
		// Set to origin
		foreach (AnimationState lState in animations)
		{
			if (lState.time != 0)
			{
				lState.time = 0;
				lbIsNeedStop = true;
			}
		}
		// Must sample to take effect
		if (lbIsNeedStop == true)
			animations.Sample();
		animations.Play(name);
	}

	/// <summary>
	/// Sets the color on the shared material of the object and of every descendant, so every other
	/// renderer using those materials changes color too.
	/// </summary>
	void SetRecursivelyMatColor(GameObject obj, Color color)
	{
		if (obj.renderer != null)
			obj.renderer.sharedMaterial.color = color;

		int lChildCount = obj.transform.childCount;
		for (int i = 0; i < lChildCount; i++)
		{
			SetRecursivelyMatColor(obj.transform.GetChild(i).gameObject, color);
		}
	}

	/// <summary>
	/// When a flip is running or the last page is showing, the request is queued in miAddPageMove
	/// instead; UpdateMenu later uses it up.
	/// </summary>
	public void ShowNextLevelPage()
	{
		int levelPageMax = (m_LevelManager.Levels.Length / m_LevelByChapter) + ((m_LevelManager.Levels.Length % m_LevelByChapter) > 0 ? 1 : 0);
		if (IsInMenuTransition() == false && m_PageIndex < (levelPageMax - 1))
		{
			// The other chapter panel is filled and flipped in, while the current one flips out.
			GameObject lNewPage = GetFreeLevelPage();
			lNewPage.transform.localPosition = m_EnablePos;
			m_PageIndex += 1;
			RefreshLevelSelectPage(lNewPage);
			ShowButtonByAnim(m_ButtonLevelBack, (m_PageIndex > 0));
			ShowButtonByAnim(m_ButtonLevelNext, (m_PageIndex < (levelPageMax - 1)));
			SetNextPageMenu(lNewPage, false);
		}
		else
		{
			miAddPageMove += 1;
		}
	}


	public void ShowLastLevelPage()
	{
		// Same as ShowNextLevelPage but backward, queueing -1 when it can't move now.
		if (IsInMenuTransition() == false && m_PageIndex > 0)
		{
			GameObject lNewPage = GetFreeLevelPage();
			lNewPage.transform.localPosition = m_EnablePos;
			--m_PageIndex;
			RefreshLevelSelectPage(lNewPage);
			ShowButtonByAnim(m_ButtonLevelBack, (m_PageIndex > 0));
			int levelPageMax = (m_LevelManager.Levels.Length / m_LevelByChapter) + ((m_LevelManager.Levels.Length % m_LevelByChapter) > 0 ? 1 : 0);
			ShowButtonByAnim(m_ButtonLevelNext, (m_PageIndex < (levelPageMax - 1)));
			SetNextPageMenu(lNewPage, true);
		}
		else
		{
			miAddPageMove -= 1;
		}
	}

	/// <summary>
	/// Each child under Background/Btn_Levels names its slot by the number after its last
	/// underscore, and children whose suffix isn't a number are skipped. The level index is slot +
	/// page * m_LevelByChapter: slot 1 on page 2 at 2 per page is level 5, labeled "6".
	/// </summary>
	private void RefreshLevelSelectPage(GameObject _Page)
	{
		GameObject lButtonChild = _Page.transform.FindChild("Background/Btn_Levels").gameObject;
		for (int i = 0; i < lButtonChild.transform.childCount; i++)
		{
			GameObject lButtonLevel = lButtonChild.transform.GetChild(i).gameObject;

			// Count level
			string[] lSplitText = lButtonLevel.name.Split('_');
			int lLevelCount = -1;
			if (int.TryParse( lSplitText[lSplitText.Length - 1], out lLevelCount) == false || lLevelCount == -1)
				continue;
			lButtonLevel.active = true;

			// Building level
			int lLevelIndex = lLevelCount + (m_PageIndex * m_LevelByChapter);
			string lLevelNameString = "Level " + lLevelIndex;
			float lBestScore = PlayerPrefs.GetFloat(lLevelNameString + " BestScore");

			bool lbCanPlay = false;
			// Level 0 is always playable. A slot past the last level, or whose previous level has
			// no BestScore key, is hidden. Any other level is playable once the previous level's
			// best score isn't float.MinValue.
			if (lLevelIndex == 0)
			{
				lbCanPlay = true;
			}
			else
			{
				if (lLevelIndex >= m_LevelManager.Levels.Length || PlayerPrefs.HasKey("Level " + (lLevelIndex - 1).ToString() + " BestScore") == false)
				{
					lButtonLevel.SetActiveRecursively(false);
					continue;
				}
				lbCanPlay = PlayerPrefs.GetFloat("Level " + (lLevelIndex - 1).ToString() + " BestScore") != float.MinValue;
			}

			bool lbIsFull = false;
			if (lbCanPlay == true)
			{
				// A level counts as full when its best score reaches 10000, within 0.001.
				lbIsFull = (10000f - lBestScore) < 0.001f;
			}

			GameObject lButtonFull = lButtonLevel.transform.FindChild("Btn_Full").gameObject;
			GameObject lButtonActivate = lButtonLevel.transform.FindChild("Btn_Activated").gameObject;
			GameObject lButtonDisable = lButtonLevel.transform.FindChild("Btn_Disabled").gameObject;

			lButtonFull.SetActiveRecursively(lbCanPlay == false ? false : lbIsFull);
			lButtonActivate.SetActiveRecursively(lbCanPlay);
			lButtonDisable.SetActiveRecursively(!lbCanPlay);

			SpriteText lSpriteText_Activate = lButtonActivate.transform.FindChild("Progress/Sprite_text").gameObject.GetComponent<SpriteText>();
			SpriteText lSpriteText_Disable = lButtonDisable.transform.FindChild("Sprite_text").gameObject.GetComponent<SpriteText>();
			UIButton   lUIButtonLevel = lButtonActivate.GetComponent<UIButton>();
			// The activated button is set up to load this level index through this GameManager's
			// object.
			lUIButtonLevel.loadLevel = true;
			lUIButtonLevel.indexToLoad = lLevelIndex;
			lUIButtonLevel.gameManager = gameObject;

			// pre refresh
			lSpriteText_Activate.Text = (lLevelIndex + 1).ToString();
			lSpriteText_Disable.Text = (lLevelIndex + 1).ToString();

			// Update best score
			UIProgressBar lUIProgressbar = lButtonActivate.transform.FindChild("Progress").gameObject.GetComponent<UIProgressBar>();
			// Progress is the best score as a fraction of 10000; the float.MinValue marker clamps
			// to 0.
			lUIProgressbar.Value = Mathf.Clamp01(lBestScore / 10000f);
		}
	}

	/// <summary>
	/// Returns the first level whose best score is float.MinValue, or the last index when every
	/// level has been completed. A missing key reads as PlayerPrefs' default of 0, so it doesn't
	/// count as unfinished.
	/// </summary>
	int GetLastLevelPass()
	{
		int lLevelCount = m_LevelManager.Levels.Length;
		for (int i = 0; i < lLevelCount; i++)
		{
			string lLevelNameString = "Level " + i;
			if (PlayerPrefs.GetFloat(lLevelNameString + " BestScore") == float.MinValue)
				return i;
		}
		return lLevelCount - 1;
	}

	/// <summary>
	/// Alternates between the two panels, so the outgoing and incoming pages of a flip are never
	/// the same object; the first call returns chapter panel 1.
	/// </summary>
	GameObject GetFreeLevelPage()
	{
		mbNextLevelPage = !mbNextLevelPage;

		if (mbNextLevelPage)
			return m_PanelChapter1;
		else
			return m_PanelChapter2;
	}

	public void ShowOptions()
	{
		// Ignored during a flip. Toggle state 0 stands for side control on, and the sliders are
		// set from the live source volumes.
		if (IsInMenuTransition() == false)
		{
			m_CheckSwapControl.SetState(mbCurrentSideControl == true ? 0 : 1);
			SetNextPageMenu(m_OptionMenu, false);
			ShowButtonByAnim(m_ButtonLevelBack, false);
			ShowButtonByAnim(m_ButtonLevelNext, false);
			ShowButtonByAnim(m_ButtonLevelHome, true);
			ShowButtonByAnim(m_About, true);
			ShowButtonByAnim(m_GameCenter, true);
			mMusicSlider.Value = mMusicSource.volume;
			mSoundSlider.Value = mSFXSource.volume;
			mTitle.animation.Play("Menu_TitleOut");
		}
	}

	/// <summary>
	/// Ignored during a flip. PlayerPrefs is written to disk here, so values changed on the options
	/// page are saved when returning to the start screen.
	/// </summary>
	public void ShowStartScreen()
	{
		if (IsInMenuTransition() == false)
		{
			ShowButtonByAnim(m_ButtonLevelBack, false);
			ShowButtonByAnim(m_ButtonLevelNext, false);
			ShowButtonByAnim(m_ButtonLevelHome, false);
			ShowButtonByAnim(m_About, false);
			ShowButtonByAnim(m_GameCenter, true);
			PlayerPrefs.Save();
			AnimUtil.StopAndPlay(m_MainMenu, "Menu_MainMenu");
			mTitle.animation.Play("Menu_TitleIn");
			SetNextPageMenu(m_MainMenu, false);
		}
	}

	public bool GetSideControl()
	{
		return mbCurrentSideControl;
	}

	public bool IsSupportBackground()
	{
		return mbIsSupportBackground;
	}

	/// <summary>
	/// Switches the stored side between 0 and 1, reloads the cached flag from the stored value,
	/// saves, and updates the toggle to match.
	/// </summary>
	public void SwapControl()
	{
		PlayerPrefs.SetInt("SideControl", PlayerPrefs.GetInt("SideControl") > 0 ? 0 : 1);
		mbCurrentSideControl = PlayerPrefs.GetInt("SideControl") > 0;
		PlayerPrefs.Save();
		// Refresh
		m_CheckSwapControl.SetState(mbCurrentSideControl == true ? 0 : 1);
	}

	public void ToggleBackground()
	{
	}

	public void EndScreenContinue()
	{
		// On the last level this returns straight to the menu. Otherwise the current page is
		// parked at once with no flip, so UpdateEndScreen sees no page and switches to play on its
		// next frame without reloading the level.
		if (m_LevelManager.CurrentLevel == m_LevelManager.Levels.Length - 1)
		{
			ReturnToMainMenu();
		}
		else if (IsInMenuTransition() == false)
		{
			m_Player.Continue();
			if (m_CurrentPage != null)
				m_CurrentPage.transform.localPosition = m_DisablePos;
				
			m_CurrentPage = m_NextPage = null;
			m_NextState = m_InGame;
			mbSkipLevelToLoad = true;
		}
	}

	/// <summary>
	/// Restarts the player and, like EndScreenContinue, parks the page at once and queues play
	/// without reloading the level.
	/// </summary>
	public void EndScreenRestart()
	{
		if (IsInMenuTransition() == false)
		{
			m_Player.Restart();
			if (m_CurrentPage != null)
				m_CurrentPage.transform.localPosition = m_DisablePos;
				
			m_CurrentPage = m_NextPage = null;
			m_NextState = m_InGame;
			mbSkipLevelToLoad = true;
		}
	}

	/// <summary>
	/// Sends the player to the menu and queues the menu state after parking the page.
	/// </summary>
	public void EndScreenExit()
	{
		if (IsInMenuTransition() == false)
		{
			m_Player.ExitToMenu();
			if (m_CurrentPage != null)
				m_CurrentPage.transform.localPosition = m_DisablePos;
				
			m_CurrentPage = m_NextPage = null;
			m_NextState = m_Menu;
		}
	}

	public void FinishBlendEndLevel()
	{
		m_FinishEndLevel = true;
	}

	/// <summary>
	/// Resets the page and pending-state tracking, then fills in the score breakdown. The
	/// multiplier is fixed at 1. The bonus is the collectable ratio rounded to hundredths times
	/// End_TotalBonusValue: 7 of 9 gives 0.78 * 1000 = 780, shown as "7/9 = 78% = 780".
	/// </summary>
	void EnterEndScreen(State _LastState)
	{
		m_NextState = null;
		m_NextPage = null;
		m_CurrentPage = null;

		string lLevelBestScoreString = "Level " + m_LevelManager.CurrentLevel + " BestScore";
		// The stored best score is read once on entry, before the totals are compared to it.
		float lfBestScore = PlayerPrefs.GetFloat(lLevelBestScoreString);
		int liScore = m_Player.GetScore();
		int liCurrentCollectable = m_Player.GetCollectable();
		float lCurCollect = liCurrentCollectable;
		float lMaxCollect = m_LevelManager.GetCollectableCount();
		float lfMultiFactor = 1;

		if (End_MultiText != null)
			End_MultiText.Text = "x " + lfMultiFactor.ToString("#,0");

		float lfMultiResult = liScore * lfMultiFactor;

		if (End_NegDegreeText != null)
			End_NegDegreeText.Text = lfMultiResult.ToString("#,0");

		float lStyledResult0 = Mathf.Clamp01(lCurCollect / lMaxCollect);
		lStyledResult0 = Mathf.Round(lStyledResult0 * 100.0f) / 100.0f;
		lStyledResult0 = lStyledResult0 * End_TotalBonusValue;
		if (End_ScoreBonusText != null)
		End_ScoreBonusText.Text = liCurrentCollectable.ToString() + "/" + lMaxCollect.ToString() + " = " + ((int)System.Math.Round(Mathf.Clamp01(lCurCollect / lMaxCollect) * 100.0f)).ToString() + "% = " + lStyledResult0.ToString("#,0");

		float lfNegRes;
		if (End_TotalText != null)
		{
			// Total is score times multiplier plus bonus, so a score of 8500 with that bonus shows
			// 9,280. The font is white when the total is zero or more and red when it is negative.
			lfNegRes = lfMultiResult + lStyledResult0;
			if (lfNegRes >= 0)
			{
				if (End_TotalText.gameObject.renderer.material != m_ScoreWhiteMatFont)
					End_TotalText.SetFont(m_ScoreWhiteFont, m_ScoreWhiteMatFont);
			}
			else
			{
				if (End_TotalText.gameObject.renderer.material != m_ScoreRedMatFont)
					End_TotalText.SetFont(m_ScoreRedFont, m_ScoreRedMatFont);
			}
			End_TotalText.Text = string.Format("{0}", lfNegRes.ToString("#,0"));
		}

		if (End_HighScoreText != null)
		{
			// A negative stored best score, including the float.MinValue marker, is shown in red.
			if (lfBestScore >= 0)
			{
				if (End_HighScoreText.gameObject.renderer.material != m_ScoreWhiteMatFont)
					End_HighScoreText.SetFont(m_ScoreWhiteFont, m_ScoreWhiteMatFont);
			}
			else
			{
				if (End_HighScoreText.gameObject.renderer.material != m_ScoreRedMatFont)
					End_HighScoreText.SetFont(m_ScoreRedFont, m_ScoreRedMatFont);
			}
			End_HighScoreText.Text = string.Format("{0}", lfBestScore.ToString("#,0"));
		}

		// "Perfect" shows when the total equals 10000, and "new high score" when it equals the
		// stored best score, each within 0.001. Both effects stay hidden until UpdateEndScreen
		// plays them.
		m_ShowPerfect = Mathf.Abs(lfMultiResult + lStyledResult0 - 10000f) < 0.001f;
		m_ShowNewHighScore = Mathf.Abs(lfMultiResult + lStyledResult0 - lfBestScore) < 0.001f;
		if (PefectFX != null)
		{
			PefectFX.SetActiveRecursively(false);
		}
		if (NewHighScoreFX != null)
		{
			NewHighScoreFX.SetActiveRecursively(false);
		}

		UIButton lUIButton;
		if (m_RestartButton != null)
		{
			m_RestartButton.active = true;
			lUIButton = m_RestartButton.GetComponent<UIButton>();
			// During the end screen the restart button calls EndScreenRestart; ExitEndScreen
			// points it back to RestartLevel.
			lUIButton.scriptWithMethodToInvoke = this;
			lUIButton.methodToInvoke = "EndScreenRestart";
		}
	}

	void UpdateEndScreen()
	{
		// Runs the page flip at normal speed. Escape returns to the menu, and Space or LeftControl
		// continue to the next level.
		UpdateMenuEffect(1);

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			ReturnToMainMenu();
		}
		if (Input.GetKeyDown(KeyCode.Space) ||
			Input.GetKeyDown(KeyCode.LeftControl))
		{
			EndScreenContinue();
		}
		// A pending state takes effect only when no flip is running and no page is showing.
		if (m_NextState != null)
		{
			if (IsInMenuTransition() == false)
				if (m_CurrentPage == null)
					SetNextState(m_NextState);
		}
		else if (m_FinishEndLevel)
		{
			// Once the level blend is done, the end screen page flips in, and the delay count
			// starts from 0.
			if (m_NextPage != m_EndScreenMenu)
			{
				mfAnimatedDelay = 0;
				SetNextPageMenu(m_EndScreenMenu, false);
			}

			if (m_EndScreenMenu == m_NextPage)
			{
				// After EndScreenAnimatedDelay seconds, the animation set for 4:3 or for other
				// aspect ratios plays once, together with the perfect and high-score effects when
				// they apply.
				mfAnimatedDelay += Time.deltaTime;
				if (mfAnimatedDelay > EndScreenAnimatedDelay)
				{
					// Play anim
					mfAnimatedDelay = System.Single.MinValue;
					mfDeleteLevel = 1.4f;
					// The screen counts as 4:3 when its aspect ratio is within 0.1 of
					// NativeScreenSize.Ratio_4_3; for example, 1024x768 gives 1.333.
					if (Mathf.Abs((float)Screen.width / (float)Screen.height - NativeScreenSize.Ratio_4_3) < 0.1f)
					{
						foreach(PlayAnimOnObj lAnimObj in EndScreenAnimatedObjects)
						{
							if (lAnimObj.Obj.animation != null)
							{
								lAnimObj.Obj.animation.Rewind();
								lAnimObj.Obj.animation.Sample();
								lAnimObj.Obj.animation.Play(lAnimObj.Anim);
							}
						}
					}
					else
					{
						foreach(PlayAnimOnObj lAnimObj in EndScreenAnimatedObjects_16_9)
						{
							if (lAnimObj.Obj.animation != null)
							{
								lAnimObj.Obj.animation.Rewind();
								lAnimObj.Obj.animation.Sample();
								lAnimObj.Obj.animation.Play(lAnimObj.Anim);
							}
						}
					}
					if (PefectFX != null && m_ShowPerfect)
					{
						PefectFX.SetActiveRecursively(true);
						if (Mathf.Abs((float)Screen.width / (float)Screen.height - NativeScreenSize.Ratio_4_3) < 0.1f)
						{
							StopPlay(PefectFX.animation, PefectFXAnimToPlay_4_3);
						}
						else
						{
							StopPlay(PefectFX.animation, PefectFXAnimToPlay_16_9);
						}
					}
					if (NewHighScoreFX != null && m_ShowNewHighScore)
					{
						NewHighScoreFX.SetActiveRecursively(true);
						if (Mathf.Abs((float)Screen.width / (float)Screen.height - NativeScreenSize.Ratio_4_3) < 0.1f)
						{
							StopPlay(NewHighScoreFX.animation, NewHighScoreFXAnimToPlay_4_3);
						}
						else
						{
							StopPlay(NewHighScoreFX.animation, NewHighScoreFXAnimToPlay_16_9);
						}
					}
				}
				else
				{
					// A 1.4 second countdown, after which the level manager's position is set to
					// -300 once and the countdown returns to idle.
					mfDeleteLevel -= Time.deltaTime;
					if (mfDeleteLevel < 0.0f)
					{
						mfDeleteLevel = System.Single.MaxValue;
						m_LevelManager.Position = -300;
					}
				}
			}
		}
	}

	/// <summary>
	/// Points the restart button back to RestartLevel and clears the blend flag. Home, restart and
	/// score UI stay only when going back into play.
	/// </summary>
	void ExitEndScreen(State _NewState)
	{
		if (m_RestartButton != null)
		{
			UIButton lUIButton = m_RestartButton.GetComponent<UIButton>();
			lUIButton.scriptWithMethodToInvoke = this;
			lUIButton.methodToInvoke = "RestartLevel";
		}
		m_FinishEndLevel = false;
		if (_NewState != m_InGame && m_HomeButton != null)
		{
			m_HomeButton.active = false;
		}
		if (_NewState != m_InGame && m_RestartButton != null)
		{
			m_RestartButton.active = false;
		}
		if (m_Score != null && _NewState != m_InGame)
		{
			m_Score.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// On the end screen, restarts the player and flips the current page out with nothing coming
	/// in; play begins once the flip is done. During play, it closes the pause menu and calls the
	/// player's HitKillZone.
	/// </summary>
	public void RestartLevel()
	{
		// If in End screen restart
		if (GetCurrentState() == m_EndScreen)
		{
			if (IsInMenuTransition() == false)
			{
				m_Player.Restart();
				SetNextPageMenu(null, false);
				m_NextState = m_InGame;
				mbSkipLevelToLoad = true;
			}
		}
		// In game
		else
		{
			// Merge with pause menu
			HidePauseMenu();
			m_Player.HitKillZone();
		}
	}

	/// <summary>
	/// Ignores indices out of range and tutorials already shown. Each tutorial object is activated
	/// and its animation restarted, and the index is kept so HideLastTutorial hides only this
	/// tutorial.
	/// </summary>
	public void ShowTutorial(int _iIndex)
	{
		if (_iIndex < 0 || _iIndex >= m_LevelManager.m_Tutorials.Length)
			return;

		if (m_LevelManager.m_Tutorials[_iIndex].m_IsAlreadyShow)
			return;

		foreach (PlayAnimOnObj lObj in m_LevelManager.m_Tutorials[_iIndex].m_Objects)
		{
			lObj.Obj.SetActiveRecursively(true);
			if (lObj.Obj.animation != null && lObj.Anim != string.Empty)
			{
				StopPlay(lObj.Obj.animation, lObj.Anim);
			}
			else
			{
				lObj.Obj.SetActiveRecursively(true);
			}
		}
		m_LevelManager.m_Tutorials[_iIndex].m_IsAlreadyShow = true;
		miLastTutorial = _iIndex;
	}

	/// <summary>
	/// Called from EnterMenu; deactivates the last tutorial's objects and forgets its index, so a
	/// second call does nothing.
	/// </summary>
	public void HideLastTutorial()
	{
		if (miLastTutorial < 0 || miLastTutorial >= m_LevelManager.m_Tutorials.Length)
			return;

		foreach (PlayAnimOnObj lObj in m_LevelManager.m_Tutorials[miLastTutorial].m_Objects)
		{
			lObj.Obj.SetActiveRecursively(false);
		}
		miLastTutorial = -1;
	}
}
