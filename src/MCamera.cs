/*
 * Drives an orbiting follow camera. Each frame, Update picks the yaw, pitch and distance the
 * camera should reach, and moves a separate focal-point object to the target plus an eased offset.
 * LateUpdate then eases the camera's rotation and distance toward those values and places it
 * behind the focal point, looking at it. The public fields x, y and dist are the shared hand-off:
 * map presets, numbered camera effects and slot moves write them, and in Battle mode Update copies
 * them into the live angle and distance every frame. CFunc.isPause freezes both passes,
 * CFunc.isCameraAni and isFollow freeze placement, and boss maps apply only shake.
 */
using UnityEngine;
using System;

public class MCamera : MonoBehaviour
{	

	[HideInInspector]
	public bool useTargetAxis;
	
	[HideInInspector]
	public bool allowEdgeMovement;
	
	[HideInInspector]
	public bool lockToTarget;
	
	[HideInInspector]
	public bool limitBounds;
	
	[HideInInspector]
	public bool showEdges;
	
	[HideInInspector]
	public Texture2D edgeTexture;
	
	[HideInInspector]
	public bool invertRotationX;
	
	[HideInInspector]
	public bool invertRotationY;
	
	[HideInInspector]
	public bool mouseLook;
	
	[HideInInspector]
	public bool useJoystick;
	
	[HideInInspector]
	public bool returnToOrigin;
	
	[HideInInspector]
	public bool stayBehindTarget;

	[HideInInspector]
	public bool setOriginLeft;

	[HideInInspector]
	public bool setOriginMiddle;

	[HideInInspector]
	public bool setOriginRight;
	
	[HideInInspector]
	public bool invertZoom;

	/// <summary>
	/// Image-effect components looked up on this GameObject in Start; either may be absent, which
	/// Start and SetGrayScaleEffect check before touching them.
	/// </summary>
	protected Grayscale GEffectComponent;
	protected UnityStandardAssets.ImageEffects.MotionBlur RBlurComponent;
	/// <summary>
	/// Distance actually applied last frame; LateUpdate eases it toward distance, so Start sets it
	/// equal to distance to avoid a zoom sweep on the first frame.
	/// </summary>
	private float _oldDistance;		
	private Transform _t;
	/// <summary>
	/// Separate scene object that the camera orbits and looks at; Update moves it to the target
	/// plus the eased offset, and it is rebuilt if destroyed.
	/// </summary>
	private Transform _focalPoint;
	/// <summary>
	/// Real-time stamp of the last fps sample and the number of Update calls counted since that
	/// stamp.
	/// </summary>
	private float _fpsCheckTime;
	private int _fpsCheckCount;

	/// <summary>
	/// CameraShake sets this and LateUpdate lowers it by scaled delta time times decreaseFactor;
	/// with 0.1 and a factor of 1 at 60 fps a shake lasts about six frames.
	/// </summary>
	private float shake;//떨림 지속시간
	public float shakeAmount;//떨림 정도
	public float decreaseFactor;//떨림 감소
	/// <summary>
	/// True while a shake runs; CameraShake ignores new requests until LateUpdate clears it at the
	/// end of the shake.
	/// </summary>
	bool shakeOption;

	/// <summary>
	/// Set only by StartCameraEffect0 and cleared by EndCameraEffect0 and by every other numbered
	/// effect start; while set, Update stops before angle, zoom and focal work, and LateUpdate
	/// spins the camera around the target instead of orbit placement.
	/// </summary>
	bool isRotate;

	public LayerMask collisionLayers = new LayerMask();
	[HideInInspector]
	public float collisionBuffer = .2f;
	public LayerMask collisionAlphaLayers = new LayerMask();
	[HideInInspector]
	public float collisionAlpha = .15f;
	[HideInInspector]
	public float collisionFadeSpeed = 10.0f;
	
	public Transform target;
	[HideInInspector]
	public string targetTag = string.Empty;
	[HideInInspector]
	public Vector3 targetOffset = new Vector3();
	[HideInInspector]
	public bool relativeOffset = true;
	/// <summary>
	/// Center and size of the wire box OnDrawGizmos draws in the editor when limitBounds is set.
	/// </summary>
	[HideInInspector]
	public Vector3 boundOrigin = new Vector3();
	[HideInInspector]
	public Vector3 boundSize = new Vector3();
	[HideInInspector]
	public float edgePadding = 20f;
	[HideInInspector]
	public float scrollSpeed = 10f;
	
	[HideInInspector]
	public bool allowRotation = true;
	[HideInInspector]
	public string joystickHorizontalAxis = "JoystickHorizontal";
	[HideInInspector]
	public string joystickVerticalAxis = "JoystickVertical";
	[HideInInspector]
	public bool allowRotationLeft = true;
	[HideInInspector]
	public bool allowRotationMiddle = true;
	[HideInInspector]
	public bool allowRotationRight = true;
	/// <summary>
	/// x is yaw and y is pitch in degrees, matching how LateUpdate reads _angle; used as the
	/// starting angle and again every frame while returnToOrigin is set.
	/// </summary>
	[HideInInspector]
	public Vector2 originRotation = new Vector2(4, 52);
	[HideInInspector]
	public float minAngle = -85;
	[HideInInspector]
	public float maxAngle = 85;
	[HideInInspector]
	public float rotationSmoothing = 5;
	[HideInInspector]
	public Vector2 rotationSensitivity = new Vector2(5, 5);
	[HideInInspector]
	public bool lockCursor = true;
	[HideInInspector]
	public bool lockLeft = true;
	[HideInInspector]
	public bool lockMiddle = true;
	[HideInInspector]
	public bool lockRight = true;
	//rotation key
	[HideInInspector]
	public bool allowRotationKeys = true;
	[HideInInspector]
	public Vector2 rotationKeySensitivity = new Vector2(3, 3);
	
