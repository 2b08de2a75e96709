/*
 * Fills one scroll grid with text rows for the chosen tab, in a single popup kept in s_inst. Start
 * labels the tab buttons with the two guild names. Open rebuilds the grid from GuildManager: one
 * row per BattleState entry, or one row per member of the chosen guild with attack and defence
 * win/loss counts. Tab buttons and CloseBtn come through OnBtnClick, which maps a button name to a
 * tab by its place in tabNames.
 */
using UnityEngine;

/// <summary>
/// Guild war details (UIGuildBattle MyGuild/EnemyGuild buttons): tab BattleInfo lists the war's
/// battle log (Guild.BattleState), MyGuildInfo and EnemyGuildInfo list that guild's members with
/// their attack and defence results. The tab buttons are BattleInfoTab, MyGuildTab, EnemyGuildTab;
/// rows go under ScrollView/Grid. CloseBtn goes back.
/// </summary>
public class UIGuildBattleInfo : MonoBehaviour {
    public enum Tab { BattleInfo, MyGuildInfo, EnemyGuildInfo }

    /// <summary>
    /// The order must match the Tab enum. OnBtnClick casts an index in this array to Tab, and Open
    /// disables the button at the tab's value.
    /// </summary>
    static readonly string[] tabNames = { "BattleInfoTab", "MyGuildTab", "EnemyGuildTab" };
    static UIGuildBattleInfo s_inst;
    static UIGuildBattleInfo Inst
    {
        get {
            if(s_inst == null) {
                GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIGuildBattleInfo", typeof(GameObject)), Vector3.zero, Quaternion.identity );
                obj.name = "UIGuildBattleInfo";
                CFunc.UIChildAttach( obj );
                obj.gameObject.transform.localPosition = Vector3.zero;
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
    public static UIGuildBattleInfo GetInst() {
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

    public static void SetActive( bool bActive )
    {
        UIGuildBattleInfo objRef = null;
        if( bActive )
        {
            objRef = UIGuildBattleInfo.Inst;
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
        transform.FindChild("BattleInfoTab").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_BattleInfo");
        transform.FindChild("MyGuildTab").FindChild("Label").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.MyGuild.Name;
        // With no enemy guild, EnemyGuildTab keeps its prefab label.
        if (SingletonMono<Managers>.I.Guild.EnemyGuild != null)
            transform.FindChild("EnemyGuildTab").FindChild("Label").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.EnemyGuild.Name;
    }

    public void Open(Tab tab) {
        for (int i = 0; i < tabNames.Length; i++)
            transform.FindChild(tabNames[i]).GetComponent<UIButton>().isEnabled = i != (int)tab;

        UIGrid grid = transform.FindChild("ScrollView").FindChild("Grid").GetComponent<UIGrid>();
        // DestroyImmediate removes the old rows before Reposition below lays out the grid. Going
        // from the last child down keeps the indices valid while children are removed.
        for (int i = grid.transform.childCount - 1; i >= 0; --i)
            DestroyImmediate(grid.transform.GetChild(i).gameObject);

        GuildManager guild = SingletonMono<Managers>.I.Guild;
        if (tab == Tab.BattleInfo)
        {
            for (int i = 0; i < guild.BattleState.Count; i++)
                AddRow(grid, i, guild.BattleState[i].ToString());
        }
        else
        {
            // EnemyGuild may be null, and the loop condition then yields an empty list.
            GuildManager.GuildInfo info = tab == Tab.MyGuildInfo ? guild.MyGuild : guild.EnemyGuild;
            for (int i = 0; info != null && i < info._guildUsers.Count; i++)
            {
                GuildManager.GuildUserInfo user = info._guildUsers[i];
                GuildManager.BattleUserInfo b = user.BattleInfo;
                // Example: level 30 Hero with 5 attack wins, 2 attack losses, 4 defence wins and 1
                // defence loss gives the level text and "30 Hero", then the attack text with "5/2"
                // and the defence text with "4/1".
                AddRow(grid, i, string.Format("{0}{1} {2}  {3} {4}/{5}  {6} {7}/{8}", LangData.Get("Text_Level"), user.Level, user.NickName,
                    LangData.Get("Text_Attack"), b.WinOfAttackCount, b.LoseOfAttackCount, LangData.Get("Text_Defense"), b.WinOfDefenseCount, b.LoseOfDefenseCount));
            }
        }
        grid.Reposition();
    }

    void AddRow(UIGrid grid, int index, string text) {
        GameObject row = Instantiate(Resources.Load("UI/UIGuildBattleInfoItem")) as GameObject;
        // Rows are named by their index in the list, starting from 0.
        row.name = index.ToString();
        row.transform.parent = grid.transform;
        row.transform.localPosition = Vector3.zero;
        row.transform.localScale = Vector3.one;
        row.transform.FindChild("Label").GetComponent<UILabel>().text = text;
    }

    public void OnBtnClick() {
        string name = UIButton.current.gameObject.name;
        if (name.Equals("CloseBtn"))
            CFunc.GetUICM().BackMenu();
        else
        {
            // Any name not in tabNames gives -1 and is ignored.
            int tab = System.Array.IndexOf(tabNames, name);
            if (tab >= 0)
                Open((Tab)tab);
        }
    }
}
