using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// Global game state flags and the shared helpers: finders of the HUD and scene objects, screen
/// attachment, text and sprite names for the data enums, and a few battle calculations.
/// </summary>
public static class CFunc
{
    /// <summary>
    /// Info kind of a getguildinfo request; the reply handler branches on it (WebManager.GuildMembership). The
    /// callers' numbers fix the order: 0 at login (Guildmain), 2 another guild of the ranking list
    /// (Other), 3 the own guild from it (Apply), 4 the guild home after guildstate (Leaguerank),
    /// 5 a guild of the war record (SearchOther).
    /// </summary>
    public enum GetGuildInfoType
    {
        Guildmain,
        Join,
        Other,
        Apply,
        Leaguerank,
        SearchOther,
    }

    /// <summary>
    /// Sent with a leave request: a member kicked by the master or leaving by himself.
    /// </summary>
    public enum GuildLeave
    {
        Leave,
        Kick,
    }

    #region flags
    // Log switches: off in a release build.
    public static bool isWebLog = false;
    public static bool isTestLog = false;
    public static bool isTotalDebug = false;
    public static bool isToolMode = false;

    public static bool isLogin = false;
    public static bool isConnecting = false;
    public static bool IsFacebookLogined = false;
    public static bool isfocus = true;
    public static bool isPause = false;
    public static float BeforeTimeScale = 1.0f;

    // Battle switches; isAuto/isfast are the current battle, the global ones the saved choice.
    public static bool isAuto = false;
    public static bool isfast = false;
    public static bool isGlobalAuto = false;
    public static bool isGlobalFast = false;
    public static bool isCameraAni = false;
    public static bool isCaptureMode = false;
    public static bool bActiveAllGroundAndMonsterGauge = true;

    public static EUtil.GameMode eGameMode = EUtil.GameMode.None;
    public static EUtil.UIMode eUIMode = EUtil.UIMode.Login;
    public static EUtil.BattleBtnMode eBtnMode = EUtil.BattleBtnMode.Battle;
    public static EUtil.BattleTalkTarget eTalkTarget = EUtil.BattleTalkTarget.My;
    public static EUtil.BossRaidState eBossRaidState = EUtil.BossRaidState.None;

    // Centre points of the two sides of the current fight zone (MapManager.ReSettingHeroSp).
    public static Transform tMyCenter;
    public static Transform tEnemyCenter;

    /// <summary>
    /// HP ratio at or below which an enemy can be captured.
    /// </summary>
    public static float ChecklowHP = 0.3f;
    public static Color DisableColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    // Mob level and HP multipliers from the server; 1 and 0 leave the table values as they are.
    public static bool hasRecvMobDiff = false;
    public static bool hasRecvMobHP = false;
    public static int MOB_DIFF_EASY = 1;
    public static int MOB_DIFF_NORMAL = 1;
    public static int MOB_DIFF_HARD = 1;
    public static int MOB_HP_MULT = 0;
    public static int MAX_ATK_DMG = 0;

    public static int BossIndex = -1;
    public static int BossRemainTime = 0;
    // Nations the player cannot pick at the start (-1 = none).
    public static int BliendNation1 = -1;
    public static int BliendNation2 = -1;
    public static int coinRewardAtPatch = 0;

    public static UserManager.FriendInfo tempFindResultInfo = null;
    #endregion

    #region finders
    /// <summary>
    /// The HUD root: the "UI" object StageManager makes from UI/UI and keeps across scenes.
    /// </summary>
    public static GameObject GetHUD()
    {
        return GameObject.Find("UI");
    }

    public static UI GetHUDC()
    {
        return GetHUD().GetComponent<UI>();
    }

    public static UIManager GetUICM()
    {
        return GetHUDC().UManager;
    }

    public static Option GetOption()
    {
        return Option.Inst;
    }

    public static MCamera MCamera()
    {
        return Camera.main.GetComponent<MCamera>();
    }

    public static GameObject GetHUDChild(string szName)
    {
        return GetChild(GetHUD(), szName);
    }

    public static GameObject GetHUDDamageInfos()
    {
        return GetHUDChild("DamageInfos");
    }

    public static Transform GetUI3DPoint()
    {
        return GetHUDChild("UI3DPoint").transform;
    }

    /// <summary>
    /// Searches the whole hierarchy under go, depth first; null when there is no such child.
    /// </summary>
    public static GameObject GetChild(GameObject go, string szName)
    {
        Transform t = FindDeep(go.transform, szName);
        if (t == null)
            t = go.transform.FindChild(szName);
        return t != null ? t.gameObject : null;
    }

    static Transform FindDeep(Transform parent, string szName)
    {
        foreach (Transform child in parent)
        {
            if (child.name == szName)
                return child;
            Transform found = FindDeep(child, szName);
            if (found != null)
                return found;
        }
        return null;
    }

    public static ZoneSetting GetZoneSetting()
    {
        return GameObject.Find("ZoneSetting").GetComponent<ZoneSetting>();
    }

    /// <summary>
    /// The hero road node StageManager makes for a battle map.
    /// </summary>
    public static Transform GetPNode()
    {
        GameObject pNode = GameObject.Find("PNode");
        return pNode != null ? pNode.transform : null;
    }

