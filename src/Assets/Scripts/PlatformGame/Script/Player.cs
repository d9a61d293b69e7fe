/*
 * Drives the player of a circular runner: the level turns around the origin by m_Level.Position
 * degrees each frame, and the player is carried with it, pulled along the radius by a two-way
 * gravity and eased back toward a reference angle. All movement uses sphere casts that return the
 * layer they hit. ProcessHit maps that layer to a kill, teleport, end-of-level, trampoline or
 * direction-reverse handler, and those handlers switch states. Menu and Run each start a companion
 * physic state through SetNextPhysicState, while Teleport, NegExplode, Death, ChangeLevel and
 * WaitFrame do their own per-frame work. Spawn, Continue and Restart are the outside entry points;
 * Spawn reaches Run only after a few WaitFrame updates. The color flag selects both the collision
 * mask and the tint, and swapping into a color whose shapes overlap the player starts a timed
 * explosion.
 */
using UnityEngine;

using System.Collections.Generic;

public class Player : StateMachineBehaviour 
{
	/// <summary>
	/// Read only in the second phase of UpdateDeath, with an input running from 0 to 1. Its output
	/// drives the level rollback, the music pitch and the score and collectable countdown together.
	/// </summary>
	public UnityEngine.AnimationCurve m_DeathRollback;

	/// <summary>
	/// Sampled by UpdateColor with the fractional part of mfColorTime / m_ColorCurveTime, so it
	/// loops every m_ColorCurveTime seconds. The value is added to each channel of the base color.
	/// </summary>
	public UnityEngine.AnimationCurve m_ColorIntensity;

	public GameObject m_RollDownFX;
	public GameObject m_RollUpFX;
	/// <summary>
	/// Fetched in Start from m_RollDownFX and m_RollUpFX. While the player is grounded,
	/// PlayLandAnim leaves only the emitter for the current gravity side running.
	/// </summary>
	private ParticleEmitter m_RollDownFXEmitter;
	private ParticleEmitter m_RollUpFXEmitter;

	public GameObject m_MainCamera;

	public GameObject m_ColorPanel;
	public GameObject m_ScorePanel;
	/// <summary>
	/// With the defaults, death lasts 3 s: the first 25 % (0.75 s) slows the rotation, and the
	/// remaining 2.25 s rolls the level back to the spawn angle.
	/// </summary>
	public float m_DeathTotalTime = 3.0f;
	public float m_DeathBreakRatio = 0.25f;
	public ParticlePool m_DeathKillFXPool = new ParticlePool();
	/// <summary>
	/// mfDeathTime counts seconds since EnterDeath; mfStartPos and mfEndPos are the level angles
	/// the rollback interpolates between.
	/// </summary>
	private float mfDeathTime = 0;
	private float mfStartPos = 0;
	private float mfEndPos = 0;
	/// <summary>
	/// Grows without bound; only the fractional part of its ratio to m_ColorCurveTime is used.
	/// </summary>
	private float mfColorTime = 0.0f;
	public float m_ColorCurveTime = 3.0f;
	public GameObject m_LevelManager;
	public GameObject PlayerRef;
	public GameObject PlayerRefEyes;
	public GameObject[] AddObjectToPlayer;

	public GameObject BoneRotate; 
	/// <summary>
	/// Level rotation rate in degrees per second, because UpdateRotateWorld adds the signed
	/// per-frame angle straight to m_Level.Position.
	/// </summary>
	public float m_Speed = 30;
	public float m_MaxBoostSpeed = 100;
	public float m_AccelBoostSpeed = 50;
	public float m_BreakBoostSpeed = 100;
	/// <summary>
	/// Radial displacement per second applied in UpdateMove, multiplied by m_GravityScale.
	/// </summary>
	public float m_Gravity = 100;
	/// <summary>
	/// Degrees per second. UpdateMove converts this value and m_ReturnMinSpeed to radians before
	/// using them to ease m_LastX back to 0.
	/// </summary>
	public float m_ReturnSpeed = 90.0f;
	public float m_ReturnMinSpeed = 5.0f;
	public bool m_ReturnProportional = true;
	public bool m_GravityProportionalToSpeed = false;
	/// <summary>
	/// Changed only by UpdateBoost, and only when m_GravityProportionalToSpeed is set.
	/// </summary>
	private float m_GravityScale = 1.0f;
	private PackedSprite m_PlayerPackedSprite;
	private PackedSprite m_PlayerPackedSprite2;

	/// <summary>
	/// UpdateKillByLimit kills when |m_LastX| (degrees) exceeds KillByAngleOver, or when the radius
	/// m_LastY leaves the range KillDownZone to KillTopZone.
	/// </summary>
	public float KillByAngleOver = 100;
	public float KillTopZone = 50;
	public float KillDownZone = 10;
	/// <summary>
	/// Time an in-air jump press stays buffered; UpdateRunPhysic drops the request once
	/// m_fWantJumpTime reaches it.
	/// </summary>
	public float TimeBeforeJump = 0.2f;

	/// <summary>
	/// True pushes the player away from the origin, false pulls it toward the origin. RevertGravity
	/// keeps the sprite's y scale at 1 or -1 to match.
	/// </summary>
	public bool m_NegGravity = false;
	public float m_TimeBeforeExplode = 1.5f;

    /// <summary>
    /// Besides the tint, this selects which layer the sphere casts skip in UpdateMove and which
    /// shape set SwapColor tests.
    /// </summary>
    public bool m_IsRed = false;
	public UnityEngine.Color matRedColor = new UnityEngine.Color(1.0f, 0.625f, 0.625f);
	public UnityEngine.Color matBlueColor = new UnityEngine.Color(0.625f, 1.0f, 0.625f);

	/// <summary>
	/// Incremented once per UpdateMove. RevertGravity compares it with m_LastBounce so gravity
	/// flips at most once per physics step.
	/// </summary>
	public int m_SpawnFrame = 0;
	public TrailRenderer m_Trail;
	public ParticlePool m_BonusFXPool = new ParticlePool();
	public ParticlePool m_LandDownFXPool = new ParticlePool();
	public ParticlePool m_LandUpFXPool = new ParticlePool();
	public AudioSource m_MusicSource;
	public ParticlePool m_JumpFromUpFXPool = new ParticlePool();
	public ParticlePool m_JumpFromDownFXPool = new ParticlePool();
 
	LevelManager m_Level = null;
	int m_LayerMask = 0;

	public float ScoreValueByAngle = 5;
	public int ScoreByCollectable = 5000;
	
	/// <summary>
	/// Copy of m_LastX taken before each world rotation.
	/// </summary>
	public float m_LastOffsetX = -100;
	
	/// <summary>
	/// Set by MoveTo on every hit and read by the hit handlers that ProcessHit calls right after,
	/// so those handlers always see the collider of the move that triggered them.
	/// </summary>
	GameObject m_LastObjCollide;
	bool m_IsOnGround;
	
	bool m_bWantJump;
	/// <summary>
	/// Reset to 0 when a jump is buffered and advanced every RunPhysic step.
	/// </summary>
	float m_fWantJumpTime;
	/// <summary>
	/// m_fBreakColorTime and m_fBreakJumpTime are cooldowns counted down in UpdateRun; input is
	/// accepted again once they reach 0 or below.
	/// </summary>
	float m_fBreakColorTime;
	float m_fBreakJumpTime;
	public float BreakJumpTime = 0.05f;