	[HideInInspector]
	public bool allowZoom = true;
	/// <summary>
	/// Target orbit distance; Update clamps it to [minDistance, maxDistance] each frame after
	/// adding wheel zoom, and LateUpdate eases the applied distance toward it.
	/// </summary>
	[HideInInspector]
	public float distance = 20;
	[HideInInspector]
	public float minDistance = 1;
	[HideInInspector]
	public float maxDistance = 40;
	[HideInInspector]
	public float zoomSpeed = 1;
	[HideInInspector]
	public float zoomSmoothing = 5;
	[HideInInspector]
	public float keyZoomDelay = 0.5f;

	//---------------MCamera Add----------------------------

	public float x = 8.21f;
	/// <summary>
	/// With x just above, these are the yaw, pitch and distance the camera aims for in Battle mode;
	/// Update copies them into _angle and distance each frame, so a preset or effect writing them
	/// changes the view from the next frame, eased by LateUpdate.
	/// </summary>
	public float y = 13.25f;
	public float dist = 12f;

	/// <summary>
	/// Multiplier on the rotation and zoom easing rates in LateUpdate and on the spin rate while
	/// isRotate is set; effect starts and slot moves set it, and Run mode resets it to 1 every
	/// frame.
	/// </summary>
	private float MoveSpeed = 1f;

	/// <summary>
	/// Battle presets: each Pos vector packs yaw in x, pitch in y and distance in z, and its paired
	/// OffSet is the focal offset from the target; SetBattleReadyCamera picks one pair by dungeon
	/// type or map name.
	/// </summary>
	[HideInInspector]
	public Vector3 DefaultBattlePos = new Vector3(13.6f, 23.23f, 20f);
	[HideInInspector]
	public Vector3 DefaultBattleTargetOffSet = new Vector3(.7f, 1.78f, 3.87f);


	[HideInInspector]
	public Vector3 g00BattlePos = new Vector3(13.6f, 23.23f, 20f);

	[HideInInspector]
	public Vector3 g00BattleTargetOffSet = new Vector3(.7f, 1.78f, 3.87f);

	[HideInInspector]
	public Vector3 g01BattlePos = new Vector3(13.6f, 23.23f, 20f);
	[HideInInspector]
	public Vector3 g01BattleTargetOffSet = new Vector3(.7f, 1.78f, 3.87f);

	[HideInInspector]
	public Vector3 g02BattlePos = new Vector3(13.6f, 23.23f, 20f);
	[HideInInspector]
	public Vector3 g02BattleTargetOffSet = new Vector3(.7f, 1.78f, 3.87f);

	[HideInInspector]
	public Vector3 g03BattlePos = new Vector3(13.6f, 23.23f, 20f);
	[HideInInspector]
	public Vector3 g03BattleTargetOffSet = new Vector3(.7f, 1.78f, 3.87f);

	[HideInInspector]
	public Vector3 g04BattlePos = new Vector3(13.6f, 23.23f, 20f);
	[HideInInspector]
	public Vector3 g04BattleTargetOffSet = new Vector3(.7f, 1.78f, 3.87f);

	[HideInInspector]
	public Vector3 g05BattlePos = new Vector3(13.6f, 23.23f, 20f);
	[HideInInspector]
	public Vector3 g05BattleTargetOffSet = new Vector3(.7f, 1.78f, 3.87f);

	[HideInInspector]
	public Vector3 g06BattlePos = new Vector3(13.6f, 23.23f, 20f);
	[HideInInspector]
	public Vector3 g06BattleTargetOffSet = new Vector3(.7f, 1.78f, 3.87f);

	[HideInInspector]
	public Vector3 g07BattlePos = new Vector3(13.6f, 23.23f, 20f);
	[HideInInspector]
	public Vector3 g07BattleTargetOffSet = new Vector3(.7f, 1.78f, 3.87f);

	[HideInInspector]
	public Vector3 g08BattlePos = new Vector3(13.6f, 23.23f, 20f);
	[HideInInspector]
	public Vector3 g08BattleTargetOffSet = new Vector3(.7f, 1.78f, 3.87f);

	[HideInInspector]
	public Vector3 g09BattlePos = new Vector3(13.6f, 23.23f, 20f);
	[HideInInspector]
	public Vector3 g09BattleTargetOffSet = new Vector3(.7f, 1.78f, 3.87f);

	[HideInInspector]
	public Vector3 g10BattlePos = new Vector3(13.6f, 23.23f, 20f);
	[HideInInspector]
	public Vector3 g10BattleTargetOffSet = new Vector3(.7f, 1.78f, 3.87f);

	[HideInInspector]
	public Vector3 DailyBattlePos = new Vector3(13.6f, 23.23f, 20f);
	[HideInInspector]
	public Vector3 DailyBattleTargetOffSet = new Vector3(.7f, 1.78f, 3.87f);

	[HideInInspector]
	public Vector3 BossBattlePos = new Vector3(0, 2.8f, 1.7f);
	[HideInInspector]
	public Vector3 BossBattleTargetOffSet = new Vector3(.0f, 4.5f, 0.0f);

	[HideInInspector]
	public Vector3 RunPos = new Vector3(.0f, 24.81f, 19f);
	[HideInInspector]
	public Vector3 RunTargetOffSet = new Vector3(.3f, 0.3f, 4f);

