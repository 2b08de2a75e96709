/*
 * Shows a duel result popup with the player's ranking, score and weekly reward. The static
 * SetActive(true) builds it from the UI/UIPvpEndPopup prefab, and SetActive(false) or its close
 * button destroys it. The live component owns the static reference: OnEnable stores it and
 * OnDisable clears it, so the Inst getter only instantiates the prefab and reads the reference
 * back. Start fills every label from the language table and the user's BeforeDuel values, hides
 * the main panel, then starts a coroutine that plays an effect and reveals the panel a quarter
 * second later.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIPvpEndPopup : MonoBehaviour
{
    private static UIPvpEndPopup s_inst;
    private static UIPvpEndPopup Inst
    {
        get{
            if(s_inst == null){
                // Instantiate runs OnEnable on an active prefab, which sets s_inst before this
                // getter returns it, so the prefab must be saved active for the getter to return
                // the new popup.
                GameObject prefab = Instantiate(Resources.Load("UI/UIPvpEndPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
                prefab.name = "UIPvpEndPopup";
                
                CFunc.UIChildAttach(prefab);
                prefab.gameObject.transform.localPosition = new Vector3(0,0,0);
                prefab.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
    void OnEnable(){
        s_inst = this;
    }
    void OnDisable(){

        // Clearing here rather than in OnDestroy makes GetActive and GetInst report no popup as
        // soon as it is deactivated.
        s_inst = null;

        Resources.UnloadUnusedAssets();
    }      	

    public static bool GetActive(){
        if(s_inst == null) {
            return false;
        }
        
        return s_inst.gameObject.activeSelf;
    }
    
    public static void SetActive(bool bActive){
        UIPvpEndPopup inst = null;
        if(bActive){
            inst = Inst;
        }
        else{
            inst = s_inst;
            if(inst){
                // Deactivating first fires OnDisable at once, while Destroy only takes effect at
                // the end of the frame.
                if(inst.gameObject.activeSelf){
                    inst.gameObject.SetActive(false);
                }
                Destroy(inst.gameObject);
            }
        }
    }
    
    public static UIPvpEndPopup GetInst(){ 
        return s_inst;
    }

    void Start () {
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Popup);
        Transform main = transform.FindChild("main");
		main.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_631");
        main.FindChild("Desc").GetComponent<UILabel>().text = LangData.Get("Text_632");
        
        main.FindChild("CloseBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_48");
        
        Transform rankTr = main.FindChild("Rank");
        rankTr.FindChild("Name").GetComponent<UILabel>().text = LangData.Get("Text_318");
        rankTr.FindChild("Value").GetComponent<UILabel>().text = string.Format("{0}{1}({2}%)",SingletonMono<Managers>.I.UserInfo.BeforeDuelRanking,SingletonMono<Managers>.I.UserInfo.BeforeDuelPercent, LangData.Get("Text_1089"));
        
        Transform scoreTr = main.FindChild("DuelScore");
        scoreTr.FindChild("Name").GetComponent<UILabel>().text = LangData.Get("Text_567");
        // With a score of 1500 the value reads "1500 " followed by the Text_1090 string.
        scoreTr.FindChild("Value").GetComponent<UILabel>().text = string.Format("{0} {1}",SingletonMono<Managers>.I.UserInfo.BeforeDuelScore,LangData.Get("Text_1090"));

        Transform rewardTr = main.FindChild("Reward");
        rewardTr.FindChild("Name").GetComponent<UILabel>().text = LangData.Get("Text_633");
        rewardTr.FindChild("Label").GetComponent<UILabel>().text = string.Format("{0} {1}",LangData.Get("Text_1089"),SingletonMono<Managers>.I.UserInfo.BeforeDuelRanking);

        // The grade selects the weekly reward row, and .Value throws InvalidOperationException
        // when no row or reward info is found for it. PrizeDatas also needs at least two entries
        // for the labels below.
        DuelWeeklyRewardData.DuelWeeklyRewardInfo? rewardInfo = DuelWeeklyRewardData.I.GetDuelWeeklyRewardInfo(SingletonMono<Managers>.I.UserInfo.BeforeDuelGrade);
        RewardData.RewardInfo? prizeInfo = RewardData.I.GetRewardInfo(rewardInfo.Value.RewardIndex);
        // Prize slot 0 fills the Jalsanix label and slot 1 fills the Fame label, so the order of
        // PrizeDatas matters.
        rewardTr.FindChild("Jalsanix").FindChild("Label").GetComponent<UILabel>().text = prizeInfo.Value.PrizeDatas[0].Value.ToString();
        rewardTr.FindChild("Fame").FindChild("Label").GetComponent<UILabel>().text = prizeInfo.Value.PrizeDatas[1].Value.ToString();
        // Kept hidden until ShowPopup reveals it, so the effect plays before the content appears.
        main.gameObject.SetActive(false);

        StartCoroutine(ShowPopup());
	}

    IEnumerator ShowPopup() {
        GameObject effect = Instantiate(Resources.Load("Effect/ui_popup", typeof(GameObject))) as GameObject;
        effect.name = "ui_popup";
        effect.transform.parent = transform;
        effect.transform.localScale = Vector3.one;
        effect.transform.localPosition = Vector3.zero;

        // WaitForSeconds counts scaled time, so the reveal depends on Time.timeScale.
        yield return new WaitForSeconds(0.25f);
        transform.FindChild("main").gameObject.SetActive(true);
    }
    void Update () {
	
	}
    public void OnBtnClick()
    {
        // Only CloseBtn is handled, and closing destroys the popup rather than hiding it, so the
        // next SetActive(true) loads the prefab again.
        if(UIButton.current.name.Equals("CloseBtn")){
            SetActive(false);
        }
    }
}