	/// <summary>
	/// m_LastX is the player's angular offset from the reference direction: radians inside
	/// UpdateMove and degrees after it. m_LastY is the player's distance from the origin.
	/// </summary>
	float m_LastX = 0;
	float m_LastY = 0;
	
	/// <summary>
	/// Points removed per degree-second of off-center angle in UpdateRotateWorld.
	/// </summary>
	public float mScoreMulti = 50.0f;
	
	/// <summary>
	/// Forces the first RunPhysic step after EnterRun to play the land or air animation even when
	/// the ground flag has not changed.
	/// </summary>
	bool mbStartRun = true;

	// Teleporting 
	float m_TargetPosX = 0;
	/// <summary>
	/// Level angle and player radius the teleport travels to; both are set by HitTeleport.
	/// </summary>
	float m_TargetPosY = 0;

	/// <summary>
	/// Flips the sign of every rotation step, so the world turns the other way.
	/// </summary>
	bool m_Revert = false;
	/// <summary>
	/// Frame number of the last accepted gravity flip.
	/// </summary>
	int m_LastBounce = 0;

	// Level
	int miChangeToLevel = 0;

	/// <summary>
	/// Frames left before ChangeLevel hands over to Run once the new level is loaded.
	/// </summary>
	int miWaitFrame = 0;
	int miCollectable = 0;
	float mfScore = 0;
	
	// Negative Platform
	float m_TimerExplode = 0;
	/// <summary>
	/// Alternates every NegExplode update to flash between the two colors.
	/// </summary>
	bool m_FlipColor = false;
	

	// States.

	// State no need function
	int m_iWaitFrame = 0;
	/// <summary>
	/// Target of WaitAndChangeState; UpdateWaitFrame switches to it once m_iWaitFrame has counted
	/// down.
	/// </summary>
	State m_WantedNextState = null;

	// State with no physic function
	State m_Menu;
	State m_MenuPhysic;
	State m_WaitFrame;
	
	// State with no physic function
	State m_Run;
	State m_RunPhysic;
	State m_Teleport;
	State m_NegExplode;
	State m_Death;
	State m_ChangeLevel;

	// Request from outside
	bool m_bRequestSpawn = false;

	// Boost Anim.
	float m_SpeedBonus = 0;

	// Game Manager
	GameManager m_Game;

	// HUD Negate Platform.
	public GameObject mHUDNegate;
	public string mHUDNegateAnimShow;
	public string mHUDNegateAnimLoop;
	public string mHUDNegateAnimHide;
	/// <summary>
	/// Non-null while the off-center penalty is in progress; it is set even on platforms where the
	/// HUD object is not shown.
	/// </summary>
	GameObject mShowedHUDNegate;
	/// <summary>
	/// Accumulates |m_LastX| times seconds while off center; the penalty starts only after it
	/// passes 1.
	/// </summary>
	float mfBufferScore = 0;
	/// <summary>
	/// Found by scene path in Start. Spawn, EnterMenu and EnterChangeLevel put it back at x = -20,
	/// and HitRevert moves it between -20 and +20.
	/// </summary>
	GameObject mFXTop;

	int iFrameIndex = 0;
	/// <summary>
	/// Score and collectable count captured in EnterDeath, which the rollback counts down from.
	/// </summary>
	float m_fStartDeathScore = 0;
	int m_iStartDeathCollectable = 0;

	/// <summary>
	/// Debounce for reverse pads: the same pad ID cannot flip direction again until Time.time
	/// passes fLastRevertTime.
	/// </summary>
	int iLastRevert = 0;
	float fLastRevertTime = 0;

	// Animation Change Level
	public float m_fStartWorld = 0.0f;
	public float m_fEndWorld = 0.0f;
	public float m_fBoostSpeed = 0.0f;
	bool m_bContinue = false;
	bool m_bRestart = false;
	bool m_bWait = false;
	bool m_bWaitLoadingChangeLevel = false;
	bool m_FixEndLevelPos = false;

	// SFx.
	public AudioSource SFXSource;
	public AudioClip SFXOvercharge;
	public AudioClip SFXDeath;
	public AudioClip SFXChangeColor;
	public AudioClip SFXStartJump;
	public AudioClip SFXLandingJump;
	public AudioClip SFXBlocked;
	public AudioClip SFXBonus;
	public AudioClip SFXPortal;
	public AudioClip SFXTranpoline;
	public AudioClip SFXEndLevel;
	public AudioClip SFXRevert;
	public AudioClip SFXRevertOnce;
	public AudioClip SFXRevertAndBounce;
	public AudioClip SFXRevertAndBounceOnce;

	/// <summary>
	/// Seconds after the 0.5 s blend before FinishBlendEndLevel is called.
	/// </summary>
	public float DelayEndScreen = 0.5f;

	// Hide the negative score HUD.
	public void HideNegateHUD()
	{
		// Stops the animation and turns off emission on the first child. It then advances that
		// emitter's simulation by 2 seconds before deactivating the HUD and forgetting it.
		if(mShowedHUDNegate != null)
		{
			mShowedHUDNegate.animation.Stop();
			mShowedHUDNegate.transform.GetChild(0).gameObject.particleEmitter.emit = false;
			mShowedHUDNegate.transform.GetChild(0).gameObject.particleEmitter.Simulate(2.0f);
			mShowedHUDNegate.SetActiveRecursively(false);
			mShowedHUDNegate = null;
		}
	}
	
	// When called, init various values.
	public void Spawn()
	{
		// Hide last negative state.
		m_LastX = 0;

		// Reset bounce
		m_LastBounce = 0;

		// Score Reset.
		mfBufferScore = 0;
		mfScore = 0;
		miCollectable = 0;

		// wait for spawn (on EnterMenu is called).
		m_bRequestSpawn = true;

		// Reset Size
		PlayerRef.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		// Check to teleporter
		Environment spawnEnv = m_Level.FindTeleportOut (1);

		if(spawnEnv != null)
		{
			// OutOffset.y is used as the radius and OutOffset.x as an angle in degrees. The player
			// is placed at that radius and angle, and the level is spawned at OutOffset.x - 90 -
			// StartAngle; for example, 120 and 10 give Spawn(20).
			Vector2 v = new Vector2(0, -spawnEnv.OutOffset.y);
			v = MathUtil.Rotate(v, MathUtil.Deg2Rad(spawnEnv.OutOffset.x + m_Level.StartAngle + 180));
			
			transform.position = new Vector3(v.x, v.y, 0);
			
			
			m_Level.Spawn(spawnEnv.OutOffset.x-90 - m_Level.StartAngle);	
		}
		else
		{
			m_Level.Spawn(0.0f);	
			// Without a spawn teleport the level starts at angle 0 and the player starts 25 units
			// below the origin.
			transform.position = new Vector3(0,-25, 0);
		}

		ResetScore();

        // FX Bonus
        mFXTop.transform.localPosition = new Vector3(-20.0f, 16.17f, 44.80f);

		m_IsRed = true;

		m_SpawnFrame = 0;

        m_IsOnGround = false;
		m_fBreakJumpTime = 0;
		m_fBreakColorTime = 0;
        m_bWantJump = false;

		m_SpeedBonus = 0.0f;

		m_NegGravity = true;

        m_Revert = false;

		// UpdateWaitFrame counts 3, 2, 1 down to 0 and only then switches, so Run is requested on
		// the fourth WaitFrame update.
		WaitAndChangeState(3, m_Run);
	}

