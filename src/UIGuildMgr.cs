/*
 * Edits guild settings in a single popup kept in s_inst. Start copies the emblem parts, join type,
 * join score and note from the player's guild into private fields. The arrow buttons change only
 * these copies, and ShowValues redraws each change. SaveBtn sends the copies to the server, and
 * SaveResult, called when the server accepts, writes them back into the guild and leaves the
 * screen; until then the guild data stays as it was. MsterReset sets which buttons are usable from
 * the player's grade.
 */
using UnityEngine;

/// <summary>
/// Guild management, opened from UIGuildInfo's MgrBtn. The leader edits the emblem
/// (mLeftBtn0/mRightBtn0, mLeftBtn1/mRightBtn1), the join type (joinLeftBtn/joinRightBtn), the
/// join score (tLeftBtn/tRightBtn, steps of 100) and the note ("Note" input) and saves them with
/// SaveBtn; leader and joint leader open the applicants with JoinListBtn; any other member can ask
/// for the leadership with MasterBtn.
/// </summary>
public class UIGuildMgr : MonoBehaviour
{
    static UIGuildMgr s_inst;

    /// <summary>
    /// Working copies edited by the buttons; the guild itself changes only in SaveResult.
    /// </summary>
    int _markA;
    int _markB;
    GuildManager.JoinType _joinType;
    int _joinPoint;
    string _note = string.Empty;

