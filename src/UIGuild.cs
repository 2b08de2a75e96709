/*
 * Builds and drives the guild main screen: a single active instance is loaded from a prefab on
 * demand, registers itself in a static field while enabled, and destroys itself when hidden. On
 * Start it caches child transforms and fills the labels once from the shared Managers data, using
 * one layout for players in a guild and another for players without one. While the player is in a
 * guild, Update rewrites the battle button's text and enabled state every frame from the
 * guild-battle time state. Button clicks are routed by GameObject name to web requests or UI
 * commands. Closing the screen also closes the chat window that setup opened.
 */
using UnityEngine;

public class UIGuild : MonoBehaviour
{
	/// <summary>
	/// Section roots assigned in the inspector; Init looks up every other cached child through
	/// them, so all three must be set before Start runs.
	/// </summary>
	public Transform Top;
	public Transform Middle;
	public Transform Bottom;
	
	/// <summary>
	/// Child transforms cached once in Init and reused by SetData, NoticeData and SetLeagueAndRank,
	/// which all assume Init has already run.
	/// </summary>
	Transform info0;
	Transform info1;
	Transform Notice;
	
	/// <summary>
	/// guildinfo holds the guild name, member count and mark textures and is shown only when the
	/// player is in a guild.
	/// </summary>
	Transform guildinfo;
	Transform gInfo;
	
	/// <summary>
	/// Cached button and label that Update rewrites every frame, so Update depends on Start having
	/// filled them first.
	/// </summary>
	UIButton guildBtn;
	UILabel guildBtnText;
	
	/// <summary>
	/// Set by OnEnable and cleared by OnDisable, so it is non-null only while an instance is
	/// enabled.
	/// </summary>
	private static UIGuild s_inst = null;
	
	/// <summary>
	/// Applied to the myguild label in the in-guild layout, and replaced by Color.red in the layout
	/// for players without a guild.
	/// </summary>
	private Color defaultColor = new Color(254f, 215f, 0f, 255f);
	
	/// <summary>
	/// Lazily creates the screen from the UI/UIGuild prefab. Instantiating an active prefab runs
	/// OnEnable at once, which stores the new instance in s_inst, so the getter can return s_inst
	/// directly after creating the object.
	/// </summary>
	private static UIGuild Inst
	{
		get
		{
			if (s_inst == null)
			{
				GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIGuild", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				obj.name = "UIGuild";
				
				// UI的旄计 捞悼
				CFunc.UIChildAttach(obj);
				
				// Reset after CFunc.UIChildAttach so the screen sits at the origin with unit scale
				// under whatever parent it was given.
				obj.gameObject.transform.localPosition = Vector3.zero;
				obj.gameObject.transform.localScale = Vector3.one;
			}
			
			return s_inst;
		}
	}
	
	/// <summary>
	/// Unlike Inst, this never creates the screen and returns null while no instance is enabled.
	/// </summary>
	public static UIGuild GetInst()
	{
		return s_inst;
	}
	
	/// <summary>
	/// Registers this object as the live instance; this runs during Instantiate inside Inst.
	/// </summary>
	void OnEnable()
	{
		s_inst = this;
	}
	