	// When called, change state to Menu
	public void SpawnMenu()
	{
		SetNextState(m_Menu);
	}

	// Interface
	public int GetScore(){return (int)mfScore;}
	public int GetCollectable(){return miCollectable;}

	// Interface.
	public UnityEngine.Color GetColor()
	{
		if(m_IsRed)
		{
			return matRedColor;
		}
		else
		{
			return matBlueColor;
		}
	}

	// Interface.
	public int GetSpawnFrame()
	{
		return m_SpawnFrame;
	}

	// IN Update And menu
	int MoveTo(Vector3 _vMove, float _fRadius, float _fSkinWidth, int _iMaxStep, int iLayerMask, bool _bCheckGround)
    {       
		// Makes one sphere cast along the whole move. On a hit, it stops short of the surface and
		// returns the hit collider's layer; otherwise it applies the full move and returns 0. A
		// zero-length move also returns 0, as does a hit on layer 0, and ProcessHit ignores both.
		Vector3 vMove = _vMove;

		float dist = vMove.magnitude;
        
		// Ground
		if(_bCheckGround)
        	m_IsOnGround = false;

        
		if(dist>0.0f)
        {
            // Normalizing by dist is guarded by the dist > 0 test above.
            vMove/=dist;
			Vector3 dir = vMove;
                RaycastHit hit= new RaycastHit();
				if(Physics.SphereCast(transform.position, _fRadius, dir, out hit, dist, iLayerMask))
                {
                    // Restore Position
					transform.position = hit.point + hit.normal * (_fRadius+_fSkinWidth);

					m_LastObjCollide = hit.collider.gameObject;

                    if(_bCheckGround)
                    {
                        // Grounded only when the surface faces against the move, with a dot
                        // product below -0.1; grazing contacts do not count.
                        if(Vector3.Dot(hit.normal, vMove)<-0.1f)
                        {
                            m_IsOnGround = true;
                        }
                    }
                    return hit.collider.gameObject.layer;
                }
                else
                {
					transform.position += dir * dist;
                }
        }

		return 0;
    }
    
    void UpdateMove()
	{
		// Each step makes three moves in order (world rotation, gravity, then the return toward
		// the reference angle). Each result goes to ProcessHit, so up to three hit handlers can
		// run in one step.
		m_SpawnFrame++;

		m_LayerMask = int.MaxValue;

		// Removing the layer from the mask lets the sphere casts pass through objects on layer 12
		// while red and layer 11 while blue.
		if(m_IsRed)
		{
			m_LayerMask = m_LayerMask & ~(1 << 12); 
		}
		else
		{
			m_LayerMask = m_LayerMask & ~(1 << 11); 
		}

		UpdateColor ();

		float _deltaTime = Time.deltaTime;

		// Signed degrees for this step; for example, speed 30, no bonus and deltaTime 0.02 give
		// 0.6.
		float _RotAngle = (!m_Revert ? 1 : -1) * (m_Speed + m_SpeedBonus)*_deltaTime;
		
		Vector3 _Dest = UpdateRotateWorld(_RotAngle);
		
		ProcessHit(MoveTo(_Dest-transform.position, 1.5f, 0.25f, 1, m_LayerMask, false));
			
		_Dest = transform.position;
 			
		// Converted to radians so it can be added to the return speeds below, which are also
		// radians.
		_RotAngle *= Mathf.Deg2Rad;

		// Gravity is purely radial: along the position vector when m_NegGravity is set, and
		// opposite to it otherwise.
		Vector3 vGravity = m_NegGravity ? new Vector3(_Dest.x, _Dest.y, 0) : new Vector3(-_Dest.x, -_Dest.y, 0);
	
		// With the defaults and deltaTime 0.02, this is 100 × 1 × 0.02 = 2 units for this step.
		vGravity = vGravity.normalized * (m_Gravity * m_GravityScale) * _deltaTime;

		ProcessHit(MoveTo(vGravity, 1.5f, 0.25f, 1, m_LayerMask, true));

		m_LastY = _Dest.magnitude;		

		// After this, _Dest is the unit direction and m_LastY keeps the radius, so the return move
		// below preserves the distance from the origin.
		_Dest/= m_LastY;

		Vector2 _v2Start = new Vector2(0,-1);
			
		// The reference direction is straight down (0, -1) turned by the level angle. m_LastX
		// becomes the player's angle from it.
		_v2Start = MathUtil.Rotate(_v2Start, MathUtil.Deg2Rad(m_Level.Position));
		m_LastX = MathUtil.GetAngle(_v2Start, new Vector2(_Dest.x, _Dest.y));
		
		if(m_ReturnProportional)
		{
			// Eases the angle toward 0. The step size, in radians per second, is the return speed
			// plus the speed bonus plus this step's rotation angle, with a floor that also
			// includes the rotation angle.
			m_LastX = MathUtil.ProportionalInterpolation(m_LastX, 0, _deltaTime, (m_ReturnSpeed + m_SpeedBonus)/180.0f *Mathf.PI + _RotAngle, m_ReturnMinSpeed/180.0f*Mathf.PI + _RotAngle);
		}
		else
		{
			m_LastX = MathUtil.LinearInterpolation(m_LastX, 0, (m_ReturnSpeed + m_SpeedBonus)/180.0f *Mathf.PI + _RotAngle, _deltaTime);
		}
		
		// Rebuilds the point at the same radius but the reduced angle, and moves there with
		// collisions.
		Vector3 _Dest2 = MathUtil.Rotate(_v2Start, m_LastX);
			
		_Dest2 *= m_LastY;
		_Dest *= m_LastY;
			
		ProcessHit(MoveTo(_Dest2-_Dest, 1.5f, 0.25f, 1, m_LayerMask, false));
			
		// Rotate.
		transform.rotation = Quaternion.LookRotation(Vector3.back,(-transform.position).normalized);

		// Back to degrees for UpdateKillByLimit and the penalty in the next UpdateRotateWorld.
		m_LastX /= Mathf.PI;
		m_LastX *= 180.0f;
	}
	
	void ProcessHit(int iColId)
	{
        // Death
		switch(iColId)
		{
		case 13: HitKillZone();break;
		case 16: HitTeleport();break;
		case 15: HitEndLevel();break;
		case 14: HitEnvColBonus();break;
		case 18: HitRevert(false, false);break;
		case 20: HitRevert(true, false);break;
		case 19: HitRevert(false, true);break;
		case 21: HitRevert(true, true);break;
		}	
	}
	