    static UIGuildMgr Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject go = (GameObject)Instantiate(Resources.Load("UI/UIGuildMgr", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                go.name = "UIGuildMgr";
                CFunc.UIChildAttach(go);
                go.gameObject.transform.localPosition = Vector3.zero;
                go.gameObject.transform.localScale = Vector3.one;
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

    void Start()
    {
        GuildManager.GuildInfo guild = SingletonMono<Managers>.I.Guild.MyGuild;
        _markA = guild.MarkA;
        _markB = guild.MarkB;
        _joinType = guild.JoinConditionType;
        _joinPoint = guild.JoinCondition;
        // Copies are taken once, at Start, so changes made to the guild while the popup is open
        // are not picked up.
        _note = guild.Note;

        transform.FindChild("Name").GetComponent<UILabel>().text = guild.Name;
        transform.FindChild("Note").GetComponent<UIInput>().value = _note;
        transform.FindChild("SaveBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_48");

        ShowValues();
        MsterReset();
    }

    void ShowValues()
    {
        // Emblem textures are looked up by name: mark A index 3 loads "MarkA3" from the guildimage
        // bundle.
        transform.FindChild("tex0").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkA" + _markA);
        transform.FindChild("tex1").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkB" + _markB);
        transform.FindChild("JoinType").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.GetGuildJoinString(_joinType);
        transform.FindChild("JoinPoint").GetComponent<UILabel>().text = _joinPoint.ToString();
    }

    /// <summary>
    /// Shows the buttons for the player's grade; called again when the grades changed.
    /// </summary>
    public void MsterReset()
    {
        GuildManager.GuildMyPosition pos = SingletonMono<Managers>.I.Guild.GetGuildMyPosition();

        transform.FindChild("Position").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.GetGuildMyPositionString(pos);
        transform.FindChild("SaveBtn").GetComponent<UIButton>().isEnabled = pos == GuildManager.GuildMyPosition.Leader;
        // Relies on the enum order of GuildMyPosition: JointLeader and every value after it may
        // open the applicant list.
        transform.FindChild("JoinListBtn").GetComponent<UIButton>().isEnabled = pos >= GuildManager.GuildMyPosition.JointLeader;
        transform.FindChild("MasterBtn").gameObject.SetActive(pos != GuildManager.GuildMyPosition.Leader);
    }

    /// <summary>
    /// The server took the new settings: they become the guild's, and the screen goes back.
    /// </summary>
    public void SaveResult()
    {
        GuildManager.GuildInfo guild = SingletonMono<Managers>.I.Guild.MyGuild;
        guild.MarkA = _markA;
        guild.MarkB = _markB;
        guild.JoinConditionType = _joinType;
        guild.JoinCondition = _joinPoint;
        guild.Note = _note;

        // Leaving goes through the UI manager's back navigation, not through SetActive(false).
        CFunc.GetUICM().BackMenu();
    }

    public void OnBtnClick()
    {
        string name = UIButton.current.gameObject.name;

        if (name.Equals("mLeftBtn0"))
        {
            // Both marks wrap around. With GuildMarkAMax 10, left from 0 gives 9 and right from 9
            // gives 0, so the index stays in 0..Max-1.
            _markA = _markA - 1 < 0 ? EtcData.GuildMarkAMax - 1 : _markA - 1;
        }
        else if (name.Equals("mRightBtn0"))
        {
            _markA = _markA + 1 > EtcData.GuildMarkAMax - 1 ? 0 : _markA + 1;
        }
        else if (name.Equals("mLeftBtn1"))
        {
            _markB = _markB - 1 < 0 ? EtcData.GuildMarkBMax - 1 : _markB - 1;
        }
        else if (name.Equals("mRightBtn1"))
        {
            _markB = _markB + 1 > EtcData.GuildMarkBMax - 1 ? 0 : _markB + 1;
        }
        else if (name.Equals("joinLeftBtn"))
        {
            // The join type clamps at Accept and Secret instead of wrapping, and moves by one enum
            // value.
            if (_joinType > GuildManager.JoinType.Accept)
                _joinType--;
        }
        else if (name.Equals("joinRightBtn"))
        {
            if (_joinType < GuildManager.JoinType.Secret)
                _joinType++;
        }
        else if (name.Equals("tLeftBtn"))
        {
            // Same wrap as the join score of guild creation.
            _joinPoint -= 100;
            // With MIN 0 and MAX 1000, left from 100 reaches 0, which counts as at or below MIN,
            // so the score becomes 1000.
            if (_joinPoint <= EtcData.SearchGuildJoinConditionMIN)
                _joinPoint = EtcData.SearchGuildJoinConditionMAX;
        }
        else if (name.Equals("tRightBtn"))
        {
            _joinPoint += 100;
            // Right from 1000 gives 1100, which is above MAX, so the score wraps to MIN, 0 in the
            // same example.
            if (_joinPoint > EtcData.SearchGuildJoinConditionMAX)
                _joinPoint = EtcData.SearchGuildJoinConditionMIN;
        }
        else if (name.Equals("SaveBtn"))
        {
            // The note is read from the input only on save; the other values come from the working
            // copies.
            _note = transform.FindChild("Note").GetComponent<UIInput>().value;
            if (CFunc.IsContainsSpecialText(_note))
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), LangData.Get("Text_1226"),
                                         (bool result) => { });
                return;
            }
            // Returning skips ShowValues, and the copies stay pending until SaveResult takes them.
            SingletonMono<Managers>.I.Web.SendChangeguildinfo(_markA, _markB, _joinType, _joinPoint, _note);
            return;
        }
        else if (name.Equals("JoinListBtn"))
        {
            SingletonMono<Managers>.I.Web.SendWaitjoinlist();
            return;
        }
        else if (name.Equals("MasterBtn"))
        {
            // MasterBtn sends the guild's index, not the player's id.
            SingletonMono<Managers>.I.Web.SendRequestmaster(SingletonMono<Managers>.I.Guild.MyGuild.Index);
            return;
        }

        // Reached only by the arrow buttons and unknown names, which redraw the working values.
        ShowValues();
    }

    public static bool GetActive()
    {
        if (s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }

    public static UIGuildMgr GetInst()
    {
        return s_inst;
    }

    public static void SetActive(bool bActive)
    {
        UIGuildMgr pInst = null;
        if (bActive)
        {
            pInst = Inst;
        }
        else
        {
            pInst = s_inst;
            if (pInst)
            {
                // Deactivating first clears s_inst through OnDisable right away; the Destroy is
                // carried out at the end of the frame.
                if (pInst.gameObject.activeSelf)
                    pInst.gameObject.SetActive(false);

                Destroy(pInst.gameObject);
            }
        }
    }
}