	/// <summary>
	/// Effect presets use the same yaw, pitch, distance packing and are loaded by the
	/// StartCameraEffect method with the matching number.
	/// </summary>
	[HideInInspector]
	public Vector3 CameraEffect1 = new Vector3(182.1f, 29f, 5.88f);
	[HideInInspector]
	public Vector3 CameraEffectOffSet1 = new Vector3(0f, 2.58f, 2.5f);

	[HideInInspector]
	public Vector3 CameraEffect2 = new Vector3(-3.8f, 14.1f, 10.4f);
	[HideInInspector]
	public Vector3 CameraEffectOffSet2 = new Vector3(.7f, 1.78f, 3.87f);

	[HideInInspector]
	public Vector3 CameraEffect3 = new Vector3(182.7f, 14.1f, 2.65f);
	[HideInInspector]
	public Vector3 CameraEffectOffSet3 = new Vector3(.15f, 2.17f, 3.84f);

	[HideInInspector]
	public Vector3 CameraEffect4 = new Vector3(-3.8f, 14.1f, 15.4f);
	[HideInInspector]
	public Vector3 CameraEffectOffSet4 = new Vector3(.7f, 2f, 3.87f);

	[HideInInspector]
	public Vector3 CameraEffect5 = new Vector3(182.1f, 29f, 3.6f);
	[HideInInspector]
	public Vector3 CameraEffectOffSet5 = new Vector3(.7f, -.1f, 3.87f);

	[HideInInspector]
	public Vector3 CameraEffect6 = new Vector3(125.2f, 20.4f, 6.4f);
	[HideInInspector]
	public Vector3 CameraEffectOffSet6 = new Vector3(.6f, 1f, 0);

	[HideInInspector]
	public Vector3 CameraEffect7 = new Vector3(182.1f, 29f, 5.88f);
	[HideInInspector]
	public Vector3 CameraEffectOffSet7 = new Vector3(0f, 2.58f, 2.5f);

	[HideInInspector]
	public Vector3 CameraEffect8 = new Vector3(0f, .0f, .0f);
	[HideInInspector]
	public Vector3 CameraEffectOffSet8 = new Vector3(.0f, .0f, 0.0f);

	[HideInInspector]
	public Vector3 CameraEffect9 = new Vector3(.0f, .0f, .0f);
	[HideInInspector]
	public Vector3 CameraEffectOffSet9 = new Vector3(.0f, .0f, 0.0f);

	[HideInInspector]
	public Vector3 CameraEffect10 = new Vector3(.0f, .0f, .0f);
	[HideInInspector]
	public Vector3 CameraEffectOffSet10 = new Vector3(.0f, .0f, 0.0f);

	[HideInInspector]
	public Vector3 CameraEffect11 = new Vector3(.0f, .0f, .0f);
	[HideInInspector]
	public Vector3 CameraEffectOffSet11 = new Vector3(.0f, .0f, 0.0f);

	[HideInInspector]
	public Vector3 CameraEffect12 = new Vector3(.0f, .0f, .0f);
	[HideInInspector]
	public Vector3 CameraEffectOffSet12 = new Vector3(.0f, .0f, 0.0f);

	[HideInInspector]
	public Vector3 CameraEffect13 = new Vector3(.0f, .0f, .0f);
	[HideInInspector]
	public Vector3 CameraEffectOffSet13 = new Vector3(.0f, .0f, 0.0f);

	[HideInInspector]
	public Vector3 CameraEffect14 = new Vector3(.0f, .0f, .0f);
	[HideInInspector]
	public Vector3 CameraEffectOffSet14 = new Vector3(.0f, .0f, 0.0f);



	/// <summary>
	/// Slot presets, same packing, loaded by the matching Slot...Move method.
	/// </summary>
	[HideInInspector]
	public Vector3 CameraSlotZero = new Vector3(14.13f, 23.9f, 20.98f);
	[HideInInspector]
	public Vector3 CameraSlotZeroOffSet = new Vector3(.19f, -2.99f, 11f);

	[HideInInspector]
	public Vector3 CameraSlotOne = new Vector3(-4.38f, 23.9f, 20.98f);
	[HideInInspector]
	public Vector3 CameraSlotOneOffSet = new Vector3(.30f, -2.99f, 11f);

	[HideInInspector]
	public Vector3 CameraSlotTwo = new Vector3(12.09f, 23.9f, 20.98f);
	[HideInInspector]
	public Vector3 CameraSlotTwoOffSet = new Vector3(-1.6f, -2.99f, 11f);

	[HideInInspector]
	public Vector3 CameraSlotThree = new Vector3(-14.99f, 23.9f, 20.98f);
	[HideInInspector]
	public Vector3 CameraSlotThreeOffSet = new Vector3(.17f, -2.99f, 11f);

	/// <summary>
	/// Rotation applied last frame, the easing start point for LateUpdate, and the live yaw and
	/// pitch pair that Update fills.
	/// </summary>
	private Quaternion _oldRotation = new Quaternion();
	private Vector2 _angle = new Vector2();
	
	//----------------------------	
	
	private Vector3 _oldTargetPos = new Vector3();
	private bool _controllable = true;
	private string _fpsString = "0";
	private string _szVersionString = string.Empty;
	private string _rotString = string.Empty;
	
	/// <summary>
	/// Local position captured when a shake starts; the shake jitters around it and restores it
	/// when the shake ends.
	/// </summary>
	private Vector3 originalPos= Vector3.zero ;

