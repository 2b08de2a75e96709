/*
 * Shows a popup with the details of one battle unit (Body): its icon, element, level, rating, HP
 * bar, and up to six active buffs and six debuffs. One instance is tracked in s_inst, which
 * OnEnable sets and OnDisable clears. SetActive(true, body) creates the popup from the
 * UI/UIBattleInfoDetail prefab if needed and stores the body. Start then fills the title labels
 * and calls InitData, which reads that body. SetActive(false) or the close button destroys the
 * popup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIBattleInfoDetail : MonoBehaviour 
{
	private static UIBattleInfoDetail s_inst;

	public Transform info;
	Transform Center;

	private Body _selectBody;
	public Body selectBody { get { return _selectBody; } }
	/// <summary>
	/// When no instance exists, instantiates the prefab and attaches it under the UI root. The
	/// return value relies on the new object's OnEnable having set s_inst during Instantiate.
	/// </summary>
	private static UIBattleInfoDetail Inst
	{
		get
		{
			if (s_inst == null) {
				GameObject obj = (GameObject)GameObject.Instantiate((GameObject)Resources.Load("UI/UIBattleInfoDetail", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				obj.name = "UIBattleInfoDetail";
				CFunc.UIChildAttach(obj);
				obj.gameObject.transform.localPosition = new Vector3(0, 0, 0);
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
		// Clearing here rather than on destroy means GetActive and Inst report no instance as soon
		// as the popup is deactivated.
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
	public static void SetActive(bool bActive,Body pSelectBody = null)
	{
		UIBattleInfoDetail isPopupUI = null;
		if (bActive == true)
		{
			isPopupUI = UIBattleInfoDetail.Inst;
			// This is assigned after Instantiate but is still in time, because Start, which calls
			// InitData, runs later, before the object's first Update.
			isPopupUI._selectBody = pSelectBody;
		}else {
			isPopupUI = s_inst;
			if (isPopupUI)
			{
				if (isPopupUI.gameObject.activeSelf == true)  {
					// Deactivating first runs OnDisable at once, so s_inst is cleared now instead
					// of when Destroy completes at the end of the frame.
					isPopupUI.gameObject.SetActive(false);
				}
				Destroy(isPopupUI.gameObject);
			}
		}
	}

		
	public static UIBattleInfoDetail GetInst()
	{
		return s_inst;
	}

	// Use this for initialization
	void Start () 
	{
		Center = transform.FindChild("Center");

		Center.FindChild("title0").GetComponent<UILabel>().text = LangData.Get("Text_721");
		Center.FindChild("title1").GetComponent<UILabel>().text = LangData.Get("Text_720");

		InitData();
	}

	private void InitData()
	{
		// With no body, the two title labels set in Start are the only content filled in.
		if(_selectBody == null)
		{
			return;
		}

		// Reading .Value throws if the unit's data index has no MobInfo.
		MobData.MobInfo mInfo = MobData.I.GetMobInfo(_selectBody.Stat.MyData.Index).Value;
		Texture icon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage,"Mon" + _selectBody.Stat.MyData.Icon);

		Transform mainTrm = info.FindChild("main");
		mainTrm.FindChild("Image").GetComponent<UITexture>().mainTexture = icon;
		mainTrm.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(mInfo.eProperty);
		mainTrm.FindChild("Level").GetComponent<UILabel>().text = string.Format("Lv.{0} {1}",_selectBody.Stat.Level,LangData.Get(_selectBody.Stat.MyData.Name));

		// Only hero units get a level colour: red at or above the basic max level, white below it.
		// For other units the prefab's colour stays.
		if(_selectBody.Hero)
		{
			if(_selectBody.Stat.Level >= EtcData.MonsterBasicMAXLevel)
			{
				mainTrm.FindChild("Level").GetComponent<UILabel>().color = Color.red;
			}
			else
			{
				mainTrm.FindChild("Level").GetComponent<UILabel>().color = Color.white;
			}
		}

		mainTrm.FindChild("Star").FindChild("Label").GetComponent<UILabel>().text = mInfo.Rating.ToString();

		float hp = _selectBody.Stat.HP;
		float maxhp = _selectBody.Stat.MaxHP;
		// Fraction of HP left. For example, 45 of 150 gives 0.3, which drives both the slider and
		// the bar sprite.
		float per = hp/maxhp;
		mainTrm.FindChild("Hpbar").GetComponent<UISlider>().value = per;
		SetHPTextureChange(mainTrm.FindChild("Hpbar").FindChild("Foreground").GetComponent<UISprite>(),per);

		List<State.BuffState> buff = new List<State.BuffState>();
		List<State.BuffState> debuff = new List<State.BuffState>();
		for(int i = 0; i < _selectBody.Stat.BuffStates.Count; i++)
		{
			State.BuffState bs = _selectBody.Stat.BuffStates[i];
			// States whose TurnCheck is None are skipped. States whose kind is neither Buff nor
			// Debuff are dropped.
			if(bs.buffData.TurnCheck != EUtil.BuffTurnCheck.None)
			{
				if(bs.buffData.BuffEffectKind == EUtil.BuffEffectKind.Buff)
				{
					buff.Add(bs);
				}
				else if(bs.buffData.BuffEffectKind == EUtil.BuffEffectKind.Debuff)
				{
					debuff.Add(bs);
				}
			}
		}

		Transform buffTrm = transform.FindChild("Center").FindChild("buff");
		UIPanel buff_Panel = buffTrm.FindChild("Panel").GetComponent<UIPanel>();
		// The prefab holds six icon and text slots. Entries past the sixth are not shown, and
		// unused slots stop scrolling and are hidden.
		for(int i = 0; i < 6; i++)
		{
			UILabel label = buff_Panel.transform.FindChild(string.Format("Text{0}", i)).GetComponent<UILabel>();
			Transform icon_trm = buffTrm.FindChild(string.Format("Icon{0}", i));
			if (i < buff.Count)
			{
				icon_trm.gameObject.SetActive(true);
				label.gameObject.SetActive(true);
				// NGUI colour tags print the name in red brackets and the description in white.
				string text = string.Format("[FF0000][{0}][FFFFFF] {1}",LangData.GetBuff(buff[i].buffData.Name),LangData.GetBuff(buff[i].buffData.Desc));
				label.GetComponent<ScrollLabel>().Set(text);
			}
			else
			{
				label.GetComponent<ScrollLabel>().Stop();
				icon_trm.gameObject.SetActive(false);
				label.gameObject.SetActive(false);
			}
		}
		Transform debuffTrm = transform.FindChild("Center").FindChild("debuff");
		UIPanel debuf_panel = debuffTrm.FindChild("Panel").GetComponent<UIPanel>();
		for(int i = 0; i < 6; i++)
		{
			UILabel label = debuf_panel.transform.FindChild(string.Format("Text{0}", i)).GetComponent<UILabel>();
			Transform icon_trm = debuffTrm.FindChild(string.Format("Icon{0}", i));
			if (i < debuff.Count)
			{
				icon_trm.gameObject.SetActive(true);
				label.gameObject.SetActive(true);
				string text = string.Format("[FF0000][{0}][FFFFFF] {1}",LangData.GetBuff(debuff[i].buffData.Name),LangData.GetBuff(debuff[i].buffData.Desc));
				label.GetComponent<ScrollLabel>().Set(text);
			}
			else
			{
				label.GetComponent<ScrollLabel>().Stop();
				icon_trm.gameObject.SetActive(false);
				label.gameObject.SetActive(false);
			}
		}

		buff.Clear();
		debuff.Clear();
	}

	private void SetHPTextureChange(UISprite sp, float hp)
	{
		// Picks the bar sprite by fraction: 1.0 or more gives hp_bar01; 0.3 up to below 1.0 (e.g.
		// 0.5) gives hp_bar02; below 0.3 (e.g. 0.2) gives hp_bar03.
		if(hp >= 1.0f)
		{
			sp.spriteName = "hp_bar01";
		}
		else if(hp < 1.0f && hp >= 0.3f)
		{
			sp.spriteName = "hp_bar02";
		}
		else if(hp < 0.3f)
		{
			sp.spriteName = "hp_bar03";
		}
	}

	// Update is called once per frame
	void Update () 
	{


	}


	public void OnBtnClick()
	{
		// Destroying the popup also runs OnDisable, which clears s_inst.
		if (UIButton.current.gameObject.name.Equals("CloseBtn"))
		{
			Destroy(gameObject);
		}
	}

}