    public static void PNodeAttach(GameObject go)
    {
        go.transform.parent = GetPNode();
    }

    public static void ENodeAttach(GameObject go)
    {
        GameObject eNode = GameObject.Find("ENode");
        go.transform.parent = eNode != null ? eNode.transform : null;
    }

    /// <summary>
    /// The scene's ground root, named after the scene; its children are the grounds
    /// "&lt;scene&gt;_00".. and "&lt;scene&gt;_collider".
    /// </summary>
    public static GameObject GetBaseGround()
    {
        return GameObject.Find(Application.loadedLevelName);
    }

    // Village scene objects; null in other scenes.
    public static GameObject GetNpcs()
    {
        return GameObject.Find("Npcs");
    }

    public static GameObject GetVillage3D()
    {
        return GameObject.Find("Village3D");
    }

    public static GameObject GetVillageNightLight()
    {
        return GameObject.Find("NightLight");
    }

    static GameObject s_damageLabel;
    public static GameObject GetDamageLabelPrefab()
    {
        if (s_damageLabel == null)
            s_damageLabel = Resources.Load("UI/UIDamageLabel", typeof(GameObject)) as GameObject;
        return s_damageLabel;
    }

    static GameObject s_infoBox;
    public static GameObject GetInfoBoxPrefab()
    {
        if (s_infoBox == null)
            s_infoBox = Resources.Load("UI/UIInfoBox", typeof(GameObject)) as GameObject;
        return s_infoBox;
    }
    #endregion

    #region ui
    /// <summary>
    /// Screens and UI effects are kept under the HUD's "UIChild" node, so DeleteUIChild can drop
    /// them all when the scene changes while the HUD itself stays.
    /// </summary>
    static Transform UIChildRoot()
    {
        return GetHUDChild("UIChild").transform;
    }

    public static void UIChildAttach(this GameObject go)
    {
        go.transform.parent = UIChildRoot();
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
    }

    public static void DeleteUIChild()
    {
        foreach (Transform child in UIChildRoot())
        {
            child.gameObject.SetActive(false);
            GameObject.Destroy(child.gameObject);
        }
    }

    public static void Loading(bool bActive)
    {
        UILoading.SetActive(bActive);
    }