	/// <summary>
	/// When false, LateUpdate returns at once and the camera stays where it is; the effect methods
	/// set it from their isF argument.
	/// </summary>
	private bool isFollow = true;

	public bool Controllable { get { return _controllable; } set { _controllable = value; } }

	protected string _strDString = string.Empty;
	public string DString { get { return _strDString; } set { _strDString = value; } }
	
	Rect _guiVersion = new Rect (10, 120, 300, 40);
	Rect _guiLabelsize = new Rect (10, 140, 300, 40);
	Rect _guiAnglesize = new Rect(10, 160, 300, 40);
	Rect _guiTimeScalesize = new Rect(10, 180, 300, 40);

	/// <summary>
	/// Caches the transform and matches the eased distance and angle to their configured starts so
	/// early frames don't sweep. It turns motion blur off if present, builds the focal point before
	/// the first Update uses it, and starts with the Run offset.
	/// </summary>
	void Start()
	{
		_t = transform;	
		_oldDistance = distance;
		_angle = originRotation;
		RBlurComponent =  gameObject.GetComponent<UnityStandardAssets.ImageEffects.MotionBlur>();
		if ((bool)RBlurComponent)
		{
			RBlurComponent.enabled = false;
		}
		GEffectComponent = gameObject.GetComponent<Grayscale>();
		CreateFocalPoint();

		targetOffset = RunTargetOffSet;
	}

	/// <summary>
	/// Toggles the component only on a change, and writes blurAmount only when it ends up enabled,
	/// so turning it off leaves the previous amount in place.
	/// </summary>
	public void SetCameraMotionBlur(bool enable, float amount = 0.8f)
	{
		if(RBlurComponent.enabled != enable)
		{
			RBlurComponent.enabled = enable;
		}

		if(RBlurComponent.enabled == true)
		{
			RBlurComponent.blurAmount = amount;
		}
	}

	/// <summary>
	/// Does nothing when there is no Grayscale component on this object or it is already in the
	/// requested state.
	/// </summary>
	public void SetGrayScaleEffect(bool enable)
	{
		if (GEffectComponent != null && GEffectComponent.enabled != enable)
			GEffectComponent.enabled = enable;
	}

	public void SettingCamera()
	{
		SetBattleReadyCamera(true);
	}

	/// <summary>
	/// A Daily dungeon wins over the map name; otherwise the map name picks a ground preset, and
	/// any unlisted name falls to the Default pair. With isTargetOffSet false, only x, y and dist
	/// change and the current targetOffset stays, which EndCameraEffect2, 4 and 5 rely on to keep
	/// the effect's offset.
	/// </summary>
	void SetBattleReadyCamera(bool isTargetOffSet = true)
	{
		if(SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Daily)
		{
			x = DailyBattlePos.x;
			y = DailyBattlePos.y;
			dist = DailyBattlePos.z;
			if(isTargetOffSet)
			{
				targetOffset = DailyBattleTargetOffSet;
			}
		}
		else
		{
			switch (SingletonMono<Managers>.I.Map.CurrentMapName)
			{
				case "ground_00":
					x = g00BattlePos.x;
					y = g00BattlePos.y;
					dist = g00BattlePos.z;
					if(isTargetOffSet)
					{
						targetOffset = g00BattleTargetOffSet;
					}
					break;
				case "ground_01":
					x = g01BattlePos.x;
					y = g01BattlePos.y;
					dist = g01BattlePos.z;
					if(isTargetOffSet)
					{
						targetOffset = g01BattleTargetOffSet;
					}
					break;	
				case "ground_02":
					x = g02BattlePos.x;
					y = g02BattlePos.y;
					dist = g02BattlePos.z;
					if(isTargetOffSet)
					{
						targetOffset = g02BattleTargetOffSet;
					}
					break;

				case "ground_03":
					x = g03BattlePos.x;
					y = g03BattlePos.y;
					dist = g03BattlePos.z;
					if(isTargetOffSet)
					{
						targetOffset = g03BattleTargetOffSet;
					}
					break;

				case "ground_04":
					x = g04BattlePos.x;
					y = g04BattlePos.y;
					dist = g04BattlePos.z;
					if(isTargetOffSet)
					{
						targetOffset = g04BattleTargetOffSet;
					}
					break;

				case "ground_05":
					x = g05BattlePos.x;
					y = g05BattlePos.y;
					dist = g05BattlePos.z;
					if(isTargetOffSet)
					{
						targetOffset = g05BattleTargetOffSet;
					}
					break;
				case "ground_06":
					x = g06BattlePos.x;
					y = g06BattlePos.y;
					dist = g06BattlePos.z;
					if(isTargetOffSet)
					{
						targetOffset = g06BattleTargetOffSet;
					}
					break;

				case "ground_07":
					x = g07BattlePos.x;
					y = g07BattlePos.y;
					dist = g07BattlePos.z;
					if(isTargetOffSet)
					{
						targetOffset = g07BattleTargetOffSet;
					}
					break;

				case "ground_08":
					x = g08BattlePos.x;
					y = g08BattlePos.y;
					dist = g08BattlePos.z;
					if(isTargetOffSet)
					{
						targetOffset = g08BattleTargetOffSet;
					}
					break;

				case "ground_09":
					x = g09BattlePos.x;
					y = g09BattlePos.y;
					dist = g09BattlePos.z;
					if(isTargetOffSet)
					{
						targetOffset = g09BattleTargetOffSet;
					}
					break;

				case "ground_10":
					x = g10BattlePos.x;
					y = g10BattlePos.y;
					dist = g10BattlePos.z;
					if(isTargetOffSet)
					{
						targetOffset = g10BattleTargetOffSet;
					}
					break;

				default:
					x = DefaultBattlePos.x;
					y = DefaultBattlePos.y;
					dist = DefaultBattlePos.z;
					if(isTargetOffSet)
					{
						targetOffset = DefaultBattleTargetOffSet;
					}
					break;
			}
		}
	}

