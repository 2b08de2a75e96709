/*
 * Shows a result popup after an item is obtained, either as a detail panel for one item or as a
 * random-box card reveal, and sends the player to the shop or mailbox when it is closed. The
 * static SetActive gets an instance through the lazy Inst getter and then stores the item index,
 * effect type and random-box flag. Start runs after that and uses those fields to choose between
 * filling the info panel and showing the open button. OnEnable and OnDisable keep s_inst pointing
 * at the enabled instance. OnBtnClick and OnEscapeKey share the same close-and-navigate steps.
 */
using UnityEngine;

public class UIItemEffect : MonoBehaviour
{
    /// <summary>
    /// Assigned in OnEnable and cleared in OnDisable, so it is non-null only while an instance is
    /// enabled.
    /// </summary>
    private static UIItemEffect s_inst = null;
	
	public Transform conBtn;
	public Transform openBtn;
	public Transform info;
    /// <summary>
    /// Chooses between single-item detail mode and random-box mode; it must be set before Start
    /// runs, since Start reads it once.
    /// </summary>
    private bool IsRandomBox = false;

    EUtil.RandomBoxEffectType e;
    private int itemIndex = -1;
    /// <summary>
    /// Running total kept by PlusNum; only an exact value of 5 triggers the button swap.
    /// </summary>
    private int Num = 0;