    public static void SetChildLayer(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            SetChildLayer(child.gameObject, layer);
        }
    }

    public static void ReLocalScale(GameObject go, float size)
    {
        go.transform.localScale = go.transform.localScale * size;
    }

    /// <summary>
    /// Shows or hides the capture marks of the enemies, all but the one being captured.
    /// </summary>
    public static void ActiveAllCapture(bool bActive, Body except = null)
    {
        foreach (Transform mark in GetHUDC().transform.FindChild("CaptureTargets"))
        {
            if (except == null || mark.name != except.name)
                mark.gameObject.SetActive(bActive);
        }
    }

    /// <summary>
    /// Hides the other grounds and the enemy gauges while a hero's skill camera runs.
    /// </summary>
    public static void ActiveAllGroundAndMonsterGauge(bool bActive)
    {
        bActiveAllGroundAndMonsterGauge = bActive;
        SingletonMono<Managers>.I.Map.ActiveMyNoGround(bActive);
        GetHUDChild("MonsterGauge").SetActive(bActive);
    }

    /// <summary>
    /// Particle effects of the HUD are drawn over the panels, so popups hide them.
    /// </summary>
    public static void SetUIEFfectVisible(bool visible)
    {
        foreach (ParticleSystem ps in GetHUD().transform.GetComponentsInChildren<ParticleSystem>(true))
        {
            ps.gameObject.SetActive(visible);
        }
    }

    // The HUD parts each mode keeps: a menu opened in the village or the lobby covers the
    // village HUD, the user info screen covers the top bar, the battle result covers the gauges.
    public static void VillageUIMode(bool bMenu)
    {
        GetHUDC().SetVillageVisible(!bMenu);
        GetHUDC().SetActiveNpcQuest(!bMenu);
    }

    public static void MainUIMode(bool bMenu)
    {
        GetHUDC().SetVillageVisible(!bMenu);
    }

    public static void UserInfoUIMode(bool bOpen)
    {
        GetHUDC().TopInfos.gameObject.SetActive(!bOpen);
    }

    public static void BattleResultUIMode()
    {
        GetHUDC().MobGaugeAllDelete();
        ActiveAllCapture(false);
    }

    public static bool IsContainsSpecialText(string text)
    {
        foreach (char c in text)
        {
            if (!char.IsLetterOrDigit(c) && c != ' ')
                return true;
        }
        return false;
    }

    // The player's touches are its clicks on 3D objects (its NGUI clicks go through UICamera), so none lands on the UI.
    public static bool IsUITouch(Vector3 pos)
    {
        return false;
    }

    // The picks below (hero book, card flip, battle targets) are not joined to the rays yet: they find nothing.
    public static bool GetUIPickObject(Vector3 pos, out RaycastHit hit)
    {
        hit = default(RaycastHit);
        return false;
    }

    public static bool GetPickEventObject(Camera cam, Vector2 pos, out RaycastHit hit)
    {
        hit = default(RaycastHit);
        return false;
    }

    public static bool GetMyMobPick(Vector2 pos, out RaycastHit hit)
    {
        hit = default(RaycastHit);
        return false;
    }

    public static bool GetEnemyMobPick(Vector2 pos, out RaycastHit hit)
    {
        hit = default(RaycastHit);
        return false;
    }

    // The war lobby's figures (under HNode's points) carry the colliders that the main camera's ray meets.
    public static bool IsGuildBattlePlayerTouch(Vector3 pos, out RaycastHit hit)
    {
        return Physics.Raycast(Camera.main.ScreenPointToRay(pos), out hit);
    }

    /// <summary>
    /// Polygon of five team values (0..1) for the stat chart, one corner per value, starting at
    /// the top and going clockwise.
    /// </summary>
    public static Mesh CreateMesh(int type, float v0, float v1, float v2, float v3, float v4)
    {
        float[] values = new float[] { v0, v1, v2, v3, v4 };
        Vector3[] vertices = new Vector3[6];
        Vector2[] uv = new Vector2[6];
        int[] triangles = new int[15];

        vertices[0] = Vector3.zero;
        uv[0] = new Vector2(0.5f, 0.5f);
        for (int i = 0; i < 5; i++)
        {
            double angle = (90.0 - i * 72.0) * Math.PI / 180.0;
            float r = Mathf.Clamp01(values[i]);
            vertices[i + 1] = new Vector3((float)Math.Cos(angle) * r, (float)Math.Sin(angle) * r, 0f);
            uv[i + 1] = new Vector2(0.5f + vertices[i + 1].x * 0.5f, 0.5f + vertices[i + 1].y * 0.5f);
            triangles[i * 3] = 0;
            triangles[i * 3 + 1] = i + 1;
            triangles[i * 3 + 2] = (i + 1) % 5 + 1;
        }

        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }
    #endregion

    #region chat
    // Chat history of the session, shown by UIChat and, last line only, on the village HUD.
    const int MaxChatCount = 50;
    static List<string> s_chats = new List<string>();

    public static void AddChatting(string msg)
    {
        s_chats.Add(msg);
        if (s_chats.Count > MaxChatCount)
            s_chats.RemoveAt(0);
    }

    public static int ChatQueueCount()
    {
        return s_chats.Count;
    }

    public static void LastChatQueue(Transform lastChatbg)
    {
        lastChatbg.FindChild("Label").GetComponent<UILabel>().text = s_chats[s_chats.Count - 1];
    }

    public static void SetInitChatting(UITextList textList)
    {
        textList.Clear();
        for (int i = 0; i < s_chats.Count; i++)
        {
            textList.Add(s_chats[i]);
        }
    }

    /// <summary>
    /// Session state that belongs to the account, dropped when another account logs in.
    /// </summary>
    public static void ClearInit()
    {
        s_chats.Clear();
        isLogin = false;
        eBossRaidState = EUtil.BossRaidState.None;
        BossIndex = -1;
        BossRemainTime = 0;
        tempFindResultInfo = null;
    }
    #endregion

    #region server checks
    /// <summary>
    /// True when the device shows signs of a cheat tool; the battle then reports the heroes and
    /// waits for the server's mob multipliers. Nothing of the kind can run here.
    /// </summary>
    public static bool CheckCH()
    {
        return false;
    }

    // The server tells at the patch whether the tap mini game is open (RecvPlayMiniGame).
    public static void TagUsedMiniGame(bool bOpen)
    {
        PlayerPrefs.SetInt("RBMINIGAME", bOpen ? 1 : 0);
    }

    public static bool CheckMiniGame()
    {
        return PlayerPrefs.GetInt("RBMINIGAME", 0) == 1;
    }

    /// <summary>
    /// Log callback: errors and exceptions go to persistentDataPath/log.txt, the file
    /// LogUploader sends.
    /// </summary>
    public static void HandleException(string condition, string stackTrace, LogType type)
    {
        if (type != LogType.Error && type != LogType.Exception)
            return;
        File.AppendAllText(Path.Combine(Application.persistentDataPath, "log.txt"),
            string.Format("[{0}] {1}: {2}\n{3}\n", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), type, condition, stackTrace));
    }
    #endregion

    #region text
    public static string SetString(params string[] strs)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < strs.Length; i++)
        {
            sb.Append(strs[i]);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Text of a server error code ("e" of a reply) from the Text_Error table.
    /// </summary>
    public static string SetError(string code)
    {
        return LangData.GetError(code);
    }

    /// <summary>
    /// Amounts with thousands separators, e.g. 12345 gives "12,345".
    /// </summary>
    public static string T(int value)
    {
        return value.ToString("#,##0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Seconds as "hh:mm:ss"; type 1 gives "mm:ss" once less than an hour is left.
    /// </summary>
    public static string SecToFullTime(int sec, int type = 0)
    {
        if (sec < 0)
            sec = 0;
        int h = sec / 3600;
        int m = sec % 3600 / 60;
        int s = sec % 60;
        if (type == 1 && h == 0)
            return string.Format("{0:00}:{1:00}", m, s);
        return string.Format("{0:00}:{1:00}:{2:00}", h, m, s);
    }

    /// <summary>
    /// Mail keep time: days and hours, or hours and minutes within a day.
    /// </summary>
    public static string SecToFullTime2(int sec)
    {
        if (sec < 0)
            sec = 0;
        int d = sec / 86400;
        int h = sec % 86400 / 3600;
        int m = sec % 3600 / 60;
        if (d > 0)
            return string.Format("{0}d {1}h", d, h);
        return string.Format("{0}h {1}m", h, m);
    }

    /// <summary>
    /// Time left of the duel season (UIPvpBattle), which runs for days.
    /// </summary>
    public static string SecToFullTime3(int sec)
    {
        return SecToFullTime4(sec);
    }

    /// <summary>
    /// Long event times: days with "hh:mm:ss".
    /// </summary>
    public static string SecToFullTime4(int sec)
    {
        if (sec < 0)
            sec = 0;
        int d = sec / 86400;
        string time = SecToFullTime(sec % 86400);
        if (d > 0)
            return string.Format("{0}d {1}", d, time);
        return time;
    }

    /// <summary>
    /// Suffix of the per-language text tables and banner files, e.g. Text_UI_EN.
    /// </summary>
    public static string GetLanguageSubText(EUtil.Language lang)
    {
        switch (lang)
        {
            case EUtil.Language.Korean: return "KR";
            case EUtil.Language.Japanese: return "JP";
            case EUtil.Language.Chinese: return "CN";
            case EUtil.Language.Chinese_TW: return "TW";
            case EUtil.Language.Spanish: return "ES";
            case EUtil.Language.Russian: return "RU";
            case EUtil.Language.Portuguese: return "PT";
            case EUtil.Language.German: return "DE";
            case EUtil.Language.French: return "FR";
            case EUtil.Language.Italian: return "IT";
            case EUtil.Language.Thai: return "TH";
            case EUtil.Language.Indonesian: return "ID";
            case EUtil.Language.Vietnamese: return "VN";
            case EUtil.Language.Turkish: return "TR";
            case EUtil.Language.India: return "IN";
        }
        return "EN";
    }

    public static EUtil.Language GetDeviceLanguage()
    {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        switch (culture.TwoLetterISOLanguageName)
        {
            case "ko": return EUtil.Language.Korean;
            case "ja": return EUtil.Language.Japanese;
            case "zh": return culture.Name.EndsWith("TW") || culture.Name.Contains("Hant") ? EUtil.Language.Chinese_TW : EUtil.Language.Chinese;
            case "es": return EUtil.Language.Spanish;
            case "ru": return EUtil.Language.Russian;
            case "pt": return EUtil.Language.Portuguese;
            case "de": return EUtil.Language.German;
            case "fr": return EUtil.Language.French;
            case "it": return EUtil.Language.Italian;
            case "th": return EUtil.Language.Thai;
            case "id": return EUtil.Language.Indonesian;
            case "vi": return EUtil.Language.Vietnamese;
            case "tr": return EUtil.Language.Turkish;
            case "hi": return EUtil.Language.India;
        }
        return EUtil.Language.English;
    }

    /// <summary>
    /// Progress text of a table download on the title screen, e.g. "Data 5/46".
    /// </summary>
    public static string GetPatchMessage(EUtil.DataType eType)
    {
        return string.Format("Data {0}/{1}", (int)eType + 1, (int)EUtil.DataType.Max);
    }

    public static string GetItemAbility(EUtil.ItemAbility ability)
    {
        switch (ability)
        {
            case EUtil.ItemAbility.HP: return "HP";
            case EUtil.ItemAbility.Attack: return "ATK";
            case EUtil.ItemAbility.Defence: return "DEF";
            case EUtil.ItemAbility.Accuracy: return "ACC";
            case EUtil.ItemAbility.Avoid: return "EVA";
            case EUtil.ItemAbility.CriPercent: return "CRI";
            case EUtil.ItemAbility.CriDamage: return "CRI DMG";
            case EUtil.ItemAbility.CriResist: return "CRI RES";
        }
        return string.Empty;
    }

    /// <summary>
    /// NGUI colour tag of an ability's rarity (1 common .. 4 best).
    /// </summary>
    public static string ItemRateColor(int rarity)
    {
        switch (rarity)
        {
            case 2: return "[00FF00]";
            case 3: return "[2290FF]";
            case 4: return "[C040FF]";
        }
        return "[FFFFFF]";
    }

    public static string GetRewardText(EUtil.RewardType type)
    {
        switch (type)
        {
            case EUtil.RewardType.Gold: return LangData.Get("Text_Gold");
            case EUtil.RewardType.Jalsanix: return LangData.Get("Text_1109");
            case EUtil.RewardType.Sticker: return LangData.Get("Text_Sticker");
        }
        return type.ToString();
    }

    public static Color GetRewardColorText(EUtil.RewardType type)
    {
        switch (type)
        {
            case EUtil.RewardType.Gold: return Color.yellow;
            case EUtil.RewardType.Jalsanix: return new Color(0.4f, 0.8f, 1f, 1f);
        }
        return Color.white;
    }

    public static Color SetTextColor(EUtil.TextColorType colorType)
    {
        switch (colorType)
        {
            case EUtil.TextColorType.Red: return Color.red;
            case EUtil.TextColorType.Yellow: return Color.yellow;
            case EUtil.TextColorType.Green: return Color.green;
            case EUtil.TextColorType.Blue: return new Color(0.13f, 0.56f, 1f, 1f);
            case EUtil.TextColorType.Purple: return new Color(0.75f, 0.25f, 1f, 1f);
        }
        return Color.white;
    }

    public static string SkillAttackSubTypeText(EUtil.AttackSubType subType)
    {
        if (subType == EUtil.AttackSubType.None)
            return "-";
        return subType.ToString();
    }

    public static string TargetTypeText(EUtil.TargetType targetType, int count)
    {
        switch (targetType)
        {
            case EUtil.TargetType.My: return "Self";
            case EUtil.TargetType.EnemyTarget: return "Target enemy";
            case EUtil.TargetType.EnemyRandom: return string.Format("{0} random enemies", count);
            case EUtil.TargetType.TargetNearEnemy: return "Nearest enemy";
            case EUtil.TargetType.FriendRandom: return string.Format("{0} random allies", count);
            case EUtil.TargetType.MinHpInFriend: return "Ally with lowest HP";
            case EUtil.TargetType.NotIncludeMeInFriend: return "Allies but self";
        }
        return "-";
    }

    public static string BuffTurnText(EUtil.BuffTurnCheckType turnCheck, int turnCount)
    {
        if (turnCheck == EUtil.BuffTurnCheckType.Immediately)
            return "Instant";
        return string.Format("{0} Turn", turnCount);
    }
    #endregion

    #region sprites
    /// <summary>
    /// Star sprite of a hero rating 1..7.
    /// </summary>
    public static string GetRatingTexture(int rating)
    {
        switch (rating)
        {
            case 1: return "star_13";
            case 2: return "star_09";
            case 3: return "star_12";
            case 4: return "star_10";
            case 5: return "star_14";
            case 6: return "star_08";
            case 7: return "star_11";
        }
        return string.Empty;
    }

    /// <summary>
    /// Star sprite of a sticker grade 1..4 (the grades the mail screen shows).
    /// </summary>
    public static string GetRatingSpriteName(EUtil.ItemRating rating)
    {
        switch ((int)rating)
        {
            case 1: return "star_12";
            case 2: return "star_10";
            case 3: return "star_14";
            case 4: return "star_08";
        }
        return "star_12";
    }

    public static string GetItemEquipRaingImgName(EUtil.ItemRating rating)
    {
        return GetRatingSpriteName(rating);
    }

    public static string GetUIMobAttrText(EUtil.MobProperty eProperty)
    {
        switch (eProperty)
        {
            case EUtil.MobProperty.Free: return LangData.Get("Text_122");
            case EUtil.MobProperty.Water: return LangData.Get("Text_123");
            case EUtil.MobProperty.Fire: return LangData.Get("Text_124");
            case EUtil.MobProperty.Wind: return LangData.Get("Text_125");
            case EUtil.MobProperty.Earth: return LangData.Get("Text_126");
        }
        return string.Empty;
    }

    public static string GetUIMobAttrTexture(EUtil.MobProperty eProperty)
    {
        switch (eProperty)
        {
            case EUtil.MobProperty.Free: return "icon_Attribute_Unknow";
            case EUtil.MobProperty.Water: return "icon_Attribute_water";
            case EUtil.MobProperty.Fire: return "icon_Attribute_fire";
            case EUtil.MobProperty.Wind: return "icon_Attribute_wind";
            case EUtil.MobProperty.Earth: return "icon_Attribute_grand";
        }
        return string.Empty;
    }

    public static string GetUIMobMainText(EUtil.MobMainType eMainType)
    {
        switch (eMainType)
        {
            case EUtil.MobMainType.Attack: return LangData.Get("Text_127");
            case EUtil.MobMainType.Defense: return LangData.Get("Text_128");
            case EUtil.MobMainType.Multiple: return LangData.Get("Text_129");
            case EUtil.MobMainType.Support: return LangData.Get("Text_130");
        }
        return string.Empty;
    }

    public static string GetUIMobMainTexture(EUtil.MobMainType eMainType)
    {
        switch (eMainType)
        {
            case EUtil.MobMainType.Attack: return "icon_form_ATT";
            case EUtil.MobMainType.Defense: return "icon_form_DEF";
            case EUtil.MobMainType.Multiple: return "icon_form_ALL";
            case EUtil.MobMainType.Support: return "icon_form_sur";
        }
        return string.Empty;
    }

    public static string GetUIMobSubText(EUtil.MobSubType eSubType)
    {
        switch (eSubType)
        {
            case EUtil.MobSubType.Human: return LangData.Get("Text_131");
            case EUtil.MobSubType.Animal: return LangData.Get("Text_132");
            case EUtil.MobSubType.Nature: return LangData.Get("Text_133");
            case EUtil.MobSubType.Darkness: return LangData.Get("Text_134");
            case EUtil.MobSubType.Heaven: return LangData.Get("Text_135");
        }
        return string.Empty;
    }

    public static string GetUIMobSubTexture(EUtil.MobSubType eSubType)
    {
        switch (eSubType)
        {
            case EUtil.MobSubType.Human: return "icon_Tribe_Human";
            case EUtil.MobSubType.Animal: return "icon_Tribe_Animal";
            case EUtil.MobSubType.Nature: return "icon_Tribe_Nature";
            case EUtil.MobSubType.Darkness: return "icon_Tribe_dark";
            case EUtil.MobSubType.Heaven: return "icon_Tribe_sky";
        }
        return string.Empty;
    }

    // Element sprites: the card/list icon, the battle HUD hero button, the enemy gauge and the
    // material of the capture effect; an element without its own sprite shows the neutral one.
    static string PropertyName(EUtil.MobProperty eProperty)
    {
        switch (eProperty)
        {
            case EUtil.MobProperty.Water: return "water";
            case EUtil.MobProperty.Fire: return "fire";
            case EUtil.MobProperty.Wind: return "wind";
            case EUtil.MobProperty.Earth: return "earth";
            case EUtil.MobProperty.Light: return "light";
            case EUtil.MobProperty.Dark: return "dark";
        }
        return "none";
    }

    public static string GetUIMobPropertyTexture(EUtil.MobProperty eProperty)
    {
        return "icon_property_" + PropertyName(eProperty);
    }

    public static string GetMobPropertyTexture(EUtil.MobProperty eProperty)
    {
        return "hud_property_" + PropertyName(eProperty);
    }

    public static string GetMobGaugePropertyTexture(EUtil.MobProperty eProperty)
    {
        return "gauge_property_" + PropertyName(eProperty);
    }

    public static string GetEffectMobPropertyTexture(EUtil.MobProperty eProperty)
    {
        return "scap_" + PropertyName(eProperty);
    }

    /// <summary>
    /// Icon of one member slot of a team effect: the member value is a rating, an element, a
    /// main type or a sub type depending on the effect's type.
    /// </summary>
    public static string GetTeamEffectIconName(PartyData.PartyType type, int value)
    {
        switch (type)
        {
            case PartyData.PartyType.Rating: return GetRatingTexture(value);
            case PartyData.PartyType.Property: return GetUIMobAttrTexture((EUtil.MobProperty)value);
            case PartyData.PartyType.MainType: return GetUIMobMainTexture((EUtil.MobMainType)value);
            case PartyData.PartyType.SubType: return GetUIMobSubTexture((EUtil.MobSubType)value);
        }
        return string.Empty;
    }

    /// <summary>
    /// Class sprite of a team from the average of its five stat values (0..1).
    /// </summary>
    public static string GetRank(float v0, float v1, float v2, float v3, float v4)
    {
        float avg = (v0 + v1 + v2 + v3 + v4) / 5f;
        if (avg >= 0.9f) return "class_S";
        if (avg >= 0.75f) return "class_A";
        if (avg >= 0.6f) return "class_B";
        if (avg >= 0.4f) return "class_C";
        return "class_D";
    }
    #endregion

    #region battle
    /// <summary>
    /// Hero index (UI's nHeroIndex and SelectSlotNum: button hero0 is index 2, hero1 0, hero2 1,
    /// hero3 3) to slot: index 0 is slot ONE to 3 FOUR, as UI's SelectSlotNum + 1 and SelectBtnEnable.
    /// </summary>
    public static EUtil.MobSlot GetHeroSlot(int index)
    {
        switch (index)
        {
            case 0: return EUtil.MobSlot.ONE;
            case 1: return EUtil.MobSlot.TWO;
            case 2: return EUtil.MobSlot.THREE;
            case 3: return EUtil.MobSlot.FOUR;
        }
        return EUtil.MobSlot.None;
    }

    /// <summary>
    /// True when the last enemy of the battle is gone: every zone of a dungeon map, the deciding
    /// round of a duel or guild battle, or the one fight of any other battle.
    /// </summary>
    public static bool CheckZoneClear()
    {
        if (SingletonMono<Managers>.I.Mob.NowBattleEnemyList.Count > 0)
            return false;
        // Duels and guild battles are best of three: the round won now is the second.
        if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Pvp || SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
            return SingletonMono<Managers>.I.Battle.TournamentWinHero >= 1;
        if (SingletonMono<Managers>.I.Battle.MainBattleType != EUtil.BattleType.Dungeon)
            return true;
        return MapData.I.GetMapZoneCount(SingletonMono<Managers>.I.Map.CurrentMapID) == SingletonMono<Managers>.I.Map.NowFightZoneIndx - 1;
    }

    /// <summary>
    /// Effect attach point by key point, in the order of the effect tool's list: 0 top, 1 middle,
    /// 2 bottom, 3 bottom without rotation, 4 trail, 5 head, 6 defense, 7/8 weapons, 9 mouth,
    /// 10/11 hands, 12/13 feet, 14 boss.
    /// </summary>
    public static Transform GetBodyDummy(Body body, int keyPoint)
    {
        Transform t = null;
        switch (keyPoint)
        {
            case 0: t = body.effect_dummy_02; break;
            case 1: t = body.effect_dummy_01; break;
            case 2: t = body.effect_dummy_00; break;
            case 3: t = body.effect_dummy_non; break;
            case 4: t = body.effect_dummy_trail; break;
            case 5: t = body.effect_dummy_top; break;
            case 6: t = body.effect_dummy_Defense; break;
            case 7: t = body.effect_dummy_Rwep00; break;
            case 8: t = body.effect_dummy_Lwep00; break;
            case 9: t = body.effect_dummy_mouth00; break;
            case 10: t = body.effect_dummy_Rhand00; break;
            case 11: t = body.effect_dummy_Lhand00; break;
            case 12: t = body.effect_dummy_Rfoot00; break;
            case 13: t = body.effect_dummy_Lfoot00; break;
            case 14: t = body.effect_dummy_boss; break;
        }
        return t != null ? t : body.transform;
    }

    static SkillData.SkillInfo CurrentSkill(Body body)
    {
        if (body.SkillMode == EUtil.SkillModeType.Skill00)
            return body.Stat.SkillData0;
        if (body.SkillMode == EUtil.SkillModeType.Skill01)
            return body.Stat.SkillData1;
        return body.Stat.AttackData;
    }

    /// <summary>
    /// Main effect of the attack or skill being played (the skill's ImageName effect id).
    /// </summary>
    public static EffectData.EffectInfo? GetEffectData(Body body, EUtil.EOrderType eOrder)
    {
        int effectIndex = CurrentSkill(body).ImageName;
        if (effectIndex == -1)
            return null;
        return EffectData.I.GetEffect(effectIndex);
    }

    /// <summary>
    /// Clip of the skill being used: the mob table names for each of its two skills which of the
    /// clips Skill00/Skill01 plays it.
    /// </summary>
    public static string GetPlaySkillAniName(Body body)
    {
        if (body.SkillMode == EUtil.SkillModeType.Skill01)
            return body.Stat.MyData.Skill1Name;
        return body.Stat.MyData.Skill0Name;
    }

    public static EUtil.SkillModeType GetPlaySkillAniType(Body body)
    {
        if (body.SkillMode == EUtil.SkillModeType.None)
            return EUtil.SkillModeType.None;
        string szName = GetPlaySkillAniName(body);
        if (szName == "Skill00")
            return EUtil.SkillModeType.Skill00;
        if (szName == "Skill01")
            return EUtil.SkillModeType.Skill01;
        return body.SkillMode;
    }

    /// <summary>
    /// How an attack or skill is carried out (OrderManager picks the action from it); a plain
    /// attack is None.
    /// </summary>
    public static EUtil.Offense GetOffenseType(EUtil.AttackType attackType, EUtil.EMobState state)
    {
        bool bSkill = state == EUtil.EMobState.Skill;
        if (!bSkill && state != EUtil.EMobState.Attack)
            return EUtil.Offense.None;
        switch (attackType)
        {
            case EUtil.AttackType.RangeAttack: return bSkill ? EUtil.Offense.RangeSkill : EUtil.Offense.RangeAttack;
            case EUtil.AttackType.DashAttack: return bSkill ? EUtil.Offense.DashSkill : EUtil.Offense.DashAttack;
            case EUtil.AttackType.BuffAttack: return bSkill ? EUtil.Offense.BuffSkill : EUtil.Offense.BuffAttack;
            case EUtil.AttackType.DeBuffAttack: return bSkill ? EUtil.Offense.DeBuffSkill : EUtil.Offense.DeBuffAttack;
        }
        return EUtil.Offense.None;
    }

    /// <summary>
    /// Mob indexes of the four positions of a team (-1 = empty), of the player or of the
    /// opponent.
    /// </summary>
    static int[] TeamMobIndexs(int deck, int team, bool isHero)
    {
        int[] mobs = new int[4];
        for (int i = 0; i < 4; i++)
        {
            UserManager.HeroInfo hInfo = isHero ? SingletonMono<Managers>.I.UserInfo.GetHero(deck, team, i)
                : SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.deckInfos[team].heros[i];
            mobs[i] = hInfo != null ? hInfo.MobIndex : -1;
        }
        return mobs;
    }

    /// <summary>
    /// True when no two members of the team share a main type.
    /// </summary>
    public static bool CheckNotSameTemMobMainTypeInTeam(int deck, int team, bool isHero)
    {
        List<EUtil.MobMainType> types = new List<EUtil.MobMainType>();
        foreach (int mobIndex in TeamMobIndexs(deck, team, isHero))
        {
            if (mobIndex == -1)
                continue;
            EUtil.MobMainType type = MobData.I.GetMobInfo(mobIndex).Value.eMainType;
            if (types.Contains(type))
                return false;
            types.Add(type);
        }
        return true;
    }

    static float HeroStat(UserManager.HeroInfo hero, EUtil.ItemAbility ability)
    {
        switch (ability)
        {
            case EUtil.ItemAbility.HP: return hero.Hp;
            case EUtil.ItemAbility.Attack: return hero.Attack;
            case EUtil.ItemAbility.Defence: return hero.Defense;
            case EUtil.ItemAbility.Accuracy: return hero.Accuracy;
            case EUtil.ItemAbility.Avoid: return hero.Avoid;
            case EUtil.ItemAbility.CriPercent: return hero.CriticalPercent;
            case EUtil.ItemAbility.CriDamage: return hero.CriticalDamage;
            case EUtil.ItemAbility.CriResist: return hero.CriticalResist;
        }
        return 0f;
    }

    static float HeroStat(UserManager.HeroInfo hero, EUtil.AttributeType attr)
    {
        switch (attr)
        {
            case EUtil.AttributeType.Hp: return hero.Hp;
            case EUtil.AttributeType.Attack: return hero.Attack;
            case EUtil.AttributeType.Defense: return hero.Defense;
            case EUtil.AttributeType.Accuracy: return hero.Accuracy;
            case EUtil.AttributeType.Avoid: return hero.Avoid;
            case EUtil.AttributeType.CriticalPercent: return hero.CriticalPercent;
            case EUtil.AttributeType.CriticalDamage: return hero.CriticalDamage;
            case EUtil.AttributeType.CriticalResist: return hero.CriticalResist;
        }
        return 0f;
    }

    /// <summary>
    /// Bonus of one stat from the stickers the hero wears (EquipItem0..2 are item account ids
    /// in the inventory): Plus adds the value, PercentInc a percentage of the hero's own stat.
    /// </summary>
    public static float GetAddValueFromHeroItem(UserManager.HeroInfo hero, EUtil.ItemAbility ability, List<Item> inventory)
    {
        float add = 0f;
        int[] equips = new int[] { hero.EquipItem0, hero.EquipItem1, hero.EquipItem2 };
        foreach (Item item in inventory)
        {
            if (item == null || Array.IndexOf(equips, item.ItemAccountID) < 0)
                continue;
            List<ItemAbilityData.AbilityInfo> sets = new List<ItemAbilityData.AbilityInfo>(item.AbilitySets);
            sets.AddRange(item.PassiveAbilitySets);
            foreach (ItemAbilityData.AbilityInfo ab in sets)
            {
                if (ab.StatCategory != ability)
                    continue;
                if (ab.AddType == EUtil.ItemAddType.PercentInc)
                    add += HeroStat(hero, ability) * ab.AddValue / 100f;
                else
                    add += ab.AddValue;
            }
        }
        return add;
    }

    /// <summary>
    /// Bonus of one stat from the passive buffs (leader skill, master, own and team passives):
    /// a buff counts when the hero is of its target kind and the team meets its conditions.
    /// </summary>
    public static float GetAddValuePassiveBuff(int deck, int team, UserManager.HeroInfo hero, EUtil.AttributeType attr, List<int> buffs, bool isHero = true)
    {
        MobData.MobInfo? heroMob = MobData.I.GetMobInfo(hero.MobIndex);
        if (!heroMob.HasValue)
            return 0f;
        int[] teamMobs = deck != -1 && team != -1 ? TeamMobIndexs(deck, team, isHero) : new int[0];

        float add = 0f;
        foreach (int buffIndex in buffs)
        {
            BuffData.BuffInfo? buff = BuffData.I.GetBuffInfo(buffIndex);
            if (!buff.HasValue || buff.Value.BuffType == EUtil.BuffType.ActiveBuff)
                continue;
            if (buff.Value.BuffTargetInfo != null && buff.Value.BuffTargetInfo.Length > 0
                && !IsKind(heroMob.Value, buff.Value.BuffTargetInfo[0].Property, buff.Value.BuffTargetInfo[0].MainType, buff.Value.BuffTargetInfo[0].SubType))
                continue;
            if (!CheckBuffCondition(buff.Value, teamMobs, hero.MobIndex))
                continue;
            foreach (BuffData.BuffAttributeInfo att in buff.Value.BuffAttType)
            {
                if (att.AttrType != attr)
                    continue;
                if (att.AddType == EUtil.BuffAddType.PercentInc)
                    add += HeroStat(hero, attr) * att.AddValue / 100f;
                else
                    add += att.AddValue;
            }
        }
        return add;
    }

    static bool IsKind(MobData.MobInfo mob, EUtil.MobProperty property, EUtil.MobMainType mainType, EUtil.MobSubType subType)
    {
        if (property != EUtil.MobProperty.None && mob.eProperty != property)
            return false;
        if (mainType != EUtil.MobMainType.None && mob.eMainType != mainType)
            return false;
        if (subType != EUtil.MobSubType.None && mob.eSubType != subType)
            return false;
        return true;
    }

    /// <summary>
    /// Each condition needs Count team members of its kind (0 = no condition, -1 = at least one
    /// besides the hero).
    /// </summary>
    static bool CheckBuffCondition(BuffData.BuffInfo buff, int[] teamMobs, int heroMobIndex)
    {
        if (buff.BuffConditionInfo == null)
            return true;
        foreach (BuffData.BuffConditionInfo cond in buff.BuffConditionInfo)
        {
            if (cond.IsDontFind())
                continue;
            int found = 0;
            bool skippedMe = false;
            foreach (int mobIndex in teamMobs)
            {
                if (mobIndex == -1)
                    continue;
                if (cond.IsFindEceptionMe() && !skippedMe && mobIndex == heroMobIndex)
                {
                    skippedMe = true;
                    continue;
                }
                if (IsKind(MobData.I.GetMobInfo(mobIndex).Value, cond.Property, cond.MainType, cond.SubType))
                    found++;
            }
            if (found < (cond.IsFindEceptionMe() ? 1 : cond.Count))
                return false;
        }
        return true;
    }
    #endregion
}