	Vector3 UpdateRotateWorld(float _fAngle)
	{
        // Advances the level angle, then turns the player's offset about the LevelManager by the
        // same angle in the XY plane, and returns that destination without moving the player.
        m_Level.Position += _fAngle;
		_fAngle = Mathf.Deg2Rad*_fAngle;

		m_LastOffsetX = m_LastX;
		
		Vector3 _PlayerOffset = transform.position - m_LevelManager.transform.position;
		
		float _fCos = Mathf.Cos(_fAngle);
		float _fSin = Mathf.Sin(_fAngle);
		
		_PlayerOffset = new Vector3(_PlayerOffset.x*_fCos - _PlayerOffset.y*_fSin, _PlayerOffset.x*_fSin + _PlayerOffset.y*_fCos, _PlayerOffset.z);
			
		_PlayerOffset = _PlayerOffset + m_LevelManager.transform.position;

		// Add Money if it not in center.
		if(Mathf.Abs(m_LastX) > 0.1f)
		{
			mfBufferScore += Mathf.Abs(m_LastX) * Time.deltaTime;
			
			if(mfBufferScore > 1)
			{
				
				if(mShowedHUDNegate == null)
				{
					mShowedHUDNegate = mHUDNegate;
					if(GameManager.IsAFastPlatform())
					{
						mShowedHUDNegate.SetActiveRecursively(true);
						AnimUtil.StopAndPlay(mShowedHUDNegate, mHUDNegateAnimShow);
						mShowedHUDNegate.animation.PlayQueued(mHUDNegateAnimLoop);
					}
					mfScore -= (mfBufferScore) * mScoreMulti;
				}
				else
				{
					mfScore -= Mathf.Abs(m_LastX) * Time.deltaTime * mScoreMulti;
				}
				
				if(mShowedHUDNegate != null && GameManager.IsAFastPlatform())
				{
					mShowedHUDNegate.transform.position = transform.position + m_MainCamera.transform.forward * -10;
					mShowedHUDNegate.transform.rotation = m_MainCamera.transform.rotation;					
				}
			}
			
		}
		else
		{
			// Returning within 0.1° of center clears the buffer and plays the hide animation. The
			// HUD object stays active until HideNegateHUD runs.
			mfBufferScore = 0;
			if(mShowedHUDNegate != null)
			{
				if(GameManager.IsAFastPlatform())
					AnimUtil.StopAndPlay(mShowedHUDNegate, mHUDNegateAnimHide);
				mShowedHUDNegate = null;
			}
		}


		System.Collections.Generic.List<int> tutorials = m_Level.GetLevelTutorial ();

		foreach(int i in tutorials)
		{
			// Each tutorial of the current level not yet flagged as shown is handed to
			// ShowTutorial once the level angle passes its position.
			if(m_Level.m_Tutorials[i].m_IsAlreadyShow){continue;}
			
			if(m_Level.m_Tutorials[i].m_LevelPosition < m_Level.Position )
			{
				// SHOW!
                m_Game.ShowTutorial(i);
			}
		}

		return _PlayerOffset;
	}
	
	// init State machine.
	void Start()
	{
		// Init State Machine.
		InitStates();

		// Find Player Sprite
		m_PlayerPackedSprite = PlayerRef.GetComponent<PackedSprite>();
		m_PlayerPackedSprite2 = PlayerRefEyes.GetComponent<PackedSprite>();

		// Find TopFX for fixing FX.
        mFXTop = GameObject.Find("HUDCamera/BackGroundElement/FX_WheelEnd");


        // Init pool
		m_BonusFXPool.Init ();
		m_JumpFromDownFXPool.Init ();
		m_JumpFromUpFXPool.Init ();
		m_LandDownFXPool.Init ();
		m_LandUpFXPool.Init ();
		m_DeathKillFXPool.Init ();

		m_Game = GameObject.Find ("GameManager").GetComponent<GameManager> ();

		m_RollDownFXEmitter = m_RollDownFX.GetComponent<ParticleEmitter> ();
		m_RollUpFXEmitter = m_RollUpFX.GetComponent<ParticleEmitter> ();

		// m_Level is only assigned when m_LevelManager is set; the rest of the class uses it
		// without checking.
		if(m_LevelManager != null) 
		{
			m_Level = m_LevelManager.GetComponent<LevelManager>();
		}
        
        SetNextState(null);

		// Idle Animation
		m_PlayerPackedSprite.PlayAnim(0);
		m_PlayerPackedSprite2.PlayAnim(0);
	}
	
	void InitStates()
	{
		// Each State receives its update, enter and exit methods in that order; null means no
		// callback for that slot.
		m_Run = new State(UpdateRun, EnterRun, ExitRun);
		m_RunPhysic = new State(UpdateRunPhysic, null,null);

		m_Teleport = new State(UpdateTeleport, EnterTeleport, ExitTeleport);

		m_Death = new State(UpdateDeath, EnterDeath, ExitDeath);

        m_NegExplode = new State(UpdateNegExplode, EnterNegExplode, ExitNegExplode);

        m_ChangeLevel = new State(UpdateChangeLevel, EnterChangeLevel, ExitChangeLevel);

        // Menu has no update of its own; its motion happens in MenuPhysic, which EnterMenu starts.
        m_Menu = new State(null, EnterMenu, ExitMenu);
		m_MenuPhysic = new State(UpdateMenuPhysic, null, null);

		// no physic
		m_WaitFrame = new State(UpdateWaitFrame, null, null);		
	}
	
	void WaitAndChangeState(int _iWaitFrame, State _State)
	{
		// Stores the frame count and the target state, then parks the machine in WaitFrame.
		m_iWaitFrame = _iWaitFrame;
		m_WantedNextState = _State;
		
		SetNextState(m_WaitFrame);
	}
	
	void UpdateWaitFrame()
	{
		if(m_iWaitFrame>0)
		{
			m_iWaitFrame--;
		}
		else 
		{
			SetNextState(m_WantedNextState);
		}
	}
	
	void EnterMenu(State _LastState)
	{
		
        // Puts the player in the menu pose: level angle 0, outward gravity, forward direction,
        // red, radius 38.25 below the origin.
        HideNegateHUD();

        m_BonusFXPool.Reset();

        // FX Bonus
        mFXTop.transform.localPosition = new Vector3(-20.0f, 16.17f, 44.80f);


		m_Level.Spawn(0.0f);
		m_NegGravity = true;
        m_Revert = false;
        m_IsRed = true;
      
		// Clearing the flag lets UpdateMenuPhysic run.
		m_bRequestSpawn = false;

		transform.position = new Vector3(0,-38.25f, 0);

        // Reset Size
        PlayerRef.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        
        SetNextPhysicState(m_MenuPhysic);
    }
	
	void UpdateMenuPhysic()
	{
		// Wait Spawn Request
		if(m_bRequestSpawn)
		{
			return;
		}

        // Update Level.
        m_Level.Position += (!m_Revert ? 1 : -1) * (m_Speed + m_SpeedBonus)* Time.deltaTime;

        {
        
		    // Compute Player Offset. 
		    Vector2 v2OffsetPlayer = new Vector2(0,-38.25f);
        
            // From level rotation.
            v2OffsetPlayer = MathUtil.Rotate(v2OffsetPlayer, MathUtil.Deg2Rad(m_Level.Position));

            // Set player position.
            transform.position = new Vector3(v2OffsetPlayer.x,v2OffsetPlayer.y, 0);
    		
		    // Rotate.
		    transform.rotation = Quaternion.LookRotation(Vector3.back,(-transform.position).normalized);
		}

        // Always!
		UpdateColor();
	
	}
	
	void ExitMenu(State _NewState)
	{
		m_bRequestSpawn = false;
		SetNextPhysicState(null);
	}
	
	void EnterRun(State _LastState)
	{
		// Makes the first RunPhysic step play the land or air animation.
		mbStartRun = true;

		SetNextPhysicState(m_RunPhysic);
    }

