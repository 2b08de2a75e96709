/*
 * A Unity NGUI panel that shows the player's guild summary above a scrollable list of past guild
 * war records. It is a lazily created singleton: SetActive(true) instantiates the prefab through
 * Inst, OnEnable registers the new object in s_inst, and SetActive(false) destroys it, with
 * OnDisable clearing s_inst again. Start fills the header from Managers.I.Guild.MyGuild and
 * UserInfo, then InitData builds the list through SetGuildUserList. Its per-row callback places
 * the player's guild on the "my" side and names each row after the opposing guild's index.
 * OnGuildBtnClick parses that name back and sends one of two web requests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGuildRecord : MonoBehaviour
{
	/// <summary>
	/// Set only in OnEnable and cleared in OnDisable, so it is null whenever no enabled panel
	/// exists.
	/// </summary>
	static UIGuildRecord s_inst = null;
	static private UIGuildRecord Inst
	{
		get
		{
			if (s_inst == null)
			{
				// s_inst is not assigned here; it becomes non-null only because the new instance's
				// OnEnable runs during Instantiate when the prefab is active.
				GameObject go = (GameObject)Instantiate(Resources.Load("UI/UIGuildRecord") as GameObject, Vector3.zero, Quaternion.identity);
				go.name = "UIGuildRecord";
				CFunc.UIChildAttach(go);

				// Resetting position and scale after attaching puts the panel at its parent's
				// origin at unit scale, whatever transform the prefab carried.
				go.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
				go.gameObject.transform.localScale = Vector3.one;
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
		// Frees assets that nothing references any more, such as textures the rows had loaded,
		// once the panel goes away.
		Resources.UnloadUnusedAssets();
	}

	public static bool GetActive()
	{
		// Reports false when no instance exists, instead of failing on a null reference.
		if (s_inst == null) return false;

		return s_inst.gameObject.activeSelf;
	}



    public UIPanel pPanel;
    /// <summary>
    /// Taken from pPanel in InitData, which must run before SetGuildUserList uses it.
    /// </summary>
    private UIScrollView2 pView;

	Transform Top;
	Transform Center;

	void Start()
	{
		Top = transform.FindChild("Top");
		Center = transform.FindChild("Center");

		Transform Info = Top.FindChild("Info");

		Top.FindChild("title").GetComponent<UILabel>().text = LangData.Get("Text_279");
		Center.FindChild("title").GetComponent<UILabel>().text = LangData.Get("Text_387");


		Texture tFile = null;
		// The texture name is the prefix plus the mark number; for example, MarkA 3 loads "MarkA3"
		// from the guild image bundle.
		tFile = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkA" + Managers.I.Guild.MyGuild.MarkA);
		Info.FindChild("MarkA").GetComponent<UITexture>().mainTexture = tFile;
		Info.FindChild("MarkA").GetComponent<UITexture>().MakePixelPerfect();

		tFile = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkB" + Managers.I.Guild.MyGuild.MarkB);
		Info.FindChild("MarkB").GetComponent<UITexture>().mainTexture = tFile;
		Info.FindChild("MarkB").GetComponent<UITexture>().MakePixelPerfect();

		// The third mark shows the league of the previous season, not the current one.
		Info.FindChild("MarkC").GetComponent<UITexture>().mainTexture = Managers.I.Guild.GetGuildLegueMark(Managers.I.Guild.MyGuild.BeforeSeasonLeague);

		Info.FindChild("RankImg").GetComponent<UISprite>().spriteName = Managers.I.Guild.GetGuildBigRankMark(Managers.I.Guild.MyGuild.League);
		Info.FindChild("RankImg").GetComponent<UISprite>().MakePixelPerfect();
		Info.FindChild("name").GetComponent<UILabel>().text = Managers.I.Guild.MyGuild.Name;
		Info.FindChild("userCnt").GetComponent<UILabel>().text = Managers.I.Guild.MyGuild.CurrentUser.ToString() + " / " +Managers.I.Guild.MyGuild.MaxUser.ToString();
		Info.FindChild("Rank0").GetComponent<UILabel>().text = Managers.I.Guild.MyGuild.CurrentRank.ToString();
		Info.FindChild("Rank1").GetComponent<UILabel>().text = LangData.Get("Text_275");
		// Remaining rounds are TotalRound minus CurrentRound; for example, 10 total and 4 current
		// shows 6.
		Info.FindChild("Label0").GetComponent<UILabel>().text = LangData.Get("Text_259") + " " + (Managers.I.UserInfo.TotalRound - Managers.I.UserInfo.CurrentRound).ToString() + " " + LangData.Get("Text_260");
		Info.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_261") + " :" + Managers.I.UserInfo.CurrentRound.ToString() + " " + LangData.Get("Text_260");
		Info.FindChild("Label2").GetComponent<UILabel>().text = LangData.Get("Text_283");
		// Counts rounds that are neither wins nor losses; for example, CurrentRound 5 with 2 wins
		// and 2 losses gives 1.
		int Lost = Managers.I.UserInfo.CurrentRound - (Managers.I.Guild.MyGuild.WarWinCount + Managers.I.Guild.MyGuild.WarLoseCount);

		Info.FindChild("Label3").GetComponent<UILabel>().text = Managers.I.UserInfo.CurrentRound.ToString() + " " + LangData.Get("Text_302") + " " + Managers.I.Guild.MyGuild.WarWinCount.ToString() + " " + LangData.Get("Text_263") + " " + Managers.I.Guild.MyGuild.WarLoseCount.ToString() + " " + LangData.Get("Text_304") + " " + Lost.ToString() + " " + LangData.Get("Text_306");


		Top.FindChild("sGInfoViewBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_390");

		// The list is built only after the header, and the same call rebuilds it later from
		// ResetGuildUserInfo.
		InitData();
	}

	void InitData()
	{
		// Top is looked up again because InitData is also reached from ResetGuildUserInfo, not
		// only from Start.
		Top = transform.FindChild("Top");
		pView = pPanel.GetComponent<UIScrollView2>();
		SetGuildUserList();
	}
	/// <summary>
	/// Holds the value parsed from the last clicked row's name, or -1 when nothing is selected;
	/// ResetGuildUserInfo compares it with account IDs.
	/// </summary>
	int SelectNum = -1;
    public void SetGuildUserList()
    {
        // Clearing first keeps a rebuild from adding rows on top of the old ones.
        pView.RemoveAll();

        GameObject Template = Resources.Load("UI/UIGuildRecordItem") as GameObject;


		// The row count comes from GuildRecord, and the callback fills the row object for each
		// record index.
		pView.Init(Managers.I.Guild.GuildRecord.Count, (item, index) => {

			Debug.Log("Max Count : " + Managers.I.Guild.GuildRecord.Count + " current : " + index);
			bool bMy = true;

			var Info = Managers.I.Guild.GuildRecord[index];

			// When the player's guild is side A, the opponent is B; otherwise the record is read
			// the other way round.
			if(Managers.I.UserInfo.GuildIndex == Info.GuildIndexA)
			{
				bMy = true;
				// The row name carries the opponent's guild index so that OnGuildBtnClick can
				// recover it with int.Parse.
				item.Target.name = Info.GuildIndexB.ToString();
			}
			else
			{
				bMy = false;
				item.Target.name = Info.GuildIndexA.ToString();
			}

			item.Target.transform.FindChild("title").GetComponent<UILabel>().text = Info.RecordTime;


			Transform goMy = item.Target.transform.FindChild("my");
			Transform goOther = item.Target.transform.FindChild("other");

			Texture tFile = null;

			// When the player is side A, the A fields go to "my" and the B fields to "other"; the
			// else branch swaps every pair.
			if(bMy)
			{
				tFile = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkA" + Info.MarkAA);
				goMy.FindChild("g1").GetComponent<UITexture>().mainTexture = tFile;
				tFile = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkB" + Info.MarkAB);
				goMy.FindChild("g2").GetComponent<UITexture>().mainTexture = tFile;

				tFile = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkA" + Info.MarkBA);
				goOther.FindChild("g1").GetComponent<UITexture>().mainTexture = tFile;
				tFile = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkB" + Info.MarkBB);
				goOther.FindChild("g2").GetComponent<UITexture>().mainTexture = tFile;

				goMy.FindChild("label0").GetComponent<UILabel>().text = Info.ScoreA.ToString() + " 승";
				goOther.FindChild("label0").GetComponent<UILabel>().text = Info.ScoreB.ToString() + " 승";

				goMy.FindChild("name").GetComponent<UILabel>().text = Info.GuildNameA.ToString();
				goOther.FindChild("name").GetComponent<UILabel>().text = Info.GuildNameB.ToString();

				goMy.FindChild("label1").GetComponent<UILabel>().text = Info.UserCountA.ToString();
				goOther.FindChild("label1").GetComponent<UILabel>().text = Info.UserCountB.ToString();
			}
			else
			{
				tFile = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkA" + Info.MarkBA);
				goMy.FindChild("g1").GetComponent<UITexture>().mainTexture = tFile;
				tFile = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkB" + Info.MarkBB);
				goMy.FindChild("g2").GetComponent<UITexture>().mainTexture = tFile;

				tFile = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkA" + Info.MarkAA);
				goOther.FindChild("g1").GetComponent<UITexture>().mainTexture = tFile;
				tFile = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkB" + Info.MarkAB);
				goOther.FindChild("g2").GetComponent<UITexture>().mainTexture = tFile;

				goMy.FindChild("label0").GetComponent<UILabel>().text = Info.ScoreB.ToString() + " 승";
				goOther.FindChild("label0").GetComponent<UILabel>().text = Info.ScoreA.ToString() + " 승";

				goMy.FindChild("name").GetComponent<UILabel>().text = Info.GuildNameB.ToString();
				goOther.FindChild("name").GetComponent<UILabel>().text = Info.GuildNameA.ToString();

				goMy.FindChild("label1").GetComponent<UILabel>().text = Info.UserCountB.ToString();
				goOther.FindChild("label1").GetComponent<UILabel>().text = Info.UserCountA.ToString();
			}

			// The checks run in order: the player's guild index first, then 0, then -1; any other
			// winner index counts as a loss and gets the red label and loss sprite.
			if(Managers.I.UserInfo.GuildIndex == Info.WinGuildIndex)
			{
				item.Target.transform.FindChild("isWin").GetComponent<UILabel>().text = LangData.Get("Text_309");
				item.Target.transform.FindChild("isWin").GetComponent<UILabel>().color = Color.yellow;
				item.Target.transform.FindChild("winImg").GetComponent<UISprite>().spriteName = "FR_win";
			}
			else if(Info.WinGuildIndex == 0)
			{
				item.Target.transform.FindChild("isWin").GetComponent<UILabel>().text = LangData.Get("Text_515");
				item.Target.transform.FindChild("isWin").GetComponent<UILabel>().color = Color.yellow;
				item.Target.transform.FindChild("winImg").GetComponent<UISprite>().spriteName = "FR_win";
			}
			else if(Info.WinGuildIndex == -1)
			{
				item.Target.transform.FindChild("isWin").GetComponent<UILabel>().text = LangData.Get("Text_516");
				item.Target.transform.FindChild("isWin").GetComponent<UILabel>().color = Color.yellow;
				item.Target.transform.FindChild("winImg").GetComponent<UISprite>().spriteName = "FR_win";
			}
			else
			{
				item.Target.transform.FindChild("isWin").GetComponent<UILabel>().text = LangData.Get("Text_310");
				item.Target.transform.FindChild("isWin").GetComponent<UILabel>().color = Color.red;
				item.Target.transform.FindChild("winImg").GetComponent<UISprite>().spriteName = "FR_loss";
			}

			// Clearing before adding means that filling the same row object again still leaves
			// exactly one click handler.
			EventDelegate ed = new EventDelegate ();
			ed.Set(this, "OnGuildBtnClick");
			item.Target.gameObject.transform.FindChild("BattleBtn").GetComponent<UIButton> ().onClick.Clear ();
			item.Target.gameObject.transform.FindChild("BattleBtn").GetComponent<UIButton> ().onClick.Add (ed);

			// The button reads Text_517 only while the guild battle event is in neither the None
			// nor the DBBreakingTime state and the record has no result yet (-1).
			TimeEventManager.DailyTimeStateType state = Managers.I.TimeEvent.GetStateEvent (TimeEventManager.DailyEventCategory.GuildBattle);
			if(state != TimeEventManager.DailyTimeStateType.None && state != TimeEventManager.DailyTimeStateType.DBBreakingTime && Info.WinGuildIndex == -1)
			{
				item.Target.gameObject.transform.FindChild("BattleBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_517");
			}
			else
			{
				item.Target.gameObject.transform.FindChild("BattleBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_518");
			}
		}, Template);


        // The view is repositioned after all rows are set up, so the list starts from its initial
        // scroll position.
        pView.ResetPosition();
        pPanel.Refresh();
    }

	
	void Update()
	{
	}
	

	public void OnBtnClick()
	{
		if( UIButton.current.name.Equals("sGInfoViewBtn") )
		{
			// The selected guild and type are set before the command, so the GuildInfo screen
			// opens on the player's own guild.
			CFunc.GetUICM().SelectGuild = Managers.I.UserInfo.GuildIndex;
			CFunc.GetUICM().gType = EUtil.GetGuildType.My;
			CFunc.GetUICM().SetUICommand(UIManager.UICommand.GuildInfo, EUtil.MainUIMode.TopMenu);
		}
	}

	public void OnGuildBtnClick()
	{
		// The button's parent is the row, whose name was set to the opponent's guild index; a
		// non-numeric name would make int.Parse throw.
		SelectNum = int.Parse(UIButton.current.transform.parent.gameObject.name);
		CFunc.GetUICM().SelectGuild = SelectNum;

		TimeEventManager.DailyTimeStateType state = Managers.I.TimeEvent.GetStateEvent (TimeEventManager.DailyEventCategory.GuildBattle);
		string btnLabel = UIButton.current.transform.FindChild("Label").GetComponent<UILabel>().text;
		// Both the current event state and the label text set when the row was built must agree
		// before the war info request is sent.
		if((state != TimeEventManager.DailyTimeStateType.None && state != TimeEventManager.DailyTimeStateType.DBBreakingTime) && btnLabel.Equals(LangData.Get("Text_517")))
		{
			Managers.I.Web.SendGuildWarInfo();
		}
		else
		{
			
			// In every other case, guild info is requested for the selected guild.
			Managers.I.Web.SendGetguildinfo(SelectNum, 5);
		}
	}



	static public UIGuildRecord GetInst()
	{
		return s_inst;
	}

	/// <summary>
	/// true creates the panel if needed through Inst; false deactivates it first, so OnDisable
	/// clears s_inst at once, and then destroys it.
	/// </summary>
	static public void SetActive(bool bActive)
	{
		UIGuildRecord inst = null;

		if (bActive)
		{
			inst = Inst;
		}
		else
		{
			inst = s_inst;
			if (inst)
			{
				if (inst.gameObject.activeSelf)
				{
					inst.gameObject.SetActive(false);
				}

				Destroy(inst.gameObject);
			}
		}
	}

	/// <summary>
	/// An iResult of 0 removes the members whose AccountID equals SelectNum, resets SelectNum and
	/// lowers CurrentUser by one. Any other value, including the default 1, only rebuilds the list.
	/// </summary>
	public void ResetGuildUserInfo(int iResult = 1)
	{
		if(iResult == 0)
		{
			for(int i=0; i<Managers.I.Guild.MyGuild._guildUsers.Count; i++)
			{
				if(Managers.I.Guild.MyGuild._guildUsers [i].AccountID == SelectNum)
					Managers.I.Guild.MyGuild._guildUsers.Remove(Managers.I.Guild.MyGuild._guildUsers[i]);
			}
			SelectNum = -1;
			Managers.I.Guild.MyGuild.CurrentUser = Managers.I.Guild.MyGuild.CurrentUser - 1;
		}

		InitData();
	}
}