	/// <summary>
	/// Runs both when SetActive(false) deactivates the object and before it is destroyed, so the
	/// chat window opened by SetData is closed together with this screen.
	/// </summary>
	void OnDisable()
	{
		// 盲泼釣 UI 厚啊
		if (UIChatting.GetActive())
		{
			UIChatting.SetActive(false);
		}
		
		s_inst = null;
		// Called after s_inst is cleared so the prefab's textures, such as the guild marks, can be
		// released once nothing refers to them.
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Returns false when no instance exists, instead of touching a null reference.
	/// </summary>
	public static bool GetActive()
	{
		if (s_inst == null)
		{
			return false;
		}
		
		return s_inst.gameObject.activeSelf;
	}
	
	/// <summary>
	/// With true this only makes sure an instance exists through Inst, because an existing s_inst
	/// is always enabled. With false it tears down the current instance if there is one.
	/// </summary>
	public static void SetActive(bool bActive)
	{
		UIGuild inst = null;
		
		if (bActive)
		{
			inst = Inst;
		}
		else
		{
			inst = s_inst;
			if (inst)
			{
				// Deactivating first runs OnDisable at once, which clears s_inst and closes chat.
				// Destroy itself only takes effect at the end of the frame.
				if (inst.gameObject.activeSelf)
		    	{
		        	inst.gameObject.SetActive(false);
		    	}
		    	
		    	Destroy(inst.gameObject);
		    }
		}
	}
	
	/// <summary>
	/// Start runs before the first Update, so the cached fields that Update reads are filled in
	/// time.
	/// </summary>
	void Start ()
	{
		Init();
	}
	
	/// <summary>
	/// The order matters: children are cached, then static strings are set, then SetData runs,
	/// because SetData and NoticeData read every cached field.
	/// </summary>
	void Init()
	{
		info0 = Top.FindChild("info0");
		info1 = Top.FindChild("info1");
		Notice = Top.FindChild("Notice");
		
		guildinfo = Top.FindChild("guildinfo");
		gInfo = Middle.FindChild("ginfo");
		
		// FindChild returns null when a child is missing, so a prefab without Bottom/Btn/Label
		// fails here with a null reference.
		guildBtn = Bottom.FindChild("Btn").GetComponent<UIButton>();
		guildBtnText = guildBtn.transform.FindChild("Label").GetComponent<UILabel>();
		
		InitString();
		
		SetData();
	}
	
	void InitString()
	{
		Top.FindChild("leagueInfoBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_251");
	}
	
	/// <summary>
	/// This does nothing for players without a guild, so their button keeps the text and enabled
	/// state that SetData gave it. For guild members it overwrites SetData's button text and
	/// enabled state on every frame.
	/// </summary>
	void Update()
	{
		if (SingletonMono<Managers>.I.UserInfo.IsGuild)
		{
			TimeEventManager.DailyTimeStateType currentGuildState = SingletonMono<Managers>.I.TimeEvent.GetStateEvent(TimeEventManager.DailyEventCategory.GuildBattle);
			// The button is clickable in every battle state except None and DBBreakingTime. This
			// is stricter than SetData, which only checks for None, so DBBreakingTime shows the
			// button disabled from the first frame onward.
			guildBtn.isEnabled = currentGuildState != TimeEventManager.DailyTimeStateType.None && currentGuildState != TimeEventManager.DailyTimeStateType.DBBreakingTime;
			
			// Each timed state shows a state-specific label, then the Text_29 label and the
			// current time of the guild-battle event on a second line. EndWaitPlayTime and
			// PlayTime share the same label. Any state not listed leaves the previous text in
			// place.
			switch (currentGuildState)
			{
			case TimeEventManager.DailyTimeStateType.EndWaitPlayTime:
				guildBtnText.text = string.Format("{0} \n{1} {2}", LangData.Get("Text_252"), LangData.Get("Text_29"), SingletonMono<Managers>.I.TimeEvent.GetCurrentTime(TimeEventManager.DailyEventCategory.GuildBattle));
				break;
			
			case TimeEventManager.DailyTimeStateType.PlayTime:
				guildBtnText.text = string.Format("{0} \n{1} {2}", LangData.Get("Text_252"), LangData.Get("Text_29"), SingletonMono<Managers>.I.TimeEvent.GetCurrentTime(TimeEventManager.DailyEventCategory.GuildBattle));
				break;
				
			case TimeEventManager.DailyTimeStateType.StartWaitPlayTime:
				guildBtnText.text = string.Format("{0} \n{1} {2}", LangData.Get("Text_255"), LangData.Get("Text_29"), SingletonMono<Managers>.I.TimeEvent.GetCurrentTime(TimeEventManager.DailyEventCategory.GuildBattle));
				break;
				
			case TimeEventManager.DailyTimeStateType.RewardTime:
				guildBtnText.text = string.Format("{0} \n{1} {2}", LangData.Get("Text_256"), LangData.Get("Text_29"), SingletonMono<Managers>.I.TimeEvent.GetCurrentTime(TimeEventManager.DailyEventCategory.GuildBattle));
				break;
				
			case TimeEventManager.DailyTimeStateType.DBBreakingTime:
				guildBtnText.text = string.Format("{0} \n{1} {2}", LangData.Get("Text_257"), LangData.Get("Text_29"), SingletonMono<Managers>.I.TimeEvent.GetCurrentTime(TimeEventManager.DailyEventCategory.GuildBattle));
				break;
			
			// Has no placeholders, so string.Format returns the looked-up text unchanged, as long
			// as that text contains no braces.
			case TimeEventManager.DailyTimeStateType.None:
				guildBtnText.text = string.Format(LangData.Get("Text_258"));
				break;
				
			default:
				break;
			}
		}
    }
	
	/// <summary>
	/// Runs once from Init and fills the two layouts. Only the guild branch calls SetLeagueAndRank
	/// and opens chat. Both branches then fill the season/date labels and the notice area.
	/// </summary>
	void SetData()
	{
		// The same four league slots are looked up again in SetLeagueAndRank. Here they are needed
		// only for the no-guild reset.
		Transform s0 = info1.FindChild("0");
		Transform s1 = info1.FindChild("1");
		Transform s2 = info1.FindChild("2");
		Transform s3 = info1.FindChild("3");
		
		SingletonMono<Managers>.I.Sound.BgmSoundPlay(CM_SOUND.BGM_OPENING );
		
		//カ艒濔钡
		if (SingletonMono<Managers>.I.UserInfo.IsGuild)
		{
			info0.FindChild("myguild").GetComponent<UILabel>().color = defaultColor;
			
			// Rounds still left in the season, for example TotalRound 10 and CurrentRound 3 gives
			// 7. No check is made, so a CurrentRound above TotalRound shows a negative number.
			int nRemainRound = (SingletonMono<Managers>.I.UserInfo.TotalRound - SingletonMono<Managers>.I.UserInfo.CurrentRound);
			info0.FindChild("myguild").GetComponent<UILabel>().text = LangData.Get("Text_259") + nRemainRound.ToString() + LangData.Get("Text_260");
			// The in-guild layout places this label at y 37, higher than the y 11 used for players
			// without a guild, making room for the two extra rows below it.
			info0.FindChild("myguild").localPosition = new Vector3(9f, 37f, 0f);
			
			info0.FindChild("0").GetComponent<UILabel>().text = LangData.Get("Text_261")+ " :";
			info0.FindChild("1").GetComponent<UILabel>().text = LangData.Get("Text_262")+ " :";
			
			//景枪 濔钡
			info0.FindChild("Label0").GetComponent<UILabel>().text = SingletonMono<Managers>.I.UserInfo.CurrentRound.ToString() + LangData.Get("Text_264") + SingletonMono<Managers>.I.UserInfo.TotalRound.ToString() + LangData.Get("Text_265");
			info0.FindChild("Label1").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.MyGuild.WarWinCount + LangData.Get("Text_263");
			
			//景枪 鼎肚 档历
			Top.FindChild("leagueInfoBtn").GetComponent<UIButton>().isEnabled = true;
			
			//芒绊档历
			guildBtnText.text = LangData.Get("Text_266");
			
			// Only None disables the button here. Update refines this each frame and also disables
			// it during DBBreakingTime.
			TimeEventManager.DailyTimeStateType currentGuildState = SingletonMono<Managers>.I.TimeEvent.GetStateEvent(TimeEventManager.DailyEventCategory.GuildBattle);
			if (currentGuildState != TimeEventManager.DailyTimeStateType.None)
			{
				guildBtn.isEnabled = true;
			}
			else
			{
				guildBtn.isEnabled = false;
			}

			//尘捧惑窜 Text 
			Top.FindChild("guildMgrBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_267");
			
			// 涅胶飘 涝仿
			guildinfo.gameObject.SetActive(true);
			
			guildinfo.FindChild("name").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.MyGuild.Name;
			// Shows the member count as "current/max", for example 8/20.
			guildinfo.FindChild("num").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.MyGuild.CurrentUser + "/" + SingletonMono<Managers>.I.Guild.MyGuild.MaxUser;
			
			// Fills the four league slots for the guild's current league. This is only reached in
			// the guild branch, so MyGuild is always read with IsGuild true.
			SetLeagueAndRank();

			info1.FindChild("RankNotice").GetComponent<UILabel>().text = LangData.Get("Text_268");
			
			// 概靛 付农 潸具 加己
			Texture m_textTemp1 = null;
			// Texture names are built by adding the mark index to the prefix, so MarkA 3 loads
			// "MarkA3". A failed load leaves that UITexture unchanged because Unity objects
			// convert to false when null.
			m_textTemp1 = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkA" + SingletonMono<Managers>.I.Guild.MyGuild.MarkA);
			if (m_textTemp1) 
			{
				guildinfo.transform.FindChild("markA").GetComponent<UITexture>().mainTexture = m_textTemp1;
				guildinfo.transform.FindChild("markA").GetComponent<UITexture>().MakePixelPerfect();
			}
			
			m_textTemp1 = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkB" + SingletonMono<Managers>.I.Guild.MyGuild.MarkB);
			if (m_textTemp1) 
			{
				guildinfo.transform.FindChild("markB").GetComponent<UITexture>().mainTexture = m_textTemp1;
				guildinfo.transform.FindChild("markB").GetComponent<UITexture>().MakePixelPerfect();
			}
			
			m_textTemp1 = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "before_mark_3");
			if (m_textTemp1) 
			{
				guildinfo.transform.FindChild("markC").GetComponent<UITexture>().mainTexture = m_textTemp1;
				guildinfo.transform.FindChild("markC").GetComponent<UITexture>().MakePixelPerfect();
			}
			
			// Opened only for guild members. OnDisable closes it again when this screen goes away.
			UIChatting.SetActive(true);
		}
		else
		{
			// Layout for players without a guild: guild-only labels are blanked, the league button
			// is disabled, and the battle button is enabled with its own text so Update, which
			// skips these players, never changes it.
			info0.FindChild("myguild").GetComponent<UILabel>().color = Color.red;
			info0.FindChild("myguild").GetComponent<UILabel>().text = LangData.Get("Text_269");
			info0.FindChild("myguild").localPosition = new Vector3(9f, 11f, 0f);
			
			info0.FindChild("0").GetComponent<UILabel>().text = string.Empty;
			info0.FindChild("1").GetComponent<UILabel>().text = string.Empty;
			
			info0.FindChild("Label0").GetComponent<UILabel>().text = string.Empty;
			info0.FindChild("Label1").GetComponent<UILabel>().text = string.Empty;
			
			//景枪 鼎肚 档历
			Top.FindChild("leagueInfoBtn").GetComponent<UIButton>().isEnabled = false;
			
			//芒绊档历
			guildBtnText.text = LangData.Get("Text_270");
			guildBtn.isEnabled = true;
			
			//尘捧惑窜 Text 
			Top.FindChild("guildMgrBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_267");
			
			// 涅胶飘 昏陛
			guildinfo.gameObject.SetActive(false);
			
			//鼎bg
			info1.FindChild("RankNotice").GetComponent<UILabel>().text = string.Empty;
			
			// Unlike SetLeagueAndRank, every slot here shows its s0 child with empty rank labels,
			// so no league is highlighted.
			s0.FindChild("s0").gameObject.SetActive(true);
			s0.FindChild("s1").gameObject.SetActive(false);
			s0.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = string.Empty;
			s0.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = string.Empty;
			
			s1.FindChild("s0").gameObject.SetActive(true);
			s1.FindChild("s1").gameObject.SetActive(false);
			s1.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = string.Empty;
			s1.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = string.Empty;
			
			s2.FindChild("s0").gameObject.SetActive(true);
			s2.FindChild("s1").gameObject.SetActive(false);
			s2.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = string.Empty;
			s2.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = string.Empty;
			
			s3.FindChild("s0").gameObject.SetActive(true);
			s3.FindChild("s1").gameObject.SetActive(false);
			s3.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = string.Empty;
			s3.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = string.Empty;
		}
		
		//獲耙党款废歉
		gInfo.FindChild("0").GetComponent<UILabel>().text = LangData.Get("Text_272") + " [A3D900][" + SingletonMono<Managers>.I.UserInfo.SeasonIndex + "][FCFCFC]";
		TimeEventManager.DailyEventDate nowDay = SingletonMono<Managers>.I.TimeEvent.GetEventDate(TimeEventManager.DailyEventCategory.GuildBattle);
		gInfo.FindChild("1").GetComponent<UILabel>().text = nowDay.ToString();

		// Notice labels depend only on guild membership, so they are set once here and not
		// refreshed in Update.
		NoticeData();
	}
	
