/*
 * Keeps player settings and small saved values in one persistent singleton component, reading them
 * from PlayerPrefs in Awake and writing them back through the Save methods. Sound, screen sleep
 * and language values pass through SetGameOption, which stores each one in gameOption and also
 * applies it to the sound manager, AudioController or Screen. Login data, global auto and fast
 * flags, dungeon difficulties and the battle deck and team have their own PlayerPrefs keys and
 * load/save pairs. A debug flag checked every frame shows or hides all Spawn objects whenever it
 * changes.
 */
using UnityEngine;

public class Option : MonoBehaviour
{
	public enum GameOptionType
	{
		EffectSound,
		BgmSound,
		ScreenSleep,
		BattleEndVib,
		ShowPropertyEffect,

		AlramGame,
		AlramNotice,
        Language,

        Reivew,
	}

	
	private int _battleDeck = 0;
	public int BattleDeck { get { return _battleDeck; } }

	private int _battleTeam = 0;
	public int BattleTeam { get { return _battleTeam; } }

	/// <summary>
	/// Mirrors the keys SaveGameOption writes; volumes are floats and the other settings are ints
	/// or an enum.
	/// </summary>
	public struct GameOption
	{
		public float EffectSound;
		public float BgmSound;

		public int ScreenSleep;

		public int BattleEndVib;

		// (int) t > 0 on, t < 0 off
		public int ShowPropertyEffect;

		public int AlramGame;
		public int AlramNotice;
		public EUtil.Language Language;
	}
    
    public struct Etc
    {
        public string       LocalID;
        public string       LocalPW;
        public EUtil.SDKType LoginType;

		public int IsFaceBookLogined;
        public int DontOpenReview;
        public int ConfirmAgreeVersion;
    }

	public GameOption gameOption = new GameOption();
    public Etc etcData = new Etc();

	//DebugValue
	public float TimeSc = 1.0f;
	public float TurnDelayTime = 1.5f;
	public float TurnTime = 1.6f;
	public bool isShowMobHp	= true;

	[HideInInspector]
	public	bool				SpawnOn;
	/// <summary>
	/// After each apply this holds the opposite of the SpawnOn value that was pushed to the Spawn
	/// objects, which is how Update notices a change.
	/// </summary>
	protected bool				_OneSettingSpawnOn;

	/// <summary>
	/// Reads through s_inst, so it only works once Awake has set the singleton.
	/// </summary>
	public static bool OneSettingSpawnOn
	{
		get
		{
			return s_inst._OneSettingSpawnOn;
		}
	}
	private void Start()
	{
		_OneSettingSpawnOn = SpawnOn;
	}
	/// <summary>
	/// FindObjectsOfTypeAll also returns inactive objects, so Spawn objects hidden earlier can be
	/// turned back on.
	/// </summary>
	public static void SettingSpawnView( bool nb )
	{
		Spawn[] lst = Resources.FindObjectsOfTypeAll( typeof(Spawn) ) as Spawn[];
        
		foreach( Spawn s in lst )
		{
			s.gameObject.SetActive( nb );
		}
	}

	private void Update()
	{
		// Start copies SpawnOn, so the first frame always finds them equal and applies it. For
		// example, with SpawnOn true the field becomes false and every Spawn is activated. Later
		// frames do nothing until SpawnOn is set to false.
		if( _OneSettingSpawnOn == SpawnOn )
		{
			_OneSettingSpawnOn = !_OneSettingSpawnOn;
			SettingSpawnView( SpawnOn );
		}
	}

	protected static Option s_inst;
    public static Option Inst
    {
        get { return s_inst; }
        set { s_inst = value; }
    }

	public int DailyDungeonDifficulty = 0;
	public int[] PieceDungeonDifficulty;
	/// <summary>
	/// Needs PieceDungeonDifficulty already allocated, which Awake does first. Slot i reads the key
	/// PieceDungeonDifficulty_i and defaults to 0.
	/// </summary>
	public void LoadDungeonDifficulty()
	{
		Debug.Log("[LOAD DUNGEON DIFFICULTY] " + PieceDungeonDifficulty.Length);
		DailyDungeonDifficulty = PlayerPrefs.GetInt("DailyDungeonDifficulty", 0);
		for (int i=0; i<PieceDungeonDifficulty.Length; ++i)
		{
			string strKey = string.Format("PieceDungeonDifficulty_{0}", i);
			PieceDungeonDifficulty[i] = PlayerPrefs.GetInt(strKey, 0);
		}
	}

	
	public void SaveDailyDungeonDifficulty(int diff)
	{
		DailyDungeonDifficulty = diff;
		PlayerPrefs.SetInt("DailyDungeonDifficulty", DailyDungeonDifficulty);
	}
	
	public void SavePieceDungeonDifficulty(int index, int diff)
	{
		// An index at or past the array length is ignored and nothing is saved.
		if (index >= PieceDungeonDifficulty.Length)
			return;

		string strKey = string.Format("PieceDungeonDifficulty_{0}", index);
		PieceDungeonDifficulty[index] = diff;
		PlayerPrefs.SetInt(strKey, PieceDungeonDifficulty[index]);
	}

