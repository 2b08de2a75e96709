/*
 * Runs the new-player tutorial and the level-gated village menu. Progress is kept in
 * Managers.I.UserInfo. Tutorials holds a clear flag per tutorial, addressed 1-based by callers.
 * UserLevel decides which village buttons are usable, which starter effects appear and which
 * one-time notices show. A tutorial run starts with StartTutorial, which records the tutorial kind
 * and its first step index; CurrentTIndex is publicly settable, DetailTutorial acts on whatever
 * step it holds, and TutorialEndCheck reports when the run is over. Village setup goes from
 * SetVillageStarterEffect to SetVillageButtonCheck(3) one second later, which toggles each button
 * through SetLock.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialManager : MonoBehaviour
{
	/// <summary>
	/// Tutorial kind of the run in progress. StartTutorial sets it, and TutorialEndCheck compares
	/// it with the kind stored on each step.
	/// </summary>
	private EUtil.TutorialIndex _tIndex = EUtil.TutorialIndex.None;
	public EUtil.TutorialIndex tIndex { get { return _tIndex; } set { _tIndex = value; } }

	/// <summary>
	/// Step index into TutorialData. It is -1 until StartTutorial picks a tutorial's first step.
	/// DetailTutorial branches on it, so its values must match the step numbers hard-coded there.
	/// </summary>
	private int _currentTIndex = -1;
	public int CurrentTIndex { get { return _currentTIndex; } set { _currentTIndex = value; } }

    void Start()
    {
    }
    public void Delete()
    {
        
    }
    public virtual void Initialize()
	{
	}
    void Update()
    {
        
    }
	//End 유저 레벨 2이하
	public bool CheckTutorialLevel()
	{
		// True only for levels below 2, that is 0 or 1; level 2 and above return false.
		if (Managers.I.UserInfo.UserLevel < 2) {
			return true;
		}
		return false;
	}

	//End 튜토리얼을 클리어 했는지
	public bool GetTutorialClear( int Num )
	{
		// Num is 1-based, so Num 1 reads element 0. A stored 1 means cleared and any other value
		// means not cleared. Num 0 or below gives a negative index, which is out of range.
		if ( Managers.I.UserInfo.Tutorials[ Num - 1] == 1 ) {
			return true;
		}

		return false;
	}

	//End 튜토리얼 끝 튜토리얼을 클리어 하면 Game Open
	public void EndTutorial(int tIndex)
	{
		// The local flag is set first, so GetTutorialClear reports the tutorial as cleared at
		// once. The server is then told, using the same 1-based index.
		Managers.I.UserInfo.Tutorials[tIndex - 1] = 1;
		Managers.I.Web.SendCleartutorial (tIndex);
	}

	/// <summary>
	/// Spawns the ui_stater effect on the button or buttons that open at the player's current
	/// level, then schedules the lock refresh. Levels with no case (1, 5, 7, 9, 11, 13 and up)
	/// spawn nothing but still get the refresh.
	/// </summary>
	public void SetVillageStarterEffect()
	{
        // Every lookup below assumes these child names exist. FindChild returns null for a missing
        // child, and the later use of that result throws.
        Transform t_btns = CFunc.GetHUDC().Village.FindChild("btns");

        Transform t_btn_1 = t_btns.FindChild("InvenBtn");
        Transform t_btn_2 = t_btns.FindChild("StoreBtn");
        Transform t_btn_3 = t_btns.FindChild("PvpBtn");
        Transform t_btn_4 = t_btns.FindChild("TraningBtn");
        Transform t_btn_5 = t_btns.FindChild("SpecialShopBtn");
        Transform t_btn_6 = t_btns.FindChild("DayBtn");
        Transform t_btn_7 = t_btns.FindChild("BossBtn");
        Transform t_btn_8 = t_btns.FindChild("GuildBtn");
        Transform t_btn_9 = t_btns.FindChild("BossListBtn");
        Transform t_btn_10 = t_btns.FindChild("MailBtn");

        // The two dungeon buttons sit under Bottom/Right rather than under btns, and their effects
        // are placed differently below.
        Transform t_bottom = CFunc.GetHUDC().Village.FindChild("Bottom").FindChild("Right");
        Transform t_btn_11 = t_bottom.FindChild("DungeonBtn");
        Transform t_btn_12 = t_bottom.FindChild("PieceDungeonBtn");

        Debug.Log("SetVillageButton User Level =>" + Managers.I.UserInfo.UserLevel);

        switch (Managers.I.UserInfo.UserLevel)
		{
		case 2:
            // 모험
            GameObject _clone_2 = Instantiate(Resources.Load("Effect/ui_stater")) as GameObject;
            // Bottom buttons take the effect as a child, so the local offset (0, -25, 0) is
            // measured from the button itself.
            _clone_2.transform.parent = t_btn_11.transform;
            _clone_2.transform.localPosition = new Vector3(0, -25f, 0f);
            _clone_2.transform.localScale = Vector3.one;

            // 메일
            GameObject _clone_10 = Instantiate(Resources.Load("Effect/ui_stater")) as GameObject;
            // Buttons under btns do not become the effect's parent. The effect is attached through
            // UIChildAttach and then placed at the button's local position raised by 10.9 on y.
            // For example, a button at (120, 40, 0) puts the effect at (120, 50.9, 0).
            CFunc.UIChildAttach(_clone_10);
            _clone_10.transform.localPosition = new Vector3(t_btn_10.localPosition.x, t_btn_10.localPosition.y + 10.9f, t_btn_10.localPosition.z);
            _clone_10.transform.localScale = Vector3.one;
            break;
		case 3:
            // 수련
            GameObject _clone_3 = Instantiate (Resources.Load("Effect/ui_stater")) as GameObject;
            CFunc.UIChildAttach (_clone_3);
			_clone_3.transform.localPosition = new Vector3(t_btn_4.localPosition.x, t_btn_4.localPosition.y + 10.9f, t_btn_4.localPosition.z);
			_clone_3.transform.localScale = Vector3.one;
			break;
		case 4:
            // 상점
            GameObject _clone_4 = Instantiate (Resources.Load("Effect/ui_stater")) as GameObject;
            CFunc.UIChildAttach (_clone_4);
            _clone_4.transform.localPosition = new Vector3(t_btn_2.localPosition.x, t_btn_2.localPosition.y + 10.9f, t_btn_2.localPosition.z);
			_clone_4.transform.localScale = Vector3.one;

			// Besides the store effect, level 4 turns on the special item main view on the HUD.
			CFunc.GetHUDC ().GetSpecialItemMain ().gameObject.SetActive(true);
			break;
		case 6:
            // 교환소
            GameObject _clone_6 = Instantiate (Resources.Load("Effect/ui_stater")) as GameObject;
            CFunc.UIChildAttach (_clone_6);
            _clone_6.transform.localPosition = new Vector3(t_btn_6.localPosition.x, t_btn_6.localPosition.y + 10.9f, t_btn_6.localPosition.z);
			break;
		case 8:
            // 정예던전
            GameObject _clone_8 = Instantiate (Resources.Load("Effect/ui_stater")) as GameObject;
            // Level 8 marks the piece dungeon button, parented the same way as the adventure
            // button, and also the inventory button.
            _clone_8.transform.parent = t_btn_12.transform;
            _clone_8.transform.localPosition = new Vector3(0f, -25f, 0f);
            _clone_8.transform.localScale = Vector3.one;

            // 인벤토리
            GameObject _clone_8_2 = Instantiate (Resources.Load("Effect/ui_stater")) as GameObject;
            CFunc.UIChildAttach (_clone_8_2);
            _clone_8_2.transform.localPosition = new Vector3(t_btn_1.localPosition.x, t_btn_1.localPosition.y + 10.9f, t_btn_1.localPosition.z);
            _clone_8_2.transform.localScale = Vector3.one;

			break;
		case 10:
            // 후원상점
            GameObject _clone_10_1 = Instantiate(Resources.Load("Effect/ui_stater")) as GameObject;
            CFunc.UIChildAttach(_clone_10_1);
            _clone_10_1.transform.localPosition = new Vector3(t_btn_9.localPosition.x, t_btn_9.localPosition.y + 10.9f, t_btn_9.localPosition.z);
            _clone_10_1.transform.localScale = Vector3.one;

            // 스페셜상점
            GameObject _clone_10_2 = Instantiate (Resources.Load("Effect/ui_stater")) as GameObject;
            CFunc.UIChildAttach (_clone_10_2);
            _clone_10_2.transform.localPosition = new Vector3(t_btn_5.localPosition.x, t_btn_5.localPosition.y + 10.9f, t_btn_5.localPosition.z);
            _clone_10_2.transform.localScale = Vector3.one;
			break;
		case 12:
            // 대결
            GameObject _clone_12 = Instantiate (Resources.Load("Effect/ui_stater")) as GameObject;
            CFunc.UIChildAttach (_clone_12);
            _clone_12.transform.localPosition = new Vector3(t_btn_3.localPosition.x, t_btn_3.localPosition.y + 10.9f, t_btn_3.localPosition.z);
            _clone_12.transform.localScale = Vector3.one;
			break;
		}

        // The lock refresh is not run now but one second later, after the effects above are in
        // place.
        StartCoroutine(SetAfterVillageButton());
    }

    /// <summary>
    /// Waits one second, then asks the tutorial manager to apply the level-based lock layout
    /// without notices (type 3).
    /// </summary>
    IEnumerator SetAfterVillageButton()
    {
        yield return new WaitForSeconds(1.0f);
        Managers.I.Tutorial.SetVillageButtonCheck(3);
    }

	/// <summary>
	/// iType picks the mode. Type 1 unlocks every button. Type 2 applies the layout for the
	/// player's level and may show that level's one-time notice. Type 3 applies the same level
	/// layout without notices. Any other value leaves everything locked.
	/// </summary>
	public void SetVillageButtonCheck(int iType )
	{
        Transform t_btns = CFunc.GetHUDC().Village.FindChild("btns");

        Transform t_btn_1 = t_btns.FindChild("InvenBtn");
        Transform t_btn_2 = t_btns.FindChild("StoreBtn");
        Transform t_btn_3 = t_btns.FindChild("PvpBtn");
        Transform t_btn_4 = t_btns.FindChild("TraningBtn");
        Transform t_btn_8 = t_btns.FindChild("GuildBtn");
        Transform t_btn_5 = t_btns.FindChild("SpecialShopBtn");
        Transform t_btn_6 = t_btns.FindChild("DayBtn");
        Transform t_btn_7 = t_btns.FindChild("BossBtn");
        Transform t_btn_9 = t_btns.FindChild("BossListBtn");
        Transform t_btn_10 = t_btns.FindChild("MailBtn");

        Transform t_bottom = CFunc.GetHUDC().Village.FindChild("Bottom").FindChild("Right");
        Transform t_btn_11 = t_bottom.FindChild("DungeonBtn");
        Transform t_btn_12 = t_bottom.FindChild("PieceDungeonBtn");

		// Every button starts locked. Each branch below only unlocks or re-locks the buttons it
		// names, so a level with no case keeps every button locked.
		SetLock( t_btn_11, true );
        SetLock (t_btn_12, true);
		SetLock (t_btn_4, true);
		SetLock (t_btn_1, true);
		SetLock (t_btn_3, true);
		SetLock (t_btn_6, true);
		SetLock (t_btn_2, true);
		SetLock (t_btn_9, true);
		SetLock (t_btn_5, true);
		SetLock (t_btn_10, true);
		SetLock (t_btn_4, true);
		SetLock (t_btn_8, true);
		SetLock (t_btn_8 , true);

		// Type 1 reopens every button that was locked above.
		if (iType == 1) {
			// 마을 기본 셋팅, 컨텐츠 전부 잠금 해제
			SetLock (t_btn_11, false);
			SetLock (t_btn_12, false);
			SetLock (t_btn_4, false);
			SetLock (t_btn_1, false);
			SetLock (t_btn_3, false);
			SetLock (t_btn_6, false);
			SetLock (t_btn_2, false);
			SetLock (t_btn_9, false);
			SetLock (t_btn_5, false);
			SetLock (t_btn_10, false);
			SetLock (t_btn_4, false);
			SetLock (t_btn_8, false);
		}else if( iType == 2)
		{
			// Each level case sets its lock layout, then checks IsContent[level - 1]. When that
			// flag is true, the case shows the level's notice (some levels only have the flag) and
			// clears it, so the notice appears once. Example: level 4 unlocks DungeonBtn, MailBtn,
			// TraningBtn and GuildBtn and keeps the rest locked. If IsContent[3] is true, it shows
			// Notice_Open_3 and sets the flag to false. Levels above 13 match no case.
			switch( Managers.I.UserInfo.UserLevel )
			{
			case 1:
                // Level 1 leaves every button locked and only greets the player when no quest
                // battle is active.
                if (!Managers.I.Battle.IsQuest)
                {
                    UITutorialTalk.SetActive(true, true, EUtil.TutorialIndex.Other, LangData.Get("Welcome_0"));
                }
				
               
				break;
			case 2:
                // Level 2 changes no locks here. The banner and the daily gift popup are
                // considered only when this notice fires. The banner wins if it is pending and
                // banner data exists, and it is then marked as shown. Otherwise the daily gift
                // popup opens if a gift was received.
                if (Managers.I.UserInfo.IsContent[1])
                {
                    UITutorialTalk.SetActive(true, true, EUtil.TutorialIndex.Starter, LangData.Get("Notice_Open_1"));
                    Managers.I.UserInfo.IsContent[1] = false;

                    if (Managers.I.Stage.IsShowBanner && EventBannerData.BannerInfos.Count > 0)
                    {
                        UIBanner.SetActive(true);
                        Managers.I.Stage.IsShowBanner = false;
                    }
                    else if (Managers.I.UserInfo.RecvDailyEventGift)    // 출석 선물 수령
                    {
                        UIEventPopup.SetActive(true, UIEventPopup.NoticeEventType.Daily);
                    }

                }
                
				break;
			// From level 3, type 2 starts with only DungeonBtn and MailBtn open. Each later level
			// opens more buttons, until every named button is open at level 13.
			case 3:
				SetLock( t_btn_11, false);
				SetLock (t_btn_10, false);
				SetLock (t_btn_4, true);
				SetLock (t_btn_2, true);
				SetLock (t_btn_6, true);
				SetLock (t_btn_12, true);
				SetLock (t_btn_1, true);
				SetLock (t_btn_9, true);
				SetLock (t_btn_5, true);
				SetLock (t_btn_3, true);
				SetLock (t_btn_8, true);
				if (Managers.I.UserInfo.IsContent[2])
                {
                    UITutorialTalk.SetActive(true, true, EUtil.TutorialIndex.Starter, LangData.Get("Notice_Open_2"));
                    Managers.I.UserInfo.IsContent[2] = false;
                }

                break;
			case 4:
				SetLock (t_btn_11, false);
				SetLock (t_btn_10, false);
				SetLock (t_btn_4, false);
				SetLock (t_btn_2, true);
				SetLock (t_btn_6, true);
				SetLock (t_btn_12, true);
				SetLock (t_btn_1, true);
				SetLock (t_btn_9, true);
				SetLock (t_btn_5, true);
				SetLock (t_btn_3, true);
				SetLock (t_btn_8, false);
				if (Managers.I.UserInfo.IsContent[3])
                {
                    UITutorialTalk.SetActive(true, true, EUtil.TutorialIndex.Starter, LangData.Get("Notice_Open_3"));
                    Managers.I.UserInfo.IsContent[3] = false;
                }
                break;
			case 5:
				SetLock (t_btn_11, false);
				SetLock (t_btn_10, false);
				SetLock (t_btn_4, false);
				SetLock (t_btn_2, false);
				SetLock (t_btn_6, true);
				SetLock (t_btn_12, true);
				SetLock (t_btn_1, true);
				SetLock (t_btn_9, true);
				SetLock (t_btn_5, true);
				SetLock (t_btn_3, true);
				SetLock (t_btn_8, false);
				if (Managers.I.UserInfo.IsContent[4])
                {
                    // Levels 5, 7, 9, 11 and 13 only clear their flag and show no notice.
                    Managers.I.UserInfo.IsContent[4] = false;
                }
				break;
			case 6:
				SetLock (t_btn_11, false);
				SetLock (t_btn_10, false);
				SetLock (t_btn_4, false);
				SetLock (t_btn_2, false);
				SetLock (t_btn_6, true);
				SetLock (t_btn_12, true);
				SetLock (t_btn_1, true);
				SetLock (t_btn_9, true);
				SetLock (t_btn_5, true);
				SetLock (t_btn_3, true);
				SetLock (t_btn_8, false);
				if (Managers.I.UserInfo.IsContent[5])
                {
                    UITutorialTalk.SetActive(true, true, EUtil.TutorialIndex.Starter, LangData.Get("Notice_Open_4"));
                    Managers.I.UserInfo.IsContent[5] = false;
                }
                break;
			case 7:
				SetLock (t_btn_11, false);
				SetLock (t_btn_10, false);
				SetLock (t_btn_4, false);
				SetLock (t_btn_2, false);
				SetLock (t_btn_6, false);
				SetLock (t_btn_12, true);
				SetLock (t_btn_1, true);
				SetLock (t_btn_9, true);
				SetLock (t_btn_5, true);
				SetLock (t_btn_3, true);
				SetLock (t_btn_8, false);
				if (Managers.I.UserInfo.IsContent[6])
                {
                    Managers.I.UserInfo.IsContent[6] = false;
                }
				break;
			case 8:
				SetLock (t_btn_11, false);
				SetLock (t_btn_10, false);
				SetLock (t_btn_4, false);
				SetLock (t_btn_2, false);
				SetLock (t_btn_6, false);
				SetLock (t_btn_12, true);
				SetLock (t_btn_1, true);
				SetLock (t_btn_9, true);
				SetLock (t_btn_5, true);
				SetLock (t_btn_3, true);
				SetLock (t_btn_8, false);
				if (Managers.I.UserInfo.IsContent[7])
                {
                    UITutorialTalk.SetActive(true, true, EUtil.TutorialIndex.Starter, LangData.Get("Notice_Open_5"));
                    Managers.I.UserInfo.IsContent[7] = false;
                }
                break;
			case 9:
				SetLock (t_btn_11, false);
				SetLock (t_btn_10, false);
				SetLock (t_btn_4, false);
				SetLock (t_btn_2, false);
				SetLock (t_btn_6, false);
				SetLock (t_btn_12, false);
				SetLock (t_btn_1, false);
				SetLock (t_btn_9, true);
				SetLock (t_btn_5, true);
				SetLock (t_btn_3, true);
				SetLock (t_btn_8, false);
				if (Managers.I.UserInfo.IsContent[8])
                {
                    Managers.I.UserInfo.IsContent[8] = false;
                }
				break;
			case 10:
				SetLock (t_btn_11, false);
				SetLock (t_btn_10, false);
				SetLock (t_btn_4, false);
				SetLock (t_btn_2, false);
				SetLock (t_btn_6, false);
				SetLock (t_btn_12, false);
				SetLock (t_btn_1, false);
				SetLock (t_btn_9, true);
				SetLock (t_btn_5, true);
				SetLock (t_btn_3, true);
				SetLock (t_btn_8, false);
				if (Managers.I.UserInfo.IsContent[9])
                {
                    UITutorialTalk.SetActive(true, true, EUtil.TutorialIndex.Starter, LangData.Get("Notice_Open_6"));
                    Managers.I.UserInfo.IsContent[9] = false;
                }
				break;
			case 11:
				SetLock (t_btn_11, false);
				SetLock (t_btn_10, false);
				SetLock (t_btn_4, false);
				SetLock (t_btn_2, false);
				SetLock (t_btn_6, false);
				SetLock (t_btn_12, false);
				SetLock (t_btn_1, false);
				SetLock (t_btn_9, false);
				SetLock (t_btn_5, false);
				SetLock (t_btn_3, true);
				SetLock (t_btn_8, false);
				if (Managers.I.UserInfo.IsContent[10])
                {
                    Managers.I.UserInfo.IsContent[10] = false;
                }
				break;
			case 12:
				SetLock (t_btn_11, false);
				SetLock (t_btn_10, false);
				SetLock (t_btn_4, false);
				SetLock (t_btn_2, false);
				SetLock (t_btn_6, false);
				SetLock (t_btn_12, false);
				SetLock (t_btn_1, false);
				SetLock (t_btn_9, false);
				SetLock (t_btn_5, false);
				SetLock (t_btn_3, true);
				SetLock (t_btn_8, false);
				if (Managers.I.UserInfo.IsContent[11])
                {
                    UITutorialTalk.SetActive(true, true, EUtil.TutorialIndex.Starter, LangData.Get("Notice_Open_7"));
                    Managers.I.UserInfo.IsContent[11] = false;
                }
                break;
			case 13:
				SetLock (t_btn_11, false);
				SetLock (t_btn_10, false);
				SetLock (t_btn_4, false);
				SetLock (t_btn_2, false);
				SetLock (t_btn_6, false);
				SetLock (t_btn_12, false);
				SetLock (t_btn_1, false);
				SetLock (t_btn_9, false);
				SetLock (t_btn_5, false);
				SetLock (t_btn_3, false);
				SetLock (t_btn_8, false);
				if (Managers.I.UserInfo.IsContent[12])
                {
                    Managers.I.UserInfo.IsContent[12] = false;
                }
				break;
			}
		}else if( iType == 3)
		{
			// These are the type 2 lock layouts grouped in pairs of levels, without notices or
			// flag changes. Levels 13 and up match no case and stay fully locked.
			switch( Managers.I.UserInfo.UserLevel )
			{
			case 1:
                if (!Managers.I.Battle.IsQuest)
                {
                    UITutorialTalk.SetActive(true, true, EUtil.TutorialIndex.Other, LangData.Get("Welcome_0"));
                }
				break;
			// Level 2 opens only the adventure dungeon and mail.
			case 2:
				SetLock (t_btn_11, false);
				SetLock (t_btn_10, false);
				SetLock (t_btn_4, true);
				SetLock (t_btn_2, true);
				SetLock (t_btn_6, true);
				SetLock (t_btn_12, true);
				SetLock (t_btn_1, true);
				SetLock (t_btn_9, true);
				SetLock (t_btn_5, true);
				SetLock (t_btn_3, true);
				SetLock (t_btn_8, true);
				break;
			case 3:
				SetLock (t_btn_11, false);
				SetLock (t_btn_10, false);
				SetLock (t_btn_4, false);
				SetLock (t_btn_2, true);
				SetLock (t_btn_6, true);
				SetLock (t_btn_12, true);
				SetLock (t_btn_1, true);
				SetLock (t_btn_9, true);
				SetLock (t_btn_5, true);
				SetLock (t_btn_3, true);
				SetLock (t_btn_8, false);
				break;
			case 4:
			case 5:
				SetLock (t_btn_11, false);
				SetLock (t_btn_10, false);
				SetLock (t_btn_4, false);
				SetLock (t_btn_2, false);
				SetLock (t_btn_6, true);
				SetLock (t_btn_12, true);
				SetLock (t_btn_1, true);
				SetLock (t_btn_9, true);
				SetLock (t_btn_5, true);
				SetLock (t_btn_3, true);
				SetLock (t_btn_8, false);
				break;
			case 6:
			case 7:
				SetLock (t_btn_11, false);
				SetLock (t_btn_10, false);
				SetLock (t_btn_4, false);
				SetLock (t_btn_2, false);
				SetLock (t_btn_6, false);
				SetLock (t_btn_12, true);
				SetLock (t_btn_1, true);
				SetLock (t_btn_9, true);
				SetLock (t_btn_5, true);
				SetLock (t_btn_3, true);
				SetLock (t_btn_8, false);
				break;
			case 8:
			case 9:
				SetLock (t_btn_11, false);
				SetLock (t_btn_10, false);
				SetLock (t_btn_4, false);
				SetLock (t_btn_2, false);
				SetLock (t_btn_6, false);
				SetLock (t_btn_12, false);
				SetLock (t_btn_1, false);
				SetLock (t_btn_9, true);
				SetLock (t_btn_5, true);
				SetLock (t_btn_3, true);
				SetLock (t_btn_8, false);
				break;
			case 10:
			case 11:
				SetLock (t_btn_11, false);
				SetLock (t_btn_10, false);
				SetLock (t_btn_4, false);
				SetLock (t_btn_2, false);
				SetLock (t_btn_6, false);
				SetLock (t_btn_12, false);
				SetLock (t_btn_1, false);
				SetLock (t_btn_9, false);
				SetLock (t_btn_5, false);
				SetLock (t_btn_3, true);
				SetLock (t_btn_8, false);
				break;
			case 12:
				SetLock (t_btn_11, false);
				SetLock (t_btn_10, false);
				SetLock (t_btn_4, false);
				SetLock (t_btn_2, false);
				SetLock (t_btn_6, false);
				SetLock (t_btn_12, false);
				SetLock (t_btn_1, false);
				SetLock (t_btn_9, false);
				SetLock (t_btn_5, false);
				SetLock (t_btn_3, false);
				SetLock (t_btn_8, false);
				break;
			}
		}
	}


	/// <summary>
	/// Shows a button as locked (b true) or usable (b false) by toggling its lock, Background and
	/// Label children, and its Background2 child only on StoreBtn. Only these children change; the
	/// button object's own active state is left alone. Each named child must exist or the call
	/// throws.
	/// </summary>
	public void SetLock( Transform t, bool b )
	{
		if( b )
		{
            t.FindChild("lock").gameObject.SetActive(true);
            t.FindChild("Background").gameObject.SetActive(false);

            if (t.gameObject.name == "StoreBtn")
                t.FindChild("Background2").gameObject.SetActive(false);

            t.FindChild("Label").gameObject.SetActive(false);
		}
		else{
            t.FindChild("lock").gameObject.SetActive(false);
            t.FindChild("Background").gameObject.SetActive(true);

            if (t.gameObject.name == "StoreBtn")
                t.FindChild("Background2").gameObject.SetActive(true);

            t.FindChild("Label").gameObject.SetActive(true);
        }
	}

   
	//============================================튜토리얼 타격 지점
    //End 튜토리얼 시작
	public void StartTutorial(EUtil.TutorialIndex tIndex , bool isTop)
	{
		// Set before the switch so TutorialEndCheck and DetailTutorial work with the new tutorial
		// kind.
		_tIndex = tIndex;
       
        // Every tutorial start turns the black background on.
        CFunc.GetHUDC().SetBlackBg(true);

        // Each tutorial begins at its own fixed step index, and a kind with no case keeps the
        // previous _currentTIndex. Only the battle tutorial shows the skip button.
        switch (tIndex)
        {
		case EUtil.TutorialIndex.Battle:
			_currentTIndex = 0;
            CFunc.GetHUDC().SetSkipTutorialBtn(true);
            break;
		case EUtil.TutorialIndex.Exploration:
			_currentTIndex = 20;
            break;
		case EUtil.TutorialIndex.Deck:
			_currentTIndex = 25;
            break;
		case EUtil.TutorialIndex.Traning:
			_currentTIndex = 35;
            break;
		case EUtil.TutorialIndex.FriendAdd:
			_currentTIndex = 42;
            break;
		case EUtil.TutorialIndex.PVP:
			_currentTIndex = 44;
            break;
		case EUtil.TutorialIndex.BossRaidOne:
			_currentTIndex = 50;
			break;
		case EUtil.TutorialIndex.BossRaidTwo:
			_currentTIndex = 53;
			break;
		case EUtil.TutorialIndex.BossRaidThree:
			_currentTIndex = 57;
			break;
		}

		// Shows the talk for the first step, placed on top or not according to isTop.
		UITutorialTalk.SetActive ( true, isTop, tIndex, _currentTIndex );
	}

	public bool TutorialEndCheck()
	{
		// A step missing from TutorialData comes back as null.
		TutorialData.TutorialInfo? info = TutorialData.I.GetTutorial (_currentTIndex);

		// The run counts as finished when there is no step at the current index, or when that step
		// belongs to another tutorial kind. So a run ends once its steps run out or the index
		// enters another tutorial's range.
		if (info == null) {
			return true;

		}else if (info.Value.tIndex != _tIndex) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Waits fTime seconds, then shows the talk for step i. The step number is passed by value, so
	/// later changes to _currentTIndex do not affect it.
	/// </summary>
	IEnumerator Talk(float fTime, bool isTop , EUtil.TutorialIndex t , int i )
	{
		yield return new WaitForSeconds(fTime);
		UITutorialTalk.SetActive ( true, isTop, t, i);
	}
	/// <summary>
	/// Waits 0.1 seconds so the UI just opened through SetUICommand is built, then highlights the
	/// element for step num. Step numbers with no branch do nothing. When obj is null, the
	/// coroutine starts itself again with the same arguments.
	/// </summary>
	IEnumerator UIAfter(GameObject obj , int num )
	{
		yield return new WaitForSeconds(0.1f);

		if (obj != null) {
			if (num == 22) { // 던전 상세정보 팝업
				
				// The target is the marker of dungeon entry "1" in the dungeon detail popup.
				GameObject _1stage = CFunc.GetChild (UIDungeonDetail.GetInst ().gameObject, "1");
				_1stage = CFunc.GetChild (_1stage, "mark");

				UITutorialTarget.SetVisible(_1stage, true);
			}
			else if (num == 24) { //전투준비
				GameObject _readyBtn = CFunc.GetChild (UIDungeonBattleReady.GetInst ().gameObject, "StartBtn"); //준비 버튼
				UITutorialTarget.SetVisible (_readyBtn, true);
              
			}
			else if (num == 27) { //덱 설정
				GameObject _card1 = CFunc.GetChild (UICardList.GetInst ().gameObject, "Slot0");
				UITutorialTarget.SetVisible (_card1, true);
			}
			else if (num == 28) { //정령 상세보기 UI
				GameObject _equipBtn = CFunc.GetChild (UICardInfos.GetInst ().gameObject, "EquipBtn");
				UITutorialTarget.SetVisible (_equipBtn, true);
			}
			else if (num == 29) { //팀설정 UI
				GameObject _2SlotCharacter = CFunc.GetChild (UITeamSetting.GetInst ().gameObject, "2Slot");
				UITutorialTarget.SetVisible (_2SlotCharacter, true);
			}
			else if (num == 38) { //정령수 캐릭터 선택
				GameObject _card = CFunc.GetChild (UICardList.GetInst ().gameObject, "Slot4");
				UITutorialTarget.SetVisible (_card, true);
			}

		} else {
			StartCoroutine (UIAfter (obj, num));
		}

	}
	/// <summary>
	/// Clears the dropped heroes and the battle state, and marks the quest event as Failed.
	/// </summary>
	public void BattleTutorialReset()
	{
		//안해주면 몬스터 UI가 Dialog뒤로 넘어감
		Managers.I.Mob.NowBattleDropHero.Clear ();
		Managers.I.Battle.ClearInit ();
		Managers.I.QuestMgr.eEventState = EUtil.EventState.Failed;

	}
	/// <summary>
	/// Acts out the current step of the running tutorial. Two patterns repeat. A pointing step
	/// highlights a target through UITutorialTarget. The following step performs that click for the
	/// player, hides the highlight and shows the next talk after a delay. Example: at step 4 it
	/// presses hero0btn and points at Attackbtn; at step 5 it presses Attackbtn, hides the target,
	/// and shows the talk for step 5 after 1.5 seconds. Steps with no branch do nothing.
	/// </summary>
	public void DetailTutorial()
	{
         Debug.Log("DetailTutorial _currentTIndex =>"+ _currentTIndex);

        switch (_tIndex)
        {
        case EUtil.TutorialIndex.Battle:
			if (_currentTIndex == 2) //왼쪽 몹 가르키기
			{
				// Steps 2 and 7 select the first and second entries of NowBattleEnemyList, so the
				// battle must have at least two enemies by step 7.
				Managers.I.Mob.SelectEnemyMob = Managers.I.Mob.NowBattleEnemyList [0].eSlotNum;
				UITutorialTarget.SetVisible( Managers.I.Mob.NowBattleEnemyList[0].gameObject, false );
			}
			else if (_currentTIndex == 3) //왼쪽 몹 공격 버튼
			{
				GameObject _btn = CFunc.GetHUDChild ("hero0");
				UITutorialTarget.SetVisible (_btn, true);
			}
			else if (_currentTIndex == 4) // 스킬 공격자 선택 가리키기
			{
				GameObject _btn = CFunc.GetHUDChild ("hero0btn");
				// Presses the hero's button for the player through the HUD handler, then
				// highlights the next button in the flow. Steps 9 and 13 do the same for hero1 and
				// hero2.
				CFunc.GetHUDC ().OnBattleBtnClick (_btn);

				GameObject _btn2 = CFunc.GetHUDChild ("Attackbtn");
				UITutorialTarget.SetVisible (_btn2, true);
			}
			else if ( _currentTIndex == 5 ) //스킬 버튼 누르기
			{
				GameObject _btn = CFunc.GetHUDChild ("Attackbtn");
				CFunc.GetHUDC ().OnSkillClick (_btn);

				UITutorialTarget.SetNotVisible ();
				// The talk appears 1.5 seconds after the skill click. Steps 10, 14 and 17 use 6, 2
				// and 8 seconds in the same way.
				StartCoroutine(Talk( 1.5f, true, EUtil.TutorialIndex.Battle, _currentTIndex ) );
			}
			else if (_currentTIndex == 7) //우측 몹 가르키기	
			{
				Managers.I.Mob.SelectEnemyMob = Managers.I.Mob.NowBattleEnemyList[1].eSlotNum;
				UITutorialTarget.SetVisible( Managers.I.Mob.NowBattleEnemyList[1].gameObject, false );
			}
			else if (_currentTIndex == 8) // 딜러 스킬 캐릭 가르키기
			{
				GameObject _btn = CFunc.GetHUDChild ("hero1");
				UITutorialTarget.SetVisible (_btn, true);
			}
			else if ( _currentTIndex == 9 ) // 딜러 공격 스킬 선택 가르키기
			{
				GameObject _btn = CFunc.GetHUDChild("hero1btn");
				CFunc.GetHUDC ().OnBattleBtnClick(_btn);

				GameObject _btn2 = CFunc.GetHUDChild("skill0btn");
				UITutorialTarget.SetVisible (_btn2, true);
			}
			else if ( _currentTIndex == 10 )// 딜러 공격 스킬 누르기
			{
				GameObject _btn2 = CFunc.GetHUDChild("skill0btn");
				CFunc.GetHUDC().OnSkillClick(_btn2);

				UITutorialTarget.SetNotVisible ();
				StartCoroutine(Talk( 6.0f, true, EUtil.TutorialIndex.Battle, _currentTIndex ) );
			}
			else if (_currentTIndex == 12) // 타락한 미네르바 스킬
			{
				GameObject _btn = CFunc.GetHUDChild ("hero2");
				UITutorialTarget.SetVisible (_btn, true);
			}
			else if ( _currentTIndex == 13 ) // 타락한 미네르바 수비스킬 선택
			{
				GameObject _btn = CFunc.GetHUDChild("hero2btn");
				CFunc.GetHUDC ().OnBattleBtnClick(_btn);

				GameObject _btn2 = CFunc.GetHUDChild("defencebtn");
				UITutorialTarget.SetVisible (_btn2, true);
			}
			else if ( _currentTIndex == 14 ) //타락한 미네르바 수비스킬 확정
			{
				GameObject _btn2 = CFunc.GetHUDChild("defencebtn");
				CFunc.GetHUDC().OnSkillClick(_btn2);

				UITutorialTarget.SetNotVisible ();
				StartCoroutine(Talk( 2.0f, true, EUtil.TutorialIndex.Battle, _currentTIndex ) );
			}
			else if (_currentTIndex == 16) // 마스터 스킬 가리키기
			{
				GameObject _btn = CFunc.GetHUDChild ("skillbtn0");
				UITutorialTarget.SetVisible (_btn, true);
			}
			else if (_currentTIndex == 17) // 마스터 스킬사용
			{
				GameObject _btn = CFunc.GetHUDChild ("skillbtn0");
				CFunc.GetHUDC().OnMasterSkillBtn(_btn);

				UITutorialTarget.SetNotVisible ();
				StartCoroutine (Talk (8.0f, true, EUtil.TutorialIndex.Battle, _currentTIndex));
			}
			break;
		case EUtil.TutorialIndex.Exploration:
			if (_currentTIndex == 21) // 모험 가리키기
			{
				GameObject _adventurebtn = CFunc.GetChild (UIDungeon.GetInst ().gameObject , "0" ); // 모험버튼
				_adventurebtn = CFunc.GetChild (_adventurebtn, "mark");
				UITutorialTarget.SetVisible (_adventurebtn , true );
			}
			else if (_currentTIndex == 22) // 던전 1
			{
				// Chapter 0 is selected before the detail UI opens. UIAfter step 22 then looks in
				// that UI for entry "1".
				CFunc.GetUICM ().SelectChapter = 0; // 챕터 선택
				CFunc.GetUICM ().SetUICommand (UIManager.UICommand.DungeonDetail, EUtil.MainUIMode.TopMenu); //모험 눌렀을때 나올 상세정보입니다.
				StartCoroutine (UIAfter (UIDungeonDetail.GetInst ().gameObject, 22 ));
			}
			else if ( _currentTIndex == 23 ) // 던전 상태 1
			{
				UITutorialTarget.SetNotVisible ();
				UITutorialTalk.SetActive(true , true, EUtil.TutorialIndex.Exploration , 23 );
			}
			else if (_currentTIndex == 24) //전투준비
			{
				// Chapter 0, dungeon 1 and saved team (0, 0) are set before the battle-ready UI
				// opens. UIAfter step 24 then highlights its StartBtn.
				CFunc.GetUICM().SelectChapter = 0; //챕터 선택
				CFunc.GetUICM().SelectDungeon = 1; //던전 선택
				CFunc.GetOption().SaveBattleDeckTeam(0,0);
				CFunc.GetUICM().SetUICommand(UIManager.UICommand.DungeonBattleReady, EUtil.MainUIMode.TopMenu); //던전 눌렀을때 나올 저장소
				StartCoroutine(UIAfter(UIDungeonBattleReady.GetInst().gameObject, 24)); //출전 세력을 정하는 곳
			}
			break;
		case EUtil.TutorialIndex.Deck:
			if (_currentTIndex == 26)
			{
				GameObject _btn = CFunc.GetChild (UIDeckSetting.GetInst ().gameObject , "Team1Btn" ); //팀1 버튼
				UITutorialTarget.SetVisible (_btn , true );
			}
			else if (_currentTIndex == 27) // 덱설정 UI
			{
				// Team 0 and the card-list tutorial flag are set before TeamSetting opens. UIAfter
				// step 27 then points at Slot0.
				CFunc.GetUICM ().SelectTeam = 0; 
				CFunc.GetUICM ().IsCardListTutorial = true;
				CFunc.GetUICM ().SetUICommand (UIManager.UICommand.TeamSetting, EUtil.MainUIMode.TopMenu);
				StartCoroutine (UIAfter (UICardList.GetInst ().gameObject, 27 ));
			}
			else if ( _currentTIndex == 28 ) // 튜토리얼정령 정보
			{
				CFunc.GetUICM ().SelectDeck = 0;
				// The card shown is the first entry of UICardList's tutorial heroes. UIAfter step
				// 28 then points at its EquipBtn.
				CFunc.GetUICM ().SelectInfo = UICardList.GetInst ().Tutorialheros [0];
				CFunc.GetUICM ().SetUICommand (UIManager.UICommand.SelectCardInfo, EUtil.MainUIMode.TopMenu);
				StartCoroutine (UIAfter (UICardInfos.GetInst().gameObject, 28 ));
			}
			else if (_currentTIndex == 29) // 팀설정 UI
			{
				CFunc.GetUICM ().SetUICommand (UIManager.UICommand.TeamSetting, EUtil.MainUIMode.TopMenu);
				StartCoroutine (UIAfter (UITeamSetting.GetInst().gameObject, 29 ));
			}
			else if (_currentTIndex == 30) //3번째 캐릭터 설정후
			{
				// Steps 30 and 32 call TutorialDefaultSetttingCard with false and then true,
				// around step 31, which points at team slot "1".
				UITeamSetting.GetInst ().TutorialDefaultSetttingCard (false); //타락한 미네르바 캐릭터를 걷어줌

				UITutorialTarget.SetNotVisible ();
				UITutorialTalk.SetActive (true, true, EUtil.TutorialIndex.Deck, 30 );
			}
			else if (_currentTIndex == 31) //2번째 칸
			{
				GameObject _slot = CFunc.GetChild (UITeamSetting.GetInst().gameObject , "1" );
				UITutorialTarget.SetVisible (_slot, true);
			}
			else if ( _currentTIndex == 32 ) {
				UITeamSetting.GetInst().TutorialDefaultSetttingCard(true);
				UITutorialTarget.SetNotVisible();
				UITutorialTalk.SetActive(true, true, EUtil.TutorialIndex.Deck, 32);
			}
			break;
		case EUtil.TutorialIndex.Traning:
			if( _currentTIndex == 37 ) //강화소 - > 첫번째 Slot
			{
				// Training steps run as follows: 37 points at LevelupBtn; 38 opens the level-up UI
				// and UIAfter points at card Slot4; 39 selects the tutorial card and points at
				// EnChantBtn; 40 runs the tutorial enchant.
				CFunc.GetUICM().IsCardListTutorial = true;
				GameObject _btn = CFunc.GetChild(UICardEnchantMenu.GetInst().gameObject , "LevelupBtn" );
				UITutorialTarget.SetVisible( _btn , true );
			}
			else if ( _currentTIndex == 38 ) // 찍어준 첫번째 슬롯으로 UI
			{
				CFunc.GetUICM().SetUICommand(UIManager.UICommand.CardLevelup , EUtil.MainUIMode.TopMenu);
				StartCoroutine (UIAfter (UICardList.GetInst ().gameObject, 38 ));
			}
			else if ( _currentTIndex == 39 ) // 강화 버튼 가리키기
			{
				UICardList.GetInst().SelectTutorialLevelupCard ();
				GameObject _btn = CFunc.GetChild(UICardLevelup.GetInst().gameObject , "EnChantBtn" );
				UITutorialTarget.SetVisible( _btn , true );
			  
			}
			else if (_currentTIndex == 40) {
				UICardLevelup.GetInst ().OnBtnEnchantTutorial ();
			}
			break;
		case EUtil.TutorialIndex.PVP:
			if (_currentTIndex == 49)
			{
				// The PVP tutorial acts only at step 49, pointing at the AIRanking view; its other
				// steps do nothing here.
				GameObject _btn = CFunc.GetChild (UIPvpBattle.GetInst().gameObject , "AIRanking" ); //AI 대결 View
				UITutorialTarget.SetVisible(_btn, true);
			}
			break;
		}
	}

}