	/// <summary>
	/// Same selection as SetBattleReadyCamera but writes only targetOffset, leaving x, y and dist
	/// as they are.
	/// </summary>
	public void SetDefaultTarget()
	{
		if(SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Daily)
		{
			targetOffset = DailyBattleTargetOffSet;
		}
		else
		{
			switch (SingletonMono<Managers>.I.Map.CurrentMapName)
			{
				case "ground_00":
					targetOffset = g00BattleTargetOffSet;
					break;
				case "ground_01":
					targetOffset = g01BattleTargetOffSet;
					break;	
				case "ground_02":
					targetOffset = g02BattleTargetOffSet;
					break;
				case "ground_03":
					targetOffset = g03BattleTargetOffSet;
					break;
				case "ground_04":
					targetOffset = g04BattleTargetOffSet;
					break;
				case "ground_05":
					targetOffset = g05BattleTargetOffSet;
					break;
				case "ground_06":
					targetOffset = g06BattleTargetOffSet;
					break;
				case "ground_07":
					targetOffset = g07BattleTargetOffSet;
					break;
				case "ground_08":
					targetOffset = g08BattleTargetOffSet;
					break;
				case "ground_09":
					targetOffset = g09BattleTargetOffSet;
					break;
				case "ground_10":
					targetOffset = g10BattleTargetOffSet;
					break;
				default:
					targetOffset = DefaultBattleTargetOffSet;
					break;
			}
		}
	}

	/// <summary>
	/// Unity runs this before LateUpdate each frame, so the angle, distance and focal point set
	/// here are what the camera eases toward in the same frame.
	/// </summary>
	void Update()
	{
		if (CFunc.isPause == true)
			return;

		_fpsCheckCount++;
		// Once at least one second of real time has passed since the last sample, the count
		// becomes the fps text and restarts; realtimeSinceStartup ignores Time.timeScale, so the
		// rate stays real during slow motion.
		if(_fpsCheckTime+1 <= Time.realtimeSinceStartup)
		{
			_fpsString = string.Format("fps : {0}",_fpsCheckCount);
			_fpsCheckCount = 0;
			_fpsCheckTime = Time.realtimeSinceStartup;
			
		}
		
		_rotString = string.Format("Angle x:{0} y:{1} dist:{2}",_angle.x,_angle.y, distance);
		// While spinning, nothing below runs, so angle, distance and the focal point keep their
		// last values.
		if(isRotate)
		{
			return;
		}
		// Battle mode overwrites _angle and distance from x, y and dist every frame, so other
		// writes to them last one frame. Run mode forces RunPos, RunTargetOffSet and a speed of 1.
		// Other modes keep the current values.
		if(CFunc.eGameMode == EUtil.GameMode.Battle)
		{
			_angle.x = x;
			_angle.y = y;
			distance = dist;
		}
		else if(CFunc.eGameMode == EUtil.GameMode.Run)
		{
			MoveSpeed = 1f;
			_angle.x = RunPos.x;
			_angle.y = RunPos.y;
			distance = RunPos.z;
			targetOffset = RunTargetOffSet;
		}
	
		// These run after the mode copy and so win over it; stayBehindTarget takes the target's
		// heading as yaw, so a target facing 90 degrees gives yaw 90 and puts the camera behind
		// it.
		if(returnToOrigin)
			_angle = originRotation;
		
		if(stayBehindTarget && target)
			_angle.x = target.rotation.eulerAngles.y;
		
		
		Screen.lockCursor = false;
		
		float mwheelAxis = 0f;
		if(_controllable)
		{
			if(allowZoom)
			{
				mwheelAxis = Input.GetAxis("Mouse ScrollWheel");
			}
			
		}		
		// Wheel direction only picks the sign and the step is always zoomSpeed. With distance 20
		// and zoomSpeed 1, wheel down without invertZoom gives 21, wheel up gives 19, and with the
		// defaults the result is clamped to [1, 40]. The wheel is read only when Controllable and
		// allowZoom are set.
		distance = Mathf.Clamp(distance+(mwheelAxis == 0 ? 0f : (mwheelAxis < 0f ? (invertZoom ? -zoomSpeed : zoomSpeed) : (invertZoom ? zoomSpeed : -zoomSpeed))), minDistance, maxDistance);
				
		if(_focalPoint && target)
		{		
		
			if(lockToTarget || !allowEdgeMovement)
			{
				// The offset eases from last frame's value by unscaledDeltaTime*7; at 60 fps that
				// is about 0.117, so roughly 12 percent of the gap closes per frame, and it starts
				// from zero so the focal point glides out from the target.
				Vector3 tmpOffset = Vector3.Lerp(_oldTargetPos,targetOffset,Time.unscaledDeltaTime*7);
				_oldTargetPos = tmpOffset;
				Vector3 tOff = (target.rotation * tmpOffset);
				if(!relativeOffset)
					tOff = (tmpOffset);
				_focalPoint.position = target.position + tOff;	
			}
		}
		
		
		// Unity's bool test is false for a destroyed object as well as null, so a focal point
		// removed from the scene is recreated here.
		if(!_focalPoint)
			CreateFocalPoint();
	}