	public void SaveGlobalOption()
	{
		PlayerPrefs.SetInt("Auto", CFunc.isGlobalAuto ? 1 : 0);
		PlayerPrefs.SetInt("Fast", CFunc.isGlobalFast ? 1 : 0);
	}
	/// <summary>
	/// The flags are stored as 1 or 0, and any other stored value loads as false.
	/// </summary>
	public void LoadGlobalOption()
	{
		CFunc.isGlobalAuto = PlayerPrefs.GetInt("Auto", 0) == 1;
		CFunc.isGlobalFast = PlayerPrefs.GetInt("Fast", 0) == 1;
	}

    public void LoadEtc()
    {
        etcData.LocalID = PlayerPrefs.GetString("ID", string.Empty);
        etcData.LocalPW = PlayerPrefs.GetString("PW", string.Empty);
        etcData.LoginType = (EUtil.SDKType)PlayerPrefs.GetInt("LT", 0);
        etcData.DontOpenReview = PlayerPrefs.GetInt("REVIEW", 0);
        etcData.ConfirmAgreeVersion = PlayerPrefs.GetInt("AGREE", 0);
    }
    /// <summary>
    /// The password is not written back. Its key is removed instead, so a later LoadEtc gives an
    /// empty LocalPW. Save flushes all keys at once.
    /// </summary>
    public void SaveEtc()
    {
        PlayerPrefs.SetString("ID", etcData.LocalID);
        PlayerPrefs.DeleteKey("PW");
        PlayerPrefs.SetInt("LT", (int)etcData.LoginType);
        PlayerPrefs.SetInt("REVIEW", etcData.DontOpenReview);
        PlayerPrefs.SetInt("AGREE", etcData.ConfirmAgreeVersion);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Removes every key LoadEtc reads and resets the in-memory copy to empty strings, zeros and
    /// login type None.
    /// </summary>
    public void RemoveEtc()
    {
        PlayerPrefs.DeleteKey("ID");
        PlayerPrefs.DeleteKey("PW");
        PlayerPrefs.DeleteKey("LT");
        PlayerPrefs.DeleteKey("REVIEW");
        PlayerPrefs.DeleteKey("AGREE");

        etcData.LocalID = string.Empty;
        etcData.LocalPW = string.Empty;
        etcData.LoginType = EUtil.SDKType.None;
        etcData.DontOpenReview = 0;
        etcData.ConfirmAgreeVersion = 0;
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Each value goes through SetGameOption, so loading also applies it to sound, screen and
    /// language. Missing keys give volume 1, ScreenSleep 1 and both alarm values 1.
    /// </summary>
    public void LoadGameOption()
	{
		// EffectSound
		float EffectSound = PlayerPrefs.GetFloat("EffectSound", 1f);
		SetGameOption(GameOptionType.EffectSound, EffectSound);

		// BgmSound
		float BgmSound = PlayerPrefs.GetFloat("BgmSound", 1f);
		SetGameOption(GameOptionType.BgmSound, BgmSound);

		// ScreenSleep
		int ScreenSleep = PlayerPrefs.GetInt("ScreenSleep", 1);
		SetGameOption(GameOptionType.ScreenSleep, ScreenSleep);

		// BattleEndVib
		int MyBattleEndVib = PlayerPrefs.GetInt("BattleEndVib", 0);
		SetGameOption(GameOptionType.BattleEndVib, MyBattleEndVib);

		// ShowPropertyEffect
		int ShowPropertyEffect = PlayerPrefs.GetInt("ShowPropertyEffect", 1);
		SetGameOption(GameOptionType.ShowPropertyEffect, ShowPropertyEffect);

		// Alram_Game
		int AlramGame = PlayerPrefs.GetInt("AlramGame", 1);
		SetGameOption(GameOptionType.AlramGame, AlramGame);

		// Alram_Notice
		int AlramNotice = PlayerPrefs.GetInt("AlramNotice", 1);
		SetGameOption(GameOptionType.AlramNotice, AlramNotice);

		// Language
		int Language = PlayerPrefs.GetInt("Language", 0);
		SetGameOption(GameOptionType.Language, Language);

        // DontOpenReview
        int DontOpenReview = PlayerPrefs.GetInt("DontOpenReview", 0);
        SetGameOption(GameOptionType.Language, Language);
    }


	/// <summary>
	/// Every type takes a float, and the integer settings are truncated by the cast, so 1.9 becomes
	/// 1.
	/// </summary>
	public void SetGameOption(GameOptionType type, float value)
	{
		switch (type)
		{
			case GameOptionType.EffectSound:
				gameOption.EffectSound = value;

				// Both branches set the same volume. A volume of exactly zero only adds clearing
				// the IsSound flag.
				if (gameOption.EffectSound == 0f)
				{
					Managers.I.Sound.IsSound = false;
					Managers.I.Sound.EffectVolume = gameOption.EffectSound;
					AudioController.SetCategoryVolume("SFX", gameOption.EffectSound);
				}
				else
				{
					Managers.I.Sound.IsSound = true;
					Managers.I.Sound.EffectVolume = gameOption.EffectSound;
					AudioController.SetCategoryVolume("SFX", gameOption.EffectSound);
				}
				break;

			case GameOptionType.BgmSound:
				gameOption.BgmSound = value;

				if (gameOption.BgmSound == 0f)
				{
					Managers.I.Sound.IsMusic = false;
					Managers.I.Sound.MusicVolume = gameOption.BgmSound;
					AudioController.SetCategoryVolume("Music", gameOption.BgmSound);
				}
				else
				{
					Managers.I.Sound.IsMusic = true;
					Managers.I.Sound.MusicVolume = gameOption.BgmSound;
					AudioController.SetCategoryVolume("Music", gameOption.BgmSound);
				}
				break;


			case GameOptionType.ScreenSleep:
				gameOption.ScreenSleep = (int)value;

				// Only exactly 1 keeps the screen awake. 0 or any other value returns to the
				// system timeout.
				if (gameOption.ScreenSleep == 1)
				{
					Screen.sleepTimeout = SleepTimeout.NeverSleep;
				}
				else
				{
					Screen.sleepTimeout = SleepTimeout.SystemSetting;
				}

				break;

			case GameOptionType.BattleEndVib:
				gameOption.BattleEndVib = (int)value;
				break;

			case GameOptionType.ShowPropertyEffect:
				gameOption.ShowPropertyEffect = (int)value;
				break;

			case GameOptionType.AlramGame:
				gameOption.AlramGame = (int)value;
				break;
			case GameOptionType.AlramNotice:
				gameOption.AlramNotice = (int)value;
				break;
            case GameOptionType.Language:
                gameOption.Language = (EUtil.Language)((int)value);
                
                // When the value is None, the chosen device language is written straight to
                // PlayerPrefs together with a flag for whether it was Korean, so later loads find
                // a stored language.
                if (gameOption.Language == EUtil.Language.None)
                {
                    // 언어 설정 정보가 없을 경우, 게임을 처음 시작할 때이므로 디바이스 언어로 변경
                    gameOption.Language = CFunc.GetDeviceLanguage();
                    if (gameOption.Language == EUtil.Language.Korean)
                        PlayerPrefs.SetInt("FirstLanguageIsKorean", 1);
                    else
                        PlayerPrefs.SetInt("FirstLanguageIsKorean", 0);

                    PlayerPrefs.SetInt("Language", (int)gameOption.Language);
                }
                
                break;
        }
	}


	/// <summary>
	/// Writes the same option keys that LoadGameOption reads, then flushes them with Save.
	/// </summary>
	public void SaveGameOption()
	{
		PlayerPrefs.SetFloat("EffectSound", gameOption.EffectSound);
		PlayerPrefs.SetFloat("BgmSound", gameOption.BgmSound);
		PlayerPrefs.SetInt("ScreenSleep", gameOption.ScreenSleep);
		PlayerPrefs.SetInt("BattleEndVib", gameOption.BattleEndVib);
		PlayerPrefs.SetInt("ShowPropertyEffect", gameOption.ShowPropertyEffect);
		PlayerPrefs.SetInt("AlramGame", gameOption.AlramGame);
		PlayerPrefs.SetInt("AlramNotice", gameOption.AlramNotice);
		PlayerPrefs.SetInt("Language", (int)gameOption.Language);
		PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Unlike the option and login saves, this does not call PlayerPrefs.Save.
    /// </summary>
    public void SaveBattleDeckTeam(int deck, int team)
    {
        _battleDeck = deck;
        _battleTeam = team;

        PlayerPrefs.SetInt("BattleDeck", _battleDeck);
        PlayerPrefs.SetInt("BattleTeam", _battleTeam);
    }

    private void LoadBattleDeckTeam()
    {
        _battleDeck = PlayerPrefs.GetInt("BattleDeck", 0);
        _battleTeam = PlayerPrefs.GetInt("BattleTeam", 0);
    }


	private void Awake()
	{
		// The array is allocated before the duplicate check, so LoadDungeonDifficulty always has
		// 15 slots to fill.
		PieceDungeonDifficulty = new int[15];

		// 인스턴스 생성
		if (s_inst != null)
		{
			// A second copy destroys its whole GameObject, which leaves the first instance in
			// s_inst.
			DestroyImmediate(base.gameObject);
			return;
		}

		s_inst = this;
		// 파괴 되지 않고 보존
		DontDestroyOnLoad(this);

		// LoadGameOption uses Managers.I.Sound and AudioController, so both must be ready when
		// this Awake runs.
		LoadGameOption();
		LoadEtc();
		LoadGlobalOption();
		LoadDungeonDifficulty();
		LoadBattleDeckTeam();
	}

    void OnDestroy()
    {
        // The static is cleared only when this is the live instance, so destroying a duplicate
        // leaves it set.
        if (s_inst == this)
            s_inst = null;
    }

}
