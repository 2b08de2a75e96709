/*
 * Lists up to three AI duel opponents taken from UserInfo.duelSelectInfo in the Target1 to Target3
 * slots. Start fills each slot with the opponent's portrait, level and nickname, nation,
 * difficulty title, bonus points, duel score and guild mark, and hides any slot with no entry.
 * Pressing a target sends a start request with that opponent's account id. BackBtn and the escape
 * key both send a request for the PVP info.
 */
using UnityEngine;

public class UIPvpAISelect : MonoBehaviour {
	
	private static UIPvpAISelect s_inst;
	
	bool isWin = false;
	
	private static UIPvpAISelect Inst
	{
		get
		{
			// Creates the prefab at the UI root. OnEnable of the new instance supplies s_inst.
			if (s_inst == null) {
				string name = "UI/UIPvpAISelect";				
				GameObject o = (GameObject)GameObject.Instantiate(Resources.Load(name, typeof(GameObject)), Vector3.zero, Quaternion.identity);
				o.name = "UIPvpAISelect";
				
				CFunc.UIChildAttach(o);
				o.gameObject.transform.localPosition = new Vector3(0, 0, 0);
				o.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}
	
	void OnEnable()
	{
		s_inst = this;
	}
	
	void OnDisable()
	{
		s_inst = null;
		Resources.UnloadUnusedAssets();
	}
	
	public static bool GetActive()
	{
		if (s_inst == null) {
			return false;
		}
		return s_inst.gameObject.activeSelf;
	}
	
	public static void SetActive( bool bActive)
	{
		UIPvpAISelect ui = null;
		if( bActive )
		{
			ui = Inst;
		}
		else
		{
			ui = s_inst;
			if ( ui )
			{
				if( ui.gameObject.activeSelf )
					ui.gameObject.SetActive(false);
				
				Destroy(ui.gameObject);
			}
		}
	}
	
	public static UIPvpAISelect GetInst()
	{
		return s_inst;
	}
	
	void Start()
	{
		transform.FindChild("DetailTop").FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_598");
		transform.FindChild("AIRanking").FindChild("Name").GetComponent<UILabel>().text = LangData.Get("Text_582");
		// The point label fills its format slot with the normal-win value from EtcData.
		transform.FindChild("AIRanking").FindChild("Point").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_583"),EtcData.WinDS_Normal);
		transform.FindChild("Desc").GetComponent<UILabel>().text = LangData.Get("Text_599");		
		
		// Slot i reads entry i. For example, with two entries Target1 and Target2 are filled and
		// Target3 is hidden.
		for (int i = 0; i < 3; i++)
		{
			Transform target = transform.FindChild(string.Format("Target{0}",(i + 1)));			
			if (SingletonMono<Managers>.I.UserInfo.duelSelectInfo.Count > i)
			{
				UserManager.DuelSelectInfo info = SingletonMono<Managers>.I.UserInfo.duelSelectInfo[i];		
				
				MasterData.MasterInfo masterInfo;
				MasterData.MasterInfo? mInfo = MasterData.I.GetMasterInfo(info.MasterIndex);
				// Value throws if MasterIndex has no master entry.
				masterInfo = mInfo.Value;
				
				Texture tImg = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage, masterInfo.Texture);				
				target.FindChild("Texture").GetComponent<UITexture>().mainTexture = tImg;
				target.FindChild("Level").GetComponent<UILabel>().text = string.Format("Lv.{0} {1}",info.Level, info.Nickname);
				// The nation is appended after a zero. For example, Nation 2 gives
				// "select_Country_icon02".
				target.FindChild("Nation").GetComponent<UISprite>().spriteName = string.Format("select_Country_icon0{0}",info.Nation);
				target.FindChild("PointText").GetComponent<UILabel>().text = LangData.Get("Text_600");
				
				int bonus = 0;
				
				// A SelectLevel of 0, 1 or 2 picks the title, the bar sprite and the bonus. Level
				// 0 has no bonus and shows "+0". Any other value keeps the prefab's title and
				// sprite, and also shows "+0".
				if (info.SelectLevel == 0)
				{
					target.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_601");					
					target.FindChild("Sprite").GetComponent<UISprite>().spriteName = "battle_ai_level_bar02";
				}
				else if(info.SelectLevel == 1)
				{
					target.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_602");
					target.FindChild("Sprite").GetComponent<UISprite>().spriteName = "battle_ai_level_bar01";
					bonus = EtcData.DifficultyBonus_Nightmare;
				}
				else if(info.SelectLevel == 2)
				{
					target.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_603");
					target.FindChild("Sprite").GetComponent<UISprite>().spriteName = "battle_ai_level_bar00";
					bonus = EtcData.DifficultyBonus_Hell;
				}
				target.FindChild("Point").GetComponent<UILabel>().text = string.Format("+{0}",bonus);
				
				target.FindChild("ScoreText").GetComponent<UILabel>().text = LangData.Get("Text_567");
				target.FindChild("Score").GetComponent<UILabel>().text = string.Format("{0}", info.DuelScore);
								
				Transform mark = target.FindChild("Mark");
				// Guild mark layers are set only when their textures load. Layer g0 shows the
				// league of the previous season. Players without a guild have the mark hidden.
				if (info.IsGuild)
				{			
					tImg = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(
						EUtil.AssetBundleData.guildimage, "MarkA" + info.MarkA);
					if (tImg)
					{
						mark.FindChild("g1").GetComponent<UITexture>().mainTexture = tImg;
					}
					tImg = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(
						EUtil.AssetBundleData.guildimage, "MarkB" + info.MarkB);
					if (tImg)
					{
						mark.FindChild("g2").GetComponent<UITexture>().mainTexture = tImg;
					}
					mark.FindChild("g0").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.Guild.GetGuildLegueMark(info.BeforeSeasonLeague);					
				}
				else
				{
					mark.gameObject.SetActive(false);
				}
			}
			else
			{
				target.gameObject.SetActive(false);
			}
		}
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	public void OnBtnClick()
	{
		if (UIButton.current.name.Equals("BackBtn"))
		{
			SingletonMono<Managers>.I.Web.SendGetPvpInfo();
		}
		else if (UIButton.current.name.Equals("Target1"))
		{
			// Each target button reads the entry with the same index. Start hides slots with no
			// entry, so only entries that exist are offered for a click.
			UserManager.DuelSelectInfo info = SingletonMono<Managers>.I.UserInfo.duelSelectInfo[0];
			SingletonMono<Managers>.I.Web.SendStartAIPvp(info.AccountID);
		}
		else if (UIButton.current.name.Equals("Target2"))
		{
			UserManager.DuelSelectInfo info = SingletonMono<Managers>.I.UserInfo.duelSelectInfo[1];
			SingletonMono<Managers>.I.Web.SendStartAIPvp(info.AccountID);
		}
		else if (UIButton.current.name.Equals("Target3"))
		{
			UserManager.DuelSelectInfo info = SingletonMono<Managers>.I.UserInfo.duelSelectInfo[2];
			SingletonMono<Managers>.I.Web.SendStartAIPvp(info.AccountID);
		}
	}
	
		
	
	
	public void OnEscapekey()
	{
		// Escape does the same as BackBtn.
		SingletonMono<Managers>.I.Web.SendGetPvpInfo();
	}
}
