/*
 * Runs the guild screen, which has two modes: browsing and searching for guilds to join, and
 * filling in a form to create a new guild. The one live panel is held in a static field that
 * OnEnable sets and OnDisable clears, and the static SetActive either builds the panel from a
 * Resources prefab or destroys it. Start runs Init to cache the child containers and fill the
 * labels, then fills the scroll grid from the guild manager's default list. Search results rebuild
 * the same grid from the manager's search list. Search, name-check and create requests go through
 * the web manager, and each has its own bool guard that the matching result method clears.
 * Creating a guild also needs a name check that the player has confirmed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;

public class UIGuildlist : MonoBehaviour
{
	/// <summary>
	/// The one live panel. OnEnable sets it and OnDisable clears it, so it is null whenever no
	/// panel is enabled.
	/// </summary>
	static UIGuildlist s_inst;

	public UIPanel pPanel;    //왼쪽리스트
	
    /// <summary>
    /// Found in Start on pPanel. Each row's drag script points at this view, so dragging a row
    /// scrolls the whole list.
    /// </summary>
    UIScrollView pView;
    
    int SelectNum = -1;

    /// <summary>
    /// The grid under pPanel that holds one child row per guild. AllDelete clears it and
    /// SetGuildList refills it.
    /// </summary>
    UIGrid _listGrid;

    /// <summary>
    /// True shows the join and search widgets, false shows the create form. The two top tab buttons
    /// flip it, and SetSelectBtn with ModeVisible apply it.
    /// </summary>
    bool isJoinMode = true;

	/// <summary>
	/// Guards against repeat sends. Each is set right after its request goes out: search, name
	/// check and create, in that order. Each is cleared only in sBtnResult, DupiicateResult or
	/// CreateGuildResult, so clicks in between are ignored.
	/// </summary>
	bool _FirstsBtnCheck;
	bool _FirstCreateBtnCheck;
	bool _FirstCreateBtn;
	/// <summary>
	/// True only after the name check returned 0 and the player confirmed that popup. Any change to
	/// the create-name text resets it, and OnBtnCreate will not send while it is false.
	/// </summary>
	bool _GuildDuplicateCheck;

    /// <summary>
    /// Search text, copied from the search input by OnInputChange and sent by OnsBtnClick.
    /// </summary>
    string _strGuildName = string.Empty;
    string _strCreateGuildName = string.Empty; // 길드 생성할때
    string _strIntroduce = string.Empty;

    int _MaxIntroString = 200;

    Transform Top;
    Transform JoinTop;
    Transform JoinBottom;
    Transform CreateTop;
    Transform CreateBottom;
    Transform Center;
    Transform Bottom;

    /// <summary>
    /// Create-form settings. The arrow handlers step the join type and trophy value, and the create
    /// request sends them together with the two mark indices.
    /// </summary>
    GuildManager.JoinType _CreateJoinType;
    int _CreateTrophy;
    int _markA;
    int _markB;

    /// <summary>
    /// Sets which create-form join button appears selected (disabled). At 0, the default, isJoinBtn
    /// stays enabled and NotJoinBtn is disabled. At 1 it is the other way round.
    /// </summary>
    int _isCreateJoin;

    static UIGuildlist Inst
    {
        get
        {
            if (s_inst == null)
            {
                // When the prefab is saved active, instantiating it runs OnEnable before
                // Instantiate returns, which sets s_inst. That is why the getter can return s_inst
                // right after building the object.
                GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIGuildlist", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                obj.name = "UIGuildlist";

                CFunc.UIChildAttach(obj);
                // The object has just been passed to CFunc.UIChildAttach. It is then reset to the
                // local origin at unit scale.
                obj.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }

    /// <summary>
    /// Returns the current panel without creating one. The result is null when no panel is enabled.
    /// </summary>
    public static UIGuildlist GetInst()
    {
        return s_inst;
    }

    private void OnEnable()
    {
        s_inst = this;
    }

    private void OnDisable()
    {
        // Clearing the field here makes GetActive report false and makes the Inst getter build a
        // new panel next time. Unused assets are then unloaded.
        s_inst = null;
        Resources.UnloadUnusedAssets();
    }

    public static bool GetActive()
    {
        if (s_inst == null) { return false; }
        return s_inst.gameObject.activeSelf;
    }

	/// <summary>
	/// Destroys every row under the grid, and does nothing before Start has found the grid. Unity
	/// delays Destroy until after the current update, so the old children still exist while new
	/// rows are being added.
	/// </summary>
	private void AllDelete()
	{
		if(_listGrid)
		{
			foreach (Transform child in _listGrid.transform)
			{
				Destroy(child.gameObject);
			}
		}
	}

	void Start()
	{
		// Init has to run first because it fetches the child transforms everything else uses. The
		// grid and scroll view must then be found before SetGuildList parents rows under them.
		Init();        

        _listGrid = pPanel.GetComponentInChildren<UIGrid>();
        pView = pPanel.GetComponent<UIScrollView>();

        StartCoroutine(SetGuildList(true));
    }

    /// <summary>
    /// Rebuilds the grid from the manager's default guild list, not the search results.
    /// </summary>
    public void DefaultlistRefrash()
    {
        StartCoroutine(SetGuildList(true));
    }

    void Init()
    {
        // Containers are looked up by child name. If the prefab hierarchy is renamed, these
        // lookups return null and the label setup below throws.
        Top = transform.FindChild("Top");
        JoinTop = Top.FindChild("JoinTop");
        CreateTop = Top.FindChild("CreateTop");

        Center = transform.FindChild("Center");

        Bottom = transform.FindChild("Bottom");
        JoinBottom = Bottom.FindChild("JoinBottom");
        CreateBottom = Bottom.FindChild("CreateBottom");

        JoinTop.FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_340");
        JoinTop.FindChild("guildlabel").GetComponent<UILabel>().text = LangData.Get("Text_341");

        JoinTop.FindChild("Label0").GetComponent<UILabel>().text = LangData.Get("Text_342");
        JoinTop.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_343");
        JoinTop.FindChild("Label2").GetComponent<UILabel>().text = LangData.Get("Text_344");
        JoinTop.FindChild("Label3").GetComponent<UILabel>().text = LangData.Get("Text_345");
        JoinTop.FindChild("Label4").GetComponent<UILabel>().text = LangData.Get("Text_346");
        
        JoinTop.FindChild("sBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_242");
        JoinTop.FindChild("NickInput").FindChild("Label").GetComponent<UILabel>().text = string.Empty;

        Center.FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_347");

        JoinBottom.FindChild("ReBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_348");

        CreateTop.FindChild("title0").GetComponent<UILabel>().text = LangData.Get("Text_349");
        CreateTop.FindChild("title1").GetComponent<UILabel>().text = LangData.Get("Text_350");
        CreateTop.FindChild("title2").GetComponent<UILabel>().text = LangData.Get("Text_351");
        CreateTop.FindChild("title3").GetComponent<UILabel>().text = LangData.Get("Text_352");

        CreateTop.FindChild("CheckBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_353");
        CreateTop.FindChild("RandomBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_354");

        CreateTop.FindChild("notice0").GetComponent<UILabel>().text = LangData.Get("Text_355");
        CreateTop.FindChild("notice1").GetComponent<UILabel>().text = LangData.Get("Text_356");
        CreateTop.FindChild("notice2").GetComponent<UILabel>().text = LangData.Get("Text_345");
		// NGUI reads the bracketed six-digit hex tag as a colour change, so the parenthesised text
		// after it is drawn in that colour.
		CreateTop.FindChild("notice3").GetComponent<UILabel>().text = LangData.Get("Text_357") + "[666666]" + "(" + LangData.Get("Text_358") + ")";
        CreateTop.FindChild("notice4").GetComponent<UILabel>().text = LangData.Get("Text_359");

        CreateTop.FindChild("NotJoinBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_360");
        CreateTop.FindChild("isJoinBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_361");

        CreateTop.FindChild("GoldNotice").GetComponent<UILabel>().text = LangData.Get("Text_362");
		
        CreateBottom.FindChild("CreateBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_363");

        // Both forms are filled before one of them is hidden, so switching tabs later shows
        // content that is already set up.
        InitJoinData();
        InitCreateData();

        isJoinMode = true;

        ModeVisible();
        SetSelectBtn(isJoinMode);
    }

    /// <summary>
    /// Fills the search filter row from values kept on the shared guild manager: league, power,
    /// trophy and join type. The arrow handlers below edit those same manager fields in place.
    /// </summary>
    void InitJoinData()
    {
        Top.FindChild("JoinBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_270");
        Top.FindChild("CreateBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_363");

        JoinTop.FindChild("0").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.GetGuildLeagueString();
        JoinTop.FindChild("1").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.GuildPower.ToString();
        JoinTop.FindChild("2").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.Trophy.ToString();
        JoinTop.FindChild("3").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.GetGuildJoinString();

        JoinTop.FindChild("isJoinBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_361");
        JoinTop.FindChild("NotJoinBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_360");

        // The chosen option is shown by disabling its button. isJoin 1 disables isJoinBtn and 0
        // disables NotJoinBtn. Any other value leaves both buttons as the prefab set them.
        if (SingletonMono<Managers>.I.Guild.isJoin == 1)
        {
            JoinTop.FindChild("isJoinBtn").GetComponent<UIButton>().isEnabled = false;
            JoinTop.FindChild("NotJoinBtn").GetComponent<UIButton>().isEnabled = true;
        }
        else if (SingletonMono<Managers>.I.Guild.isJoin == 0)
        {
            JoinTop.FindChild("isJoinBtn").GetComponent<UIButton>().isEnabled = true;
            JoinTop.FindChild("NotJoinBtn").GetComponent<UIButton>().isEnabled = false;
        }
    }

    void InitCreateData()
    {
        // Shows the create defaults: join type, trophy value and the gold cost taken from EtcData.
        CreateTop.FindChild("Value0").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.GetGuildJoinString(_CreateJoinType);
        CreateTop.FindChild("Value1").GetComponent<UILabel>().text = _CreateTrophy.ToString();
        CreateTop.FindChild("Gold").GetComponent<UILabel>().text = EtcData.RequireGoldGuildCreation.ToString();

        MarkASelect(0);
        MarkBSelect(0);

        // Runs after the two select calls, so the random indices it stores replace the 0 they
        // wrote to _markA and _markB.
        MarkRandom();

        if (_isCreateJoin == 0)
        {
            CreateTop.FindChild("isJoinBtn").GetComponent<UIButton>().isEnabled = true;
            CreateTop.FindChild("NotJoinBtn").GetComponent<UIButton>().isEnabled = false;
        }
        else
        {
            CreateTop.FindChild("isJoinBtn").GetComponent<UIButton>().isEnabled = false;
            CreateTop.FindChild("NotJoinBtn").GetComponent<UIButton>().isEnabled = true;
        }
    }

    /// <summary>
    /// Loads from the guild image bundle the texture named "MarkA" plus the current _markA. It
    /// shows that texture in both the edit slot tex0 and the preview slot rtex0, sizes each
    /// pixel-perfect, and then stores num in _markA.
    /// </summary>
    void MarkASelect(int num)
    {
        Texture icon = null;
        icon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkA" + _markA);
        CreateTop.FindChild("tex0").GetComponent<UITexture>().mainTexture = icon;
        CreateTop.FindChild("tex0").GetComponent<UITexture>().MakePixelPerfect(); 

        CreateTop.FindChild("rtex0").GetComponent<UITexture>().mainTexture = icon;
        CreateTop.FindChild("rtex0").GetComponent<UITexture>().MakePixelPerfect(); 

        _markA = num;
    }

    /// <summary>
    /// Mark B version of MarkASelect. It uses the texture named "MarkB" plus the current _markB,
    /// shows it in tex1 and rtex1, and then stores num in _markB.
    /// </summary>
    void MarkBSelect(int num)
    {
        Texture icon = null;
        icon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkB" + _markB);
        CreateTop.FindChild("tex1").GetComponent<UITexture>().mainTexture = icon;
        CreateTop.FindChild("tex1").GetComponent<UITexture>().MakePixelPerfect(); 

        CreateTop.FindChild("rtex1").GetComponent<UITexture>().mainTexture = icon;
        CreateTop.FindChild("rtex1").GetComponent<UITexture>().MakePixelPerfect(); 

        _markB = num;
    }

    void MarkRandom()
    {
        // With int arguments Random.Range leaves out its upper bound. For example, with
        // GuildMarkAMax 10 the result ra falls in 0 to 8.
        int ra = UnityEngine.Random.Range(0, EtcData.GuildMarkAMax - 1);
        int rb = UnityEngine.Random.Range(0, EtcData.GuildMarkBMax - 1);

        // The indices are stored before drawing, so a later create request sends the marks the
        // player sees.
        _markA = ra;
        _markB = rb;

        Texture icon = null;
        icon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkA" + ra);
        CreateTop.FindChild("rtex0").GetComponent<UITexture>().mainTexture = icon;
        CreateTop.FindChild("rtex0").GetComponent<UITexture>().MakePixelPerfect(); 

        icon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkA" + ra);
        CreateTop.FindChild("tex0").GetComponent<UITexture>().mainTexture = icon;
        CreateTop.FindChild("tex0").GetComponent<UITexture>().MakePixelPerfect(); 

        icon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkB" + rb);
        CreateTop.FindChild("rtex1").GetComponent<UITexture>().mainTexture = icon;
        CreateTop.FindChild("rtex1").GetComponent<UITexture>().MakePixelPerfect(); 

        icon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkB" + rb);
        CreateTop.FindChild("tex1").GetComponent<UITexture>().mainTexture = icon;
        CreateTop.FindChild("tex1").GetComponent<UITexture>().MakePixelPerfect(); 
    }

    /// <summary>
    /// Shows exactly one set: JoinTop, Center and JoinBottom in join mode, or CreateTop and
    /// CreateBottom in create mode. Each SetActive call runs only when the state actually changes.
    /// </summary>
    void ModeVisible()
    {
        if (isJoinMode)
        {
            if(!JoinTop.gameObject.activeSelf)
            {
                JoinTop.gameObject.SetActive(true);
            }

            if (!Center.gameObject.activeSelf)
            {
                Center.gameObject.SetActive(true);
            }

            if(!JoinBottom.gameObject.activeSelf)
            {
                JoinBottom.gameObject.SetActive(true);
            }

            if(CreateTop.gameObject.activeSelf)
            {
                CreateTop.gameObject.SetActive(false);
            }

            if(CreateBottom.gameObject.activeSelf)
            {
                CreateBottom.gameObject.SetActive(false);
            }
        }
        else
        {
            if(JoinTop.gameObject.activeSelf)
            {
                JoinTop.gameObject.SetActive(false);
            }

            if(Center.gameObject.activeSelf)
            {
                Center.gameObject.SetActive(false);
            }

            if(JoinBottom.gameObject.activeSelf)
            {
                JoinBottom.gameObject.SetActive(false);
            }

            if(!CreateTop.gameObject.activeSelf)
            {
                CreateTop.gameObject.SetActive(true);
            }

            if(!CreateBottom.gameObject.activeSelf)
            {
                CreateBottom.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The parameter hides the field of the same name. The active tab gets the "01" sprite and the
    /// other tab gets "00". Both the button's normalSprite and its Background sprite are set, so
    /// the look appears now and comes back when the button returns to its normal state.
    /// </summary>
    void SetSelectBtn(bool isJoinMode)
    {
        if (isJoinMode)
        {
            Top.FindChild("JoinBtn").GetComponent<UIButton>().normalSprite = "new_guild_top_button01";
            Top.FindChild("JoinBtn").FindChild("Background").GetComponent<UISprite>().spriteName = "new_guild_top_button01";

            Top.FindChild("CreateBtn").GetComponent<UIButton>().normalSprite = "new_guild_top_button00";
            Top.FindChild("CreateBtn").FindChild("Background").GetComponent<UISprite>().spriteName = "new_guild_top_button00";
        }
        else
        {
            Top.FindChild("JoinBtn").GetComponent<UIButton>().normalSprite = "new_guild_top_button00";
            Top.FindChild("JoinBtn").FindChild("Background").GetComponent<UISprite>().spriteName = "new_guild_top_button00";

            Top.FindChild("CreateBtn").GetComponent<UIButton>().normalSprite = "new_guild_top_button01";
            Top.FindChild("CreateBtn").FindChild("Background").GetComponent<UISprite>().spriteName = "new_guild_top_button01";
        }

        ModeVisible();
    }

    /// <summary>
    /// Coroutine that clears the grid and builds one row per guild, from Guilds when isDefault is
    /// true and from SearchGuilds otherwise. After the frame ends it lays out the grid and resets
    /// the scroll.
    /// </summary>
    IEnumerator SetGuildList(bool isDefault)
    {
        AllDelete();

        if (isDefault)
        {
            if (SingletonMono<Managers>.I.Guild.Guilds.Count < 0)
            {
                yield break;
            }

            for (int i = 0; i < SingletonMono<Managers>.I.Guild.Guilds.Count; i++)
            {
                GuildManager.GuildInfo gl = SingletonMono<Managers>.I.Guild.Guilds[i];

                GameObject go = Instantiate(Resources.Load("UI/UIGuildListItem")) as GameObject;
                // The row's name is the guild Index. OnGuildBtnClick parses this name back into
                // the index, so the two must stay in step.
                go.name = gl.Index.ToString();
                go.transform.parent = _listGrid.transform;
                go.transform.localScale = Vector3.one;
                // Lets a drag that starts on a row scroll the list instead of being swallowed by
                // the row.
                go.GetComponent<UIDragScrollView>().scrollView = pView;
                go.transform.FindChild("name").GetComponent<UILabel>().text = gl.Name;
                go.transform.FindChild("countLabel").GetComponent<UILabel>().text = LangData.Get("Text_364");
                go.transform.FindChild("count").GetComponent<UILabel>().text = gl.CurrentUser.ToString() + "/" + gl.MaxUser.ToString();
                go.transform.FindChild("Rank").GetComponent<UILabel>().text = gl.CurrentRank.ToString();
                // rMark shows the guild's current league sprite. The g0 texture set further down
                // shows the league mark from the previous season.
                go.transform.FindChild("rMark").GetComponent<UISprite>().spriteName = SingletonMono<Managers>.I.Guild.GetGuildListCurrentRankMark(gl.League);
                go.transform.FindChild("score").gameObject.SetActive(true);
                go.transform.FindChild("t").gameObject.SetActive(true);
                go.transform.FindChild("Accept").gameObject.SetActive(false);
                go.transform.FindChild("score").GetComponent<UILabel>().text = gl.GuildPower.ToString();
                go.transform.FindChild("isAccept").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.GetGuildJoinString(gl.JoinConditionType);

                Texture icon = null;

                // A mark texture is applied only when the bundle returns one. Otherwise the
                // prefab's default texture stays.
                icon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkA" + gl.MarkA);
                if (icon) 
				{ 
					go.transform.FindChild("g1").GetComponent<UITexture>().mainTexture = icon; 
				}

                icon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkB" + gl.MarkB);
                if (icon) 
				{ 
					go.transform.FindChild("g2").GetComponent<UITexture>().mainTexture = icon; 
				}

				// NGUI's EventDelegate binds the click to the method by its name as a string.
				// Renaming OnGuildBtnClick would therefore leave rows that compile but do nothing
				// on click.
				EventDelegate dele0 = new EventDelegate();
				dele0.Set(this, "OnGuildBtnClick");
				go.GetComponent<UIButton>().onClick.Add(dele0);

                go.transform.FindChild("g0").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.Guild.GetGuildLegueMark(gl.BeforeSeasonLeague);
            }
        }
        else
        {
            if (SingletonMono<Managers>.I.Guild.SearchGuilds.Count < 0)
            {
                yield break;
            }

            for (int i = 0; i < SingletonMono<Managers>.I.Guild.SearchGuilds.Count; i++)
            {
                // The search branch builds rows exactly like the default branch, only from
                // SearchGuilds. Layout changes need to be made in both loops.
                GuildManager.GuildInfo gl = SingletonMono<Managers>.I.Guild.SearchGuilds[i];

                GameObject go = Instantiate(Resources.Load("UI/UIGuildListItem")) as GameObject;
                go.name = gl.Index.ToString();
                go.transform.parent = _listGrid.transform;
                go.transform.localScale = Vector3.one;
                go.GetComponent<UIDragScrollView>().scrollView = pView;

                go.transform.FindChild("name").GetComponent<UILabel>().text = gl.Name;
                go.transform.FindChild("countLabel").GetComponent<UILabel>().text = LangData.Get("Text_364");
                go.transform.FindChild("count").GetComponent<UILabel>().text = gl.CurrentUser.ToString() + "/" + gl.MaxUser.ToString();
                go.transform.FindChild("Rank").GetComponent<UILabel>().text = gl.CurrentRank.ToString();
                go.transform.FindChild("rMark").GetComponent<UISprite>().spriteName = SingletonMono<Managers>.I.Guild.GetGuildListCurrentRankMark(gl.League);
                go.transform.FindChild("score").gameObject.SetActive(true);
                go.transform.FindChild("t").gameObject.SetActive(true);
                go.transform.FindChild("Accept").gameObject.SetActive(false);
                go.transform.FindChild("score").GetComponent<UILabel>().text = gl.GuildPower.ToString();
                go.transform.FindChild("isAccept").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.GetGuildJoinString(gl.JoinConditionType);

                Texture icon = null;

                icon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkA" + gl.MarkA);
                if (icon) 
				{ 
					go.transform.FindChild("g1").GetComponent<UITexture>().mainTexture = icon; 
				}

                icon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkB" + gl.MarkB);
                if (icon) 
				{ 
					go.transform.FindChild("g2").GetComponent<UITexture>().mainTexture = icon;
				}

                go.transform.FindChild("g0").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.Guild.GetGuildLegueMark(gl.BeforeSeasonLeague);

				EventDelegate dele = new EventDelegate();
				dele.Set(this, "OnGuildBtnClick");
				go.GetComponent<UIButton>().onClick.Add(dele);
            }
        }

        // By the end of the frame the destroyed old rows are gone. Reposition then lays out only
        // the new rows, the scroll view goes back to its start, and the panel redraws.
        yield return new WaitForEndOfFrame();

        _listGrid.Reposition();
        pView.ResetPosition();
        pPanel.Refresh();

        yield return new WaitForEndOfFrame();
    }
    
	void Update()
    {
    }

    /// <summary>
    /// Dispatches the tab and utility buttons by the clicked GameObject's name, read from
    /// UIButton.current. The names must match the prefab exactly.
    /// </summary>
    public void OnBtnClick()
    {
        if (UIButton.current.gameObject.name.Equals("JoinBtn"))
        {
            isJoinMode = true;
            SetSelectBtn(isJoinMode);
        }
        else if (UIButton.current.gameObject.name.Equals("CreateBtn"))
        {
            isJoinMode = false;
            SetSelectBtn(isJoinMode);
        }
        else if (UIButton.current.gameObject.name.Equals("ReBtn"))
        {
            // Only sends the refresh request. The grid is not changed here.
            SingletonMono<Managers>.I.Web.SendGuildList(EUtil.GetGuildListType.Refresh);
        }
        else if (UIButton.current.gameObject.name.Equals("RandomBtn"))
        {
            MarkRandom();
        }
    }

    public void OnGuildBtnClick()
    {
        // Parses the index back out of the row name that SetGuildList gave it. A row with a
        // non-numeric name would make int.Parse throw.
        int guildIndex = int.Parse(UIButton.current.gameObject.name);

        CFunc.GetUICM().SelectGuild = guildIndex;

		// The screen opens as the player's own guild only when the player belongs to a guild and
		// its index matches the row. Every other case opens it as another guild.
		if (SingletonMono<Managers>.I.UserInfo.IsGuild && SingletonMono<Managers>.I.UserInfo.GuildIndex == CFunc.GetUICM().SelectGuild)
		{
			CFunc.GetUICM().gType = EUtil.GetGuildType.My;
		}
		else
		{
			CFunc.GetUICM().gType = EUtil.GetGuildType.Other;
		}

        CFunc.GetUICM().SetUICommand(UIManager.UICommand.GuildInfo, EUtil.MainUIMode.TopMenu);
    }

    public void OnInputChange()
    {
        _strGuildName = UIInput.current.value;
    }

    /// <summary>
    /// The old text is compared before it is overwritten, so only a real change drops the confirmed
    /// name check. An event whose text is unchanged keeps the check in place.
    /// </summary>
    public void OnCreateInputChange()
    {
        if (_strCreateGuildName != UIInput.current.value)
        {
            _GuildDuplicateCheck = false;
        }
        _strCreateGuildName = UIInput.current.value;
    }

    public void OnCreateIntroduceInputChange()
    {
        _strIntroduce = UIInput.current.value;
    }

	//
	// 결과 처리
	//
	public void sBtnResult()
	{
        // Rebuilds the grid from the search results and empties the search box. It then clears the
        // guard so another search can be sent.
        StartCoroutine(SetGuildList(false));
        JoinTop.FindChild("NickInput").GetComponent<UIInput>().value = string.Empty;
		_FirstsBtnCheck = false;
		Debug.Log("sBtnResult !!!");
	}

	/// <summary>
	/// A value of 0 shows the Text_366 popup, and confirming it sets the name check to true. Any
	/// other value shows Text_367, and confirming it sets the check to false. The guard is cleared
	/// right away, before the popup is answered.
	/// </summary>
	public void DupiicateResult(int i)
	{
		if (i == 0)
		{
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildCreate, LangData.Get("Text_363"), LangData.Get("Text_366"),
				(bool result) => {
					if (result) { _GuildDuplicateCheck = true; }
			});
		}
		else
		{
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildCreate, LangData.Get("Text_363"), LangData.Get("Text_367"),
				(bool result) => {
					if (result) { _GuildDuplicateCheck = false; }
			});
		}

		_FirstCreateBtnCheck = false;
		Debug.Log("DupiicateResult !!!");
	}

	public void CreateGuildResult()
	{
		// Clears the create guard first. The popup's confirm callback then opens the guild main
		// screen.
		_FirstCreateBtn = false;
		PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildCreate, LangData.Get("Text_363"), LangData.Get("Text_368"),
								(bool result) => { 
									if (result) { CFunc.GetUICM().SetUICommand(UIManager.UICommand.GuildMain, EUtil.MainUIMode.TopMenu); }
                                    });
        
	}
	//
	// 길드찾기
	//
	public void OnsBtnClick()
    {
        Debug.Log("OnsBtnClick !!!");

        // Ignored while a search is in flight. Empty text returns with only a log line. Text
        // rejected by IsContainsSpecialText shows a popup. Only a request that is actually sent
        // sets the guard.
        if(!_FirstsBtnCheck)
        {
            if (_strGuildName == null || _strGuildName == string.Empty)
            {
                Debug.Log("Not String!!!");
                return;
            }

			if(CFunc.IsContainsSpecialText(_strGuildName))
			{
				PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), LangData.Get("Text_1226"),
                                         (bool result) => { });
				return;
			}

            SingletonMono<Managers>.I.Web.SendSearchguild(_strGuildName, EUtil.GetGuildListType.Reserch);
			_FirstsBtnCheck = true;
		}
    }

    public void OnBtnCreateCheck()
    {
        Debug.Log("OnBtnCreateCheck !!!");

        // Same guard pattern for the name check. An empty name shows a popup here instead of
        // returning silently.
        if(!_FirstCreateBtnCheck)
        {
            if (_strCreateGuildName == null || _strCreateGuildName == string.Empty)
            {
				PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildCreate, LangData.Get("Text_363"), LangData.Get("Text_369"),
                                         (bool result) => { });
				return;
            }

			if (CFunc.IsContainsSpecialText(_strCreateGuildName))
			{
				PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), LangData.Get("Text_1226"),
										(bool result) => { });
				return;
			}

			SingletonMono<Managers>.I.Web.SendCheckoverlapguild(_strCreateGuildName);
			_FirstCreateBtnCheck = true;
		}
    }

    /// <summary>
    /// Checks run in order: empty name, then special text in the name or the introduction, then the
    /// confirmed name check, then gold. The first failure shows a popup and returns without setting
    /// the guard, so the player can fix it and try again.
    /// </summary>
    public void OnBtnCreate()
    {
        Debug.Log("OnBtnCreate !!!");

        if(!_FirstCreateBtn)
        {
            if (_strCreateGuildName == null || _strCreateGuildName == string.Empty)
            {
				PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildCreate, LangData.Get("Text_363"), LangData.Get("Text_369"),
                                         (bool result) => { });
				return;
            }

			if (CFunc.IsContainsSpecialText(_strCreateGuildName) || CFunc.IsContainsSpecialText(_strIntroduce))
			{
				PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), LangData.Get("Text_1226"),
										(bool result) => { });
				return;
			}

			if (!_GuildDuplicateCheck)
			{
				PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildCreate, LangData.Get("Text_363"), LangData.Get("Text_370"),
										(bool result) => { });
				return;
			}

			int changeGold = EtcData.RequireGoldGuildCreation;

			// When gold falls short, a yes/no popup appears. Choosing yes selects the shop's
			// charge tab and opens the shop.
			if (changeGold > SingletonMono<Managers>.I.UserInfo.Gold)
			{
				PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.NoneGold, LangData.Get("Text_Gold"), LangData.Get("Text_1173"),
										(bool result) => { if (result) { CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Charge; CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu); } });
				return;
			}
				
			// The request sends the name, both mark indices, a literal 0, the join type, the
			// trophy value and the introduction. The guard is set only after the send.
			SingletonMono<Managers>.I.Web.SendCreateguild(_strCreateGuildName, _markA, _markB, 0, _CreateJoinType, _CreateTrophy, _strIntroduce);
			_FirstCreateBtn = true;
		}
    }

    /// <summary>
    /// Writes the shared Guild.isJoin search filter. It shows the choice by disabling the chosen
    /// button, the same rule InitJoinData uses.
    /// </summary>
    public void OnisJoinBtnClick()
    {
        if (UIButton.current.gameObject.name.Equals("isJoinBtn"))
        {
            SingletonMono<Managers>.I.Guild.isJoin = 1;

            JoinTop.FindChild("isJoinBtn").GetComponent<UIButton>().isEnabled = false;
            JoinTop.FindChild("NotJoinBtn").GetComponent<UIButton>().isEnabled = true;
        }
        else if (UIButton.current.gameObject.name.Equals("NotJoinBtn"))
        {
            SingletonMono<Managers>.I.Guild.isJoin = 0;

            JoinTop.FindChild("isJoinBtn").GetComponent<UIButton>().isEnabled = true;
            JoinTop.FindChild("NotJoinBtn").GetComponent<UIButton>().isEnabled = false;
        }
    }

    /// <summary>
    /// Create-form version of the toggle. It changes only the local _isCreateJoin and the CreateTop
    /// buttons.
    /// </summary>
    public void OnisJoinCreateBtnClick()
    {
        if (UIButton.current.gameObject.name.Equals("isJoinBtn"))
        {
            _isCreateJoin = 1;

            CreateTop.FindChild("isJoinBtn").GetComponent<UIButton>().isEnabled = false;
            CreateTop.FindChild("NotJoinBtn").GetComponent<UIButton>().isEnabled = true;
        }
        else if (UIButton.current.gameObject.name.Equals("NotJoinBtn"))
        {
            _isCreateJoin = 0;

            CreateTop.FindChild("isJoinBtn").GetComponent<UIButton>().isEnabled = true;
            CreateTop.FindChild("NotJoinBtn").GetComponent<UIButton>().isEnabled = false;
        }
    }

    /// <summary>
    /// Steps a value by 100, chosen by the pressed object's name. Going past a bound jumps to the
    /// other end. For example, with trophy bounds 0 and 3000: at 100, a left step gives 0, which is
    /// at the bound, so the value becomes 3000. At 3000, a right step gives 3100, so the value
    /// becomes 0.
    /// </summary>
    public void OnBtnPress(GameObject obj)
    {
        if (obj.name.Equals("btnleft1"))
        {
            // For guild power, a left step that reaches SearchGuildPowerMIN or below sets 1000000.
            // A right step past SearchGuildPowerMAX sets 0.
            SingletonMono<Managers>.I.Guild.GuildPower -= 100;
            if (SingletonMono<Managers>.I.Guild.GuildPower <= EtcData.SearchGuildPowerMIN)
            {
                SingletonMono<Managers>.I.Guild.GuildPower = 1000000;
            }

            JoinTop.FindChild("1").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.GuildPower.ToString();
        }
        else if (obj.name.Equals("btnright1"))
        {
            SingletonMono<Managers>.I.Guild.GuildPower += 100;
            if (SingletonMono<Managers>.I.Guild.GuildPower > EtcData.SearchGuildPowerMAX)
            {
                SingletonMono<Managers>.I.Guild.GuildPower = 0;
            }

            JoinTop.FindChild("1").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.GuildPower.ToString();
        }
        else if (obj.name.Equals("btnleft2"))
        {
            SingletonMono<Managers>.I.Guild.Trophy -= 100;
            if (SingletonMono<Managers>.I.Guild.Trophy <= EtcData.SearchGuildJoinConditionMIN)
            {
                SingletonMono<Managers>.I.Guild.Trophy = EtcData.SearchGuildJoinConditionMAX;
            }

            JoinTop.FindChild("2").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.Trophy.ToString();
        }
        else if (obj.name.Equals("btnright2"))
        {
            SingletonMono<Managers>.I.Guild.Trophy += 100;
            if (SingletonMono<Managers>.I.Guild.Trophy > EtcData.SearchGuildJoinConditionMAX)
            {
                SingletonMono<Managers>.I.Guild.Trophy = EtcData.SearchGuildJoinConditionMIN;
            }

            JoinTop.FindChild("2").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.Trophy.ToString();
        }
        // 생성 점수
        else if (obj.name.Equals("tLeftBtn"))
        {
            // The create trophy uses the same wrap rule as the search trophy, but on the local
            // field. It is shown in Value1 and sent with the create request.
            _CreateTrophy -= 100;
            if (_CreateTrophy <= EtcData.SearchGuildJoinConditionMIN)
            {
                _CreateTrophy = EtcData.SearchGuildJoinConditionMAX;
            }

            CreateTop.FindChild("Value1").GetComponent<UILabel>().text = _CreateTrophy.ToString();
        }
        else if (obj.name.Equals("tRightBtn"))
        {
            _CreateTrophy += 100;
            if (_CreateTrophy > EtcData.SearchGuildJoinConditionMAX)
            {
                _CreateTrophy = EtcData.SearchGuildJoinConditionMIN;
            }

            CreateTop.FindChild("Value1").GetComponent<UILabel>().text = _CreateTrophy.ToString();
        }
    }

    public void OnOneBtnClick()
    {
        if (UIButton.current.gameObject.name.Equals("btnleft0"))
        {
            // The league arrows cycle lType through Zero to Six in both directions, then redraw
            // the league label from the manager.
            SingletonMono<Managers>.I.Guild.lType--;
            if ((int)SingletonMono<Managers>.I.Guild.lType < 0)
            {
                SingletonMono<Managers>.I.Guild.lType = GuildManager.LeagueType.Six;
            }

            JoinTop.FindChild("0").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.GetGuildLeagueString();
        }
        else if (UIButton.current.gameObject.name.Equals("btnright0"))
        {
            SingletonMono<Managers>.I.Guild.lType++;
            if ((int)SingletonMono<Managers>.I.Guild.lType > (int)GuildManager.LeagueType.Six)
            {
                SingletonMono<Managers>.I.Guild.lType = GuildManager.LeagueType.Zero;
            }

            JoinTop.FindChild("0").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.GetGuildLeagueString();
        }
        else if (UIButton.current.gameObject.name.Equals("btnleft3"))
        {
            // The join-type arrows differ. A left step below 0 sets Accept, while a right step
            // past Secret stays at Secret.
            SingletonMono<Managers>.I.Guild.jType--;
            if ((int)SingletonMono<Managers>.I.Guild.jType < 0)
            {
                SingletonMono<Managers>.I.Guild.jType = GuildManager.JoinType.Accept;
            }
            JoinTop.FindChild("3").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.GetGuildJoinString();
        }
        else if (UIButton.current.gameObject.name.Equals("btnright3"))
        {
            SingletonMono<Managers>.I.Guild.jType++;
            if ((int)SingletonMono<Managers>.I.Guild.jType > (int)GuildManager.JoinType.Secret)
            {
                SingletonMono<Managers>.I.Guild.jType = GuildManager.JoinType.Secret;
            }
            JoinTop.FindChild("3").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.GetGuildJoinString();
        }
    }

    /// <summary>
    /// The mark arrows cycle each index through 0 to Max minus 1 and redraw through MarkASelect or
    /// MarkBSelect. For example, with GuildMarkAMax 10, a left step at 0 gives 9 and a right step
    /// at 9 gives 0.
    /// </summary>
    public void OnCreateBtnClick()
    {
        if (UIButton.current.gameObject.name.Equals("mLeftBtn0"))
        {
            _markA--;
            if (_markA < 0)
            {
                _markA = EtcData.GuildMarkAMax - 1;
            }
            MarkASelect(_markA);
        }
        else if (UIButton.current.gameObject.name.Equals("mRightBtn0"))
        {
            _markA++;
            if (_markA > EtcData.GuildMarkAMax - 1)
            {
                _markA = 0;
            }
            MarkASelect(_markA);
        }
        else if (UIButton.current.gameObject.name.Equals("mLeftBtn1"))
        {
            _markB--;
            if (_markB < 0)
            {
                _markB = EtcData.GuildMarkBMax - 1;
            }
            MarkBSelect(_markB);
        }
        else if (UIButton.current.gameObject.name.Equals("mRightBtn1"))
        {
            _markB++;
            if (_markB > EtcData.GuildMarkBMax - 1)
            {
                _markB = 0;
            }
            MarkBSelect(_markB);
        }
        else if (UIButton.current.gameObject.name.Equals("joinLeftBtn"))
        {
            // The create join type follows the same rule as the search one. Below 0 it becomes
            // Accept, and past Secret it stays at Secret.
            _CreateJoinType--;
            if ((int)_CreateJoinType < 0)
            {
                _CreateJoinType = GuildManager.JoinType.Accept;
            }

            CreateTop.FindChild("Value0").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.GetGuildJoinString(_CreateJoinType);
        }
        else if (UIButton.current.gameObject.name.Equals("joinRightBtn"))
        {
            _CreateJoinType++;
            if ((int)_CreateJoinType > (int)GuildManager.JoinType.Secret)
            {
                _CreateJoinType = GuildManager.JoinType.Secret;
            }

            CreateTop.FindChild("Value0").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.GetGuildJoinString(_CreateJoinType);
        }
    }

    /// <summary>
    /// Passing true opens the panel through the Inst getter, which builds it if needed. Passing
    /// false deactivates the panel first, so OnDisable clears s_inst and unloads assets, and then
    /// destroys it. Closing does nothing when no panel exists.
    /// </summary>
    public static void SetActive(bool bActive) 
    {
        UIGuildlist inst = null;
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
}