	//罐扁
	public bool Back()
	{
		// Returns false when this call closed the reward popup and so handled the back action
		// itself. Returns true when nothing was open here.
		if (UIGuildBattleReward.GetActive())
		{
			UIGuildBattleReward.SetActive(false, null);
			return false;
		}
	
		return true;
	}
	
	//鞍叼 困蝶
	public void NoticeData()
	{
		// L0 and L00 get the same text, and L1 and L11 are cleared in both branches. The notguild
		// label is filled only for players without a guild.
		if (SingletonMono<Managers>.I.UserInfo.IsGuild)
		{
			Notice.FindChild("L0").GetComponent<UILabel>().text = LangData.Get("Text_273");
			Notice.FindChild("L00").GetComponent<UILabel>().text = LangData.Get("Text_273");
			
			Notice.FindChild("L1").GetComponent<UILabel>().text = string.Empty;
			Notice.FindChild("L11").GetComponent<UILabel>().text = string.Empty;
			Notice.FindChild("notguild").GetComponent<UILabel>().text = string.Empty;
		}
		else
		{
			Notice.FindChild("L0").GetComponent<UILabel>().text = string.Empty;
			Notice.FindChild("L00").GetComponent<UILabel>().text = string.Empty;
			Notice.FindChild("L1").GetComponent<UILabel>().text = string.Empty;
			Notice.FindChild("L11").GetComponent<UILabel>().text = string.Empty;
			Notice.FindChild("notguild").GetComponent<UILabel>().text = LangData.Get("Text_274");
		}
	}
	