    private static UIItemEffect Inst
    {
        get
        {
            if (s_inst == null)
            {
                // When the prefab is saved active, Instantiate runs OnEnable at once, which
                // assigns s_inst, so the getter returns s_inst rather than obj.
                GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIItemEffect", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                obj.name = ("UIItemEffect");
                CFunc.UIChildAttach(obj);
                obj.gameObject.transform.localPosition = new Vector3(0, 0, -(200));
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
        // Releases assets that are no longer referenced once the popup is disabled.
        Resources.UnloadUnusedAssets();
    }

    public static UIItemEffect GetInst()
    {
        return s_inst;
    }

    public static bool GetActive()
    {
        // Because OnDisable clears s_inst, a non-null s_inst already means an enabled instance.
        if (s_inst == null)
            return false;
        
        return s_inst.gameObject.activeSelf;
    }

    void Start()
    {
		// The confirm button starts hidden. In single-item mode EndAni shows it, and in random-box
		// mode PlusNum shows it.
		conBtn.gameObject.SetActive (false);
		conBtn.FindChild ("Label").GetComponent<UILabel>().text = LangData.Get ("Text_48");
		openBtn.FindChild ("Label").GetComponent<UILabel>().text = LangData.Get ("Text_981");
		if (!IsRandomBox) 
		{
			openBtn.gameObject.SetActive (false);
			InitData ();	
		} 
		else 
		{
			info.gameObject.SetActive (false);
			openBtn.gameObject.SetActive (true);	
		}
    }

	/// <summary>
	/// Fills the info panel from the user's item at itemIndex. Child labels named "0" to "4" hold
	/// ability lines, and all five are cleared first. Regular abilities fill from "0" and passive
	/// abilities from "2". For example, one regular ability and two passives fill "0", "2" and "3",
	/// leaving "1" and "4" blank.
	/// </summary>
	void InitData()
	{
		Item item = Managers.I.UserInfo.GetItem (itemIndex);
		EUtil.ItemRating itemRating = item.Rating;
		info.FindChild("Name").GetComponent<UILabel>().text = LangData.Get(item.Name);
		// The texture name is the item index followed by "_0", so index 1203 loads "1203_0".
		Texture texture = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.itemimage,item.Index+"_0");
     	info.FindChild ("Image").GetComponent<UITexture>().mainTexture = texture;
		UISprite sprite = info.FindChild("Star").GetComponent<UISprite>();
		sprite.spriteName = CFunc.GetRatingSpriteName(itemRating);
		sprite.MakePixelPerfect();

        string color = string.Empty;
		for(int i=0;i<5;++i)
			info.FindChild (i.ToString ()).GetComponent<UILabel> ().text = string.Empty;
		for(int i=0;i<item.AbilitySets.Count;++i)	
		{
			info.FindChild (i.ToString ()).gameObject.SetActive (true);
			color = CFunc.ItemRateColor(item.AbilitySets[i].Rarity);
			// A percent sign is added when the add type is PercentInc, or when the stat is
			// CriPercent, CriResist, Accuracy, Avoid or CriDamage whatever its add type. An
			// Accuracy value of 5 therefore shows "+5%", while a flat stat outside that list shows
			// "+5".
			if(item.AbilitySets[i].AddType == EUtil.ItemAddType.PercentInc 
			|| item.AbilitySets[i].StatCategory == EUtil.ItemAbility.CriPercent
			|| item.AbilitySets[i].StatCategory == EUtil.ItemAbility.CriResist
			|| item.AbilitySets[i].StatCategory == EUtil.ItemAbility.Accuracy
			|| item.AbilitySets[i].StatCategory == EUtil.ItemAbility.Avoid
			|| item.AbilitySets[i].StatCategory == EUtil.ItemAbility.CriDamage)
			{//# { v1 } { v2 } + { v3 }%def.
				info.FindChild(i.ToString()).GetComponent<UILabel>().text = string.Format("{0} {1} +{2}%",color,CFunc.GetItemAbility(item.AbilitySets[i].StatCategory),item.AbilitySets[i].AddValue);	
			}
			else
			{
				info.FindChild(i.ToString()).GetComponent<UILabel>().text = string.Format("{0} {1} +{2}",color,CFunc.GetItemAbility(item.AbilitySets[i].StatCategory),item.AbilitySets[i].AddValue);	
			}
		}
		for (int i = 0; i < item.PassiveAbilitySets.Count; ++i) 
		{
			// Passive lines are offset by 2, so passive i goes to the label named (i+2).
			info.FindChild ((i+2).ToString ()).gameObject.SetActive (true);
			color = CFunc.ItemRateColor(item.PassiveAbilitySets[i].Rarity);
			if(item.PassiveAbilitySets[i].AddType == EUtil.ItemAddType.PercentInc 
			|| item.PassiveAbilitySets[i].StatCategory == EUtil.ItemAbility.CriPercent
			|| item.PassiveAbilitySets[i].StatCategory == EUtil.ItemAbility.CriResist
			|| item.PassiveAbilitySets[i].StatCategory == EUtil.ItemAbility.Accuracy
			|| item.PassiveAbilitySets[i].StatCategory == EUtil.ItemAbility.Avoid
			|| item.PassiveAbilitySets[i].StatCategory == EUtil.ItemAbility.CriDamage)
			{//# { v1 } { v2 } + { v3 }%def.
				info.FindChild((i+2).ToString()).GetComponent<UILabel>().text = string.Format("{0} {1} +{2}%",color,CFunc.GetItemAbility(item.PassiveAbilitySets[i].StatCategory),item.PassiveAbilitySets[i].AddValue);	
			}
			else
			{
				info.FindChild((i+2).ToString()).GetComponent<UILabel>().text = string.Format("{0} {1} +{2}",color,CFunc.GetItemAbility(item.PassiveAbilitySets[i].StatCategory),item.PassiveAbilitySets[i].AddValue);	
			}
		}
		
		info.FindChild("Bg0").GetComponent<UISprite> ().spriteName = "item_box";
	}


	

    // Update is called once per frame
    void Update()
    {

    }

	/// <summary>
	/// Acts only in single-item mode; in random-box mode the confirm button is shown by PlusNum
	/// instead.
	/// </summary>
	public void EndAni()
	{
		if(!IsRandomBox)
			conBtn.gameObject.SetActive (true);
	}

	/// <summary>
	/// Adds i to Num and returns the new total. Five calls with 1 give 1, 2, 3, 4 and 5, and the
	/// fifth call hides the open button and shows confirm.
	/// </summary>
	public int PlusNum(int i)
	{
		Num += i;
		if (Num == 5) 
		{
			openBtn.gameObject.SetActive (false);
			conBtn.gameObject.SetActive (true);
		}
		return Num;
	}

    /// <summary>
    /// With bActive true, Inst instantiates only when no instance is enabled, so an existing
    /// instance is reused and only its fields change; Start does not run again. With bActive false,
    /// the instance is deactivated, which clears s_inst, and is then destroyed.
    /// </summary>
    public static void SetActive(bool bActive, bool IsRandomBox, int itemIndex, EUtil.RandomBoxEffectType e)
    {
        UIItemEffect inst = null;
     
        if (bActive)
        {
            inst = UIItemEffect.Inst;
            inst.itemIndex = itemIndex;
            inst.e = e;
            inst.IsRandomBox = IsRandomBox;
        }
        else
        {
            inst = UIItemEffect.s_inst;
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
    /// 버튼이 눌린경우 이벤트 처리.
    /// </summary>
    public void OnBtnClick()
    {
        // Dispatches on the name of the NGUI button that raised the click.
        if (UIButton.current.gameObject.name.Equals("conformBtn"))
        {
			if(!IsRandomBox)
			{
                // Single-item close: a Shop effect type opens SpecialShop, and any other type
                // opens the mailbox on tab 1.
                CFunc.GetUICM().backButton.SetActive(true);
                if (e == EUtil.RandomBoxEffectType.Shop)
                {
                    CFunc.GetUICM().SetUICommand(UIManager.UICommand.SpecialShop, EUtil.MainUIMode.TopMenu);
                }
                else
                {
                    CFunc.GetUICM().SelectPostBoxTab = 1;
                    CFunc.GetUICM().SetUICommand(UIManager.UICommand.MailBox, EUtil.MainUIMode.TopMenu);
                }

                GameObject effect = GameObject.Find("StickerEffect");
                if (effect != null)
                {
                    Destroy(effect);
                }
			}
			else
			{
				// Random-box close first removes the scene objects "scap_st5", "scap_op1" to
				// "scap_op5" and "StickerEffect" by name.
				GameObject obj = GameObject.Find("scap_st5");
                if (obj != null)
                {
                    Destroy(obj);
                }
				for(int i = 1; i <= 5; ++i)
				{
					GameObject op = GameObject.Find("scap_op" + i);
                    if (op != null)
                    {
                        Destroy(op);
                    }
				}
                GameObject effect = GameObject.Find("StickerEffect");
                if (effect != null)
                {
                    Destroy(effect);
                }
				if(e == EUtil.RandomBoxEffectType.Shop)
				{
					// Once the play count reaches the maximum, the shop opens on its random-box
					// tab and both counters are reset to zero. Otherwise EffectMgr.RandomBoxPlay
					// is called and no menu is opened.
					if(SingletonMono<Managers>.I.EffectMgr.RandomBoxPlayCount >= SingletonMono<Managers>.I.EffectMgr.RandomBoxMaxCount)
					{
						CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.RandomBox;
						CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
                        SingletonMono<Managers>.I.EffectMgr.RandomBoxPlayCount = 0;
                        SingletonMono<Managers>.I.EffectMgr.RandomBoxMaxCount = 0;
						CFunc.GetUICM().backButton.SetActive(true);
					}
					else
					{
						SingletonMono<Managers>.I.EffectMgr.RandomBoxPlay();
					}
					
				}
				else
				{
					CFunc.GetUICM().SelectPostBoxTab = 1;
                    CFunc.GetUICM().SetUICommand(UIManager.UICommand.MailBox, EUtil.MainUIMode.TopMenu);


                    CFunc.GetUICM().backButton.SetActive(true);
				}
				

			}
			
            // Every confirm path ends here, after navigation; destroying the popup also runs
            // OnDisable, which clears s_inst.
            Destroy(this.gameObject);
        }
        else if (UIButton.current.gameObject.name.Equals("openBtn"))
        {
			GameObject obj = GameObject.Find("scap_st5");
			// Calls SetCard on every PickEvent found under "scap_st5".
			PickEvent[] events = obj.GetComponentsInChildren<PickEvent>();
			foreach(PickEvent e in events)
			{
				e.SetCard();
			}
			
        }
        else if (UIButton.current.gameObject.name.Equals("replay"))
        {
			// The replay button does nothing here.
			return;
        }

    }

    /// <summary>
    /// Keyboard ESC 눌린경우 buttonClick 이벤트 처리.
    /// </summary>
    public void OnEscapeKey()
    {
		// The escape key copies the button handlers and picks one by which button is visible:
		// confirm when it is active, otherwise open. When neither button is visible, the key does
		// nothing.
		if (conBtn.gameObject.activeSelf)
        {
			if(!IsRandomBox)
			{
                CFunc.GetUICM().backButton.SetActive(true);
                if (e == EUtil.RandomBoxEffectType.Shop)
                {
                    CFunc.GetUICM().SetUICommand(UIManager.UICommand.SpecialShop, EUtil.MainUIMode.TopMenu);
                }
                else
                {
                    CFunc.GetUICM().SelectPostBoxTab = 1;
                    CFunc.GetUICM().SetUICommand(UIManager.UICommand.MailBox, EUtil.MainUIMode.TopMenu);
                }

                GameObject effect = GameObject.Find("StickerEffect");
                if (effect != null)
                {
                    Destroy(effect);
                }
			}
			else
			{
				GameObject obj = GameObject.Find("scap_st5");
                if (obj != null)
                {
                    Destroy(obj);
                }
				for(int i = 1; i <= 5; ++i)
				{
					GameObject op = GameObject.Find("scap_op" + i);
                    if (op != null)
                    {
                        Destroy(op);
                    }
				}
                GameObject effect = GameObject.Find("StickerEffect");
                if (effect != null)
                {
                    Destroy(effect);
                }
				if(e == EUtil.RandomBoxEffectType.Shop)
				{
					if(SingletonMono<Managers>.I.EffectMgr.RandomBoxPlayCount >= SingletonMono<Managers>.I.EffectMgr.RandomBoxMaxCount)
					{
						CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.RandomBox;
						CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
                        SingletonMono<Managers>.I.EffectMgr.RandomBoxPlayCount = 0;
                        SingletonMono<Managers>.I.EffectMgr.RandomBoxMaxCount = 0;
						CFunc.GetUICM().backButton.SetActive(true);
					}
					else
					{
						SingletonMono<Managers>.I.EffectMgr.RandomBoxPlay();
					}
					
				}
				else
				{
					CFunc.GetUICM().SelectPostBoxTab = 1;
                    CFunc.GetUICM().SetUICommand(UIManager.UICommand.MailBox, EUtil.MainUIMode.TopMenu);
                    CFunc.GetUICM().backButton.SetActive(true);
				}
				

			}
			
            Destroy(this.gameObject);
        }
		else if(openBtn.gameObject.activeSelf)
		{
			// Same card reveal as the open button: SetCard on each PickEvent under "scap_st5".
			GameObject obj = GameObject.Find("scap_st5");
			PickEvent[] events = obj.GetComponentsInChildren<PickEvent>();
			foreach(PickEvent e in events)
			{
				e.SetCard();
			}
			
		}
    }
}