	bool RevertGravity()
	{	
		// Refuses a second flip in the same physics step and returns false, which lets callers
		// play sounds only for accepted flips.
		if(m_LastBounce == m_SpawnFrame)
		{
			return false;
		}

		// Revert gravity
        m_NegGravity = !m_NegGravity;

		// Last gravity
		m_LastBounce = m_SpawnFrame;

		// Revert sprite
		Vector3 _Scale = PlayerRef.transform.localScale;
		
		// The y scale follows the gravity side: 1 when pushed outward, -1 when pulled inward.
		if(m_NegGravity)
		{
			_Scale.y = 1;
		}
		else
		{
	        _Scale.y = -1;	
		}

		PlayerRef.transform.localScale = _Scale;

		return true;
	}
	
	void UpdateRun()
	{
		iFrameIndex++;
		
		m_fBreakJumpTime-= Time.deltaTime;
		m_fBreakColorTime -= Time.deltaTime;
		
        // Test Input
        if(m_Game.GetSideControl()?Input.GetKeyDown(KeyCode.LeftControl):Input.GetKeyDown (KeyCode.Space))
        {
            if(m_fBreakJumpTime<=0)
            {
                if(m_IsOnGround)
                {
                    // On the ground the flip is immediate and starts the cooldown. In the air the
                    // press is buffered for UpdateRunPhysic.
                    RevertGravity();


				    m_fBreakJumpTime = BreakJumpTime;
                }
                else    // Want Jump
                {
                    m_bWantJump = true;
                    m_fWantJumpTime = 0;
                }
            }
        }

		if(m_Game.GetSideControl()?Input.GetKeyDown (KeyCode.Space):Input.GetKeyDown(KeyCode.LeftControl))
		{
			SwapColor();
		}
 
        bool _bBoost = false ;
		bool _bChangeColorTouch = false;
		bool _bJumpTouch = false;	
        
        foreach(Touch _Touch in Input.touches)
        {

			// Touches in the top quarter of the screen are ignored.
			if(_Touch.position.y/Screen.height > 0.75f)
				continue;

            if(_Touch.phase == TouchPhase.Began)
            {
				// With side control on, the right half jumps and the left half swaps color; with
				// it off, the sides are reversed. At most one jump and one swap are taken from
				// touches per update.
				if(m_Game.GetSideControl() ? _Touch.position.x /Screen.width > 0.5f: _Touch.position.x /Screen.width < 0.5f)
				{
					if(!_bJumpTouch && m_fBreakJumpTime<=0)
					{
						if(m_IsOnGround)
						{
                            RevertGravity();
                            
                            _bJumpTouch = true;
							m_fBreakJumpTime = BreakJumpTime;
						}
						else    // Want Jump
						{
							m_bWantJump = true;
							m_fWantJumpTime = 0;
						}
					}
				}
				else
				{
					if(!_bChangeColorTouch && m_fBreakColorTime <= 0.0f)
					{
						_bChangeColorTouch = true;
                        SwapColor();

						// The color cooldown reuses BreakJumpTime.
						m_fBreakColorTime = BreakJumpTime;
					}
				}
				
            }

            
        }

		// Only the decay path of UpdateBoost runs from here, because _bBoost is never set in this
		// method.
		UpdateBoost(_bBoost);
	
		UpdateCollectables();
	}

	void UpdateRunPhysic()
	{
		// Saved before moving so that ground transitions can be detected after it.
		bool bLastGround = m_IsOnGround;

		UpdateMove();

		m_fWantJumpTime += Time.deltaTime;
		
		// The expiry test runs before the landing test, so a buffered jump that expires on the
		// landing step is dropped rather than used.
		if(m_bWantJump && m_fWantJumpTime>=TimeBeforeJump)
		{
			m_bWantJump = false;
		}
		
		if(m_IsOnGround&&m_bWantJump)
		{
			m_bWantJump = false;

            RevertGravity();
		
		}

		// Play Anim on start
		if(mbStartRun || (bLastGround != m_IsOnGround))
		{
			mbStartRun = false;
			if(m_IsOnGround)
			{
				PlayLandAnim();
			}
			else
			{
				PlayAirAnim();
			}
		}
		
		// Checked after the move, against the m_LastX and m_LastY values it just produced.
		UpdateKillByLimit();
	}
	
	void ExitRun(State _NewState)
	{
		// Disable All FX Anim.

		if(m_RollDownFXEmitter != null)
		{
			m_RollDownFXEmitter.emit = false;
		}
		
		if(m_RollUpFXEmitter != null)
		{
			m_RollUpFXEmitter.emit = false;
		}
		
		// Ends RunPhysic alongside Run, so no movement continues in the next state.
		SetNextPhysicState(null);
	}
	
	void PlayLandAnim()
	{
		// The roll emitter and landing FX follow the gravity side.
		if(m_NegGravity)
		{
			m_RollDownFXEmitter.emit = true;
			m_RollUpFXEmitter.emit = false;

			m_LandDownFXPool.Spawn(transform.position, "FX_PlayerLandDown");
			
		}
		else
		{
			m_RollDownFXEmitter.emit = false;
			m_RollUpFXEmitter.emit = true;
			
			m_LandUpFXPool.Spawn(transform.position, "FX_PlayerLandUp");
		}

		if(SFXSource && SFXLandingJump)
		{
			SFXSource.PlayOneShot(SFXLandingJump);
		}

		m_PlayerPackedSprite.PlayAnim(3);
		m_PlayerPackedSprite2.PlayAnim(3);
	}
	
	void PlayAirAnim()
	{
		if(SFXSource && SFXStartJump)
		{
			SFXSource.PlayOneShot(SFXStartJump);
		}
		
		m_RollDownFXEmitter.emit = false;
		m_RollUpFXEmitter.emit = false;
		
		if(m_NegGravity)
		{
			m_JumpFromUpFXPool.Spawn(transform.position, "FX_PlayerJumpFromUp");
		}
		else
		{
			m_JumpFromDownFXPool.Spawn(transform.position, "FX_PlayerJumpFromDown");
		}
	}
	
	void UpdateKillByLimit()
	{
		// For example, with the defaults the player dies past 100° off center, or at a radius
		// below 10 or above 50.
		if(Mathf.Abs(m_LastX) > KillByAngleOver || m_LastY < KillDownZone || m_LastY > KillTopZone)
		{
			if(SFXSource && SFXDeath)
			{
				SFXSource.PlayOneShot(SFXDeath);
			}
			
			SetNextState(m_Death);
		}
	}
	
	void UpdateCollectables()
	{
		// Collection uses the squared XY distance, below 10 (about 3.16 units); z is ignored.
		// Clearing Visible stops the same bonus counting twice.
		List<GameObject> Bonuses = m_Level.GetAllVisibleCollectable();

		foreach(GameObject bonus in Bonuses)
		{
		   Vector3 d = bonus.transform.position - transform.position; 
   
		   if((d.x * d.x + d.y* d.y) < 10 && bonus.GetComponent<Bonus>().Visible)
           {
				miCollectable++;
			   	
                // The count always increases; the FX and camera animation run only on fast
                // platforms.
                if(GameManager.IsAFastPlatform())
                {
				    m_BonusFXPool.Spawn(bonus.transform.position, "FX_Bonus");
				    m_MainCamera.GetComponent<CameraFixer>().PlayBonusAnim();
                }
				
			   	bonus.GetComponent<Bonus>().Visible = false;

				if(SFXSource && SFXBonus)
				{
					SFXSource.PlayOneShot(SFXBonus);
				}

           }
		}
	}
	
