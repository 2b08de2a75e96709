/*
 * Shows the tournament league list as a popup, using the same on-demand singleton pattern as the
 * other popups. Start caches the panel's grid and scroll view, sets the title, and starts a
 * coroutine. The coroutine rebuilds one list item per league in TournamentData. Each item is
 * styled as cleared, current or locked by comparing its LeagueIndex with the user's LeagueNum.
 * Cleared and current items get a click handler. OnBtnClick reads the league index back from the
 * item's name, stores it in the UI manager and opens the ranking screen.
 */
using UnityEngine;
using System.Collections;

public class UITournament : MonoBehaviour {
    
    private static UITournament s_inst;
    private static UITournament Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject prefab = (GameObject)Instantiate(Resources.Load("UI/UITournament", typeof(GameObject)),
                Vector3.zero, Quaternion.identity);
                prefab.name = "UITournament";
                CFunc.UIChildAttach(prefab);
                prefab.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                prefab.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }

    public Transform tTop;
    public Transform tBottom;
    public UIPanel pPanel;

    private UIScrollView pView;
    private UIGrid _listGrid;

    /// <summary>
    /// SelectNum stays -1 until an item is clicked.
    /// </summary>
    private int SelectNum = -1;

    /// <summary>
    /// vTwo and vOne are the positions of the "num2" digit for two-digit and one-digit ranks. For a
    /// two-digit rank, num2 moves right to leave room for num1.
    /// </summary>
    private Vector3 vTwo = new Vector3(25, -9.2f, 0);
    private Vector3 vOne = new Vector3(13, -9.2f, 0);

    void OnEnable() {
        s_inst = this;
    }

    void OnDisable() {
        s_inst = null;
        UnityEngine.Resources.UnloadUnusedAssets();
    }

    void OnDestroy() {

    }

    /// <summary>
    /// Destroy is deferred until later in the frame, so deleting children while iterating the
    /// grid's transform does not disturb the loop.
    /// </summary>
    void AllDelete() {
        if (_listGrid) {
            foreach (Transform item in _listGrid.transform) {
                Destroy(item.gameObject);
            }
        }
    }

    void Start() {
        // pPanel must have a UIGrid child and a UIScrollView component on itself, or the coroutine
        // fails on null references.
        _listGrid = pPanel.GetComponentInChildren<UIGrid>();
        pView = pPanel.GetComponent<UIScrollView>();

        tTop.FindChild("name").GetComponent<UILabel>().text = LangData.Get("Text_851");        
        StartCoroutine(SetTournament());
    }

    IEnumerator SetTournament() {
        AllDelete();
        for (int i = 0; i < TournamentData.I.LeagueInfos.Count; i++) {
            var tourInfo = TournamentData.I.LeagueInfos[i];
            var item = Instantiate(Resources.Load("UI/UITournamentItem")) as GameObject;
            // The item is named after its league index so that OnBtnClick can parse the index
            // back. Changing this name breaks int.Parse there.
            item.name = tourInfo.LeagueIndex.ToString();
            item.transform.parent = _listGrid.transform;
            item.transform.localScale = Vector3.one;

            // Linking each item to the scroll view lets a drag that starts on an item still scroll
            // the list.
            item.GetComponent<UIDragScrollView>().scrollView = pView;

            var main = item.transform.FindChild("main");
            main.FindChild("mark").GetComponent<UISprite>().spriteName = tourInfo.Symbol;
            main.FindChild("title").GetComponent<UILabel>().text = LangData.Get(tourInfo.TournamentName);
            main.FindChild("subject").GetComponent<UILabel>().text = LangData.Get(tourInfo.TournamentName + "_1");
            // A league with an index below LeagueNum counts as cleared. For example, with
            // LeagueNum 3, indices 0 to 2 are cleared, 3 is current and 4 and above are locked.
            if (SingletonMono<Managers>.I.UserInfo.LeagueNum > tourInfo.LeagueIndex) {
                main.FindChild("allclear").gameObject.SetActive(true);
                main.FindChild("num1").gameObject.SetActive(false);
                main.FindChild("num2").gameObject.SetActive(false);
                main.FindChild("rank").gameObject.SetActive(false);
                main.FindChild("lock").gameObject.SetActive(false);
                main.FindChild("lockbg").gameObject.SetActive(false);
                main.FindChild("locklabel").gameObject.SetActive(false);
                main.FindChild("arrow").gameObject.SetActive(true);
                main.FindChild("t").gameObject.SetActive(true);
                // A cleared league shows all three trophies in bronze, silver and gold.
                main.FindChild("t").FindChild("t0").GetComponent<UISprite>().spriteName = "Trophy_Bronze";
                main.FindChild("t").FindChild("t0").GetComponent<UISprite>().MakePixelPerfect();
                main.FindChild("t").FindChild("t1").GetComponent<UISprite>().spriteName = "Trophy_Silver";
                main.FindChild("t").FindChild("t1").GetComponent<UISprite>().MakePixelPerfect();
                main.FindChild("t").FindChild("t2").GetComponent<UISprite>().spriteName = "Trophy_gold";
                main.FindChild("t").FindChild("t2").GetComponent<UISprite>().MakePixelPerfect();
                EventDelegate ed = new EventDelegate();
                ed.Set(this, "OnBtnClick");
                item.GetComponent<UIButton>().onClick.Add(ed);
            }
            else if (SingletonMono<Managers>.I.UserInfo.LeagueNum == tourInfo.LeagueIndex) {
                main.FindChild("allclear").gameObject.SetActive(false);
                main.FindChild("num2").gameObject.SetActive(true);
                main.FindChild("rank").gameObject.SetActive(true);
                main.FindChild("lock").gameObject.SetActive(false);
                main.FindChild("lockbg").gameObject.SetActive(false);
                main.FindChild("locklabel").gameObject.SetActive(false);
                main.FindChild("arrow").gameObject.SetActive(true);
                main.FindChild("t").gameObject.SetActive(true);
                // The stored ranking is zero-based, so the displayed rank is LeagueRanking + 1.
                // For example, LeagueRanking 0 shows "1" with the rank_gold sprite.
                if(SingletonMono<Managers>.I.UserInfo.LeagueRanking + 1 >= 0 && SingletonMono<Managers>.I.UserInfo.LeagueRanking + 1 <= 9) {
                    // A one-digit rank uses only num2, placed at vOne.
                    main.FindChild("num1").gameObject.SetActive(false);
                    main.FindChild("num2").GetComponent<UISprite>().spriteName = (SingletonMono<Managers>.I.UserInfo.LeagueRanking + 1).ToString();
                    main.FindChild("num2").localPosition = vOne;
                    if(SingletonMono<Managers>.I.UserInfo.LeagueRanking+1 == 1) {
                        main.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_gold";
                    } else if(SingletonMono<Managers>.I.UserInfo.LeagueRanking + 1 == 2) {
                        main.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_Silver";
                    } else if(SingletonMono<Managers>.I.UserInfo.LeagueRanking + 1 == 3) {
                        main.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_bronze";
                    } else {
                        main.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_00";
                    }
                } else {
                    main.FindChild("num2").gameObject.SetActive(true);
                    main.FindChild("num2").localPosition = vTwo;
                    // For a two-digit rank, the first digit goes on num1 with the "_w" variant.
                    // For example, rank 15 gives num1 "1_w" and num2 "5", while rank 12 gives num2
                    // "2_w". Only the first two characters are read.
                    var strRanking = (SingletonMono<Managers>.I.UserInfo.LeagueRanking + 1).ToString();
                    main.FindChild("num1").GetComponent<UISprite>().spriteName = strRanking[0].ToString() + "_w";
                    if(strRanking[1].ToString() == "1" || strRanking[1].ToString() == "2" || strRanking[1].ToString() == "3") {
                        main.FindChild("num2").GetComponent<UISprite>().spriteName = strRanking[1].ToString() + "_w";
                    } else {
                        main.FindChild("num2").GetComponent<UISprite>().spriteName = strRanking[1].ToString();
                    }
                }
                // The current league is clickable, just like a cleared one.
                EventDelegate ed = new EventDelegate();
                ed.Set(this, "OnBtnClick");
                item.GetComponent<UIButton>().onClick.Add(ed);
            }
            else {
                // A locked league gets no click handler and shows the lock text taken from
                // TournamentName + "_2".
                main.FindChild("allclear").gameObject.SetActive(false);
                main.FindChild("num1").gameObject.SetActive(false);
                main.FindChild("num2").gameObject.SetActive(false);
                main.FindChild("rank").gameObject.SetActive(false);
                main.FindChild("lock").gameObject.SetActive(true);
                main.FindChild("lockbg").gameObject.SetActive(true);
                main.FindChild("locklabel").gameObject.SetActive(true);
                main.FindChild("locklabel").GetComponent<UILabel>().text = LangData.Get(tourInfo.TournamentName + "_2");
                main.FindChild("arrow").gameObject.SetActive(false);
                main.FindChild("t").gameObject.SetActive(false);
            }
        }
        // By the end of the frame, the items from AllDelete are gone and the new ones are
        // parented. Reposition then lays out only the new list, and the scroll view resets to its
        // start.
        yield return new WaitForEndOfFrame();
        _listGrid.Reposition();
        pView.ResetPosition();
        pPanel.Refresh();
        yield return new WaitForEndOfFrame();
    }

    void Update() {
    }

    public void OnBtnClick()
    {
        // int.Parse throws FormatException if the clicked object's name is not numeric, so this
        // relies on the naming done in SetTournament.
        SelectNum = int.Parse(UIButton.current.gameObject.name);
        CFunc.GetUICM().SelectTournamentIndex = SelectNum;
        // The index is stored before the command so that the ranking screen can read it when it
        // opens.
        CFunc.GetUICM().SetUICommand(UIManager.UICommand.TournamentRanking, EUtil.MainUIMode.TopMenu);
    }

    public static bool GetActive() {
        if(s_inst == null) {
            return false;
        }
        return s_inst.gameObject.activeSelf;
    }
    /// <summary>
    /// Hiding destroys the popup, so a later show instantiates it again and rebuilds the list in
    /// Start.
    /// </summary>
    public static void SetActive(bool bActive)
    {
        UITournament inst = null;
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