	/// <summary>
	/// Returns early on pause, during a camera animation, or when isFollow is off, leaving the
	/// camera wherever it was.
	/// </summary>
	void LateUpdate()
	{
		if (CFunc.isPause == true)
			return;

		if (CFunc.isCameraAni == true)
			return;

		if(isFollow == false)
			return;
		
		// On boss maps the camera is neither placed nor aimed here; only an active shake moves it,
		// around the local position captured when the shake began.
		if (SingletonMono<Managers>.I.Map.IsBossMap)
		{
			
			if (shakeOption)
			{
				if (shake > 0)
				{
					transform.localPosition = originalPos + UnityEngine.Random.insideUnitSphere * shakeAmount;
					shake -= Time.deltaTime * decreaseFactor;
				}
				else
				{
					shake = 0f;
					shakeOption = false;
					transform.localPosition = originalPos;
				}
			}
		}
		else if(target && _focalPoint)
		{
			if(!isRotate)
			{
				// Euler takes pitch then yaw, so _angle.y is pitch and _angle.x yaw; useTargetAxis
				// composes with the target's rotation so the orbit tilts with it. Easing uses
				// unscaledDeltaTime*rotationSmoothing*MoveSpeed, e.g. 1/60*5*1 = about 0.083 per
				// frame, and continues while timeScale is zero.
				Quaternion dir = Quaternion.Euler(_angle.y,_angle.x, 0f);
				Quaternion rotation = useTargetAxis ? target.rotation * dir : dir;
				Quaternion rot = Quaternion.Lerp(_oldRotation, rotation, Time.unscaledDeltaTime * rotationSmoothing*MoveSpeed);
				_oldRotation = rot;
				

				float tmpDist = Mathf.Lerp(_oldDistance, distance, Time.unscaledDeltaTime*zoomSmoothing*MoveSpeed);
				_oldDistance = tmpDist;
				// With identity rotation, distance 20 and the focal point at the origin, forward
				// is (0,0,1), so the camera lands at (0,0,-20) and then turns to face the focal
				// point.
				_t.position = _focalPoint.position - rot * Vector3.forward * tmpDist;
				_t.LookAt(_focalPoint.position, useTargetAxis ? target.TransformDirection(Vector3.up) : Vector3.up);


				// Runs after placement so it overrides this frame's position with originalPos plus
				// a random point within a sphere of radius shakeAmount; the shake timer uses
				// scaled deltaTime, unlike the easing above.
				if (shakeOption)
				{
					if (shake > 0)
					{
						transform.localPosition = originalPos + UnityEngine.Random.insideUnitSphere * shakeAmount;
						shake -= Time.deltaTime * decreaseFactor;
					}
					else
					{
						shake = 0f;
						shakeOption = false;
						transform.localPosition = originalPos;
					}
				}
			}
			else
			{
				// Spins about the world up axis through the target at zoomSmoothing*MoveSpeed
				// degrees per second, e.g. 5*2 gives 10; RotateAround also turns the camera's
				// orientation, so its aim relative to the pivot is kept.
				_t.RotateAround (target.transform.position, Vector3.up, Time.unscaledDeltaTime * zoomSmoothing * MoveSpeed);
			}
		}
	}
	
	/// <summary>
	/// Editor-only aid that draws the bounds box when limitBounds is set.
	/// </summary>
	void OnDrawGizmos()
	{
		if(limitBounds)
			Gizmos.DrawWireCube(boundOrigin, boundSize);
	}
	
	/// <summary>
	/// Creates a new empty GameObject on each call; with a target it is placed at the target plus
	/// the offset rotated by the target's rotation, otherwise it stays where the new object was
	/// created.
	/// </summary>
	void CreateFocalPoint()
	{
		GameObject go = new GameObject();
		go.name = "_SRPGCfocalPoint";
		
		_focalPoint = go.transform;
		if(target)
			_focalPoint.position = target.position + (target.rotation * targetOffset);
	}
	
		
	/// <summary>
	/// Wraps each component by one turn toward [-180, 180]; only one step is taken, so 200 becomes
	/// -160 but 600 becomes 240.
	/// </summary>
	void ClampAngle(ref Vector3 angle)
	{
		if (angle.x < -180)
			angle.x += 360;
		else if (angle.x > 180)
			angle.x -= 360;
		if (angle.y < -180)
			angle.y += 360;
		else if (angle.y > 180)
			angle.y -= 360;
		if (angle.z < -180)
			angle.z += 360;
		else if (angle.z > 180)
			angle.z -= 360;
	}		
	void ClampAngle(ref Vector2 angle)
	{
		if (angle.x < -180)
			angle.x += 360;
		else if (angle.x > 180)
			angle.x -= 360;
		if (angle.y < -180)
			angle.y += 360;
		else if (angle.y > 180)
			angle.y -= 360;
	}
	void OnGUI()
	{
				
	}

	/// <summary>
	/// Ignored while a shake is running. Each accepted call writes fixed duration, amount and
	/// decay, replacing any inspector values of shakeAmount and decreaseFactor, and captures the
	/// current local position as the jitter center.
	/// </summary>
	public void CameraShake()
	{
		if (shakeOption)
			return;
		shakeOption = true;
		shake = 0.1f;
		shakeAmount = 0.7f;
		decreaseFactor = 1.0f;
		originalPos = transform.localPosition;

	}

	/// <summary>
	/// Turns follow back on, targets the child named Center of the transform CFunc.GetPNode
	/// returns, and restores the preset and offset for the current map.
	/// </summary>
	public void EndCameraEffectBattleReady()
	{
		isFollow = true;
		target = CFunc.GetPNode().FindChild("Center");
		SetBattleReadyCamera();
	}