	void SwapColor()
	{
		if(SFXSource && SFXChangeColor)
		{
			SFXSource.PlayOneShot(SFXChangeColor);
		}

		// After the flip, the player's position is projected into each newly solid shape's local
		// right/up axes and tested against its polygon. A distance of exactly 0 starts NegExplode.
		m_IsRed = !m_IsRed;
			
		// Test Collision in next level
		List<GameObject> CorrectColors = m_IsRed ? m_Level.GetAllVisibleRed() : m_Level.GetAllVisibleBlue();
				
		foreach(GameObject obj in CorrectColors)
		{
			EnvInfo info = obj.GetComponent<EnvInfo>();
					
			if(info==null) continue;
					
			Vector3 vDist = transform.position - obj.transform.position;
					
			Vector2 vProj = new Vector2(Vector3.Dot(vDist, obj.transform.right), Vector3.Dot(vDist, obj.transform.up));
						
			float fDistance;
			MathUtil.GetNearestPointFromPoly(vProj, info.Poly, out fDistance);
						
			if(fDistance == 0.0f)
			{
				SetNextState(m_NegExplode);
				return;
			}
		}
				
		// When no shape overlaps, this also ends NegExplode, which is how swapping back rescues
		// the player.
		if(GetCurrentState()!=m_Run) SetNextState(m_Run);
	}
	
	public void HitKillZone()
	{
		// PlaySound
		if(SFXSource && SFXDeath)
		{
			SFXSource.PlayOneShot(SFXDeath);
		}
		
		SetNextState(m_Death);
	}
	
	void EnterDeath(State _LastState)
	{
		// Zeroing m_LastX keeps the off-center penalty in UpdateRotateWorld off during the
		// slowdown phase.
		m_LastBounce = 0;
        HideNegateHUD();
        m_LastOffsetX = 0 ;

		m_LastX = 0;

		m_MainCamera.GetComponent<CameraFixer>().PlayDeathAnim();
		
		mfDeathTime = 0;
		
		m_fStartDeathScore = mfScore;
		m_iStartDeathCollectable = miCollectable;
		
		m_DeathKillFXPool.Spawn(transform.position, "FX_DeathFrank");
		
		PlayerRef.gameObject.renderer.enabled = false;
		PlayerRefEyes.gameObject.renderer.enabled = false;
		
		mfStartPos = m_Level.Position;
		
		// The rollback target uses the same angle formula as Spawn, so the level ends where the
		// next spawn starts.
		Environment spawnEnv = m_Level.FindTeleportOut (1);

		if(spawnEnv != null)
		{
			mfEndPos = spawnEnv.OutOffset.x-90 - m_Level.StartAngle;
		}
		else
		{
			mfEndPos = 0.0f;
		}
		
		// Disable level.
		for(int i = 0, iCount = PlayerRef.transform.parent.GetChildCount();i<iCount; i++)
		{
			GameObject _Child = PlayerRef.transform.parent.GetChild(i).gameObject;
			if(_Child != PlayerRef.gameObject) _Child.active = false;
		}
	}
	
	void UpdateDeath()
	{
		mfDeathTime += Time.deltaTime;
		
		// In phase one, Ratio falls linearly from 1 to 0, slowing both the rotation and the pitch.
		// At 0.375 s with the defaults, Ratio is 0.5 and pitch 0.55.
		if(mfDeathTime < m_DeathTotalTime*m_DeathBreakRatio)
		{
			float Ratio = 1.0f-Mathf.Clamp01(mfDeathTime / (m_DeathTotalTime*m_DeathBreakRatio));
			UpdateRotateWorld(Ratio*(!m_Revert ? 1 : -1) * (m_Speed + m_SpeedBonus)* Time.deltaTime);
			
//			Music
			m_MusicSource.pitch = 0.9f*Ratio + 0.1f;
		}
		else
		{
            // Phase two maps the remaining time onto 0 to 1. At 1.875 s, 1.875 / 3 = 0.625 gives
            // (0.625 - 0.25) / 0.75 = 0.5 before the curve is applied.
            float Ratio = (Mathf.Clamp01(mfDeathTime / m_DeathTotalTime) - m_DeathBreakRatio) / (1.0f - m_DeathBreakRatio);

			Ratio = m_DeathRollback.Evaluate(Ratio);
			
			// The level angle, score and collectables all follow the same curve value, so they
			// reach the spawn angle and zero together.
			m_Level.Position = (mfEndPos - mfStartPos)*Ratio + mfStartPos;	
			
			//			Music
			m_MusicSource.pitch = 0.9f*Ratio + 0.1f;
			
			// RollBack Score and collectable.
			mfScore = (0-m_fStartDeathScore)*Ratio + m_fStartDeathScore;
			miCollectable = (int)((0-m_iStartDeathCollectable)*Ratio + m_iStartDeathCollectable);
		}
		
		if(mfDeathTime >= m_DeathTotalTime)
		{
			// Spawn switches to WaitFrame, which triggers ExitDeath.
			Spawn();
		}
	}
	
	void ExitDeath(State _NextState)
	{
		// Clears the score, restores the music pitch and the sprites, and reactivates the siblings
		// hidden by EnterDeath.
		mfScore = 0;
		miCollectable = 0;
		m_MusicSource.pitch = 1.0f;
		
		PlayerRef.gameObject.renderer.enabled = true;

		PlayerRefEyes.gameObject.renderer.enabled = true;

		ResetScore();
		// Enable level.
		for(int i = 0, iCount = PlayerRef.transform.parent.GetChildCount();i<iCount; i++)
		{
			GameObject _Child = PlayerRef.transform.parent.GetChild(i).gameObject;
			if(_Child != PlayerRef.gameObject) _Child.active = true;
		}
	}
	
	void ResetScore()
	{
		miCollectable = 0;
		mfScore = 0;
		mfBufferScore = 0;
	}
	
	void HitTeleport()
	{
		// The destination comes from the collided object's EnvInfo. Without EnvInfo, or without a
		// matching exit, nothing happens.
		EnvInfo info = m_LastObjCollide.GetComponent<EnvInfo>();
		if(info==null) return;
	
		Environment dest = m_Level.FindTeleportOut(info.IDDestination);
		
		if(dest == null)
		{
			return;	
		}
		
		// The same angle formula as Spawn; the radius is the negated OutOffset.y.
		m_TargetPosY = -dest.OutOffset.y;
		m_TargetPosX = dest.OutOffset.x -90-m_Level.StartAngle;	
		
		// PlaySound
		if(SFXSource && SFXPortal)
		{
			SFXSource.PlayOneShot(SFXPortal);
		}
		
		SetNextState(m_Teleport);
	}
	
	void EnterTeleport(State _LastState)
	{		
        HideNegateHUD();
		// Desactivate child.
		gameObject.SetActiveRecursively(false);
		gameObject.active = true;
	}
	
