// The engine's part that Unity's editor holds: it builds the game's scene (its objects, the scripts on them and
// their inspector values) and loads the levels' scenes that the level tool baked, when the game asks for them.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Scene
{
	/// <summary>
	/// A prefix that ends in a slash, so a page name can be appended directly.
	/// </summary>
	public const string Panels = "HUDCamera/MainMenu/UI_PanelManager/PanelMaster/";

	/// <summary>
	/// Keyed by full path, so asking for the same path again returns the same object; objects
	/// created elsewhere, such as in LoadLevel, are not in it.
	/// </summary>
	private Dictionary<string, GameObject> m_Objects = new Dictionary<string, GameObject>();

	public GameManager Game;
	public LevelManager LevelManager;
	public Player Player;
	public MusicManager Music;

	// The object at _Path, made with its parents when it isn't there yet, with the components _Types added.
	public GameObject Obj(string _Path, params Type[] _Types)
	{
		GameObject pObj;
		if (!m_Objects.TryGetValue(_Path, out pObj))
		{
			// For "A/B/C" not yet made, this creates "C", then resolves "A/B" by recursion,
			// creating any missing ancestors; a root name has no slash, so iSlash is -1 and
			// Substring(0) keeps the whole name.
			int iSlash = _Path.LastIndexOf('/');
			pObj = m_Objects[_Path] = new GameObject(_Path.Substring(iSlash + 1));
			if (iSlash >= 0) pObj.transform.parent = Obj(_Path.Substring(0, iSlash)).transform;
		}
		foreach (Type t in _Types)
		{
			// Types are added on every call, even to an existing object, so naming a type twice
			// gives two components.
			Component c = pObj.AddComponent(t);
			// Each renderer gets its own material named after the object; BackLayer1's scroll
			// animation later writes to that material.
			if (c is Renderer) ((Renderer)c).sharedMaterial = new Material { name = pObj.name };
		}
		return pObj;
	}

	T Add<T>(string _Path, params Type[] _Types) where T : Component
	{
		// T is added after the extra types, so it comes last in the object's component order.
		return (T)Obj(_Path, _Types).AddComponent(typeof(T));
	}

	SpriteText Text(string _Path, string _Text)
	{
		// The MeshRenderer gives SetFont a renderer whose material it can set.
		SpriteText pText = Add<SpriteText>(_Path, typeof(MeshRenderer));
		pText.Text = _Text;
		return pText;
	}

	GameObject Button(string _Path, MonoBehaviour _Script, string _Method)
	{
		return Button<UIButton>(_Path, _Script, _Method);
	}

	GameObject Button<T>(string _Path, MonoBehaviour _Script, string _Method) where T : UIButton
	{
		// A click looks up methodToInvoke by name on the script through reflection, so the string
		// must match a method on that script or the click does nothing.
		T pButton = Add<T>(_Path, typeof(Animation));
		pButton.scriptWithMethodToInvoke = _Script;
		pButton.methodToInvoke = _Method;
		return pButton.gameObject;
	}

	GameObject Inactive(GameObject _Obj)
	{
		// Children present at this moment are deactivated too; inactive objects are skipped by
		// Find and their behaviours do not run.
		_Obj.SetActiveRecursively(false);
		return _Obj;
	}

	static AudioClip Clip(string _Name, float _fSeconds)
	{
		// Mono audio at 44100 samples per second, so the clip's length comes back as the seconds
		// given, e.g. 0.2 s gives 8820 samples and a length of 0.2.
		return AudioClip.Create(_Name, (int)(_fSeconds * 44100), 1, 44100, false, false);
	}

	static ParticlePool Pool(GameObject _Source)
	{
		ParticlePool pPool = new ParticlePool();
		pPool.m_Source = _Source;
		return pPool;
	}

	// Builds the scene, with the level files given; the first frame then starts it.
	public static Scene Load(TextAsset _Menu, TextAsset[] _Levels)
	{
		Scene s = new Scene();
		s.Obj("Main Camera", typeof(CameraFixer), typeof(Animation));
		s.Game = s.Add<GameManager>("GameManager");
		s.Player = s.Add<Player>("Player");
		s.LevelManager = s.Add<LevelManager>("LevelManager");
		// The MusicManager goes on this same object, so its GetComponent<AudioSource>() finds this
		// source.
		AudioSource pMusicSource = s.Add<AudioSource>("_MainMusicSource");
		s.Music = s.Add<MusicManager>("_MainMusicSource");
		AudioSource pSFXSource = s.Add<AudioSource>("_MainMusicSource/SFXSource");

		// The levels, their walls, collectable, backdrops and tutorial.
		LevelManager l = s.LevelManager;
		l.Menu = _Menu;
		l.Levels = _Levels;
		// The game starts in the menu rather than in a level.
		l.InStartMenu = true;
		// One setting per wall colour type, each named from Level.NameColTypes by the same index,
		// so that table needs at least 12 entries.
		l.m_WallRenderSettings = new WallInfo[12];
		for (int i = 0; i < l.m_WallRenderSettings.Length; i++)
		{
			l.m_WallRenderSettings[i] = new WallInfo(Level.NameColTypes[i]);
			l.m_WallRenderSettings[i].m_Material = new Material { name = Level.NameColTypes[i] };
			l.m_WallRenderSettings[i].m_GenTexCoord1 = true;
		}
		// Kept inactive as a template; its children are switched off as well.
		l.Collectable = s.Inactive(s.Obj("Collectable", typeof(Bonus), typeof(MeshRenderer), typeof(Animation)));
		l.BackLayer1 = s.Obj("BackLayer1", typeof(MeshRenderer));
		l.m_BackgroundImages = new[] { new Texture { name = "Sky" }, new Texture { name = "Nebula" } };
		for (int i = 0; i < 3; i++) s.Obj("BackLayer1/Backdrop_" + i, typeof(Animation));
		// Scrolls the "_MainTex" offset of the material that Obj gave BackLayer1's renderer on the
		// line above.
		BobbingUVAnimation pScroll = new BobbingUVAnimation { m_Material = l.BackLayer1.renderer.sharedMaterial, m_TextureName = "_MainTex", m_SpeedX = 0.05f };
		s.Add<MaterialAnimator>("BackLayer1").m_UVAnimations = new[] { pScroll };
		TutorialInfo pTutorial = new TutorialInfo { m_Name = "Jump", m_LevelPosition = -100, m_LevelIndex = 0 };
		// The text object is built first; the next line fetches that same path and deactivates it
		// along with its components.
		s.Text("HUDCamera/Tutorial/Tuto_Jump", "Space flips gravity, LeftControl swaps colour").gameObject.AddComponent<Animation>();
		pTutorial.m_Objects = new[] { new PlayAnimOnObj { Obj = s.Inactive(s.Obj("HUDCamera/Tutorial/Tuto_Jump")), Anim = "Tuto_In" } };
		l.m_Tutorials = new[] { pTutorial };

		// The player.
		Player p = s.Player;
		p.PlayerRef = s.Obj("Player/PlayerRef", typeof(PackedSprite), typeof(MeshRenderer));
		p.PlayerRefEyes = s.Obj("Player/PlayerRefEyes", typeof(PackedSprite), typeof(MeshRenderer));
		p.m_RollDownFX = s.Obj("Player/RollDownFX", typeof(ParticleEmitter));
		p.m_RollUpFX = s.Obj("Player/RollUpFX", typeof(ParticleEmitter));
		p.AddObjectToPlayer = new GameObject[0];
		// Deactivated before Sparks is added, so Sparks keeps its own active flag and is hidden
		// only through its parent.
		p.mHUDNegate = s.Inactive(s.Obj("HUDNegate", typeof(Animation)));
		s.Obj("HUDNegate/Sparks", typeof(ParticleEmitter));
		p.mHUDNegateAnimShow = "Negate_Show";
		p.mHUDNegateAnimLoop = "Negate_Loop";
		p.mHUDNegateAnimHide = "Negate_Hide";
		// Each pool holds an inactive template under FX as its source.
		p.m_BonusFXPool = Pool(s.Inactive(s.Obj("FX/FX_Bonus", typeof(ParticleEmitter), typeof(Animation))));
		p.m_LandDownFXPool = Pool(s.Inactive(s.Obj("FX/FX_LandDown", typeof(ParticleEmitter), typeof(Animation))));
		p.m_LandUpFXPool = Pool(s.Inactive(s.Obj("FX/FX_LandUp", typeof(ParticleEmitter), typeof(Animation))));
		p.m_JumpFromUpFXPool = Pool(s.Inactive(s.Obj("FX/FX_JumpFromUp", typeof(ParticleEmitter), typeof(Animation))));
		p.m_JumpFromDownFXPool = Pool(s.Inactive(s.Obj("FX/FX_JumpFromDown", typeof(ParticleEmitter), typeof(Animation))));
		p.m_DeathKillFXPool = Pool(s.Inactive(s.Obj("FX/FX_Death", typeof(ParticleEmitter), typeof(Animation))));
		p.m_DeathRollback = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		// Rises linearly to 0.2 at 0.5 and falls back to 0 at 1, e.g. it evaluates to 0.1 at 0.25.
		p.m_ColorIntensity = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.2f), new Keyframe(1, 0));
		p.m_MainCamera = s.Obj("Main Camera");
		p.m_LevelManager = l.gameObject;
		p.m_MusicSource = pMusicSource;
		p.SFXSource = pSFXSource;
		// Clip lengths, in seconds, set how long isPlaying stays true after a clip plays.
		p.SFXOvercharge = Clip("Overcharge", 1);
		p.SFXDeath = Clip("Death", 1);
		p.SFXChangeColor = Clip("ChangeColor", 0.2f);
		p.SFXStartJump = Clip("StartJump", 0.2f);
		p.SFXLandingJump = Clip("LandingJump", 0.2f);
		p.SFXBlocked = Clip("Blocked", 0.2f);
		p.SFXBonus = Clip("Bonus", 0.3f);
		p.SFXPortal = Clip("Portal", 0.5f);
		p.SFXTranpoline = Clip("Trampoline", 0.3f);
		p.SFXEndLevel = Clip("EndLevel", 1);
		p.SFXRevert = Clip("Revert", 0.3f);
		p.SFXRevertOnce = Clip("RevertOnce", 0.3f);
		p.SFXRevertAndBounce = Clip("RevertAndBounce", 0.3f);
		p.SFXRevertAndBounceOnce = Clip("RevertAndBounceOnce", 0.3f);

		// The music.
		MusicManager m = s.Music;
		// Intro, Loop and SongName are matched by index: entry 0 of each belongs to the same song.
		m.Intro = new[] { Clip("Intro_Aurora", 2), Clip("Intro_Borealis", 2), Clip("Intro_Comet", 2) };
		m.Loop = new[] { Clip("Loop_Aurora", 4), Clip("Loop_Borealis", 4), Clip("Loop_Comet", 4) };
		m.SongName = new[] { "Aurora", "Borealis", "Comet" };
		m.HUDSong = s.Text(Panels + "UI_PanelOption/Background/SongName", "");

		// The menus.
		GameManager g = s.Game;
		g.m_Player = p;
		g.m_LevelManager = l;
		g.End_TotalBonusValue = 10000;
		g.m_NextPageTranstition = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		g.m_ScoreRedMatFont = new Material { name = "ScoreRed" };
		g.m_ScoreGoldMatFont = new Material { name = "ScoreGold" };
		g.m_ScoreWhiteMatFont = new Material { name = "ScoreWhite" };
		g.m_SFXTestSound = Clip("SoundTest", 0.5f);
		s.Obj("HUDCamera/MainMenu/Background", typeof(PackedSprite));
		s.Obj("HUDCamera/MainMenu/Title", typeof(Animation));
		s.Obj("HUDCamera/BackGroundElement/FX_WheelEnd");
		g.m_MainMenu = s.Obj(Panels + "UI_PanelMain", typeof(Animation));
		// Each button calls the named GameManager method when clicked.
		s.Button(Panels + "UI_PanelMain/Background/Btn_Play", g, "ShowLevelSelector");
		s.Button(Panels + "UI_PanelMain/Background/Btn_Options", g, "ShowOptions");
		g.m_ButtonLevelHome = s.Button("HUDCamera/MainMenu/Btn_Home", g, "ShowStartScreen");
		g.m_ButtonLevelBack = s.Button("HUDCamera/MainMenu/Btn_Back", g, "ShowLastLevelPage");
		g.m_ButtonLevelNext = s.Button("HUDCamera/MainMenu/Btn_Next", g, "ShowNextLevelPage");
		g.m_About = s.Button("HUDCamera/MainMenu/Btn_About", g, "OpenAboutLink");
		g.m_GlobalTextScore = s.Text("HUDCamera/MainMenu/GlobalTextScore", "Total score").gameObject;
		g.m_GlobalTotalScore = s.Text("HUDCamera/MainMenu/GlobalTotalScore", "").gameObject;
		g.m_GlobalTextScore.AddComponent<Animation>();
		g.m_GlobalTotalScore.AddComponent<Animation>();

		g.m_OptionMenu = s.Obj(Panels + "UI_PanelOption");
		string sOption = Panels + "UI_PanelOption/Background/";
		s.Button<UIStateToggleBtn>(sOption + "Btn_SwapControl", g, "SwapControl");
		s.Button<UIStateToggleBtn>(sOption + "Btn_Background", g, "ToggleBackground");
		// The sliders name no method; a slide reaches only the delegates registered on them with
		// AddValueChangedDelegate.
		s.Add<UISlider>(sOption + "Btn_MusicBar");
		s.Add<UISlider>(sOption + "Btn_SoundBar");
		s.Button(sOption + "Btn_NextSong", m, "NextSong");
		s.Button(sOption + "Btn_PrevSong", m, "PrevSong");
		s.Button(sOption + "Btn_MusicCredit", g, "OpenZenvirenLink");

		g.m_PanelChapter1 = s.Obj(Panels + "UI_PanelChapter1");
		g.m_PanelChapter2 = s.Obj(Panels + "UI_PanelChapter2");
		foreach (string sPage in new[] { "UI_PanelChapter1", "UI_PanelChapter2" })
		{
			// Two pages with two buttons each make four level buttons; the Btn_Disabled parent is
			// created implicitly from the path by Obj.
			for (int i = 0; i < 2; i++)
			{
				string sButton = Panels + sPage + "/Background/Btn_Levels/Btn_Level_" + i + "/";
				s.Obj(sButton + "Btn_Full");
				s.Add<UIButton>(sButton + "Btn_Activated");
				s.Add<UIProgressBar>(sButton + "Btn_Activated/Progress");
				s.Text(sButton + "Btn_Activated/Progress/Sprite_text", "");
				s.Text(sButton + "Btn_Disabled/Sprite_text", "");
			}
		}

		string sEnd = Panels + "UI_PanelEndScreen/";
		g.m_EndScreenMenu = s.Obj(Panels + "UI_PanelEndScreen");
		g.End_MultiText = s.Text(sEnd + "End_MultiText", "");
		g.End_NegDegreeText = s.Text(sEnd + "End_NegDegreeText", "");
		g.End_ScoreBonusText = s.Text(sEnd + "End_ScoreBonusText", "");
		g.End_TotalText = s.Text(sEnd + "End_TotalText", "");
		g.End_HighScoreText = s.Text(sEnd + "End_HighScoreText", "");
		g.PefectFX = s.Obj(sEnd + "FX_Perfect", typeof(Animation));
		g.NewHighScoreFX = s.Obj(sEnd + "FX_NewHighScore", typeof(Animation));
		g.PefectFXAnimToPlay_4_3 = g.PefectFXAnimToPlay_16_9 = "FX_Perfect";
		g.NewHighScoreFXAnimToPlay_4_3 = g.NewHighScoreFXAnimToPlay_16_9 = "FX_NewHighScore";
		// One array serves both fields, so both aspect ratios play the same panel animation.
		g.EndScreenAnimatedObjects = g.EndScreenAnimatedObjects_16_9 = new[] { new PlayAnimOnObj { Obj = s.Obj(sEnd + "End_Panel", typeof(Animation)), Anim = "End_PanelIn" } };
		s.Button(sEnd + "Btn_Continue", g, "EndScreenContinue");
		s.Button(sEnd + "Btn_Restart", g, "EndScreenRestart");
		s.Button(sEnd + "Btn_Exit", g, "EndScreenExit");

		// The pause menu and the in-game HUD.
		g.m_PauseMenu = s.Obj("HUDCamera/PauseMenu");
		s.Button("HUDCamera/PauseMenu/Btn_Resume", g, "HidePauseMenu");
		s.Button("HUDCamera/PauseMenu/Btn_Home", g, "ReturnToMainMenu");
		// Deactivated only after its buttons exist, so the buttons are switched off with it.
		s.Inactive(g.m_PauseMenu);
		g.m_PauseButton = s.Inactive(s.Button("HUDCamera/InGame/Btn_Pause", g, "ShowPauseMenu"));
		g.m_RestartButton = s.Inactive(s.Button("HUDCamera/InGame/Btn_Restart", g, "RestartLevel"));
		g.m_Score = s.Obj("HUDCamera/InGame/Score");
		g.m_ScoreText = s.Text("HUDCamera/InGame/Score/ScoreText", "").gameObject;
		g.m_CollectableText = s.Text("HUDCamera/InGame/Score/CollectableText", "").gameObject;
		g.m_LevelText = s.Text("HUDCamera/InGame/Score/LevelText", "").gameObject;
		// Done after its three texts are added, so they start inactive as well.
		s.Inactive(g.m_Score);
		g.m_RightButton = s.Obj("HUDCamera/InGame/Btn_Right", typeof(MeshRenderer), typeof(Animation));
		g.m_LeftButton = s.Obj("HUDCamera/InGame/Btn_Left", typeof(MeshRenderer), typeof(Animation));

		// From here on, a level load runs LoadLevel below.
		Host.LevelLoader = s.LoadLevel;
		return s;
	}

	// Application.LoadLevelAdditive: the level's scene holds the root "LevelData N" that the level tool baked
	// with LevelManager.CreateLevel.
	void LoadLevel(string _Name)
	{
		// "LevelMenu" gives -1; otherwise the number after "Level" is counted from 1, e.g.
		// "Level2" gives index 1, which reads Levels[1] and names the root "LevelData 2".
		int iIndex = _Name == "LevelMenu" ? -1 : int.Parse(_Name.Substring("Level".Length)) - 1;
		GameObject pRoot = new GameObject(iIndex < 0 ? "LevelData Menu" : "LevelData " + (iIndex + 1));
		GameObject pTool = new GameObject("LevelTool");
		// Inactive, so the Host never runs this LevelManager's Awake, Start or Update; only
		// CreateLevel is called on it.
		pTool.active = false;
		LevelManager pBaker = pTool.AddComponent<LevelManager>();
		// These hold the same arrays and objects as the scene's LevelManager, not copies of them.
		pBaker.m_WallRenderSettings = LevelManager.m_WallRenderSettings;
		pBaker.Collectable = LevelManager.Collectable;
		pBaker.m_Tutorials = LevelManager.m_Tutorials;
		pBaker.m_CurrentLevel = new Level(iIndex < 0 ? LevelManager.Menu : LevelManager.Levels[iIndex]);
		pBaker.CreateLevel(iIndex);
		while (pTool.transform.childCount > 0) pTool.transform.GetChild(0).parent = pRoot.transform;
		// The tool is already empty, so destroying its tree removes only the tool itself.
		GameObject.DestroyImmediate(pTool);
	}
}
