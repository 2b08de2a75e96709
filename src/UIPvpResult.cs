using UnityEngine;

/// <summary>
/// Duel result. Shows win or loss, the duel score before and after with what was gained (base,
/// level bonus, winning-streak bonus, doubled game), the rank before and after and the duel coins.
/// At a season end only the season-end notice is shown. In a live duel (PvpMode.Real) the two
/// players can still chat (ChatInput + ChatBtn, Quick1Btn-Quick4Btn; the other's lines show in
/// RightTalk) and ask for a rematch (RevengeBtn: reqchallenge, or ackchallenge once the other
/// asked). ExitBtn leaves the duel room and goes back to the village.
/// </summary>
public class UIPvpResult : MonoBehaviour {
    public class ResultInfo
    {
        public bool isWin;
        public int beforeDuelScore;
        public int beforeRank;
        public int getDuelScore;
        public int levelsScore;
        public int winningStreakBonus;
        public int getDuelcoin;
        public bool isDubleGame;
        public bool canRevenge;
        public bool requestPvpRevenge;
        public bool isExitOtherPlayer;
    }

    /// <summary>
    /// Quick-chat text keys, in the order of Quick1Btn-Quick4Btn and of the type the server
    /// relays (as in UIPvpStart).
    /// </summary>
    static readonly string[] quickChat = new string[] { "QuickChat01", "QuickChat02", "QuickChat03", "QuickChat04" };