	void UpdateTeleport()
	{
        // Pitch rises as the level angle nears the target; for example, 180° away gives Ratio 0.5
        // and pitch 0.55.
        m_Level.Position = MathUtil.ProportionalInterpolation(m_Level.Position, m_TargetPosX, Time.deltaTime, 5, 20);

        // Gamma
        float Ratio = 1.0f-Mathf.Clamp01(Mathf.Abs(m_Level.Position - m_TargetPosX) / 360.0f);
			
		// Music
		m_MusicSource.pitch = 0.9f*Ratio + 0.1f;
        
		// Arrival is tested by exact equality with the target. The player is then placed at the
		// stored radius at the new angle.
		if(m_Level.Position == m_TargetPosX)
        {
            SetNextState(m_Run);

            // Gradually
            Vector2 v2OffsetPlayer = new Vector2(0.0f, m_TargetPosY);

            // From level rotation.
            v2OffsetPlayer = MathUtil.Rotate(v2OffsetPlayer, MathUtil.Deg2Rad(m_Level.Position));

            // Set player position.
            transform.position = new Vector3(v2OffsetPlayer.x,v2OffsetPlayer.y, 0);
    		
		    // Rotate.
		    transform.rotation = Quaternion.LookRotation(Vector3.back,(-transform.position).normalized);
            
        }
	}
	
	void ExitTeleport(State _NextState)
	{
		// Reactivate everything
		m_MusicSource.pitch = 1.0f;
		// Reactivates the children that EnterTeleport switched off.
		gameObject.SetActiveRecursively(true);
	}
	
	void HitEndLevel()
	{
		// FX Bonus
		m_BonusFXPool.Reset ();

		// PlaySound
		if(SFXSource && SFXEndLevel)
		{
			SFXSource.PlayOneShot(SFXEndLevel);
		}

        {

            // Look Best Score for current level.
            string Key = "Level " + m_Level.CurrentLevel;

            // Check key exist

            if (PlayerPrefs.HasKey(Key + " BestScore")
                && PlayerPrefs.HasKey(Key + " Current")
                && PlayerPrefs.HasKey(Key + " Max"))
            {
                int newScore = GetScore();
                float bestScore = PlayerPrefs.GetFloat(Key + " BestScore");
                
                int newCollectable = GetCollectable();
                int bestCollectable = PlayerPrefs.GetInt(Key + " Current");

                bool shouldUpdate = false;

                // Update score
                float fCollectable = newCollectable;
                float fMaxCollectable = m_Level.GetCollectableCount();
                float fMultiFactor = 1.0f;
                float fMultiResult = newScore * fMultiFactor;
                // The collectable share is rounded to whole percent. For example, 7 of 20 gives
                // 0.35 of End_TotalBonusValue; with a value of 10000 and a score of 1200, the
                // total is 4700.
                float fCollectableBonus = Mathf.Round(Mathf.Clamp01(fCollectable / fMaxCollectable) * 100) / 100 * m_Game.End_TotalBonusValue;
                float fTotal = fMultiResult + fCollectableBonus;

                if (bestScore < fTotal)
                {
                    PlayerPrefs.SetFloat(Key + " BestScore", fTotal);
                    shouldUpdate = true;
                }

                // Update collectable.
                if (bestCollectable < newCollectable)
                {
                    PlayerPrefs.SetInt(Key + " Current", newCollectable);
                    shouldUpdate = true;
                }

                // Saved only when the score total or the collectable count improved.
                if (shouldUpdate)
                    PlayerPrefs.Save();
            }

        }

		// On the last level, miChangeToLevel keeps whatever it already held.
		if(m_Level.CurrentLevel + 1 < m_Level.Levels.Length)
		{
			miChangeToLevel = m_Level.CurrentLevel + 1;	
		}
		
		SetNextState(m_ChangeLevel);
	}
	
	void HitEnvColBonus()
	{
		if(!m_LastObjCollide.active)
		{
			return;
		}
		
		// The trampoline sound plays only when the flip is accepted for this step.
		if(RevertGravity() && SFXSource && SFXTranpoline)
		{
			// PlaySound
			SFXSource.PlayOneShot(SFXTranpoline);
		}
					
		m_Level.HideByID(m_LastObjCollide.GetComponent<EnvInfo>().ID);
	}

	void HitRevert(bool _bBounce, bool _bOnce)
	{
		int iID = m_LastObjCollide.GetComponent<EnvInfo>().ID;
		
		// PlaySound
		if(SFXSource)
		{
			// Exactly one sound matches each bounce/once combination.
			if(!_bBounce && !_bOnce && SFXRevert)
			{
				SFXSource.PlayOneShot(SFXRevert);
			}

			if(!_bBounce && _bOnce && SFXRevertOnce)
			{
				SFXSource.PlayOneShot(SFXRevertOnce);
			}

			if(_bBounce && !_bOnce && SFXRevertAndBounce)
			{
				SFXSource.PlayOneShot(SFXRevertAndBounce);
			}

			if(_bBounce && _bOnce && SFXRevertAndBounceOnce)
			{
				SFXSource.PlayOneShot(SFXRevertAndBounceOnce);
			}
		}
		
		// A different pad always flips direction; the same pad can flip it again only after 3 s.
		if(iLastRevert != iID || fLastRevertTime < Time.time)
		{
			// FX Top
			mFXTop.transform.localPosition = new Vector3(!m_Revert ? 20.0f : -20.0f, 16.17f, 44.80f);

			m_Revert = !m_Revert;
			iLastRevert = iID;
			fLastRevertTime = Time.time + 3.0f;

			// Revert sprite
			Vector3 _Scale = PlayerRef.transform.localScale;
			
			if(m_Revert)
			{
				_Scale.x = -1;
			}
			else
			{
		        _Scale.x = 1;
			}

			PlayerRef.transform.localScale = _Scale;
		}

		// The bounce is not debounced by pad; only RevertGravity's once-per-step guard applies.
		if(_bBounce) RevertGravity();
		
		if(_bOnce)	m_Level.HideByID(m_LastObjCollide.GetComponent<EnvInfo>().ID);
	}
	
	// Negative platform
	void EnterNegExplode(State _LastState)
	{
		m_TimerExplode = 0;
		// Starts on the opposite color, so the flashing begins with the color just left.
		m_FlipColor = !m_IsRed;

		if(SFXSource && SFXOvercharge)
		{
			SFXSource.PlayOneShot(SFXOvercharge);
		}

		m_PlayerPackedSprite.PlayAnim(2);
		m_PlayerPackedSprite2.PlayAnim(2);
	}
	
	void UpdateNegExplode()
	{
		m_TimerExplode += Time.deltaTime;
		
		if(m_FlipColor)
		{
			// Writing the shared material changes every renderer using it; UpdateColor does not
			// run in this state.
			PlayerRef.gameObject.renderer.sharedMaterial.color = matRedColor;
		}
		else
		{
			PlayerRef.gameObject.renderer.sharedMaterial.color = matBlueColor;
		}
		
		m_FlipColor = !m_FlipColor;

		// Poll change color
		if(m_Game.GetSideControl()?Input.GetKeyDown (KeyCode.Space):Input.GetKeyDown (KeyCode.LeftControl))
		{
			SwapColor();
		}

        // Add touch
        foreach(Touch _Touch in Input.touches)
        {

			// Only touches in the bottom half count here, on the half that swaps color in Run.
			if(_Touch.position.y/Screen.height >= 0.5f)
				continue;

            if(_Touch.phase == TouchPhase.Began)
            {
				if(m_Game.GetSideControl() ? _Touch.position.x /Screen.width < 0.5f: _Touch.position.x /Screen.width >= 0.5f)
				{
					SwapColor();
				}
            }
        }

        // Negative Platform.
        UpdateRotateWorld((!m_Revert ? 1 : -1) * (m_Speed + m_SpeedBonus)* Time.deltaTime);
        UpdateKillByLimit();
        
		// With the default 1.5 s, the player dies unless SwapColor has already returned the state
		// to Run.
		if(m_TimerExplode >= m_TimeBeforeExplode)
        {
            SetNextState(m_Death);			
        }
	}
	
