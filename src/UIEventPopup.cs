/*
 * Shows an event popup with two tabs: a scrollable list of event notices with a detail pane, and a
 * four-week daily reward calendar. Static SetActive creates the popup from a resource prefab
 * through Inst and stores the chosen tab before Start runs. Start builds the notice list, fills
 * the detail pane for the first notice and calls SetMode, then InitString fills the labels and the
 * reward grid. List items are named after their notice index. OnEventBtnClick and SelectBg parse
 * that name back to redraw the detail pane and highlight the item, while OnBtnClick switches tabs
 * or closes the popup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIEventPopup : MonoBehaviour
{
	public enum NoticeEventType
	{
		Main,
		Daily
	}

	/// <summary>
	/// Tab currently shown; SetActive writes it before Start, and SetMode reads it to pick which
	/// pane and tab button are active.
	/// </summary>
	private NoticeEventType eEventMode = NoticeEventType.Main;
	public UIButton NoticeTab;
	public UIButton DailyTab;
	public Transform tNotice;
	public Transform tDaily;

	public UIPanel pPanel;
	private UIScrollView pView = null;

	private UIGrid _listGrid = null;
	static UIEventPopup s_inst = null;
	
	/// <summary>
	/// Check animation spawned by StartRecvDailyEventEffect; EndRecvDailyEventEffect destroys it,
	/// so only the most recent instance is tracked.
	/// </summary>
	private GameObject EventCheckAni;
	public UIScrollBar scrollbar;
	
	/// <summary>
	/// Notice index last opened by a list click; -1 means none, so the first click always redraws
	/// even if InitData already showed that notice.
	/// </summary>
	int SelectIndex = -1;

	private static UIEventPopup Inst
	{
		get
		{
			if (s_inst == null)
			{
				// Inst returns s_inst, which the new object's OnEnable sets during Instantiate, so
				// this only works while the prefab is saved active.
				GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIEventPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				obj.name = "UIEventPopup";
                CFunc.UIChildAttach(obj);
				obj.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
				obj.gameObject.transform.localScale = Vector3.one;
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

	/// <summary>
	/// Destroy is deferred to the end of the frame, so the removed items remain children of the
	/// grid until then.
	/// </summary>
	void AllDelete()
	{
		if(_listGrid)
		{
			foreach(Transform t in _listGrid.transform)
			{
				Destroy(t.gameObject);
			}
		}
	}

	void Delete()
	{
		Destroy (gameObject);
	}

    // Use this for initialization
    void Start()
    {
		// The grid and scroll view must be found before InitData, because the list coroutine
		// parents new items to the grid and hooks them to the scroll view.
		_listGrid = pPanel.GetComponentInChildren<UIGrid>();
		pView = pPanel.GetComponent<UIScrollView>();
		InitData();
		InitString();
    }

	// EventNotice info string.
	void InitString()
	{
		SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Popup);
		
		transform.FindChild("DailyEventTitle").GetComponent<UILabel>().text = LangData.Get("Text_942");
		NoticeTab.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_178");
		DailyTab.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_942");
		
		transform.FindChild("CloseBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_48");
		
		tDaily.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_938");
		tDaily.FindChild("Label2").GetComponent<UILabel>().text = LangData.Get("Text_939");
		tDaily.FindChild("Label3").GetComponent<UILabel>().text = LangData.Get("Text_940");
			
		tDaily.FindChild("Label4").GetComponent<UILabel>().text = LangData.Get("Text_941");
		
		int c = SingletonMono<Managers>.I.UserInfo.DailyEventDay / 7;
		int cc = SingletonMono<Managers>.I.UserInfo.DailyEventDay % 7;
		// Four weeks of seven slots give 28 rewards with indices 0 to 27, each looked up in
		// DailyEventRewardData.
		for (int i = 0; i < 4; i++)
		{
			Transform trans_Parent = tDaily.FindChild(string.Format("Week{0}", i));
			trans_Parent.FindChild("Label").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_946"), i + 1); 
			
			for (int j = 0; j < 7; j++)
			{
				// The index is the day count across the calendar, e.g. week 1 slot 2 gives index
				// 9, which is compared with DailyEventDay below.
				int index = i * 7 + j;
				
				UserManager.RewardItem reward = DailyEventRewardData.I.GetRewardItem(index);
				
				// The icon asset name is the reward type's integer value.
				Texture texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(
					EUtil.AssetBundleData.AB_UI_Image_002,
					((int)reward.rType).ToString());
				
				Transform trans_Reward = trans_Parent.FindChild(string.Format("Reward{0}", j));
				
				UIInfoListener infoListener = trans_Reward.GetComponent<UIInfoListener>();
				if(infoListener == null)
				{
					infoListener = trans_Reward.gameObject.AddComponent<UIInfoListener>();
				}
				// Gives the slot a name made of the reward text, " x " and the amount.
				infoListener.name = string.Format("{0} x {1}", CFunc.GetRewardText(reward.rType), reward.Value);
				
				// Only the first and last columns set a tooltip position; middle columns keep the
				// listener's existing pos.
				if(j == 0)
				{
					infoListener.pos = UIInfoListener.Pos.Left;
				}
				else if(j == 6)
				{
					infoListener.pos = UIInfoListener.Pos.Right;
				}

				UITexture spriteIcon = trans_Reward.FindChild("Texture").GetComponent<UITexture>();
				spriteIcon.mainTexture = texture;
				spriteIcon.MakePixelPerfect();
				
				// After MakePixelPerfect, icons wider or taller than 55 pixels are shrunk to 90
				// percent.
				if(spriteIcon.width > 55 || spriteIcon.height > 55)
				{	
					spriteIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
				}
								
				// When the gift was just received, earlier days are checked, today's slot starts
				// unchecked and plays the check animation, and later days stay unchecked;
				// otherwise every slot up to and including DailyEventDay is checked, e.g.
				// DailyEventDay 9 checks indices 0 to 9.
				if(SingletonMono<Managers>.I.UserInfo.RecvDailyEventGift)
				{
					if(index < SingletonMono<Managers>.I.UserInfo.DailyEventDay)
					{
						trans_Reward.FindChild("Check").gameObject.SetActive(true);
						trans_Reward.FindChild("Check").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_532");
					}
					else if(index == SingletonMono<Managers>.I.UserInfo.DailyEventDay)
					{
						trans_Reward.FindChild("Check").gameObject.SetActive(false);
						trans_Reward.FindChild("Check").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_532");
						StartCoroutine(StartRecvDailyEventEffect(trans_Reward));
					}
					else
					{
						trans_Reward.FindChild("Check").gameObject.SetActive(false);
					}
				}
				else
				{
					trans_Reward.FindChild("Check").gameObject.SetActive(index <= SingletonMono<Managers>.I.UserInfo.DailyEventDay);
					trans_Reward.FindChild("Check").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_532");
				}
								
				// Gold and Jalsanix show the bare amount, every other type gets an "x" prefix.
				switch(reward.rType)
				{
				case EUtil.RewardType.Gold:
				case EUtil.RewardType.Jalsanix:
					trans_Reward.FindChild("Value").GetComponent<UILabel>().text = reward.Value.ToString();
					break;
				default :
					trans_Reward.FindChild("Value").GetComponent<UILabel>().text = string.Format("x{0}", reward.Value);
					break;
				}
			}
		}
	}
	
	IEnumerator StartRecvDailyEventEffect(Transform parent)
	{
		// Waits 0.3 seconds so the popup is visible before the animation starts.
		yield return new WaitForSeconds(0.3f);
		
		EventCheckAni = Instantiate(Resources.Load("UI/EventCheckAni")) as GameObject;
		EventCheckAni.transform.parent = parent;
		EventCheckAni.transform.localPosition = Vector3.zero;
		EventCheckAni.transform.localScale = Vector3.one;
		
		TweenAlpha twAlpha = EventCheckAni.transform.FindChild("Effect2").GetComponent<TweenAlpha>();
		// The tween calls EndRecvDailyEventEffect by name on this object when it finishes, so
		// renaming that method breaks the check.
		twAlpha.eventReceiver = gameObject;
		twAlpha.callWhenFinished = "EndRecvDailyEventEffect";
	}
	
	void EndRecvDailyEventEffect()
	{
		// Maps the day count back to the grid, e.g. DailyEventDay 9 gives Week1 and Reward2; this
		// works only while DailyEventDay is below 28.
		int c = SingletonMono<Managers>.I.UserInfo.DailyEventDay / 7;
		int cc = SingletonMono<Managers>.I.UserInfo.DailyEventDay % 7;
		
		Transform trans_Parent = tDaily.FindChild(string.Format("Week{0}", c)).FindChild(string.Format("Reward{0}", cc));
		trans_Parent.FindChild("Check").gameObject.SetActive(true);
		Destroy(EventCheckAni);
	}

	void InitData()
	{
		// StartCoroutine runs the list builder up to its first yield right away, so the items
		// already exist when SelectBg runs below; only repositioning waits for the end of the
		// frame.
		StartCoroutine(InitEventNotice());

		if(EventNoticeData.I.EventNoticeInfos.Count > 0)
		{
			int index = EventNoticeData.I.GetFirstIndex();
			SetEvent(index);
			SelectBg(index);
		}
		
		SetMode();
	}

	void SetEvent(int index)
	{
		tNotice.FindChild("Texts").GetComponent<UITextList>().Clear();

		// GetData returns a nullable value, and .Value throws if no notice has this index.
		EventNoticeData.EventNoticeInfo info = EventNoticeData.I.GetData(index).Value;
		
		tNotice.FindChild("title").GetComponent<UILabel>().text = LangData.Get(info.Title);
		
		// The date strings are parsed with Convert.ToDateTime and compared with the game clock in
		// TimeEvent, not the device clock.
		DateTime start = Convert.ToDateTime(info.StartDate);
		int compare = DateTime.Compare(start, SingletonMono<Managers>.I.TimeEvent.Now);
		if(compare > 0)		// 시작하지 않은 이벤트 날짜 표시.
		{
			TimeSpan elpased = start - SingletonMono<Managers>.I.TimeEvent.Now;
			int day = elpased.Days;
			int hour = elpased.Hours;
			int min = elpased.Minutes;
			
			string date = string.Empty;
			// With more than a day left, days and hours are shown, e.g. 2 days 5 hours; under a
			// day, hours and minutes go through the Text_962 format.
			if(day > 0)
			{
				date = day + LangData.Get("Text_808") + " " + hour + LangData.Get("Text_809");
			}
			else
			{
				date = string.Format(LangData.Get("Text_962"), hour, min);
			}
			
			tNotice.FindChild("date").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_1305"), date);
		}
		else
		{
			// An EndDate of "-1" marks an event with no end, and an event past its end also gets
			// an empty date line.
			if(!info.EndDate.Equals("-1"))			// 종료 되지 않았으면 종료 날짜 표시.
			{
				DateTime end = Convert.ToDateTime(info.EndDate);
				compare = DateTime.Compare(end, SingletonMono<Managers>.I.TimeEvent.Now);
				if(compare > 0)
				{
					TimeSpan elpased = end - SingletonMono<Managers>.I.TimeEvent.Now;
					int day = elpased.Days;
					int hour = elpased.Hours;
					int min = elpased.Minutes;
					
					string date = string.Empty;
					if(day > 0)
					{
						date = day + LangData.Get("Text_808") + " " + hour + LangData.Get("Text_809");
					}
					else
					{
						date = string.Format(LangData.Get("Text_962"), hour, min);
					}
					
					tNotice.FindChild("date").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_1306"), date);
				}
				else
				{
					tNotice.FindChild("date").GetComponent<UILabel>().text = string.Empty;
				}
			}
			else			// 종료 되지 않음.
			{
				tNotice.FindChild("date").GetComponent<UILabel>().text = string.Empty;
			}
		}
		
		string strContents = LangData.Get(info.Contents);

		// Each line of the localized contents is added to the text list as a separate entry.
		foreach (string each in strContents.Split("\n".ToCharArray()))
		{
			tNotice.FindChild("Texts").GetComponent<UITextList>().Add(each);
		}
		
		// Resets the scrollbar so the new contents start at the top.
		scrollbar.value = 0f;

	}

	/// <summary>
	/// Rebuilds the list with one item per notice whose Enable is above zero, naming each item
	/// after info.Index so click handlers can parse the index back.
	/// </summary>
	IEnumerator InitEventNotice()
	{
		AllDelete();
		
		if(EventNoticeData.I.EventNoticeInfos.Count < 0)
		{
			yield break;
		}

		for (int i = 0; i < EventNoticeData.I.EventNoticeInfos.Count; i++)
		{
			EventNoticeData.EventNoticeInfo info = EventNoticeData.I.EventNoticeInfos[i];
			if(info.Enable > 0)
			{
				GameObject obj = Instantiate(Resources.Load("UI/UIEventPopupItem")) as GameObject;
				obj.name = info.Index.ToString();
				obj.transform.parent = _listGrid.transform;
				obj.transform.localScale = Vector3.one;

				UIDragScrollView drag = obj.GetComponent<UIDragScrollView>();
				drag.scrollView = pView;
				
				obj.transform.FindChild("title").GetComponent<UILabel>().text = LangData.Get(info.Title);
				
				DateTime start = Convert.ToDateTime(info.StartDate);
				int compare = DateTime.Compare(start, SingletonMono<Managers>.I.TimeEvent.Now);
				if(compare > 0)		// 시작하지 않은 이벤트 날짜 표시.
				{
					TimeSpan elpased = start - SingletonMono<Managers>.I.TimeEvent.Now;
					int day = elpased.Days;
					int hour = elpased.Hours;
					int min = elpased.Minutes;
					
					string date = string.Empty;
					if(day > 0)
					{
						// The orange styling and Text_943 apply only when the start is more than a
						// day away; under a day the item keeps the prefab's colors.
						obj.transform.FindChild("bg").GetComponent<UISprite>().spriteName = "event_list_00";
						date = day + LangData.Get("Text_808") + " " + hour + LangData.Get("Text_809");
						
						obj.transform.FindChild("Label1").GetComponent<UILabel>().color = new Color(1f, 0.7254902f, 0f);
						obj.transform.FindChild("Label2").GetComponent<UILabel>().text = LangData.Get("Text_943");
						obj.transform.FindChild("Label2").GetComponent<UILabel>().color = new Color(1f, 0.3529412f, 0f);
					}
					else
					{
						date = string.Format(LangData.Get("Text_962"), hour, min);
					}
					
					obj.transform.FindChild("Label1").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_1305"), date);
				}
				else
				{
					if(!info.EndDate.Equals("-1"))			// 종료 되지 않았으면 종료 날짜 표시.
					{
						// Started events with an end date use event_list_01; while NewDate is
						// still ahead, Label2 shows Text_944 in green, otherwise Text_947 in
						// white.
						obj.transform.FindChild("bg").GetComponent<UISprite>().spriteName = "event_list_01";

						DateTime end = Convert.ToDateTime(info.EndDate);
						compare = DateTime.Compare(end, SingletonMono<Managers>.I.TimeEvent.Now);
						if(compare > 0)
						{
							TimeSpan elpased = end - SingletonMono<Managers>.I.TimeEvent.Now;
							int day = elpased.Days;
							int hour = elpased.Hours;
							int min = elpased.Minutes;
							
							string date = string.Empty;
							if(day > 0)
							{
								date = day + LangData.Get("Text_808") + " " + hour + LangData.Get("Text_809");
							}
							else
							{
								date = string.Format(LangData.Get("Text_962"), hour, min);
							}
							
							obj.transform.FindChild("Label1").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_1306"), date);
							obj.transform.FindChild("Label1").GetComponent<UILabel>().color = new Color(0f, 0.54509807f, 1f);

							DateTime newEnd = Convert.ToDateTime(info.NewDate);
							int newCompare = DateTime.Compare(newEnd, SingletonMono<Managers>.I.TimeEvent.Now);
							if(newCompare > 0)
							{
								obj.transform.FindChild("Label2").GetComponent<UILabel>().text = LangData.Get("Text_944");
								obj.transform.FindChild("Label2").GetComponent<UILabel>().color = Color.green;
							}
							else
							{
								obj.transform.FindChild("Label2").GetComponent<UILabel>().text = LangData.Get("Text_947");
								obj.transform.FindChild("Label2").GetComponent<UILabel>().color = Color.white;
							}
						}
						else
						{	
							obj.transform.FindChild("Label1").GetComponent<UILabel>().text = string.Empty;
							obj.transform.FindChild("Label2").GetComponent<UILabel>().text = string.Empty;
						}
					}
					else			// 종료 되지 않음.
					{
						obj.transform.FindChild("bg").GetComponent<UISprite>().spriteName = "event_list_01";

						obj.transform.FindChild("Label1").GetComponent<UILabel>().text = string.Empty;
						obj.transform.FindChild("Label2").GetComponent<UILabel>().text = LangData.Get("Text_947");
						obj.transform.FindChild("Label2").GetComponent<UILabel>().color = Color.white;
					}
				}
				
				// Every item's click calls OnEventBtnClick by method name on this component.
				EventDelegate del = new EventDelegate ();
				del.Set(this, "OnEventBtnClick");
				obj.GetComponent<UIButton>().onClick.Add(del);
			}
		}
		
		// Waits so the items destroyed by AllDelete are gone before the grid repositions and the
		// scroll view resets.
		yield return new WaitForEndOfFrame();
		
		_listGrid.Reposition();
		pView.ResetPosition();
		pPanel.Refresh();
		
		yield return new WaitForEndOfFrame();
	}

	// 메뉴로 모드교차
	void SetMode()
	{
		// The tab for the shown pane is disabled so only the other tab can be pressed.
		if(eEventMode == NoticeEventType.Main)
		{
			NoticeTab.isEnabled = false;
			DailyTab.isEnabled = true;
			tNotice.gameObject.SetActive(true);
			tDaily.gameObject.SetActive(false);
		}
		else if(eEventMode == NoticeEventType.Daily)
		{
			
			NoticeTab.isEnabled = true;
			DailyTab.isEnabled = false;
			tNotice.gameObject.SetActive(false);
			tDaily.gameObject.SetActive(true);
			
			// Switching to the daily tab also reloads the first notice into the hidden notice pane
			// and highlights it in the list.
			int index = EventNoticeData.I.GetFirstIndex();
			SetEvent(index);
			SelectBg(index);
		}
	}

    void Update()
    {
	}
	
	// 이벤트 버튼.
	public void OnEventBtnClick()
	{
		// The pressed item's object name is the notice index; clicking the item that is already
		// selected does nothing.
		int index = int.Parse(UIButton.current.gameObject.name);
		if(SelectIndex != index)
		{
			SetEvent(index);
			SelectBg(index);
			
			SelectIndex = index;
		}
	}

	/// <summary>
	/// The selected item gets event_list_02, and every other item goes back to event_list_00 if it
	/// has not started or to event_list_01 if it has.
	/// </summary>
	void SelectBg(int iIndex)
	{
		if(_listGrid)
		{
			foreach(Transform t in _listGrid.transform)
			{
				if(t.gameObject.name.Equals(iIndex.ToString()))
				{
					t.transform.FindChild("bg").GetComponent<UISprite>().spriteName = "event_list_02";
				}
				else
				{
					int index = int.Parse(t.gameObject.name);
					EventNoticeData.EventNoticeInfo info = EventNoticeData.I.GetData(index).Value;
					
					DateTime start = Convert.ToDateTime(info.StartDate);
					int compare = DateTime.Compare(start, SingletonMono<Managers>.I.TimeEvent.Now);
					if(compare > 0)
					{
						t.transform.FindChild("bg").GetComponent<UISprite>().spriteName = "event_list_00";
					}
					else
					{
						t.transform.FindChild("bg").GetComponent<UISprite>().spriteName = "event_list_01";
					}
				}
			}
		}
	}
	
	public void OnBtnClick()
	{
		// Routes clicks by the pressed button's object name, so the buttons must keep these exact
		// names.
		if(UIButton.current.gameObject.name.Equals("CloseBtn"))
		{
			OnEscapeKey();
		}
		else if(UIButton.current.gameObject.name.Equals("NoticeTab"))
		{
			eEventMode = NoticeEventType.Main;
			SetMode();
		}
		else if(UIButton.current.gameObject.name.Equals("DailyTab"))
		{
			eEventMode = NoticeEventType.Daily;
			SetMode();
		}
	}

	public void OnEscapeKey()
	{
		Delete();
		// Clears the received flag so the check animation does not play again the next time the
		// calendar opens.
		SingletonMono<Managers>.I.UserInfo.RecvDailyEventGift = false;
	}
	
	/// <summary>
	/// Opening creates the popup if needed and sets the mode before Start runs; closing deactivates
	/// first, so OnDisable clears s_inst at once, then destroys the object.
	/// </summary>
	public static void SetActive(bool bActive, NoticeEventType eMode)
	{
		UIEventPopup m_pInst = null;
		if(bActive)
		{
			m_pInst = UIEventPopup.Inst;
			m_pInst.gameObject.SetActive(true);
			m_pInst.eEventMode = eMode;
		}
		else
		{
			m_pInst = s_inst;
			if(m_pInst)
			{
				if(m_pInst.gameObject.activeSelf)
				{
					m_pInst.gameObject.SetActive(false);
				}

				Destroy(m_pInst.gameObject);
			}
		}
	}

	public static bool GetActive()
	{
		if(s_inst == null)
		{
			return false;
		}
		
		return s_inst.gameObject.activeSelf;
	}

	public static UIEventPopup GetInst()
	{
		return s_inst;
	}
}
