/*
 * Drives a three-step first-launch setup screen where the player picks a nation, then a master,
 * then a nickname, and finally sends those choices to the server. One instance lives at a time in
 * s_inst, which OnEnable sets and OnDisable clears; the static SetActive either creates the screen
 * from a Resources prefab or destroys it. Start binds the child widgets, fills in localized text,
 * then shows the Nation tab. OnBtnClick routes every button by its name, and ChangeMainTab redraws
 * the tabs, the Next and Back buttons and the panels from the stored selections, which start at -1
 * for "none".
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class UIStartSetting : MonoBehaviour {

	public enum MainTab
	{
		Nation,
		Master,
		NickName,
	}

	public GameObject	    Nation;
	public GameObject       Master;
	public GameObject       NickName;

	public UISprite NationTab;
	public UISprite MasterTab;
	public UISprite NickNameTab;

	public UILabel TipText;
	
	Transform Tip;
	UIButton backBtn;
	UIButton nextBtn;
	UIButton[] nationBtn;
	UIButton[] masterBtn;
	UIInput nickInput;

	/// <summary>
	/// The single live instance, which only OnEnable and OnDisable assign.
	/// </summary>
	static UIStartSetting			s_inst		= null;
	/// <summary>
	/// -1 means nothing has been chosen yet, and ChangeMainTab keeps Next disabled while the
	/// current tab's value is -1.
	/// </summary>
	int             nSelectNation               = -1;
	/// <summary>
	/// A slot from 0 to 3, not a master index; it is mapped through the Basic master list before it
	/// is used.
	/// </summary>
	int             nSelectMasterIndex          = -1;
    string          _strNick                    = string.Empty;

	MainTab			_mainTab					= MainTab.Nation;
    
	static UIStartSetting Inst
	{
		// The getter never assigns s_inst itself: Instantiate runs the new object's OnEnable,
		// which sets s_inst, so the value returned is the new instance. Later accesses reuse it
		// instead of instantiating again.
		get{
			if (s_inst == null)
			{
                GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIStartSetting", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				obj.name		= "UIStartSetting";
				CFunc.UIChildAttach( obj );
                
				obj.gameObject.transform.localPosition	= new Vector3(0, 0, 0);
				obj.gameObject.transform.localScale	= Vector3.one;
			}

			return	s_inst;
		}
	}
	
	/// <summary>
	/// Returns false when no instance exists rather than creating one.
	/// </summary>
	public static bool GetActive()
	{
		if( s_inst == null )		return	false;
		
		return	s_inst.gameObject.activeSelf;
	}

	/// <summary>
	/// Passing true creates the screen only if none exists. Passing false first deactivates the
	/// screen, which runs OnDisable to clear s_inst and unload unused assets, and then destroys it.
	/// It does nothing when the screen is already gone.
	/// </summary>
	public static void SetActive(bool bActive)
	{
        UIStartSetting dlg = null;

        if (bActive)
        {
            dlg = Inst;
        }
        else
        {
            dlg = s_inst;
            if (dlg)
            {
                if (dlg.gameObject.activeSelf)
                    dlg.gameObject.SetActive(false);

                GameObject.Destroy(dlg.gameObject);
            }
        }
    }

	public static UIStartSetting GetInst()
	{
		return	s_inst;
	}
	
	void	OnEnable()
	{
		s_inst		= this;
	}
	
	void	OnDisable()
	{
		// Clearing s_inst here means GetActive and ResetFirst treat the screen as closed as soon
		// as it is disabled, even before Destroy completes.
		s_inst		= null;
        Resources.UnloadUnusedAssets();
	}

	// Use this for initialization
	void Start () 
	{
		CFunc.GetOption().SaveBattleDeckTeam(0, 0);
		CFunc.eUIMode	= EUtil.UIMode.NickName;

		// The order matters: InitString and ChangeMainTab read the button arrays and Tip that
		// InitSetting fills, so InitSetting must run first.
		InitSetting();
		InitString();

		ChangeMainTab(_mainTab);
	}
	
	
	void InitSetting()
	{
		// The child paths are fixed, so if a prefab child is renamed, FindChild returns null and
		// these lines throw.
		backBtn = transform.FindChild("Bottom").FindChild("BackBtn").GetComponent<UIButton>();
		nextBtn = transform.FindChild("Bottom").FindChild("NextBtn").GetComponent<UIButton>();
		Tip = transform.FindChild("Bottom").FindChild("Tip");

		// Nation slot i holds child "Nation{i+1}", while master slot i holds "Master{i}";
		// OnBtnClick uses the same mapping.
		nationBtn = new UIButton[4];
		nationBtn[0] = Nation.transform.FindChild("Nation1").GetComponent<UIButton>();
		nationBtn[1] = Nation.transform.FindChild("Nation2").GetComponent<UIButton>();
		nationBtn[2] = Nation.transform.FindChild("Nation3").GetComponent<UIButton>();
		nationBtn[3] = Nation.transform.FindChild("Nation4").GetComponent<UIButton>();

		masterBtn = new UIButton[4];
		masterBtn[0] = Master.transform.FindChild("Master0").GetComponent<UIButton>();
		masterBtn[1] = Master.transform.FindChild("Master1").GetComponent<UIButton>();
		masterBtn[2] = Master.transform.FindChild("Master2").GetComponent<UIButton>();
		masterBtn[3] = Master.transform.FindChild("Master3").GetComponent<UIButton>();

		nickInput = NickName.transform.FindChild("Input").GetComponent<UIInput>();
	}

	void InitString()
    {
        NationTab.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1156");
		MasterTab.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1028");
		NickNameTab.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1158");

		nationBtn[0].transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Nation_Name_001");
		nationBtn[0].transform.FindChild("Dissable").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1159");
		nationBtn[1].transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Nation_Name_002");
		nationBtn[1].transform.FindChild("Dissable").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1159");
		nationBtn[2].transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Nation_Name_003");
		nationBtn[2].transform.FindChild("Dissable").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1159");
		nationBtn[3].transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Nation_Name_004");
		nationBtn[3].transform.FindChild("Dissable").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1159");
        
		Nation.transform.FindChild("Desc").FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_1168");
		Master.transform.FindChild("Desc").FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_1169");

		NickName.transform.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_1160");
		NickName.transform.FindChild("Desc").GetComponent<UILabel>().text = LangData.Get("Text_1161");
    }

	void Update()
	{
		
	}

	public void OnSubmit(string sz)
	{
	}

	/// <summary>
	/// The sz argument is ignored. The input's current value is rechecked on every change, and
	/// CheckNickName also updates the error label as a side effect.
	/// </summary>
	public void OnChange(string sz)
	{
		if(CheckNickName(nickInput.value))
		{
			nextBtn.isEnabled = true;
		}
		else
		{
			nextBtn.isEnabled = false;
		}
	}

	/// <summary>
	/// Validates a nickname and writes the matching message to the Error label, clearing it on
	/// success or empty input. Length is counted in UTF-8 bytes, not characters, and must be from 4
	/// to 24: "abc" is 3 bytes and fails as too short, three characters of 3 bytes each give 9 and
	/// pass, and nine such characters give 27 and fail as too long.
	/// </summary>
	bool CheckNickName(string nick)
	{
		UILabel text = NickName.transform.FindChild("Error").GetComponent<UILabel>();

		// Empty input shows no error, so a cleared field is not flagged, but Next still stays off.
		if(nick == string.Empty)
		{
			text.text = string.Empty;

			return false;
		}

		byte[] sjisByte = Encoding.UTF8.GetBytes(nick);
		int count = sjisByte.Length;
		
		if(count < 4)
		{
			text.text = LangData.Get("Text_1162");
			return false;
		}
		if(count > 24)
		{
			text.text = LangData.Get("Text_1163");
			return false;
		}

		// A non-null result from DData.CheckCompare counts as a hit; this check and the
		// special-character check share one message.
		string search = DData.CheckCompare(nick);
		
		if(search != null) //비속어 확인
		{
			text.text = LangData.Get("Text_1226");
			return false;
		}
		
		if (CFunc.IsContainsSpecialText(nick)) //특문 확인
		{
			text.text = LangData.Get("Text_1226");
			return false;
		}

		text.text = string.Empty;
		return true;
	}

	/// <summary>
	/// Turns Next back on after the NickName submit path has disabled it; it does nothing when the
	/// screen is not open.
	/// </summary>
	public static void ResetFirst()
	{
		if(s_inst == null)
			return;
		
		s_inst.nextBtn.isEnabled = true;
	}

	/// <summary>
	/// Branches on the clicked button's GameObject name, so the prefab names must match these
	/// strings exactly.
	/// </summary>
	public void	OnBtnClick()
	{
		if(UIButton.current.name.Equals("NextBtn"))
		{
			if(_mainTab == MainTab.NickName) //이름설정
			{
				// Validation is repeated before sending, and Next is disabled right away so
				// repeated clicks do not resend.
				if(CheckNickName(nickInput.value))
				{
					nextBtn.isEnabled = false;

					// Maps the chosen slot to a real master index: with slot 2, the index sent is
					// idxs[2], the third Basic master.
					List<int> idxs = MasterData.I.GetMasterTypeIndexs(MasterData.MasterType.Basic);
					if(idxs.Count <= nSelectMasterIndex) { Debug.LogError("Basic Master Count Check!!!"); }
					int nMasterIndex = idxs[nSelectMasterIndex];

                    AnalyticsManager.AM_CharacterSelect(nSelectNation, nMasterIndex, nickInput.value);
                    AnalyticsManager.AM_NationPick(nSelectNation);
                    AnalyticsManager.AM_MasterPick(nMasterIndex);

					SingletonMono<Managers>.I.Web.SendStartSetting(nickInput.value, nSelectNation, nMasterIndex);
				}
			}
			else if(_mainTab == MainTab.Master)
			{
				ChangeMainTab(MainTab.NickName);
			}
			else if(_mainTab == MainTab.Nation)
			{
				ChangeMainTab(MainTab.Master);
			}
		}
		else if(UIButton.current.name.Equals("BackBtn"))
		{
			OnEscapekey();
		}
		else if(UIButton.current.name.Equals("Nation1"))
		{
			SelectNation(0);
		}
		else if(UIButton.current.name.Equals("Nation2"))
		{
			SelectNation(1);
		}
		else if(UIButton.current.name.Equals("Nation3"))
		{
			SelectNation(2);
		}
		else if(UIButton.current.name.Equals("Nation4"))
		{
			SelectNation(3);
		}
		else if(UIButton.current.name.Equals("Master0"))
		{
			SelectMaster(0);
		}
		else if(UIButton.current.name.Equals("Master1"))
		{
			SelectMaster(1);
		}
		else if(UIButton.current.name.Equals("Master2"))
		{
			SelectMaster(2);
		}
		else if(UIButton.current.name.Equals("Master3"))
		{
			SelectMaster(3);
		}
	}
	
	void SelectNation(int index)
	{
		nSelectNation = index;

		for(int i=0; i<4; i++)
		{
			// The blind nations (CFunc.BliendNation1/2) are skipped, so they keep the disabled
			// state and overlay that ChangeMainTab gave them.
			if(i != CFunc.BliendNation1 && i != CFunc.BliendNation2)
			{
				// The chosen button is shown disabled and gets the Hand marker, while every other
				// button is enabled, so a new pick just moves the marker.
				nationBtn[i].isEnabled = (i != index);
				nationBtn[i].transform.FindChild("Hand").gameObject.SetActive(i == index);
			}
		}

		// The description key is built from the 1-based slot: index 2 gives "Nation_Desc_003".
		string desc = string.Format("Nation_Desc_00{0}", index+1);
		Nation.transform.FindChild("Desc").FindChild("Desc").GetComponent<UILabel>().text = LangData.Get(desc);

		nextBtn.isEnabled = true;
	}

	/// <summary>
	/// Works like SelectNation, but there is no blind check, so all four slots can be picked.
	/// </summary>
	void SelectMaster(int index)
	{
		nSelectMasterIndex = index;

		for(int i=0; i<4; i++)
		{
            masterBtn[i].isEnabled = (i != index);
            masterBtn[i].transform.FindChild("Hand").gameObject.SetActive(i == index);
		}

		List<int> idxs = MasterData.I.GetMasterTypeIndexs(MasterData.MasterType.Basic);
		if(idxs.Count <= nSelectMasterIndex) { Debug.LogError("Basic Master Count Check!!!"); }
        int nMasterIndex = idxs[nSelectMasterIndex];

        // The master's Name and Desc are language keys, so they are passed through LangData rather
        // than shown directly.
        MasterData.MasterInfo? master = MasterData.I.GetMasterInfo(nMasterIndex);
        Master.transform.FindChild("Desc").FindChild("Name").GetComponent<UILabel>().text = LangData.Get(master.Value.Name);
        Master.transform.FindChild("Desc").FindChild("Desc").GetComponent<UILabel>().text = LangData.Get(master.Value.Desc);

		nextBtn.isEnabled = true;
	}

	/// <summary>
	/// Rebuilds the whole screen state for a tab from the stored selections, so stepping back
	/// restores the earlier pick on Nation and Master.
	/// </summary>
	void ChangeMainTab(MainTab tab)
	{
		_mainTab = tab;

		switch(tab)
		{
		case MainTab.Nation:
			Tip.gameObject.SetActive(true);

			for(int i=0; i<4; i++)
			{
				// Blind nations get the "_g" disabled sprite plus the "Dissable" overlay. The
				// others use "_t", which on the selected button marks it as chosen.
				if(i == CFunc.BliendNation1 || i == CFunc.BliendNation2)
				{
					nationBtn[i].isEnabled = false;
					nationBtn[i].disabledSprite = nationBtn[i].normalSprite + "_g";
					nationBtn[i].transform.FindChild("Dissable").gameObject.SetActive(true);
				}
				else
				{
					nationBtn[i].isEnabled = (i != nSelectNation);
					nationBtn[i].disabledSprite = nationBtn[i].normalSprite + "_t";
					nationBtn[i].transform.FindChild("Dissable").gameObject.SetActive(false);
				}
			}

			// Next stays off until a nation is chosen; Back is hidden because Nation is the first
			// step.
			if(nSelectNation == -1)
			{
				Nation.transform.FindChild("Desc").FindChild("Desc").GetComponent<UILabel>().text = string.Empty;
				nextBtn.isEnabled = false;
			}
			else
			{
				nextBtn.isEnabled = true;
			}
            nextBtn.normalSprite                                                = "game_start_button00";
            nextBtn.transform.FindChild("Label").GetComponent<UILabel>().text   = LangData.Get("Text_1165");

			transform.FindChild("Top").FindChild("DetailTop").FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_1156");
			TipText.text = LangData.Get("Text_1166");
            backBtn.gameObject.SetActive(false);
			break;
		case MainTab.Master:
			Tip.gameObject.SetActive(true);

			for(int i=0; i<4; i++)
			{
                masterBtn[i].isEnabled = (i != nSelectMasterIndex);
                masterBtn[i].transform.FindChild("Hand").gameObject.SetActive(i == nSelectMasterIndex);
			}

			if(nSelectMasterIndex == -1)
			{
				Master.transform.FindChild("Desc").FindChild("Name").GetComponent<UILabel>().text = string.Empty;
				Master.transform.FindChild("Desc").FindChild("Desc").GetComponent<UILabel>().text = string.Empty;
				nextBtn.isEnabled = false;
			}
			else
			{
				nextBtn.isEnabled = true;
			}

            nextBtn.normalSprite = "game_start_button00";
            nextBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1165");

			transform.FindChild("Top").FindChild("DetailTop").FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_1028");
			TipText.text = LangData.Get("Text_1164");
            backBtn.gameObject.SetActive(true);
			break;
		// The NickName tab always starts with an empty field, so a name typed earlier is lost when
		// moving back and forth; Next stays off until OnChange sees a valid name.
		case MainTab.NickName:
			Tip.gameObject.SetActive(false);

			nickInput.value = string.Empty;
			NickName.transform.FindChild("Error").GetComponent<UILabel>().text = string.Empty;

            nextBtn.normalSprite = "game_start_button01";
            nextBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_606");
			nextBtn.isEnabled = false;

			transform.FindChild("Top").FindChild("DetailTop").FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_1158");
			backBtn.gameObject.SetActive(true);
			break;
		}

		// The active tab uses Tap02. Inactive Nation and Master tabs use Tap00, while an inactive
		// NickName tab uses Tap01.
		NationTab.spriteName = (tab == MainTab.Nation) ? "game_start_Tap02" : "game_start_Tap00";
		MasterTab.spriteName = (tab == MainTab.Master) ? "game_start_Tap02" : "game_start_Tap00";
		NickNameTab.spriteName = (tab == MainTab.NickName) ? "game_start_Tap02" : "game_start_Tap01";

		Nation.SetActive(tab == MainTab.Nation);
		Master.SetActive(tab == MainTab.Master);
		NickName.SetActive(tab == MainTab.NickName);
	}
	
	/// <summary>
	/// Steps back one tab and returns false. On the Nation tab nothing changes and true is
	/// returned, leaving the key to the caller.
	/// </summary>
	public bool OnEscapekey()
	{
		if(_mainTab == MainTab.NickName)
		{
			ChangeMainTab(MainTab.Master);

			return false;
		}
		else if(_mainTab == MainTab.Master)
		{
			ChangeMainTab(MainTab.Nation);

			return false;
		}

		return true;
	}
}