	//滚瓢贸府
	public void OnBtnClick(GameObject obj)
	{
		//Info1  张惑锅荐
		if (obj.name.Equals("info1"))
		{
			Debug.Log("info1 Click!!!!");
			
			// Dispatch goes by the clicked object's name through separate if blocks. Since the
			// names differ, at most one block runs per click. The flag is set before the
			// league-One, page-1 ranking request is sent.
			CFunc.GetUICM().IsDefaultRankingList = true;
			SingletonMono<Managers>.I.Web.SendRankguild(GuildManager.LeagueType.One, 1);
		}
		
		//腹费档历
		//UISceneGuildLeagueRankList 呈绰局.
		if (obj.name.Equals("leagueInfoBtn"))
		{
			SingletonMono<Managers>.I.Web.SendRecordseasonguildwar();
		}
		
		//觉福 滚瓢 贸府
		if (obj.name.Equals("Btn"))
		{
			//歹捧 绝澜
			if (SingletonMono<Managers>.I.UserInfo.IsGuild == false)
			{
				// A guild list that is already held opens the list screen at once; otherwise the
				// recommended list is requested from the server first.
				if (SingletonMono<Managers>.I.Guild.CheckGetGuildList())
				{
					CFunc.GetUICM().SetUICommand(UIManager.UICommand.GuildList, EUtil.MainUIMode.TopMenu);
				}
				else
				{
					SingletonMono<Managers>.I.Web.SendGuildList(EUtil.GetGuildListType.Recommend);	//眠览
				}
			}
			//歹捧 乐澜
			else
			{
				TimeEventManager.DailyTimeStateType currentGuildState = SingletonMono<Managers>.I.TimeEvent.GetStateEvent(TimeEventManager.DailyEventCategory.GuildBattle);
				// RewardTime claims rewards, and other non-None states fetch battle info. In state
				// None the click does nothing, although Update already disables the button then.
				if (currentGuildState == TimeEventManager.DailyTimeStateType.RewardTime)
				{
					SingletonMono<Managers>.I.Web.SendRewardGuildWar();
				}
				else if (currentGuildState != TimeEventManager.DailyTimeStateType.None)
				{
					//囱剧靛
					if (SingletonMono<Managers>.I.Guild.EnemyGuild == null)
					{
						SingletonMono<Managers>.I.Web.SendGuildWarInfo();
					}
					//盔靛
					else
					{
						SingletonMono<Managers>.I.Web.SendGuildWarUserInfo();
					}
				}
			}
		}
		
		//胶懦 滚瓢 贸府
		if (obj.name.Equals("guildMgrBtn"))
		{
			//歹捧 绝澜
			if (SingletonMono<Managers>.I.UserInfo.IsGuild == false)
			{
				if (SingletonMono<Managers>.I.Guild.CheckGetGuildList())
				{
					CFunc.GetUICM().SetUICommand(UIManager.UICommand.GuildList, EUtil.MainUIMode.TopMenu);
				}
				else
				{
					SingletonMono<Managers>.I.Web.SendGuildList(EUtil.GetGuildListType.Recommend);	//眠览
				}
			}
			//歹捧 乐澜
			else
			{
				// The selected guild and type are set before the command is issued, so the guild
				// info screen shows the player's own guild.
				CFunc.GetUICM().SelectGuild = SingletonMono<Managers>.I.UserInfo.GuildIndex;
				CFunc.GetUICM().gType = EUtil.GetGuildType.My;
				
				CFunc.GetUICM().SetUICommand(UIManager.UICommand.GuildInfo, EUtil.MainUIMode.TopMenu);
			}
		}
	}
	
