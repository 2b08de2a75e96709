/*
 * Shows a single-instance popup that spends gold to turn a monster's collected pieces into a hero,
 * then plays an effect and shows the new hero. Callers open it with SetActive(true, index, menu):
 * this creates the prefab, stores the chosen monster index and the menu to return to, and Start
 * then fills the card from MobData and TrainingProductionData. Pressing yes checks gold, starts
 * the effect and a coroutine that sends the request partway through it. Result then swaps in the
 * after-popup and a 3D model of the hero. The isEffecting flag, read by Back, spans from that
 * press until Result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>충원</summary>
public class UIManufacture : MonoBehaviour {
    //--------------------------------------------------
    static UIManufacture s_inst = null;
    /// <summary>
    /// Creates the prefab on first use but returns s_inst, which is only assigned when the new
    /// object's OnEnable runs; if the instance does not get enabled, this returns null.
    /// </summary>
    static UIManufacture Inst {
        get {
            if(s_inst == null) {
                GameObject obj = Instantiate(Resources.Load("UI/UIManufacture", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
                obj.name = "UIManufacture";
                CFunc.UIChildAttach(obj);
                obj.transform.localPosition = Vector3.one;
                obj.transform.localScale = Vector3.one;
            }

            return s_inst;
        }
    }
    //--------------------------------------------------
    public static UIManufacture GetInst() {
        return s_inst;
    }
    //--------------------------------------------------
    void OnEnable() {
        // Setting the static here, not in the getter, is what makes Inst and GetInst see the live
        // instance.
        s_inst = this;
    }
    //--------------------------------------------------
    void OnDisable() {
        // pHero and effectResult are owned by this popup, so they are removed with it rather than
        // left in the scene.
        if(pHero) DestroyImmediate(pHero);
        if(effectResult) Destroy(effectResult);
        // The top bar was hidden when the effect started; it is shown again on close, except in
        // the battle zone.
        if (SingletonMono<Managers>.I.Map.CurrentMapType != EUtil.MapType.BattleZone)
            CFunc.GetHUDC().TopInfos.gameObject.SetActive(true);

        s_inst = null;

        Resources.UnloadUnusedAssets(); // 텍스쳐 재할당 시킨부분을 삭제처리한다.
    }
    //--------------------------------------------------
    public static bool GetActive() {
        if(s_inst == null) return false;

        return s_inst.gameObject.activeSelf;
    }
    //--------------------------------------------------
    public static void SetActive(bool bActive, int SelectMobIndex, UIManager.UICommand BeforeMenu) {
        // Opening sets the index and previous menu before activation, so Start, which runs after
        // this call, reads the right SelectMobIndex in SettingData.
        UIManufacture ref_obj = null;
        if(bActive) {
            ref_obj = Inst;

            ref_obj.SelectMobIndex = SelectMobIndex;
            ref_obj.pBeforeMenu = BeforeMenu;

            ref_obj.gameObject.SetActive(bActive);
        } else {
            ref_obj = s_inst;
            if(ref_obj) {
                // Deactivating first runs OnDisable's cleanup before the object is destroyed.
                if(ref_obj.gameObject.activeSelf) {
                    ref_obj.gameObject.SetActive(bActive);
                }

                Destroy(ref_obj.gameObject);
            }
        }
    }
    //--------------------------------------------------
    public Transform DetailTop = null;
    public Transform popup     = null;
    public Transform afterpopup= null;
	public Transform tYes= null;
	public Transform tNo= null;

    /// <summary>
    /// Stays -1 until SetActive stores the chosen monster's index.
    /// </summary>
    int SelectMobIndex              = -1;
    /// <summary>
    /// None means there is no previous menu, so closing shuts all menus instead of going back.
    /// </summary>
    UIManager.UICommand pBeforeMenu = UIManager.UICommand.None;
    GameObject pHero                = null;
	GameObject effectResult               = null;

    //--------------------------------------------------
    void Start() {
        InitString();
        SettingData();

        // The confirm popup starts visible and the result panel hidden; Result reverses this.
        popup.gameObject.SetActive(true);
        afterpopup.gameObject.SetActive(false);
    }
    //--------------------------------------------------
    void InitString() {
        popup.FindChild("Label01").GetComponent<UILabel>().text = LangData.Get("Text_793");
        afterpopup.FindChild("btn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_794");
        tYes.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1129");
        tNo.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1130");
    }
    //--------------------------------------------------
    TrainingProductionData.TrainingProductionInfo? tInfo;
    void SettingData() {
        MobData.MobInfo mInfo = (MobData.I.GetMobInfo(SelectMobIndex)).Value;
        tInfo = TrainingProductionData.I.GetTrainingProductionInfo(SelectMobIndex);

        Transform card = popup.FindChild("card");
        Transform main = card.transform.FindChild("main");
        main.gameObject.SetActive(true);

        //몹정보 출력
        Texture texTemp = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + mInfo.Icon);
        main.FindChild("Image").GetComponent<UITexture>().mainTexture = texTemp;

        main.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(mInfo.eProperty);

        int iCardCount = SingletonMono<Managers>.I.UserInfo.GetBookHeroPieceCnt(mInfo.Index);
        // Shows owned pieces over required pieces; with 12 pieces and a requirement of 30 the
        // label reads "12/30".
        main.FindChild("Info1").FindChild("Label").GetComponent<UILabel>().text = iCardCount.ToString() + "/" + tInfo.Value.RequirValues;
        main.FindChild("Info1").FindChild("Label").GetComponent<UILabel>().color = Color.green;

        Transform trRating = main.FindChild("Stars");
        // There are seven star objects named "0" to "6". Those below Rating are shown, so Rating 3
        // shows 0, 1 and 2 and hides 3 to 6.
        for(int i = 0; i < 7; i++) {
            if(i < mInfo.Rating) {
                trRating.FindChild(i.ToString()).gameObject.SetActive(true);
            } else {
                trRating.FindChild(i.ToString()).gameObject.SetActive(false);
            }
        }

        //재화
        popup.FindChild("Label00").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_795"), LangData.Get(mInfo.Name));
		// The gold cost is shown on the yes button and checked again when it is pressed.
		tYes.FindChild("Count").GetComponent<UILabel>().text = tInfo.Value.RequirGold.ToString();
    }
    //--------------------------------------------------
    bool isEffecting = false;
    void Update() {
    }
    //--------------------------------------------------
    public void OnBtnClick() {
        // One handler serves both buttons and tells them apart by the name of the pressed
        // UIButton.
        if(UIButton.current.name.Equals("yes")) {
            //--------------------
            // 충원
            //--------------------
            if(tInfo == null) return;

            // With too little gold, nothing is spent. A yes/no popup offers the shop's charge tab
            // instead.
            if(SingletonMono<Managers>.I.UserInfo.Gold < tInfo.Value.RequirGold) {
                PopupManager.P.ShowPopup(
                    EUtil.PopType.YesNo,
                    EUtil.PopupID.MakeCard,
                    LangData.Get("Text_419"),
                    LangData.Get("Text_1173"),
                    (bool result) =>
                    {
                        if (result == true)
                        {

                            CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Charge;
                            CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
                        }
                    },
                    string.Empty,
                    string.Empty,
                    string.Empty
                    );
                return;
            }

            // Blocks Back until Result clears it.
            isEffecting = true;
            //이펙트 출력
            GameObject effect = Instantiate(Resources.Load("Effect/evolution")) as GameObject;
            DeleteTime delTime = effect.GetComponent<DeleteTime>();
            // The coroutine is timed from the effect's own lifetime, so the request and the
            // completion effect line up with the animation.
            StartCoroutine(evolutioneffectend(delTime.m_fLifeTime));
            popup.gameObject.SetActive(false);

            // The back button is hidden during the effect and restored in Result.
            CFunc.GetUICM().backButton.SetActive(false);

            CFunc.GetHUDC().TopInfos.gameObject.SetActive(false);
        } else if(UIButton.current.name.Equals("no")) {
            //--------------------
			// 닫기
			//--------------------
			if(pBeforeMenu != UIManager.UICommand.None) {
				CFunc.GetUICM().SetUICommand(pBeforeMenu, EUtil.MainUIMode.TopMenu);
			} else {
				CFunc.GetUICM().AllClose(UIManager.CloseMenuType.None);
                // With no previous menu, all menus are closed and UIResultPiece is re-enabled.
                UIResultPiece.GetInst().isEnableCheck(true, true);
            }

            Destroy(gameObject);
        }
    }
    //--------------------------------------------------
    IEnumerator evolutioneffectend(float fTime) {
        // 충원 이펙트가 진행되고있는 시간까지만 기다림.

        yield return new WaitForSeconds(fTime - 4.2f);
        // The request is sent 4.2 seconds before the effect ends. With a lifetime of 6 seconds it
        // goes at 1.8 seconds and the completion effect appears at 2.1 seconds.
        SingletonMono<Managers>.I.Web.SendManufacturehero(SelectMobIndex);

        yield return new WaitForSeconds(0.3f);
		// Kept in effectResult so OnDisable can destroy it.
		effectResult = Instantiate(Resources.Load("Effect/evolution_complete")) as GameObject;
		effectResult.transform.localPosition = Vector3.zero;

    }
    //--------------------------------------------------
    public void Result() {
        // Clearing the flag lets Back allow leaving again now that the result is shown.
        isEffecting = false;
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_MaxLevel);
        afterpopup.gameObject.SetActive(true);

        // Any earlier model is removed before a new one is made, so only one hero stays under the
        // 3D point.
        if(pHero) DestroyImmediate(pHero);

        MobData.MobInfo mInfo = (MobData.I.GetMobInfo(SelectMobIndex)).Value;

        string texRating                                            = CFunc.GetRatingTexture(mInfo.Rating);
               afterpopup.FindChild("star").GetComponent<UISprite>().spriteName = texRating;
               afterpopup.FindChild("star").GetComponent<UISprite>().MakePixelPerfect();
               // A new hero always starts at level 1, so the label shows the level text, "1" and
               // the monster name.
               afterpopup.FindChild("Label").GetComponent<UILabel>().text       = LangData.Get("Text_Level") + "1 " + LangData.Get(mInfo.Name);


        //캐릭터 생성후 백그라운드에 출력.
        pHero                                = SingletonMono<Managers>.I.Mob.CreateHUDHero(SelectMobIndex);

        Transform trUI3DPoint                = CFunc.GetUI3DPoint();
        // Moves the shared 3D anchor so the hero stands in view behind the UI.
        trUI3DPoint.transform.localPosition  = new Vector3(0, -6f, 15f);
        pHero.transform.parent               = trUI3DPoint;
        pHero.transform.localPosition        = Vector3.zero;
        pHero.GetComponent<CapsuleCollider>().radius = 2.0f;
        pHero.GetComponent<CapsuleCollider>().height = 6.0f;
        // The model is drawn at half its table size; Size 2 gives a scale of 1.
        pHero.transform.localScale           = new Vector3(mInfo.Size * 0.5f, mInfo.Size * 0.5f, mInfo.Size * 0.5f);

        CFunc.GetUICM().backButton.SetActive(true);

        // Refreshes the top bar to show the gold after the purchase, except in the battle zone.
        if (SingletonMono<Managers>.I.Map.CurrentMapType != EUtil.MapType.BattleZone)
            CFunc.GetHUDC().TopInfos.SetValueUpdate();
    }
    //--------------------------------------------------
	public bool Back() {
		// Returns false while the effect runs, so the caller should not close the popup before
		// Result.
		if(isEffecting) return false;

		return true;
	}
};