	/// <summary>
	/// Enters spin mode around tf with MoveSpeed scaling the spin rate; x, y and dist are left
	/// alone, and EndCameraEffect0 clears the spin and restores the preset.
	/// </summary>
	public void StartCameraEffect0(Transform tf ,float speed, bool isF)
	{
		MoveSpeed = speed;
		isFollow = isF;
		isRotate = true;
		target = tf;
	}
	public void EndCameraEffect0(bool isF)
	{
		isFollow = isF;
		isRotate = false;
		target = CFunc.GetPNode().FindChild("Center");
		SetBattleReadyCamera();
	}

	/// <summary>
	/// Numbered effects 1 to 14 share this pattern: clear spin, set speed, follow and target, then
	/// load CameraEffectN's yaw, pitch and distance into x, y and dist and its offset into
	/// targetOffset. Starts without a Transform argument target the Center child.
	/// </summary>
	public void StartCameraEffect1(Transform tf , float speed, bool isF)
	{
		isRotate = false;
		MoveSpeed = speed;
		isFollow = isF;
		target = tf;

		x = CameraEffect1.x;
		y = CameraEffect1.y;
		dist = CameraEffect1.z;
		targetOffset = CameraEffectOffSet1;
	}
	/// <summary>
	/// The End methods differ only in whether they retarget Center and whether they pass false to
	/// keep the effect's offset instead of the map offset.
	/// </summary>
	public void EndCameraEffect1(bool isF)
	{
		isFollow = isF;
		target = CFunc.GetPNode().FindChild("Center");
		SetBattleReadyCamera();
	}
	public void StartCameraEffect2(float speed, bool isF)
	{
		isRotate = false;
		MoveSpeed = speed;
		isFollow = isF;
		target = CFunc.GetPNode().FindChild("Center");
		x = CameraEffect2.x;
		y = CameraEffect2.y;
		dist = CameraEffect2.z;
		targetOffset = CameraEffectOffSet2;
	}
	/// <summary>
	/// Keeps the Center target set by the start and keeps the effect offset; only yaw, pitch and
	/// distance return to the map preset.
	/// </summary>
	public void EndCameraEffect2(bool isF)
	{
		isFollow = isF;
		SetBattleReadyCamera(false);
	}
	public void StartCameraEffect3(float speed, bool isF)
	{
		isRotate = false;
		MoveSpeed = speed;
		isFollow = isF;
		target = CFunc.GetPNode().FindChild("Center");
		x = CameraEffect3.x;
		y = CameraEffect3.y;
		dist = CameraEffect3.z;
		targetOffset = CameraEffectOffSet3;
	}
	/// <summary>
	/// Keeps the current target and restores both the map preset and its offset.
	/// </summary>
	public void EndCameraEffect3(bool isF)
	{
		isFollow = isF;
		SetBattleReadyCamera();
	}
	public void StartCameraEffect4(Transform tf, float speed, bool isF)
	{
		isRotate = false;
		MoveSpeed = speed;
		isFollow = isF;
		target = tf;
		x = CameraEffect4.x;
		y = CameraEffect4.y;
		dist = CameraEffect4.z;
		targetOffset = CameraEffectOffSet4;
	}
	/// <summary>
	/// Leaves target on the transform given to StartCameraEffect4 and keeps the effect offset,
	/// restoring only yaw, pitch and distance.
	/// </summary>
	public void EndCameraEffect4(bool isF)
	{
		isFollow = isF;
		SetBattleReadyCamera(false);
	}
	public void StartCameraEffect5(float speed, bool isF)
	{
		isRotate = false;
		MoveSpeed = speed;
		isFollow = isF;
		target = CFunc.GetPNode().FindChild("Center");
		x = CameraEffect5.x;
		y = CameraEffect5.y;
		dist = CameraEffect5.z;
		targetOffset = CameraEffectOffSet5;
	}
	/// <summary>
	/// Retargets Center but keeps the effect offset rather than the map offset.
	/// </summary>
	public void EndCameraEffect5(bool isF)
	{
		isFollow = isF;
		target = CFunc.GetPNode().FindChild("Center");
		SetBattleReadyCamera(false);
	}
	public void StartCameraEffect6(Transform tf ,float speed, bool isF)
	{
		isRotate = false;
		MoveSpeed = speed;
		isFollow = isF;
		target = tf;
		x = CameraEffect6.x;
		y = CameraEffect6.y;
		dist = CameraEffect6.z;
		targetOffset = CameraEffectOffSet6;
	}
	public void EndCameraEffect6(bool isF)
	{
		isFollow = isF;
		target = CFunc.GetPNode().FindChild("Center");
		SetBattleReadyCamera();
	}
	public void StartCameraEffect7(Transform tf ,float speed, bool isF)
	{
		isRotate = false;
		target = tf;
		MoveSpeed = speed;
		isFollow = isF;
		x = CameraEffect7.x;
		y = CameraEffect7.y;
		dist = CameraEffect7.z;
		targetOffset = CameraEffectOffSet7;
	}
	public void EndCameraEffect7(bool isF)
	{
		isFollow = isF;
		target = CFunc.GetPNode().FindChild("Center");
		SetBattleReadyCamera();
	}
	public void StartCameraEffect8(float speed, bool isF)
	{
		isRotate = false;
		target = CFunc.GetPNode().FindChild("Center");
		MoveSpeed = speed;
		isFollow = isF;

		x = CameraEffect8.x;
		y = CameraEffect8.y;
		dist = CameraEffect8.z;
		targetOffset = CameraEffectOffSet8;
	}
	public void EndCameraEffect8(bool isF)
	{
		isFollow = isF;
		target = CFunc.GetPNode().FindChild("Center");
		SetBattleReadyCamera();
	}
	public void StartCameraEffect9(float speed, bool isF)
	{
		isRotate = false;
		target = CFunc.GetPNode().FindChild("Center");
		MoveSpeed = speed;
		isFollow = isF;

		x = CameraEffect9.x;
		y = CameraEffect9.y;
		dist = CameraEffect9.z;
		targetOffset = CameraEffectOffSet9;

	}
	public void EndCameraEffect9(bool isF)
	{
		isFollow = isF;
		target = CFunc.GetPNode().FindChild("Center");
		SetBattleReadyCamera();
	}
	public void StartCameraEffect10(Transform tf ,float speed, bool isF)
	{
		isRotate = false;
		target = tf;
		MoveSpeed = speed;
		isFollow = isF;
		x = CameraEffect10.x;
		y = CameraEffect10.y;
		dist = CameraEffect10.z;
		targetOffset = CameraEffectOffSet10;
	}
	public void EndCameraEffect10(bool isF)
	{
		isFollow = isF;
		target = CFunc.GetPNode().FindChild("Center");
		SetBattleReadyCamera();
	}
	public void StartCameraEffect11(Transform tf ,float speed, bool isF)
	{
		isRotate = false;
		target = tf;
		MoveSpeed = speed;
		isFollow = isF;
		x = CameraEffect11.x;
		y = CameraEffect11.y;
		dist = CameraEffect11.z;
		targetOffset = CameraEffectOffSet11;
	}
	public void EndCameraEffect11(bool isF)
	{
		isFollow = isF;
		target = CFunc.GetPNode().FindChild("Center");
		SetBattleReadyCamera();
	}

