/*
 * Shows the boss raid damage ranking from Managers.I.UserInfo.BossRaidUserInfos as a scrolling
 * list of prefab rows. SetActive(true, hp) creates the singleton through Inst and stores the
 * boss's total HP. Start then builds the list through InitData and the SetList coroutine, and the
 * coroutine re-lays out the grid at the end of the frame. Each row shows a damage share of that
 * total and two HP bars that step down row by row. The close button or SetActive(false) destroys
 * the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIPopupBossRaidUserList : MonoBehaviour
{
    static UIPopupBossRaidUserList s_inst;

    public UIPanel pPanel;
    UIScrollView pView;
    UIGrid _listGrid;
    Transform Top;
    Transform Center;

    /// <summary>
    /// Total boss HP used as the divisor for every percentage and bar; it is set by SetActive
    /// before Start runs.
    /// </summary>
    float MobTotalHP;

    static UIPopupBossRaidUserList Inst
    {
        get
        {
            // Instantiate on an active prefab runs OnEnable before it returns, which fills s_inst
            // here.
            if (s_inst == null) 
            {
                GameObject uiNew = (GameObject)Instantiate(Resources.Load("UI/UIPopupBossRaidUserList", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                uiNew.name = "UIPopupBossRaidUserList";
                CFunc.UIChildAttach(uiNew);
                uiNew.gameObject.transform.localPosition = new Vector3(0f , 0f ,0f);
                uiNew.gameObject.transform.localScale = new Vector3 (1,1,1);
            }
            
            return s_inst;
        }
    }	

    private void OnEnable() 
    {
        s_inst = this;
    }

    private void OnDisable() 
    {
        s_inst = null;
	    Resources.UnloadUnusedAssets();
    }

    public static UIPopupBossRaidUserList GetInst()
    {
        return s_inst;
    }
    
    public static bool GetActive()
    {
        if (s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }

    void AllDelete()
    {
        // Guarded because _listGrid is only found in InitData, and the close button could be
        // pressed before then.
        if (_listGrid)
        {
            foreach (Transform t in _listGrid.transform)
                Destroy(t.gameObject);
        }
    }

    void Start()
    {
        InitData();
    }

    void InitData()
    {
        transform.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_1037");
        transform.FindChild("closeBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_48");

        // The grid and scroll view are looked up from pPanel, so the prefab must nest a UIGrid
        // under that panel.
        _listGrid = pPanel.GetComponentInChildren<UIGrid>();
        pView = pPanel.GetComponent<UIScrollView>();

        StartCoroutine(SetList());
    }

    IEnumerator SetList()
    {
        AllDelete();

        // Running remainder of boss HP, reduced by each row's hit in list order.
        float TempBossHp = MobTotalHP;
        // More than 10 entries gives one row per entry; 10 or fewer always gives exactly 10 rows,
        // with placeholder rows after the real ones.
        if (Managers.I.UserInfo.BossRaidUserInfos.Count > 10)
        {
            for (int i = 0; i < Managers.I.UserInfo.BossRaidUserInfos.Count; ++i)
            {
                var data = Managers.I.UserInfo.BossRaidUserInfos[i];

                GameObject item = Instantiate(Resources.Load("UI/UIBossRaidUserListItem")) as GameObject;
                // Rows are named by MasterIndex; placeholder rows are named by their index
                // instead.
                item.name = data.MasterIndex.ToString();
                item.transform.parent = _listGrid.transform;
                item.transform.localScale = Vector3.one;
                item.GetComponent<UIDragScrollView>().scrollView = pView;

                item.transform.FindChild("name").GetComponent<UILabel>().text = "Lv." + data.Level.ToString()+ " " + data.NickName;

                item.transform.FindChild("num").GetComponent<UILabel>().text = (i + 1).ToString();
                // With a total of 10000 HP and 2500 hits this gives 25.00, shown as
                // "2500(25.00%)". If MobTotalHP is 0, the float division yields infinity or NaN
                // rather than throwing.
                float point = (float)data.TotalHit * 100.0f / (float)MobTotalHP;
                string strPoint = string.Format("{0:f2}" ,point);
                item.transform.FindChild("point").GetComponent<UILabel>().text = data.TotalHit.ToString() +"("+strPoint+"%)";
                item.transform.FindChild("none").gameObject.SetActive(false);

                MasterData.MasterInfo play = (MasterData.MasterInfo)MasterData.I.GetMasterInfo(data.MasterIndex);
                Texture tex = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage, play.Texture);
                item.transform.FindChild("photo").GetComponent<UITexture>().mainTexture = tex;

                // With 10000 HP and hits of 4000 then 3000, row 1 shows bosshp 1.0 and hithp 0.6,
                // and row 2 shows 0.6 and 0.3.
                item.transform.FindChild("bosshp").GetComponent<UIProgressBar>().value = TempBossHp / (float)MobTotalHP;
                // hithp is the HP remaining after this row's hit as a share of total HP, matching
                // the bosshp bar of the next row.
                item.transform.FindChild("hithp").GetComponent<UIProgressBar>().value = (TempBossHp - (float)data.TotalHit) / (float)MobTotalHP;
                TempBossHp -= (float)data.TotalHit;
            }
        }
        else
        {
            for (int i = 0; i < 10; ++i)
            {
                GameObject item = Instantiate(Resources.Load("UI/UIBossRaidUserListItem")) as GameObject;
                item.transform.parent = _listGrid.transform;
                item.transform.localScale = Vector3.one;
                item.GetComponent<UIDragScrollView>().scrollView = pView;

                // The placeholder text is written on every row and hidden again on rows that hold
                // data.
                item.transform.FindChild("none").GetComponent<UILabel>().text = LangData.Get("Text_805");

                // Rows past the end of the list keep their rank number but hide the photo and both
                // bars, and show the placeholder.
                if (Managers.I.UserInfo.BossRaidUserInfos.Count >= i + 1)
                {
                    var data = Managers.I.UserInfo.BossRaidUserInfos[i];
                    item.name = data.MasterIndex.ToString();
                    item.transform.FindChild("name").GetComponent<UILabel>().text = "Lv." + data.Level.ToString() + " " + data.NickName;
                    item.transform.FindChild("num").GetComponent<UILabel>().text = (i + 1).ToString();
                    float point = (float)data.TotalHit * 100.0f / (float)MobTotalHP;
                    string strPoint = string.Format("{0:f2}", point);
                    item.transform.FindChild("point").GetComponent<UILabel>().text = data.TotalHit.ToString() + "(" + strPoint + "%)";
                    item.transform.FindChild("none").gameObject.SetActive(false);

                    MasterData.MasterInfo play = (MasterData.MasterInfo)MasterData.I.GetMasterInfo(data.MasterIndex);
                    Texture tex = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage, play.Texture);
                    item.transform.FindChild("photo").GetComponent<UITexture>().mainTexture = tex;

                    item.transform.FindChild("bosshp").GetComponent<UIProgressBar>().value = TempBossHp / (float)MobTotalHP;
                    item.transform.FindChild("hithp").GetComponent<UIProgressBar>().value = (TempBossHp - (float)data.TotalHit) / (float)MobTotalHP;
                    TempBossHp -= (float)data.TotalHit;
                }
                else
                {
                    item.name = i.ToString();
                    item.transform.FindChild("name").GetComponent<UILabel>().text = string.Empty;
                    item.transform.FindChild("num").GetComponent<UILabel>().text = (i + 1).ToString();
                    item.transform.FindChild("point").GetComponent<UILabel>().text = string.Empty;
                    item.transform.FindChild("photo").gameObject.SetActive(false);
                    item.transform.FindChild("bosshp").gameObject.SetActive(false);
                    item.transform.FindChild("hithp").gameObject.SetActive(false);

                    item.transform.FindChild("none").gameObject.SetActive(true);
                }
            }
        }

        // Waiting lets the rows created this frame be in place before the grid is repositioned and
        // the scroll view reset to its start.
        yield return new WaitForEndOfFrame();

        _listGrid.Reposition();
        pView.ResetPosition();
        pPanel.Refresh();

        yield return new WaitForEndOfFrame();
    }


    public static void SetActive(bool bActive,int MobTotalHP = 0)
    {
        UIPopupBossRaidUserList ui = null;
        if (bActive == true)
        {
            ui = Inst;
            // Written after Inst returns but before the new instance's Start runs. If the popup is
            // already open, only the value changes; the list is not rebuilt, since Start runs
            // once.
            ui.MobTotalHP = MobTotalHP;
        }
        else
        {
            ui = s_inst;
            if (ui)
            {

                if (ui.gameObject.activeSelf)
                {
                    // Hiding first runs OnDisable at once to clear s_inst; Destroy takes effect
                    // later in the frame.
                    ui.gameObject.SetActive(false);
                    
                }
     
                Destroy(ui.gameObject);
            }
        }
    }

    public void OnBtnClick()
    {
        // Only a button named "closeBtn" responds; other buttons calling this do nothing.
        if (UIButton.current.name.Equals("closeBtn") == true)
        {
            AllDelete();
            Destroy(gameObject);
        }
    }

}