	//累捧率橇肺 贸府
	void SetLeagueAndRank()
	{
		// 府胶飘 牢刚胶 积农
		Transform s0 = info1.FindChild("0");
		Transform s1 = info1.FindChild("1");
		Transform s2 = info1.FindChild("2");
		Transform s3 = info1.FindChild("3");

		// Highlights one of four slots: None uses slot 0, One slot 1, Two slot 2, and Three slot
		// 3. Any other league value also uses slot 3. The chosen slot shows its s0 child, the rank
		// number and the Text_275 label. The other slots show s1 with empty labels. For example,
		// league Two with CurrentRank 12 shows "12" in slot "2".
		if (SingletonMono<Managers>.I.Guild.MyGuild.League == GuildManager.LeagueType.None)
		{
			s0.FindChild("s0").gameObject.SetActive(true);
			s0.FindChild("s1").gameObject.SetActive(false);
			s0.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.MyGuild.CurrentRank.ToString();
			s0.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = LangData.Get("Text_275");
			
			s1.FindChild("s0").gameObject.SetActive(false);
			s1.FindChild("s1").gameObject.SetActive(true);	
			s1.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = string.Empty;
			s1.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = string.Empty;
			
			s2.FindChild("s0").gameObject.SetActive(false);
			s2.FindChild("s1").gameObject.SetActive(true);
			s2.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = string.Empty;
			s2.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = string.Empty;
			
			s3.FindChild("s0").gameObject.SetActive(false);
			s3.FindChild("s1").gameObject.SetActive(true);
			s3.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = string.Empty;
			s3.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = string.Empty;
		}
		else if (SingletonMono<Managers>.I.Guild.MyGuild.League == GuildManager.LeagueType.One)
		{
			s0.FindChild("s0").gameObject.SetActive(false);
			s0.FindChild("s1").gameObject.SetActive(true);	
			s0.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = string.Empty;
			s0.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = string.Empty;
		
			s1.FindChild("s0").gameObject.SetActive(true);
			s1.FindChild("s1").gameObject.SetActive(false);
			s1.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.MyGuild.CurrentRank.ToString();
			s1.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = LangData.Get("Text_275");
			
			s2.FindChild("s0").gameObject.SetActive(false);
			s2.FindChild("s1").gameObject.SetActive(true);
			s2.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = string.Empty;
			s2.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = string.Empty;
			
			s3.FindChild("s0").gameObject.SetActive(false);
			s3.FindChild("s1").gameObject.SetActive(true);
			s3.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = string.Empty;
			s3.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = string.Empty;
		}
		else if (SingletonMono<Managers>.I.Guild.MyGuild.League == GuildManager.LeagueType.Two)
		{
			s0.FindChild("s0").gameObject.SetActive(false);
			s0.FindChild("s1").gameObject.SetActive(true);
			s0.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = string.Empty;
			s0.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = string.Empty;
			
			s1.FindChild("s0").gameObject.SetActive(false);
			s1.FindChild("s1").gameObject.SetActive(true);
			s1.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = string.Empty;
			s1.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = string.Empty;
			
			s2.FindChild("s0").gameObject.SetActive(true);
			s2.FindChild("s1").gameObject.SetActive(false);
			s2.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.MyGuild.CurrentRank.ToString();
			s2.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = LangData.Get("Text_275");
	
			s3.FindChild("s0").gameObject.SetActive(false);
			s3.FindChild("s1").gameObject.SetActive(true);
			s3.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = string.Empty;
			s3.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = string.Empty;
		}
		else if (SingletonMono<Managers>.I.Guild.MyGuild.League == GuildManager.LeagueType.Three)
		{
			s0.FindChild("s0").gameObject.SetActive(false);
			s0.FindChild("s1").gameObject.SetActive(true);
			s0.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = string.Empty;
			s0.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = string.Empty;
			
			s1.FindChild("s0").gameObject.SetActive(false);
			s1.FindChild("s1").gameObject.SetActive(true);
			s1.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = string.Empty;
			s1.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = string.Empty;
			
			s2.FindChild("s0").gameObject.SetActive(false);
			s2.FindChild("s1").gameObject.SetActive(true);
			s2.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = string.Empty;
			s2.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = string.Empty;
			
			s3.FindChild("s0").gameObject.SetActive(true);
			s3.FindChild("s1").gameObject.SetActive(false);
			s3.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.MyGuild.CurrentRank.ToString();
			s3.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = LangData.Get("Text_275");
		}
		else
		{
			s0.FindChild("s0").gameObject.SetActive(false);
			s0.FindChild("s1").gameObject.SetActive(true);
			s0.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = string.Empty;
			s0.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = string.Empty;
			
			s1.FindChild("s0").gameObject.SetActive(false);
			s1.FindChild("s1").gameObject.SetActive(true);
			s1.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = string.Empty;
			s1.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = string.Empty;
			
			s2.FindChild("s0").gameObject.SetActive(false);
			s2.FindChild("s1").gameObject.SetActive(true);
			s2.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = string.Empty;
			s2.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = string.Empty;
			
			s3.FindChild("s0").gameObject.SetActive(true);
			s3.FindChild("s1").gameObject.SetActive(false);
			s3.FindChild("rank").FindChild("0").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.MyGuild.CurrentRank.ToString();
			s3.FindChild("rank").FindChild("1").GetComponent<UILabel>().text = LangData.Get("Text_275");
		}
	}
}