	public void StartCameraEffect12(Transform tf ,float speed, bool isF)
	{
		isRotate = false;
		target = tf;
		MoveSpeed = speed;
		isFollow = isF;
		x = CameraEffect12.x;
		y = CameraEffect12.y;
		dist = CameraEffect12.z;
		targetOffset = CameraEffectOffSet12;
	}
	public void EndCameraEffect12(bool isF)
	{
		isFollow = isF;
		target = CFunc.GetPNode().FindChild("Center");
		SetBattleReadyCamera();
	}

	public void StartCameraEffect13(Transform tf ,float speed, bool isF)
	{
		isRotate = false;
		target = tf;
		MoveSpeed = speed;
		isFollow = isF;
		x = CameraEffect13.x;
		y = CameraEffect13.y;
		dist = CameraEffect13.z;
		targetOffset = CameraEffectOffSet13;
	}
	public void EndCameraEffect13(bool isF)
	{
		isFollow = isF;
		target = CFunc.GetPNode().FindChild("Center");
		SetBattleReadyCamera();
	}

	public void StartCameraEffect14(Transform tf ,float speed, bool isF)
	{
		isRotate = false;
		target = tf;
		MoveSpeed = speed;
		isFollow = isF;
		x = CameraEffect14.x;
		y = CameraEffect14.y;
		dist = CameraEffect14.z;
		targetOffset = CameraEffectOffSet14;
	}
	public void EndCameraEffect14(bool isF)
	{
		isFollow = isF;
		target = CFunc.GetPNode().FindChild("Center");
		SetBattleReadyCamera();
	}



	/// <summary>
	/// Replaces only the y and z of targetOffset, keeping its x, and leaves MoveSpeed, isFollow and
	/// isRotate as they were.
	/// </summary>
	public void StartCameraEffectBackZoomIn(Transform tf ,float speed)
	{
		target = tf;
		x = 20.5f;
		y = 23.1f;
		dist = 10.0f;
		targetOffset.y = 4.9f;
		targetOffset.z = 4f;

	}

	/// <summary>
	/// Resets the easing multiplier to 1 before returning to Center and the map preset.
	/// </summary>
	public void EndCameraEffectBackZoomIn()
	{
		MoveSpeed = 1;
		target = CFunc.GetPNode().FindChild("Center");
		SetBattleReadyCamera();
	}

	/// <summary>
	/// Slot moves change only the view values and easing speed; target and follow state stay, so
	/// the camera moves around whatever it currently tracks.
	/// </summary>
	public void SlotZeroMove(float speed = 1f)
	{
		MoveSpeed = speed;
		x = CameraSlotZero.x;
		y = CameraSlotZero.y;
		dist = CameraSlotZero.z;
		targetOffset = CameraSlotZeroOffSet;
	}

	public void SlotOneMove(float speed = 1f)
	{
		MoveSpeed = speed;
		x = CameraSlotOne.x;
		y = CameraSlotOne.y;
		dist = CameraSlotOne.z;
		targetOffset = CameraSlotOneOffSet;
	}

	public void SlotTwoMove(float speed = 1f)
	{
		MoveSpeed = speed;
		x = CameraSlotTwo.x;
		y = CameraSlotTwo.y;
		dist = CameraSlotTwo.z;
		targetOffset = CameraSlotTwoOffSet;
	}

	public void SlotThreeMove(float speed = 1f)
	{
		MoveSpeed = speed;
		x = CameraSlotThree.x;
		y = CameraSlotThree.y;
		dist = CameraSlotThree.z;
		targetOffset = CameraSlotThreeOffSet;
	}

	/// <summary>
	/// Restores the map preset and offset after a slot move, keeping the current MoveSpeed.
	/// </summary>
	public void SlotEndMove()
	{
		SetBattleReadyCamera();
	}

}