	void ExitNegExplode(State _NextState)
	{
		// Idle Animation
		m_PlayerPackedSprite.PlayAnim(0);
		m_PlayerPackedSprite2.PlayAnim(0);
	}
	
	void UpdateBoost(bool _bBoost)
	{
		if(_bBoost)
		{
            // Linear approach to m_MaxBoostSpeed when boosting; otherwise a proportional decay to
            // 0 at m_BreakBoostSpeed with a floor of 0.25.
            m_SpeedBonus = MathUtil.LinearInterpolation(m_SpeedBonus, m_MaxBoostSpeed, m_AccelBoostSpeed, Time.deltaTime);
		}
		else
		{
            m_SpeedBonus = MathUtil.ProportionalInterpolation(m_SpeedBonus, 0.0f, Time.deltaTime, m_BreakBoostSpeed, 0.25f);
		}

		if(m_GravityProportionalToSpeed)
		{
			// For example, speed 30 with bonus 15 gives a gravity scale of 1.5.
			m_GravityScale = (m_Speed + m_SpeedBonus)/m_Speed;
		}
	}
	
	void EnterChangeLevel(State _LastState)
	{
        // Disable everything
        mfBufferScore = 0;
        HideNegateHUD();

		// As in EnterTeleport, only the children are disabled; this object stays active.
		gameObject.SetActiveRecursively(false);
		gameObject.active = true;

		m_bContinue = false;
		m_bRestart = false;
		m_bWait = false;

		// Reset controls
		m_fBreakJumpTime = 0;
		m_fBreakColorTime = 0;
		m_bWantJump = false;

        // Cheat
        mFXTop.transform.localPosition = new Vector3(-20.0f, 16.17f, 44.80f);

		// Revert
		m_Revert = false;

		// Speed Bonus
		m_SpeedBonus = 0;

		// Color Red
		m_IsRed = true;

		// Spawn Frame
		m_SpawnFrame = 0;

		// On grrnd
		m_NegGravity = true;

		m_Game.ShowEndScreen();

		m_fBoostSpeed = 0;
		m_fStartWorld = m_Level.Position;

		// The level blends from its current angle to 270° before the level size over 0.5 s in
		// UpdateChangeLevel.
		m_fEndWorld = m_Level.GetLevelSize() - 270.0f;
		m_bWaitLoadingChangeLevel = false;
		m_FixEndLevelPos = false;

		// Reset Size
		PlayerRef.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}
	
	void UpdateChangeLevel()
	{
		// Process Load level. 
		if(!m_bWaitLoadingChangeLevel)
		{
			// Continue moves to miChangeToLevel and refreshes; Restart keeps the level and resets
			// its angle to 0. Both then wait for IsLoaded.
			if(m_bContinue || m_bRestart)
			{
				if(m_bContinue)
				{
					m_Level.CurrentLevel = miChangeToLevel;
					m_Level.Refresh();	//Refresh to current level 
				}
				else if(m_bRestart)
				{
					m_Level.Position = 0;
				}

				// Load Next Level.
				m_bWaitLoadingChangeLevel = true;
			}
		}

		// Once loaded, the player is placed as in Spawn, and the flags are cleared so the load is
		// not repeated.
		if(m_bWaitLoadingChangeLevel && m_Level.IsLoaded)
		{

			// Check to teleporter
			Environment spawnEnv = m_Level.FindTeleportOut (1);
			
			if(spawnEnv != null)
			{
				Vector2 v = new Vector2(0, -spawnEnv.OutOffset.y);
				v = MathUtil.Rotate(v, MathUtil.Deg2Rad(spawnEnv.OutOffset.x + m_Level.StartAngle + 180));
				
				transform.position = new Vector3(v.x, v.y, 0);

        		// Rotate.
		        transform.rotation = Quaternion.LookRotation(Vector3.back,(-transform.position).normalized);
				
				m_Level.Spawn(spawnEnv.OutOffset.x-90 - m_Level.StartAngle);	
			}
			else
			{
				transform.position = new Vector3(0,-25, 0);

        		// Rotate.
		        transform.rotation = Quaternion.LookRotation(Vector3.back,(-transform.position).normalized);
				
				m_Level.Spawn(0.0f);	
			}

			// Loaded so go back.
			m_bWaitLoadingChangeLevel = false;
			m_bContinue = false;
			m_bRestart = false;
			miWaitFrame = 5;
			m_bWait = true;
		}
		
		if(m_bWait)
		{
			// The countdown starts in the load update: 5 becomes 4 there, and Run is requested
			// four updates later, when it reaches 0.
			miWaitFrame --;
			if(miWaitFrame <= 0)
			{
				// Exit
				SetNextState(m_Run);
			}
		}
		else
		{
			// Init Blending Time

			m_fBoostSpeed += Time.deltaTime;
			// For example, 0.25 s gives a ratio of 0.5, halfway between the start and end angles.
			// The position is latched once the ratio reaches 1.
			float ratio = Mathf.Clamp01(m_fBoostSpeed / 0.5f);

			if(!m_FixEndLevelPos)
				m_Level.Position = (m_fEndWorld - m_fStartWorld) * ratio + m_fStartWorld;

			if(ratio == 1.0f)
				m_FixEndLevelPos = true;


			// FinishBlendEndLevel is called on every update after DelayEndScreen + 0.5 s until a
			// load begins.
			if(m_fBoostSpeed > DelayEndScreen + 0.5f)
			{

				m_Game.FinishBlendEndLevel();
			}

		}
	}
	
	void ExitChangeLevel(State _NextState)
	{
		// Reactivate Every Items
		gameObject.SetActiveRecursively(true);

		// Resets the score so the next level starts from zero.
		ResetScore();
	}
	
	// Element
	void UpdateColor()
	{
		mfColorTime+=Time.deltaTime;
		
		float fRatio = mfColorTime/m_ColorCurveTime;
		// For example, a curve value of 0.2 on the red base (1, 0.625, 0.625) gives (1, 0.825,
		// 0.825), clamped per channel.
		float fColor = m_ColorIntensity.Evaluate(fRatio - Mathf.Floor(fRatio));

        UnityEngine.Color _UpdateColor;

        if (m_IsRed)
            _UpdateColor = new Color(Mathf.Clamp01(matRedColor.r + fColor), Mathf.Clamp01(matRedColor.g + fColor), Mathf.Clamp01(matRedColor.b + fColor));
        else
            _UpdateColor = new Color(Mathf.Clamp01(matBlueColor.r + fColor), Mathf.Clamp01(matBlueColor.g + fColor), Mathf.Clamp01(matBlueColor.b + fColor));

        PlayerRef.gameObject.renderer.sharedMaterial.color = _UpdateColor;
        
		foreach(GameObject _Obj in AddObjectToPlayer)
		{
			_Obj.renderer.sharedMaterial.color = _UpdateColor;
		}
	}

	public void Continue()
	{
		// Continue and Restart are only acted on by UpdateChangeLevel while no load is pending.
		m_bContinue = true;
	}

	public void Restart()
	{
		m_bRestart = true;
	}

	public void ExitToMenu()
	{
	}

	
}
