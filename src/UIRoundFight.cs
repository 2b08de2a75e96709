using UnityEngine;

/// <summary>
/// "Round N - Fight" banner between the rounds of a multi-round battle (tournament, duel, guild
/// war). round is the number of rounds already decided, so the coming round is round + 1. It
/// closes itself after a moment.
/// </summary>
public class UIRoundFight : MonoBehaviour {
    EUtil.RoundType type;
    int round;
    static UIRoundFight s_inst;
    static UIRoundFight Inst
    {
        get {
            if(s_inst == null) {
                GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIRoundFight", typeof(GameObject)), Vector3.zero, Quaternion.identity );
                obj.name = "UIRoundFight";
                CFunc.UIChildAttach( obj );
                obj.gameObject.transform.localPosition = Vector3.zero;
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
    public static UIRoundFight GetInst() {
        return s_inst;
    }
    void OnEnable() {
        s_inst = this;
    }

    void OnDisable() {
        s_inst = null;
        Resources.UnloadUnusedAssets();
    }

    public static bool GetActive() {
        if( s_inst == null ) {
            return false;
        }
        return s_inst.gameObject.activeSelf;
    }

    public static void SetActive( bool bActive, EUtil.RoundType type, int round )
    {
        UIRoundFight objRef = null;
        if( bActive )
        {
            objRef = UIRoundFight.Inst;
            objRef.type = type;
            objRef.round = round;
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
    void Start() {
        transform.FindChild("Round").GetComponent<UILabel>().text = string.Format("{0} {1}", LangData.Get("Text_Round"), round + 1);
        transform.FindChild("Fight").GetComponent<UILabel>().text = LangData.Get("Text_Fight");
        Invoke("Close", 1.5f);
    }

    // A duel or guild battle goes on with the next round: both sides' teams of its number, none fallen yet.
    void Close() {
        UIRoundFight.SetActive(false, type, 0);
        EUtil.BattleType battle = SingletonMono<Managers>.I.Battle.MainBattleType;
        if (battle == EUtil.BattleType.Pvp || battle == EUtil.BattleType.GuildBattle) {
            SingletonMono<Managers>.I.Battle.AllDieCheck = false;
            SingletonMono<Managers>.I.Mob.TournamentGameReSetting();
            SingletonMono<Managers>.I.Mob.Rival.SetRivalAni("Call");
        }
    }
}
