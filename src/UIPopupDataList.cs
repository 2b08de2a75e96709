/*
 * Shows a guild-member popup that lists the guild manager's TempUsers as rows, either for handing
 * over the leader role (MasterEntrust) or for reviewing join requests (NewJoinList). Callers open
 * and close it only through the static SetActive, which creates one instance from a prefab and
 * records the title, mode and button layout. Unity's Start then builds the list. Each row's name
 * is its AccountID. Clicking a row parses that name back into SelectIndex, which the decide/yes/no
 * handlers send to the web layer. DeleteAcceptUser removes the handled user and rebuilds the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIPopupDataList : MonoBehaviour {

    /// <summary>
    /// The single live popup, set in OnEnable and cleared in OnDisable, so it is null whenever no
    /// popup is active.
    /// </summary>
    static UIPopupDataList s_inst = null;

    public UIPanel			pPanel;
    UIScrollView			pView;
    UIGrid					_listGrid;

    public enum PopupType	{None, MasterEntrust, NewJoinList };

    
    Transform				Top, Center;
    
	PopupType				pType = PopupType.None;


	EUtil.PopType			eType = EUtil.PopType.Decide;
    string					szTitle = string.Empty;
    string					szBtnName = string.Empty;
    /// <summary>
    /// Holds the AccountID parsed from the clicked row's name, not a position in the list; -1 means
    /// no row has been picked.
    /// </summary>
    int                     SelectIndex = -1;


    public GameObject       gDecide;
    public GameObject       gYes;
    public GameObject       gNo;

    EUtil.GetGuildType		gType;
	GuildManager.GuildInfo	gInfo;

	static System.Action<bool>      blc = null;
	static System.Action<bool>      bld = null;
	static System.Action<bool>      ble = null;

    /// <summary>
    /// Lazily creates the popup from the "UI/UIPopupDataList" prefab. The getter does not assign
    /// s_inst itself; it depends on OnEnable having run during Instantiate.
    /// </summary>
    static UIPopupDataList Inst
    {
        get
		{
			if (s_inst == null)
			{
                GameObject obj = (GameObject)Instantiate( Resources.Load( "UI/UIPopupDataList", typeof( GameObject ) ), Vector3.zero, Quaternion.identity ) as GameObject;
				obj.name = "UIPopupDataList";
				CFunc.UIChildAttach( obj );
				obj.gameObject.transform.localPosition = new Vector3( 0f, 0f, 0f );
				obj.gameObject.transform.localScale = Vector3.one;
			}

			return s_inst;
		}
	}

	void OnEnable()
	{
		s_inst = this;
	}

	/// <summary>
	/// Destroying the popup also disables it, so this clears the singleton and then frees assets
	/// the closed popup no longer references.
	/// </summary>
	void OnDisable()
	{
		s_inst = null;

		Resources.UnloadUnusedAssets();
	}

    public static UIPopupDataList GetInst()
    {
        return s_inst;
    }

	public static bool GetActive()
	{
		if ( s_inst == null ) return false;

		return s_inst.gameObject.activeSelf;
	}

    /// <summary>
    /// Destroy is deferred, so the old rows stay under the grid until the current frame's update
    /// ends.
    /// </summary>
    void AllDelete()
    {
        if (_listGrid)
        {
            foreach ( Transform child in _listGrid.transform )
            {
                Destroy(child.gameObject);
            }
        }
    }

	/// <summary>
	/// Start runs after SetActive has returned, so szTitle and pType are already set when InitData
	/// reads them.
	/// </summary>
	void Start()
	{
		InitData();
	}

    void InitData()
    {
        //UI 설정
        base.transform.FindChild("Label1").GetComponent<UILabel>().text = szTitle;


        //리스트 초기화 & 설정		
        _listGrid	= pPanel.GetComponentInChildren<UIGrid>();
        pView		= pPanel.GetComponent<UIScrollView>();

        StartCoroutine(SetList());
    }

    /// <summary>
    /// Rebuilds every row from the guild manager's TempUsers. The part before the first yield runs
    /// at once when the coroutine starts, and layout is done at the end of the frame.
    /// </summary>
    IEnumerator SetList()
    {        
        AllDelete();

        if (SingletonMono<Managers>.I.Guild.TempUsers.Count < 0 )
        {
            yield break;
        }


        for ( int i = 0; i < SingletonMono<Managers>.I.Guild.TempUsers.Count; i++ )
        {
            GuildManager.GuildUserInfo tempinfo = SingletonMono<Managers>.I.Guild.TempUsers[i];
            GameObject obj = null;
            
            // Row prefab and filled fields depend on the mode; in MasterEntrust the
            // member-management buttons are hidden and each row starts unhighlighted.
            if ( pType == PopupType.MasterEntrust )
            {                
                obj = Instantiate( Resources.Load( "UI/UIGuildUserListItem" ) ) as GameObject;
                // Naming the row by AccountID is what lets OnUserBtnClick and SetImageBg identify
                // it, e.g. AccountID 1234 gives a row named "1234".
                obj.name = tempinfo.AccountID.ToString();
                obj.transform.parent = _listGrid.transform;
                obj.transform.localScale = Vector3.one;

                obj.GetComponent<UIDragScrollView>().scrollView = pView;

                obj.transform.FindChild("num").GetComponent<UILabel>().text = tempinfo.Ranking.ToString();
                obj.transform.FindChild("name").GetComponent<UILabel>().text = "Lv." + tempinfo.Level + " " + tempinfo.NickName;
                obj.transform.FindChild("j0").GetComponent<UILabel>().text = LangData.Get("Text_261");
                obj.transform.FindChild("count").GetComponent<UILabel>().text = tempinfo.TotalWin.ToString() + "/20";
                obj.transform.FindChild("score").GetComponent<UILabel>().text = tempinfo.PrivateScore.ToString();
                obj.transform.FindChild("position").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.GetGuildMyPositionString(tempinfo.Grade);
                obj.transform.FindChild("Accept").GetComponent<UILabel>().text = LangData.Get("Text_323") + tempinfo.JoinTime;
                obj.transform.FindChild("rankimg").GetComponent<UISprite>().spriteName = SingletonMono<Managers>.I.Guild.GetGuildListCurrentRankMark(tempinfo.CurrentSeasonLeague);
                obj.transform.FindChild("rankimg").GetComponent<UISprite>().MakePixelPerfect();

                obj.transform.FindChild("InfoBtn").gameObject.SetActive(false);
                obj.transform.FindChild("UpBtn").gameObject.SetActive(false);
                obj.transform.FindChild("DownBtn").gameObject.SetActive(false);
                obj.transform.FindChild("KickBtn").gameObject.SetActive(false);

                obj.transform.FindChild("click").gameObject.SetActive(false);
                obj.transform.FindChild("notclick").gameObject.SetActive(true);

            }
            else if ( pType == PopupType.NewJoinList )
            {                
                obj = Instantiate( Resources.Load( "UI/UIGuildNewUserItem" ) ) as GameObject;
                obj.name = tempinfo.AccountID.ToString();
                obj.transform.parent = _listGrid.transform;
                obj.transform.localScale = Vector3.one;

                obj.transform.FindChild("name").GetComponent<UILabel>().text = "Lv." + tempinfo.Level + " " + tempinfo.NickName;
                obj.transform.FindChild("score").GetComponent<UILabel>().text = tempinfo.PrivateScore.ToString();
                obj.transform.FindChild("time").GetComponent<UILabel>().text = tempinfo.RequestTime;
                obj.transform.FindChild("num").GetComponent<UILabel>().text = tempinfo.Ranking.ToString();
                obj.transform.FindChild("rankimg").GetComponent<UISprite>().spriteName = SingletonMono<Managers>.I.Guild.GetGuildUserRankImg(tempinfo.CurrentSeasonLeague);
                obj.transform.FindChild("rankimg").GetComponent<UISprite>().MakePixelPerfect();
            }

            // Every row, whatever its mode, reports clicks to OnUserBtnClick on this instance.
            EventDelegate obtn = new EventDelegate();
            obtn.Set(this, "OnUserBtnClick");

            obj.GetComponent<UIButton>().onClick.Add(obtn);
        }


        // Waits for the end of the frame so the deferred destroys from AllDelete have happened
        // before the grid lays out only the new rows and the scroll view resets.
        yield return new WaitForEndOfFrame();
        _listGrid.Reposition();
        pView.ResetPosition();
        pPanel.Refresh();
        yield return new WaitForEndOfFrame();
    }


    /// <summary>
    /// When bActive is true, this creates or reuses the popup and stores the strings and modes read
    /// later by InitData and OnBtnClick. szSubject is kept as szBtnName. Only Decide and YesNo
    /// change which buttons are visible; other PopTypes keep whatever the prefab has. When bActive
    /// is false, it hides and destroys any live popup.
    /// </summary>
    public static void SetActive(bool bActive, PopupType pType, EUtil.PopType eType, string szTitle, string szSubject, string szDecide = "OK", string szYes = "YES", string szNo = "NO")
	{
		UIPopupDataList pData = null;

		if ( bActive )
		{
			pData			= Inst;
			pData.szTitle	= szTitle;
			pData.szBtnName = szSubject;
			pData.eType		= eType;
			pData.pType		= pType;

			pData.gDecide.gameObject.transform.Find( "Label" ).GetComponent<UILabel>().text = szDecide;
			pData.gYes.gameObject.transform.Find( "Label" ).GetComponent<UILabel>().text = szYes;
			pData.gNo.gameObject.transform.Find( "Label" ).GetComponent<UILabel>().text = szNo;

			switch ( eType )
			{
                case EUtil.PopType.Decide:
					pData.gDecide.SetActive( true );
					pData.gYes.SetActive( false );
					pData.gNo.SetActive( false );
					break;
                case EUtil.PopType.YesNo:
					pData.gDecide.SetActive( false );
					pData.gYes.SetActive( true );
					pData.gNo.SetActive( true );
					break;
			}
		}
		else
		{
			pData = s_inst;

			if ( pData != null )
			{
				if ( pData.gameObject.activeSelf ) pData.gameObject.SetActive( false );

				Destroy( pData.gameObject );
			}
		}
	}
    
    /// <summary>
    /// Dispatches on the clicked button's name. closeBtn and decide always destroy the popup. yes
    /// and no leave it open and only raise a confirmation popup.
    /// </summary>
    public void OnBtnClick()
    {
        if ( UIButton.current.name.Equals( "closeBtn" ) )
        {
            
            AllDelete();
            Destroy(base.gameObject);           
        }
        else if ( UIButton.current.name.Equals( "decide" ) )
        {
            
            // In MasterEntrust a picked row sends a request to appoint that account as Leader of
            // the player's guild. Without a pick the player sees a notice, and the popup still
            // closes.
            if ( pType == PopupType.MasterEntrust )
            {
                if ( SelectIndex > -1 )
                {
                    
                    SingletonMono<Managers>.I.Web.SendAppointguildgrade( SingletonMono<Managers>.I.Guild.MyGuild.Index, SelectIndex, GuildManager.GuildMyPosition.Leader, 0 );
                }
                else
                {
                    PopupManager.P.ShowPopup( EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get( "Text_1040" ), LangData.Get( "Text_1041" ), (bool result) =>
                    {
                        if ( result == true )
                        {                           
                        }
                    } );
                }
            }

            AllDelete();
            Destroy(base.gameObject);
        }
        else if ( UIButton.current.name.Equals( "yes" ) )
        {

            // Yes and no act only in NewJoinList. After the player confirms, SendConfirmguilduser
            // receives the picked AccountID with 1 for yes or 0 for no. With nothing picked the
            // same notice as in decide is shown.
            if (pType == PopupType.NewJoinList)
            {
                if (SelectIndex > -1)
                {
                    PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_1040"), LangData.Get("Text_1042"), (bool result) =>
                    {
                        if (result == true)
                        {
                            // SelectIndex is read when the confirmation callback runs, not when
                            // the popup was opened.
                            SingletonMono<Managers>.I.Web.SendConfirmguilduser(SelectIndex, 1);
                        }
                    });
                }
                else
                {
                    PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_1040"), LangData.Get("Text_1041"), (bool result) =>
                    {
                        if (result == true)
                        {
                        }
                    });
                }
            }
        }
        else if ( UIButton.current.name.Equals( "no" ) )
        {
            if (pType == PopupType.NewJoinList)
            {
                if (SelectIndex > -1)
                {
                    PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_1040"), LangData.Get("Text_1043"), (bool result) =>
                    {
                        if (result == true)
                        {
                            SingletonMono<Managers>.I.Web.SendConfirmguilduser(SelectIndex, 0);
                        }
                    });
                }
                else
                {
                    PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_1040"), LangData.Get("Text_1041"), (bool result) =>
                    {
                        if (result == true)
                        {
                        }
                    });
                }
            }
        }
    }


    /// <summary>
    /// Turns the clicked row's name back into an account id, e.g. row "1234" sets SelectIndex to
    /// 1234, and then highlights that row.
    /// </summary>
    public void OnUserBtnClick()
    {
        SelectIndex = int.Parse(UIButton.current.gameObject.name);

        Debug.Log("OnUserBtnClick => " + SelectIndex);

        SetImageBg(SelectIndex.ToString());
    }


    /// <summary>
    /// The parameter hides the field of the same name and is compared as a string with each row's
    /// name. The matching row gets its "click" child shown and all others get "notclick" shown.
    /// </summary>
    void SetImageBg(string SelectIndex)
    {
        foreach ( Transform child in _listGrid.transform )
        {
            if ( child.gameObject.name.Equals( SelectIndex ) )
            {
                child.FindChild("click").gameObject.SetActive(true);                
                child.FindChild("notclick").gameObject.SetActive(false);
            }
            else
            {
                child.FindChild("click").gameObject.SetActive(false);
                child.FindChild("notclick").gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Drops the user whose AccountID equals SelectIndex from TempUsers, rebuilds the rows and
    /// clears the selection so later yes/no clicks show the no-selection notice.
    /// </summary>
    public void DeleteAcceptUser()
    {
        for (int i = 0; i < SingletonMono<Managers>.I.Guild.TempUsers.Count; i++)
        {
            if (SingletonMono<Managers>.I.Guild.TempUsers[i].AccountID == SelectIndex)
            {
                SingletonMono<Managers>.I.Guild.TempUsers.Remove(SingletonMono<Managers>.I.Guild.TempUsers[i]);
            }
        }

        StartCoroutine(SetList());
        SelectIndex = -1;
    }
}