    ResultInfo info;
    bool isSeasonEnd;
    bool isExit = false;
    static UIPvpResult s_inst;
    static UIPvpResult Inst
    {
        get {
            if(s_inst == null) {
                GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIPvpResult", typeof(GameObject)), Vector3.zero, Quaternion.identity );
                obj.name = "UIPvpResult";
                CFunc.UIChildAttach( obj );
                obj.gameObject.transform.localPosition = Vector3.zero;
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
    public static UIPvpResult GetInst() {
        return s_inst;
    }
    void OnEnable() {
        s_inst = this;
    }

    void OnDisable() {
        // As UIBattleResult: closing the result ends the result camera animation.
        CFunc.isCameraAni = false;
        s_inst = null;
        Resources.UnloadUnusedAssets();
    }

    public static bool GetActive() {
        if( s_inst == null ) {
            return false;
        }
        return s_inst.gameObject.activeSelf;
    }

    public static void SetActive( bool bActive, ResultInfo info, bool isSeasonEnd = false )
    {
        UIPvpResult objRef = null;
        if( bActive )
        {
            objRef = UIPvpResult.Inst;
            objRef.info = info;
            objRef.isSeasonEnd = isSeasonEnd;
        }
        else
        {
            objRef = s_inst;
            if( objRef ) {
                if( objRef.gameObject.activeSelf ) {
                    objRef.gameObject.SetActive( false );
                }
                Destroy( objRef.gameObject );
            }
        }
    }
    bool IsReal {
        get { return SingletonMono<Managers>.I.Battle.PvpMode == EUtil.PvpMode.Real; }
    }

    void Start() {
        UserManager user = SingletonMono<Managers>.I.UserInfo;
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Trophy);
        transform.FindChild("Result").GetComponent<UISprite>().spriteName = info.isWin ? "win" : "loss";
        transform.FindChild("ExitBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_48");

        transform.FindChild("SeasonEnd").gameObject.SetActive(isSeasonEnd);
        transform.FindChild("SeasonEnd").GetComponent<UILabel>().text = LangData.Get("Text_631");
        Transform board = transform.FindChild("Info");
        board.gameObject.SetActive(!isSeasonEnd);
        board.FindChild("Score").FindChild("Name").GetComponent<UILabel>().text = LangData.Get("Text_567");
        board.FindChild("Score").FindChild("Value").GetComponent<UILabel>().text = string.Format("{0} > {1} {2}", info.beforeDuelScore, user.DuelScore, LangData.Get("Text_1090"));
        board.FindChild("GetScore").GetComponent<UILabel>().text = info.getDuelScore.ToString();
        board.FindChild("LevelBonus").GetComponent<UILabel>().text = info.levelsScore.ToString();
        board.FindChild("StreakBonus").GetComponent<UILabel>().text = info.winningStreakBonus.ToString();
        board.FindChild("Double").gameObject.SetActive(info.isDubleGame);
        board.FindChild("DuelCoin").GetComponent<UILabel>().text = info.getDuelcoin.ToString();
        board.FindChild("Rank").FindChild("Name").GetComponent<UILabel>().text = LangData.Get("Text_318");
        board.FindChild("Rank").FindChild("Value").GetComponent<UILabel>().text = string.Format("{0} > {1}{2}", info.beforeRank, user.DuelRanking, LangData.Get("Text_1089"));

        Transform chat = transform.FindChild("Chat");
        chat.gameObject.SetActive(IsReal && !isSeasonEnd && !info.isExitOtherPlayer);
        for (int i = 0; i < quickChat.Length; i++)
            chat.FindChild(string.Format("Quick{0}Btn", i + 1)).FindChild("Label").GetComponent<UILabel>().text = LangData.Get(string.Format("Text_{0}", 604 + i));
        chat.FindChild("LeftTalk").gameObject.SetActive(false);
        chat.FindChild("RightTalk").gameObject.SetActive(false);

        transform.FindChild("RevengeBtn").gameObject.SetActive(IsReal && !isSeasonEnd && info.canRevenge && !info.isExitOtherPlayer);
        SetRevengeLabel();
        transform.FindChild("OtherExit").gameObject.SetActive(info.isExitOtherPlayer);
        transform.FindChild("OtherExit").GetComponent<UILabel>().text = LangData.Get("Text_1248");
    }

    void SetRevengeLabel() {
        transform.FindChild("RevengeBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get(info.requestPvpRevenge ? "Text_247" : "Text_Revenge");
    }

    public void OnBtnClick() {
        string name = UIButton.current.gameObject.name;
        if (name.Equals("ExitBtn"))
        {
            OnEscapeKey();
        }
        else if (name.Equals("RevengeBtn"))
        {
            // The other player asked first: accepting starts the rematch (the server pushes
            // startpvp). Otherwise this asks, and waits for the other to accept.
            if (info.requestPvpRevenge)
                SingletonMono<Managers>.I.Web.SendAckChallenge();
            else
                SingletonMono<Managers>.I.Web.SendReqChallenge();
            UIButton.current.isEnabled = false;
        }
        else if (name.Equals("ChatBtn"))
        {
            UIInput input = transform.FindChild("Chat").FindChild("ChatInput").GetComponent<UIInput>();
            if (input.value == string.Empty)
                return;
            SingletonMono<Managers>.I.Web.SendPvpChatting(input.value);
            ShowTalk("LeftTalk", input.value);
            input.value = string.Empty;
        }
        else if (name.StartsWith("Quick") && name.EndsWith("Btn"))
        {
            int type = int.Parse(name.Substring(5, 1)) - 1;
            SingletonMono<Managers>.I.Web.SendPvpChatting_type(type);
            ShowTalk("LeftTalk", LangData.Get(quickChat[type]));
        }
    }

    void ShowTalk(string side, string text) {
        GameObject obj = transform.FindChild("Chat").FindChild(side).gameObject;
        obj.SetActive(true);
        obj.transform.FindChild("Label").GetComponent<UILabel>().text = text;
    }

    public void OnOtherChat(string msg) {
        ShowTalk("RightTalk", msg);
    }

    public void OnOtherChat(int type) {
        if (type >= 0 && type < quickChat.Length)
            ShowTalk("RightTalk", LangData.Get(quickChat[type]));
    }

    /// <summary>
    /// The other player asked for a rematch (or, with our own id, the server took our request).
    /// </summary>
    public void RecvRevenge(int AccountID) {
        if (AccountID == SingletonMono<Managers>.I.UserInfo.AccountID)
            return;
        info.requestPvpRevenge = true;
        transform.FindChild("RevengeBtn").GetComponent<UIButton>().isEnabled = true;
        SetRevengeLabel();
    }

    /// <summary>
    /// The other player left the room: no more rematch or chat.
    /// </summary>
    public void ExitOtherPlayer() {
        info.isExitOtherPlayer = true;
        transform.FindChild("RevengeBtn").gameObject.SetActive(false);
        transform.FindChild("Chat").gameObject.SetActive(false);
        transform.FindChild("OtherExit").gameObject.SetActive(true);
    }

    /// <summary>
    /// Leaves once: a live duel's room is left (the other sees ExitOtherPlayer), then back to the
    /// village.
    /// </summary>
    public void OnEscapeKey() {
        if (isExit)
            return;
        isExit = true;
        if (IsReal && !info.isExitOtherPlayer)
            SingletonMono<Managers>.I.Web.SendLeavePvpRoom();
        SingletonMono<Managers>.I.Battle.ClearInit();
        SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.Village, "Village", EUtil.BGType.Black);
    }
}
