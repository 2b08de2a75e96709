/*
 * Builds a chapter detail screen: a star progress bar, a preview of the first prize, a chapter
 * bonus block, and one list entry per dungeon showing its top monsters, gold reward and clear
 * trophies. One live instance is tracked in s_inst, which OnEnable sets and OnDisable clears.
 * Callers open the screen through SetActive(true, chapter), which creates the prefab if needed and
 * stores the chapter index before Unity calls Start. Start then finds the grid and scroll view,
 * and DungeonSettting fills the header and calls RefreshRewardInfo and SetDungeon, which rebuilds
 * the list. Clicks go through OnBtnClick, which reads the dungeon position from the clicked
 * object's name, while several one-shot flags on the user info control open effects and are reset
 * after they play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UIDungeonDetail : MonoBehaviour
{
    // private static members
    static UIDungeonDetail s_inst;

    /// <summary>
    /// Header roots searched by child name: tTop holds the chapter name and the Reward block, and
    /// tMidTop holds the title, star bar and reward item.
    /// </summary>
    public Transform tTop;
    public Transform tMidTop;

    /// <summary>
    /// Chapter index, -1 until SetActive(true, ...) assigns it. DungeonSettting, RefreshRewardInfo
    /// and SetDungeon all look data up by it, so it must be set before Start runs.
    /// </summary>
    private int						SelectChpater = -1;
    /// <summary>
    /// Assigned only in OnBtnClick, from the clicked entry's name.
    /// </summary>
    private int						SelectDundeon = -1;

    /// <summary>
    /// Scratch lists reused for each dungeon entry in SetDungeon. arrayMob collects distinct spawn
    /// indices and arrayMobInfo holds their records sorted by rating. Both are cleared per entry,
    /// so nothing carries over between dungeons.
    /// </summary>
    List<int>						arrayMob = new List<int>();
    List<MobData.MobInfo>			arrayMobInfo = new List<MobData.MobInfo>();

    /// <summary>
    /// Set in the inspector; Start derives the scroll view and the grid from it.
    /// </summary>
    public UIPanel					pPanel;
    UIScrollView					pView;
    UIGrid _listGrid;

    /// <summary>
    /// Lazily creates the screen from the UI/UIDungeonDetail prefab. The getter never assigns
    /// s_inst itself and returns whatever OnEnable set during Instantiate, so it yields the new
    /// object only when the prefab is instantiated active.
    /// </summary>
    private static UIDungeonDetail Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject obj = (GameObject)Object.Instantiate(Resources.Load("UI/UIDungeonDetail", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                obj.name = "UIDungeonDetail";
                obj.UIChildAttach();
                // Position and scale are reset after UIChildAttach, so the screen sits at its
                // parent's origin at unit scale.
                obj.gameObject.transform.localPosition = new Vector3(0f,0f,0f);
                obj.gameObject.transform.localScale = Vector3.one;
            }

            return s_inst;
        }
    }

    /// <summary>
    /// Returns the active instance without creating one, or null while the screen is closed.
    /// </summary>
    public static UIDungeonDetail GetInst()
    {
        return s_inst;
    }

    void OnEnable()
    {
        s_inst = this;
    }

    /// <summary>
    /// Clearing s_inst makes the next Inst access build a fresh object.
    /// Resources.UnloadUnusedAssets then asks Unity to free any asset nothing references any more.
    /// </summary>
    void OnDisable()
    {
        s_inst = null;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Empties both scratch lists and destroys every grid child. Unity's Destroy takes effect at
    /// the end of the frame, so the old entries stay children of the grid until then.
    /// </summary>
    void    AllDelete() {

        arrayMob.Clear ();
        arrayMobInfo.Clear ();

        // _listGrid is only looked up in Start, so this check covers a call made before that.
        if(_listGrid)
        {
            foreach (Transform t in _listGrid.transform)
            {
                Destroy(t.gameObject);
            }
        }
    }

	// Use this for initialization
	void Start ()
    {
        // Start runs after the SetActive call that created the object has returned, so
        // SelectChpater is already set when DungeonSettting reads it. The grid is searched among
        // the panel's children, while the scroll view sits on the panel itself.
        _listGrid = pPanel.GetComponentInChildren<UIGrid> ();
        pView = pPanel.GetComponent<UIScrollView> ();

        DungeonSettting ();
	}

    /// <summary>
    /// Fills the header from the chapter record and user progress, then chains RefreshRewardInfo
    /// and SetDungeon. This order means the list is built last, after the header widgets are set.
    /// </summary>
    void    DungeonSettting()
    {
        DungeonData.ChapterInfo		chapter = (DungeonData.I.GetChapter(SelectChpater).Value);

        int ChapterRewardCount = SingletonMono<Managers>.I.UserInfo.GetRewardChapter(SelectChpater);

        int CountStar = SingletonMono<Managers>.I.UserInfo.GetChapterStar(SelectChpater);
        // Star progress as a fraction from 0 to 1: 15 of 30 stars gives 0.5. The float cast avoids
        // integer division, which would turn every partial count into 0.
        float fSlider = CountStar/(float)chapter.MaxStar;

        tTop.FindChild("name").GetComponent<UILabel>().text					= LangData.Get(chapter.ChapterName);
        tMidTop.FindChild("title").GetComponent<UILabel>().text				= LangData.Get("Text_544");
        tMidTop.FindChild("starLabel").GetComponent<UILabel>().text			= string.Format(LangData.Get("Text_545"), CountStar, chapter.MaxStar);

        // Only a full bar (1.0 or more) switches the foreground to the bar02 sprite; any lower
        // value uses bar01.
        if ( fSlider >= 1.0f )
            tMidTop.FindChild("starBar").FindChild("Foreground").GetComponent<UISprite>().spriteName = "stage_requital_bar02";
        else 
            tMidTop.FindChild("starBar").FindChild("Foreground").GetComponent<UISprite>().spriteName = "stage_requital_bar01";

        tMidTop.FindChild("starBar").GetComponent<UISlider>().value			= fSlider;

        // The reward key is the chapter's base reward index offset by the user's total dungeon
        // clear count. For example, base 100 with 3 clears looks up 103. Only PrizeDatas[0] is
        // used from the result.
        RewardData.RewardInfo	rewardinfo = (RewardData.I.GetRewardInfo(chapter.ChapterReward + SingletonMono<Managers>.I.UserInfo.AllDungeonClearCount)).Value;

        Transform                 tReWardItem = tMidTop.transform.FindChild ("RewardItem");
        Transform                 tReWardCard = tReWardItem.FindChild ("Card");
        Transform                 tReWardTex = tReWardItem.FindChild ("Texture");

        // Reuses an existing listener or adds one, so repeated builds do not stack components.
        var comp = tReWardItem.GetComponent<UIInfoListener>();
        if (comp == null)
        {
            comp = tReWardItem.gameObject.AddComponent<UIInfoListener>();
        }
        // Setting name on a component renames its GameObject, so the RewardItem object takes the
        // reward text followed by " x " and the amount.
        comp.name   = string.Format("{0} x {1}",CFunc.GetRewardText(rewardinfo.PrizeDatas[0].Type), rewardinfo.PrizeDatas[0].Value);
        comp.pos    = UIInfoListener.Pos.Right;

        // Card prizes show the card widget and hide the texture. Card pieces and every other type
        // show the plain texture instead.
        switch (rewardinfo.PrizeDatas[0].Type)
        {
            case EUtil.RewardType.Card:
                tReWardCard.gameObject.SetActive (true);
                tReWardTex.gameObject.SetActive (false);

                MobData.MobInfo			instance2 = (MobData.I.GetMobInfo (rewardinfo.PrizeDatas [0].SubIndex)).Value;

                Transform                 main = tReWardCard.FindChild("main");
                Texture tex = null;
                // Card art is loaded from the monimage bundle under "Mon" plus the mob's Icon
                // value.
                tex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture (EUtil.AssetBundleData.monimage, "Mon" + instance2.Icon);
                main.transform.FindChild("Image").GetComponent<UITexture>().mainTexture = tex;
                
                main.transform.FindChild("Property").GetComponent<UISprite>().spriteName    = CFunc.GetUIMobPropertyTexture(instance2.eProperty);
               
                Transform   stars = main.FindChild ("Stars");
                // The card has seven star children named 0 to 6, and the first Rating of them are
                // shown. Rating 3 turns on 0, 1 and 2 and hides 3 to 6, while any rating of 7 or
                // more shows all seven.
                for (int r = 0; r < 7; ++r)
                {
                    if(r < instance2.Rating)
                        stars.FindChild(r.ToString()).gameObject.SetActive(true);
                    else
                        stars.FindChild(r.ToString()).gameObject.SetActive(false);
                }

                break;

            case EUtil.RewardType.CardPiece:
                tReWardCard.gameObject.SetActive (false);
                tReWardTex.gameObject.SetActive (true);

                // Piece textures are numbered by SubIndex minus 1000, so SubIndex 1025 loads
                // Piece_25.
                int index =  rewardinfo.PrizeDatas [0].SubIndex - 1000;
                
                Texture tex2 = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture (EUtil.AssetBundleData.pieceimage, "Piece_" + index);
                tReWardTex.GetComponent<UITexture> ().mainTexture = tex2;
                break;

            default:
                tReWardCard.gameObject.SetActive (false);
                tReWardTex.gameObject.SetActive (true);

                string str = string.Format("Image/RewardIcon/{0}", (int)rewardinfo.PrizeDatas[0].Type);
                // Other reward types load an icon named by the enum's integer value from the
                // rewardiconimage bundle.
                Texture itexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture (EUtil.AssetBundleData.rewardiconimage, ((int)rewardinfo.PrizeDatas[0].Type).ToString() );
                tReWardTex.GetComponent<UITexture> ().mainTexture = itexture;

                break;
        }

        // The bonus block and the list are built after the header and reward preview.
        RefreshRewardInfo ();

        SetDungeon();

        //UI 처음열릴시 던전팝업
        if(SingletonMono<Managers>.I.UserInfo.IsChapterOpenEffect)
        {
            // The flag is cleared before the popup is shown, so the popup appears only on the
            // first build after the flag is raised. Its result callback does nothing.
            SingletonMono<Managers>.I.UserInfo.IsChapterOpenEffect = false;

            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.DungeonOpen, LangData.Get("Text_Dungeon"), LangData.Get("Text_734"),
                                     result =>
                {                   
                }
                             , string.Empty, string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// Fills the chapter bonus block from the user's rotate count for this chapter. It touches only
    /// tTop's Reward child, so it can be rerun on its own without rebuilding the list.
    /// </summary>
    public void RefreshRewardInfo()
    {
        // 챕터 보너스 보상
        int		ChapterRotateCount = SingletonMono<Managers>.I.UserInfo.GetDungeonRotateCount( SelectChpater );
        Transform                 tReward = tTop.FindChild("Reward");


        tReward.FindChild("Title").GetComponent<UILabel>().text				= LangData.Get("Text_546");
        // The description uses a 1-based chapter number, so chapter index 0 is shown as 1, next to
        // the rotate count.
        tReward.FindChild("Desc").GetComponent<UILabel>().text				= string.Format(LangData.Get("Text_547"), SelectChpater+1, ChapterRotateCount);
        tReward.FindChild("RewardBtn").FindChild("Label").GetComponent<UILabel>().text		= LangData.Get("Text_192");

        // The button is enabled only when the count is exactly 10, so 9 and 11 both leave it
        // disabled.
        bool	active = ChapterRotateCount == 10;
        tReward.FindChild("RewardBtn").GetComponent<UIButton>().isEnabled = active;
    }

    /// <summary>
    /// Linear membership test over arrayMob, used to keep each monster once per dungeon entry.
    /// </summary>
    bool	CheckGetIndex(int index) {

        for (int i = 0; i < arrayMob.Count; ++i)
        {
            if (arrayMob [i] == index)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Rebuilds the dungeon list for SelectChpater. Each entry is instantiated from
    /// UI/UIDungeonDetailItem and named by its position i, which OnBtnClick parses back. The two
    /// branches differ in the gold text, the hidden-entry layout and locking. In a chapter below
    /// ClearChapterIndex every entry is unlocked; in any other chapter, entries beyond the user's
    /// progress stay locked.
    /// </summary>
    void    SetDungeon()
    {
        AllDelete ();

        int		DungeonCount = DungeonData.I.GetDungeonCount( SelectChpater );
        // Hidden dungeons are skipped in both branches unless this check allows them for the
        // chapter.
        bool	bHidden = SingletonMono<Managers>.I.UserInfo.GetHiddenVisibleCheck( SelectChpater );

        // 챕터 이후면 (해금)
        if (SingletonMono<Managers>.I.UserInfo.ClearChapterIndex > SelectChpater)
        {
            // Chapter already passed: every entry is built unlocked, with gold that scales with
            // total clears.
            for (int i = 0; i < DungeonCount; ++i)
            {
                DungeonData.DungeonInfo instance = (DungeonData.I.GetDungeonInfo(SelectChpater, i).Value);

                if (bHidden == false && instance.Hidden == true)
                    continue;

                GameObject		btn = Instantiate(Resources.Load("UI/UIDungeonDetailItem")) as GameObject;

                // The name is the dungeon's position in the chapter, kept even when earlier hidden
                // entries are skipped. The sequence can therefore have gaps, but each name still
                // maps to the right dungeon.
                btn.name = i.ToString();
                btn.transform.parent = _listGrid.transform;
                btn.transform.localScale = Vector3.one;

                // Reset per entry so each row shows only its own map's monsters.
                arrayMob.Clear();
                arrayMobInfo.Clear();

                DungeonData.DungeonInfo TempDungeonInfo = instance;
                // Walks every zone of this dungeon's map and keeps each spawn slot with a positive
                // monster index; zero or negative slots are ignored.
                for (int j = 0; j < MapData.I.GetMapZoneCount(TempDungeonInfo.MapIndex); ++j)
                {
                    MapData.ZoneMobInfo? zoneinfo = MapData.I.GetZoneSetting(TempDungeonInfo.MapIndex, j);
                    if (zoneinfo != null)
                    {
                        for (int k = 0; k < zoneinfo.Value.Monster.Count; ++k)
                        {
                            if (zoneinfo.Value.Monster[k].Spawn_MonsterIndex > 0)
                            {
                                int nMobIndex = zoneinfo.Value.Monster[k].Spawn_MonsterIndex;

                                MobData.MobInfo instance2 = (MobData.I.GetMobInfo(nMobIndex)).Value;

                                // The check compares the looked-up record's Index with the stored
                                // spawn indices, so a monster that spawns in several zones is
                                // listed only once.
                                if (CheckGetIndex(instance2.Index) == false)
                                    arrayMob.Add(nMobIndex);
                            }
                        }
                    }
                }

                for (int j = 0; j < arrayMob.Count; ++j)
                {
                    MobData.MobInfo instance2 = (MobData.I.GetMobInfo(arrayMob[j])).Value;
                    arrayMobInfo.Add(instance2);
                }

                // Highest rating first. OrderByDescending is stable, so equal ratings keep their
                // zone order.
                arrayMobInfo = arrayMobInfo.OrderByDescending(x => x.Rating).ToList();

                // At most four monster icons per entry; any lower-rated monsters beyond that are
                // not shown.
                int MaxCount = 4;

                for (int j = 0; j < arrayMobInfo.Count; ++j)
                {
                    if (MaxCount <= j)
                        break;

                    MobData.MobInfo? t = arrayMobInfo[j];


                    if (t == null)
                        continue;

                    // Each icon is a half-scale UI/UIResultCardMob under the entry's point child,
                    // spaced 45 units apart. For j from 0 to 3 that gives x of 0, 45, 90 and 135,
                    // at z -1. Its collider is disabled so the icon does not catch touches itself.
                    GameObject mob = Instantiate(Resources.Load("UI/UIResultCardMob")) as GameObject;
                    mob.transform.parent = btn.gameObject.transform.FindChild("point");
                    mob.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

                    float fX = 45 * j;
                    float fY = 0;
                    mob.GetComponent<BoxCollider>().enabled = false;
                    mob.transform.localPosition = new Vector3(fX, fY, -1);

                    var texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, ("Mon" + arrayMobInfo[j].Icon));
                    mob.transform.FindChild("img").GetComponent<UITexture>().mainTexture = texture;
                    // The img child is renamed to the mob's index, and the icon object is renamed
                    // to the localized mob name.
                    mob.transform.FindChild("img").name = arrayMobInfo[j].Index.ToString();


                    mob.transform.FindChild("p").GetComponent<UISprite>().spriteName    = CFunc.GetUIMobPropertyTexture(arrayMobInfo[j].eProperty);
                    // Same seven-star rule as the reward card: the first Rating stars are shown.
                    for (int r = 0; r < 7; ++r)
                    {
                        if (r < arrayMobInfo[j].Rating)
                            mob.transform.FindChild(r.ToString()).gameObject.SetActive(true);
                        else
                            mob.transform.FindChild(r.ToString()).gameObject.SetActive(false);

                    }

                    mob.name = LangData.Get(arrayMobInfo[j].Name);
                }
                
                // 챕터 이미지
                Texture texture2 = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture (EUtil.AssetBundleData.chapterimage, TempDungeonInfo.StageImage);
                // A Unity object's bool conversion skips the assignment when the bundle returned
                // no texture, leaving the prefab's mark texture in place.
                if ((bool)texture2) {
                    btn.transform.FindChild("mark").GetComponent<UITexture> ().mainTexture = texture2;
                }

                // Gold grows with total clears, up to a cap. With base 100, constant 10, 7 clears
                // and a cap of 5, the sum is 100 + 10 * 5 = 150.
                int iGoldSum    = TempDungeonInfo.Gold + EtcData.InstalmentGoldConstant * Mathf.Min(SingletonMono<Managers>.I.UserInfo.AllDungeonClearCount, EtcData.InstalmentGoldMAXCount);

                // 히든
                if (TempDungeonInfo.Hidden)
                {
                    // Hidden entries use the boss layout, and in a passed chapter they always show
                    // the Clear mark.
                    btn.transform.FindChild ("bg").GetComponent<UISprite> ().spriteName = "stage_list00";
                    btn.transform.FindChild ("notice").GetComponent<UILabel> ().text = LangData.Get ("Text_204");
                    btn.transform.FindChild ("boss").gameObject.SetActive (true);
                    btn.transform.FindChild ("common").gameObject.SetActive (false);
                    btn.transform.FindChild ("boss").FindChild ("bossL").GetComponent<UILabel> ().text = LangData.Get ("Text_27");
                    btn.transform.FindChild ("boss").FindChild ("reward").GetComponent<UILabel> ().text = string.Format (LangData.Get ("Text_549"), iGoldSum);
                    btn.transform.FindChild ("NoClear").gameObject.SetActive (false);
                    btn.transform.FindChild ("Clear").gameObject.SetActive (true);
                }
                // 일반
                else
                {
                    // Normal entries are labelled chapter-position, so chapter index 0 and
                    // position 5 give "1-5".
                    btn.transform.FindChild ("notice").GetComponent<UILabel> ().text = string.Concat((SelectChpater + 1).ToString (), "-", i.ToString ());
                    btn.transform.FindChild ("bg").GetComponent<UISprite> ().spriteName = "stage_list02";
                    btn.transform.FindChild ("boss").gameObject.SetActive (false);
                    btn.transform.FindChild ("common").gameObject.SetActive (true);

                    // ClearLevel 0 to 3 sets how many of t0, t1 and t2 get the trop01 sprite;
                    // level 0 hides all three and shows NoClear. A null record, or a level outside
                    // 0 to 3, leaves the prefab's own state.
                    UserManager.Dungeoninfo info = SingletonMono<Managers>.I.UserInfo.GetDungeonInfo (SelectChpater, i);
                    if (info != null) {
                        if (info.ClearLevel == 0) {
                            btn.transform.FindChild ("common").FindChild ("t0").gameObject.SetActive (false);
                            btn.transform.FindChild ("common").FindChild ("t1").gameObject.SetActive (false);
                            btn.transform.FindChild ("common").FindChild ("t2").gameObject.SetActive (false);
                            btn.transform.FindChild ("NoClear").gameObject.SetActive (true);
                            btn.transform.FindChild ("NoClear").GetComponent<UILabel> ().text = LangData.Get ("Text_208");
                            btn.transform.FindChild ("Clear").gameObject.SetActive (false);
                        } else if (info.ClearLevel == 1) {
                            btn.transform.FindChild ("NoClear").gameObject.SetActive (false);
                            btn.transform.FindChild ("common").FindChild ("t0").GetComponent<UISprite> ().spriteName = "trop01";
                            btn.transform.FindChild ("common").FindChild ("t1").GetComponent<UISprite> ().spriteName = "trop00";
                            btn.transform.FindChild ("common").FindChild ("t2").GetComponent<UISprite> ().spriteName = "trop00";
                            btn.transform.FindChild ("Clear").gameObject.SetActive (true);
                        } else if (info.ClearLevel == 2) {
                            btn.transform.FindChild ("NoClear").gameObject.SetActive (false);
                            btn.transform.FindChild ("common").FindChild ("t0").GetComponent<UISprite> ().spriteName = "trop01";
                            btn.transform.FindChild ("common").FindChild ("t1").GetComponent<UISprite> ().spriteName = "trop01";
                            btn.transform.FindChild ("common").FindChild ("t2").GetComponent<UISprite> ().spriteName = "trop00";
                            btn.transform.FindChild ("Clear").gameObject.SetActive (true);
                        } else if (info.ClearLevel == 3) {
                            btn.transform.FindChild ("NoClear").gameObject.SetActive (false);
                            btn.transform.FindChild ("common").FindChild ("t0").GetComponent<UISprite> ().spriteName = "trop01";
                            btn.transform.FindChild ("common").FindChild ("t1").GetComponent<UISprite> ().spriteName = "trop01";
                            btn.transform.FindChild ("common").FindChild ("t2").GetComponent<UISprite> ().spriteName = "trop01";
                            btn.transform.FindChild ("Clear").gameObject.SetActive (true);
                        }

                    }

                    btn.transform.FindChild ("common").FindChild ("reward").GetComponent<UILabel> ().text = string.Format (LangData.Get ("Text_549"), iGoldSum);
                }

                btn.transform.FindChild("title").GetComponent<UILabel>().text = LangData.Get(TempDungeonInfo.DungeonName);
                btn.transform.FindChild("title2").GetComponent<UILabel>().text = LangData.Get("Text_209");


                // The handler is added by method name, and every entry in a passed chapter is
                // clickable with its lock hidden.
                EventDelegate eventBtn = new EventDelegate ();
                eventBtn.Set (this, "OnBtnClick");
                btn.GetComponent<UIButton> ().onClick.Add (eventBtn);

                btn.transform.FindChild("lock").gameObject.SetActive(false);
            }
        }
        else
        { // 챕터 이전이면 (해금안됨)
            // Current or later chapter: same build as above, but gold is the base value only and
            // clickability depends on ClearDungeonIndex.
            for (int i = 0; i < DungeonCount; ++i)
            {
                DungeonData.DungeonInfo instance = (DungeonData.I.GetDungeonInfo(SelectChpater, i).Value);

                if (bHidden == false && instance.Hidden == true)
                    continue;
                                
                GameObject		btn = Instantiate(Resources.Load("UI/UIDungeonDetailItem")) as GameObject;

                btn.name			= i.ToString();
                btn.transform.parent = _listGrid.transform;
                btn.transform.localScale = Vector3.one;

                arrayMob.Clear();
                arrayMobInfo.Clear();
                DungeonData.DungeonInfo TempDungeonInfo = instance;
                for (int j = 0; j < MapData.I.GetMapZoneCount(TempDungeonInfo.MapIndex); ++j)
                {
                    MapData.ZoneMobInfo? zoneinfo = MapData.I.GetZoneSetting(TempDungeonInfo.MapIndex, j);
                    if (zoneinfo != null)
                    {
                        for(int k = 0; k < zoneinfo.Value.Monster.Count; ++k)
                        {
                            if (zoneinfo.Value.Monster[k].Spawn_MonsterIndex > 0)
                            {
                                int nMobIndex = zoneinfo.Value.Monster[k].Spawn_MonsterIndex;

                                MobData.MobInfo instance2 = (MobData.I.GetMobInfo(nMobIndex)).Value;

                                if (CheckGetIndex(instance2.Index) == false)
                                    arrayMob.Add(nMobIndex);
                            }
                        }
                    }
                }

                for (int j = 0; j < arrayMob.Count; ++j)
                {
                    MobData.MobInfo instance2 = (MobData.I.GetMobInfo(arrayMob[j])).Value;
                    arrayMobInfo.Add(instance2);
                }

                arrayMobInfo = arrayMobInfo.OrderByDescending(x => x.Rating).ToList();

                int MaxCount = 4;


                for (int j = 0; j < arrayMobInfo.Count; ++j)
                {
                    if (MaxCount <= j)
                        break;

                    MobData.MobInfo? t = arrayMobInfo[j];


                    if (t == null)
                        continue;

                    GameObject mob = Instantiate(Resources.Load("UI/UIResultCardMob")) as GameObject;
                    mob.transform.parent = btn.gameObject.transform.FindChild("point");
                    mob.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

                    float fX = 45 * j;
                    float fY = 0;
                    mob.GetComponent<BoxCollider>().enabled = false;
                    mob.transform.localPosition = new Vector3(fX, fY, -1);

                    var texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, ("Mon" + arrayMobInfo[j].Icon));
                    mob.transform.FindChild("img").GetComponent<UITexture>().mainTexture = texture;
                    mob.transform.FindChild("img").name = arrayMobInfo[j].Index.ToString();


                    mob.transform.FindChild("p").GetComponent<UISprite>().spriteName    = CFunc.GetUIMobPropertyTexture(arrayMobInfo[j].eProperty);
                    for (int r = 0; r < 7; ++r)
                    {
                        if (r < arrayMobInfo[j].Rating)
                            mob.transform.FindChild(r.ToString()).gameObject.SetActive(true);
                        else
                            mob.transform.FindChild(r.ToString()).gameObject.SetActive(false);

                    }

                    mob.name = LangData.Get(arrayMobInfo[j].Name);
                    
                }
                
                // 챕터 이미지
                Texture texture2 = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture (EUtil.AssetBundleData.chapterimage, TempDungeonInfo.StageImage);
                if ((bool)texture2) {
                    btn.transform.FindChild("mark").GetComponent<UITexture> ().mainTexture = texture2;
                }

                // 히든
                if (TempDungeonInfo.Hidden)
                {
                    btn.transform.FindChild ("bg").GetComponent<UISprite> ().spriteName = "stage_list00";
                    btn.transform.FindChild ("notice").GetComponent<UILabel> ().text = LangData.Get ("Text_204");
                    btn.transform.FindChild ("boss").gameObject.SetActive (true);
                    btn.transform.FindChild ("common").gameObject.SetActive (false);
                    btn.transform.FindChild ("boss").FindChild ("bossL").GetComponent<UILabel> ().text = LangData.Get ("Text_27");
                    // Only the base gold is shown here, using a different text key from the passed
                    // branch.
                    btn.transform.FindChild ("boss").FindChild ("reward").GetComponent<UILabel> ().text = string.Format (LangData.Get ("Text_206"), TempDungeonInfo.Gold);
                    btn.transform.FindChild ("NoClear").gameObject.SetActive (false);

                    // The Clear mark shows for any nonzero ClearLevel and is hidden when there is
                    // no record.
                    UserManager.Dungeoninfo info = SingletonMono<Managers>.I.UserInfo.GetDungeonInfo (SelectChpater, i);
                    if (info != null)
                    {
                        btn.transform.FindChild ("Clear").gameObject.SetActive (info.ClearLevel == 0 ? false : true);
                    }
                    else
                        btn.transform.FindChild ("Clear").gameObject.SetActive (false);


                    // While the flag is set, the boss effect is added to every hidden entry.
                    // SetDungeon clears the flag after the whole list is built.
                    if(SingletonMono<Managers>.I.UserInfo.IsDungeonBossOpenEffect)
                    {
                        GameObject gEffect = Instantiate(Resources.Load("Effect/ui_dj_boss")) as GameObject;
                        gEffect.transform.parent = btn.transform;
                        gEffect.transform.localPosition = Vector3.zero;
                        gEffect.transform.localScale = Vector3.one;
                    }

                }
                // 일반
                else
                {
                    btn.transform.FindChild ("notice").GetComponent<UILabel> ().text = string.Concat((SelectChpater + 1).ToString (), "-", i.ToString ());
                    btn.transform.FindChild ("bg").GetComponent<UISprite> ().spriteName = "stage_list02";
                    btn.transform.FindChild ("boss").gameObject.SetActive (false);
                    btn.transform.FindChild ("common").gameObject.SetActive (true);

                    UserManager.Dungeoninfo info = SingletonMono<Managers>.I.UserInfo.GetDungeonInfo (SelectChpater, i);
                    if (info != null) {
                        if (info.ClearLevel == 0) {
                            btn.transform.FindChild ("common").FindChild ("t0").gameObject.SetActive (false);
                            btn.transform.FindChild ("common").FindChild ("t1").gameObject.SetActive (false);
                            btn.transform.FindChild ("common").FindChild ("t2").gameObject.SetActive (false);
                            btn.transform.FindChild ("NoClear").gameObject.SetActive (true);
                            btn.transform.FindChild ("NoClear").GetComponent<UILabel> ().text = LangData.Get ("Text_208");
                            btn.transform.FindChild ("Clear").gameObject.SetActive (false);
                        } else if (info.ClearLevel == 1) {
                            btn.transform.FindChild ("NoClear").gameObject.SetActive (false);
                            btn.transform.FindChild ("common").FindChild ("t0").GetComponent<UISprite> ().spriteName = "trop01";
                            btn.transform.FindChild ("common").FindChild ("t1").GetComponent<UISprite> ().spriteName = "trop00";
                            btn.transform.FindChild ("common").FindChild ("t2").GetComponent<UISprite> ().spriteName = "trop00";
                            btn.transform.FindChild ("Clear").gameObject.SetActive (true);
                        } else if (info.ClearLevel == 2) {
                            btn.transform.FindChild ("NoClear").gameObject.SetActive (false);
                            btn.transform.FindChild ("common").FindChild ("t0").GetComponent<UISprite> ().spriteName = "trop01";
                            btn.transform.FindChild ("common").FindChild ("t1").GetComponent<UISprite> ().spriteName = "trop01";
                            btn.transform.FindChild ("common").FindChild ("t2").GetComponent<UISprite> ().spriteName = "trop00";
                            btn.transform.FindChild ("Clear").gameObject.SetActive (true);
                        } else if (info.ClearLevel == 3) {
                            btn.transform.FindChild ("NoClear").gameObject.SetActive (false);
                            btn.transform.FindChild ("common").FindChild ("t0").GetComponent<UISprite> ().spriteName = "trop01";
                            btn.transform.FindChild ("common").FindChild ("t1").GetComponent<UISprite> ().spriteName = "trop01";
                            btn.transform.FindChild ("common").FindChild ("t2").GetComponent<UISprite> ().spriteName = "trop01";
                            btn.transform.FindChild ("Clear").gameObject.SetActive (true);
                        }

                    }

                    btn.transform.FindChild ("common").FindChild ("reward").GetComponent<UILabel> ().text = string.Format (LangData.Get ("Text_206"), TempDungeonInfo.Gold);
                }

                btn.transform.FindChild("title").GetComponent<UILabel>().text = LangData.Get(TempDungeonInfo.DungeonName);
                btn.transform.FindChild("title2").GetComponent<UILabel>().text = LangData.Get("Text_209");

                // When ClearDungeonIndex + 1 exceeds 3, every entry gets a handler. Otherwise only
                // entries whose DungeonIndex is at most ClearDungeonIndex + 1 do, so
                // ClearDungeonIndex 1 unlocks DungeonIndex 1 and 2. Entries that match neither
                // keep the prefab's lock state and get no click handler.
                if (SingletonMono<Managers>.I.UserInfo.ClearDungeonIndex + 1 > 3)
                {
                    EventDelegate eventBtn2 = new EventDelegate();
                    eventBtn2.Set(this, "OnBtnClick");
                    btn.GetComponent<UIButton>().onClick.Add(eventBtn2);

                    btn.transform.FindChild("lock").gameObject.SetActive(false);
                }
                else if (SingletonMono<Managers>.I.UserInfo.ClearDungeonIndex + 1 >= instance.DungeonIndex)
                {
                    EventDelegate eventBtn2 = new EventDelegate();
                    eventBtn2.Set(this, "OnBtnClick");
                    btn.GetComponent<UIButton>().onClick.Add(eventBtn2);

                    btn.transform.FindChild("lock").gameObject.SetActive(false);

                    //스테이지 여는 효과 (일회성 타겟팅)
                    if (SingletonMono<Managers>.I.UserInfo.IsDungeonOpenEffect != 0)
                    {
                        // The one-shot effect goes on the entry whose DungeonIndex is one past the
                        // flag value. The flag is then zeroed, so later entries and rebuilds skip
                        // it.
                        if (SingletonMono<Managers>.I.UserInfo.IsDungeonOpenEffect + 1 == instance.DungeonIndex)
                        {
                            GameObject gEffect = Instantiate(Resources.Load("Effect/ui_dj")) as GameObject;
                            gEffect.transform.parent = btn.transform;
                            gEffect.transform.localPosition = Vector3.zero;
                            gEffect.transform.localScale = Vector3.one;

                            SingletonMono<Managers>.I.UserInfo.IsDungeonOpenEffect = 0;
                        }
                    }
                }
            }
        }

        // Grid layout, scroll position and the panel are refreshed once, after all entries exist.
        _listGrid.Reposition();
        pView.ResetPosition();
        pPanel.Refresh();

        // 챕터 해금 > 연출 이펙트
        if(SingletonMono<Managers>.I.UserInfo.IsDungeonOpenEffect == 3)
        {
            // Value 3 starts the staggered effect on the entries after the third. A match in the
            // loop above would already have reset the flag to 0 and skipped this.
            StartCoroutine(SetThreeOpenEffect());
        }

        //보스 리셋
        if (SingletonMono<Managers>.I.UserInfo.IsDungeonBossOpenEffect)
        {
            // Cleared only after the loop, so every hidden entry in this build receives the boss
            // effect.
            SingletonMono<Managers>.I.UserInfo.IsDungeonBossOpenEffect = false;
        }
    }

    /// <summary>
    /// Skips the first three grid children, then for each later child waits 0.2 s and adds the
    /// ui_dj effect. With six children, effects appear on the fourth, fifth and sixth about 0.2,
    /// 0.4 and 0.6 s after the start. The flag is reset only once the walk finishes.
    /// </summary>
    private IEnumerator SetThreeOpenEffect()
    {        
        int itemsCount = 0;

        foreach (Transform item in _listGrid.transform)
        {            
            if (itemsCount > 2)
            {
                yield return new WaitForSeconds(0.2f);

                GameObject gEffect = Instantiate(Resources.Load("Effect/ui_dj")) as GameObject;
                gEffect.transform.parent = item;
                gEffect.transform.localPosition = Vector3.zero;
                gEffect.transform.localScale = Vector3.one;
            }
            itemsCount++;            
        }

        SingletonMono<Managers>.I.UserInfo.IsDungeonOpenEffect = 0;
    }

    /// <summary>
    /// Waits one second, then shows the dungeon-open popup with the given text and a callback that
    /// does nothing.
    /// </summary>
    private IEnumerator SetThreeOpenEffectAfter(string sz)
    {        
        yield return new WaitForSeconds(1f);

        PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.DungeonOpen, LangData.Get("Text_Dungeon"), sz,
            result =>
        {
        }
       , string.Empty, string.Empty, string.Empty);
    }


    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Shared click handler. The fixed names RewardBtn, tipBtn and HelpBtn are matched first, and
    /// any other sender is treated as a list entry whose name is its dungeon position.
    /// </summary>
    public void OnBtnClick()
    {
        if (UIButton.current.gameObject.name.Equals("RewardBtn"))
        {
            // Sends the chapter rotation reward request for the selected chapter.
            SingletonMono<Managers>.I.Web.SendRewardChapterRotation (SelectChpater);
        }
        else if (UIButton.current.gameObject.name.Equals("tipBtn"))
        {
            // Opens the tutorial description popup, passing 4 and the tip button itself.
            UITutorialDescPopup.SetActive(true, 4, UIButton.current.gameObject);            
        }
        else if (UIButton.current.gameObject.name.Equals("HelpBtn"))
        {
            // The help popup gets the chapter and the user's clear mission index for it.
            int MissionIndex = SingletonMono<Managers>.I.UserInfo.GetChapterClearMissionIndex(SelectChpater);
            UIDungeonRotateHelpPopup.SetActive(true, SelectChpater, MissionIndex);
        }
        else
        {

            // int.Parse throws FormatException on a non-numeric name, so any new button wired here
            // must be handled by one of the named cases above.
            SelectDundeon = int.Parse(UIButton.current.name);
            // Chapter and dungeon are stored on the UI command manager before the battle-ready
            // command is issued.
            CFunc.GetUICM().SelectChapter	= SelectChpater;
            CFunc.GetUICM().SelectDungeon	= SelectDundeon;
            
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.DungeonBattleReady, EUtil.MainUIMode.TopMenu);

            Debug.Log(SelectChpater + " - " + SelectDundeon);
            // Certain chapter and dungeon position pairs also send a Tapjoy quest placement
            // request. The values compared are positions from SetDungeon, not DungeonIndex.
            if (SelectChpater == 0 && SelectDundeon == 2)
            {
                SingletonMono<Managers>.I.TapJoyMgr.RequestTapJoyQuest(PlacementEnum.ExploreBasic);
            }
            else if (SelectChpater == 0 && SelectDundeon == 3)
            {
                SingletonMono<Managers>.I.TapJoyMgr.RequestTapJoyQuest(PlacementEnum.ExploreCapture);
            }
            else if (SelectChpater == 0 && SelectDundeon == 9)
            {
                SingletonMono<Managers>.I.TapJoyMgr.RequestTapJoyQuest(PlacementEnum.ExploreBoss);
            }
            else if (SelectChpater == 0 && SelectDundeon == 1)
            {
                SingletonMono<Managers>.I.TapJoyMgr.RequestTapJoyQuest(PlacementEnum.ExploreFirstTime);
            }
            else if (SelectChpater == 3 && SelectDundeon == 1)
            {
                SingletonMono<Managers>.I.TapJoyMgr.RequestTapJoyQuest(PlacementEnum.ExploreBattleTips);
            }
        }
    }

    /// <summary>
    /// Returns false when no instance exists; otherwise returns the object's own active flag.
    /// </summary>
    public static bool GetActive()
    {
        if(s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }

    /// <summary>
    /// Opening reuses or creates the screen and sets the chapter before Start builds it. Calling it
    /// with true on a screen that is already built only changes SelectChpater, because nothing here
    /// rebuilds the list afterwards.
    /// </summary>
    public static void SetActive(bool bActive, int _selectTur)
    {
        UIDungeonDetail instance = null;

        if (bActive)
        {
            instance = Inst;
            instance.SelectChpater = _selectTur;
        }
        else
        {
            // Closing deactivates the object first, so OnDisable clears s_inst and unloads assets,
            // and then destroys it. Nothing happens when no instance exists.
            instance = s_inst;
            if (instance)
            {
                if (instance.gameObject.activeSelf)
                {
                    instance.gameObject.SetActive(false);
                }
                Destroy(instance.gameObject);
            }
        }
    }
}
