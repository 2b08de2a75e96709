/*
 * Shows the daily-dungeon victory screen and keeps at most one instance reachable through s_inst.
 * SetActive(true, ...) goes through Inst, which instantiates the prefab when none exists. OnEnable
 * stores the new component in s_inst during that instantiation, and SetActive then copies the
 * battle results into private fields before Unity calls Start. Start turns those fields into
 * labels, the stone-piece slot, the difficulty badge and the selected master's model, and it
 * resets shared battle state such as PlayGold and the dropped-hero list. The replay and exit
 * buttons hand control to the HUD's ExitGame and tell the UI manager where to go next.
 */
using UnityEngine;
using System.Collections.Generic;
using EUtil;
public class UIResultDaily : MonoBehaviour {

	/// <summary>
	/// Assigned in OnEnable and cleared in OnDisable, so it is non-null only while an instance is
	/// enabled.
	/// </summary>
	private static UIResultDaily s_inst;

	public Transform rImg;
	public Transform tPoint;
	public Transform Detail;
	public Transform t;
	public Transform Ani;
	/// <summary>
	/// The default of -1 matches none of the 0/1/2 branches in Start, so the difficulty badge keeps
	/// its prefab look unless SetActive supplies a level.
	/// </summary>
	private int ClearLevel = -1;
	private int StoneType;
	private bool isLevelUp;
	private int GetPiece;
	private int ClearGold;
	private int ClearExp;
	private float PlayTime;
	private bool isEventGold;
	private bool isEventExp;
	DailyDungeonData.DungeonInfo dInfo;
	Vector3 vOne = new Vector3(-196, 5, 0);
	Vector3 vTwo = new Vector3(-186, 5, 0);

	protected List<Body> _NowGetHero;
	public bool firstCheck = false;
	
	public Transform LevelUpEffect;
	
	/// <summary>
	/// Instantiate runs OnEnable on the new object, which sets s_inst. The getter therefore returns
	/// that field rather than obj.
	/// </summary>
	static UIResultDaily Inst{
		get
		{
			if(s_inst == null)
			{
				GameObject obj = (GameObject)Instantiate( Resources.Load( "UI/UIResultDaily", typeof(GameObject) ), Vector3.zero, Quaternion.identity );
				obj.name = "UIResultDaily";
				CFunc.UIChildAttach( obj );
				obj.gameObject.transform.localPosition = new Vector3(0,0,0);
				obj.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}
	void OnEnable()
	{
		s_inst = this;
	}
	void OnDisable(){
		s_inst = null;
		// Runs on every disable, including the forced deactivation in SetActive(false) just before
		// Destroy, so assets left unreferenced by the closed screen are released.
		Resources.UnloadUnusedAssets();
	}
	void Reset(){
	}
	/// <summary>
	/// Clears and drops the hero list, then destroys the object in the same frame rather than at
	/// the end of the frame.
	/// </summary>
	void Delete(){
		CFunc.isCameraAni = false;
		_NowGetHero.Clear();
		_NowGetHero = null;
		Reset();
		DestroyImmediate(gameObject);
	}
	/// <summary>
	/// Linear scan that returns on the first body whose stat data index equals MobIndex. The
	/// foreach needs _NowGetHero to exist, which holds between Start and Delete.
	/// </summary>
	public bool CheckGetMobIndex(int MobIndex)
	{
		foreach(Body body in _NowGetHero)
		{
			if(body.Stat.MyData.Index == MobIndex)
			{
				return true;
			}
		}
		return false;
	}
	
	// Use this for initialization
	void Start () {
		if(UIBattleInfo.GetActive()){
			UIBattleInfo.SetActive(false);
		}
		_NowGetHero = new List<Body>();
		CFunc.GetHUDC().MobGaugeAllDelete();
		
		Detail.FindChild("Labelgold").GetComponent<UILabel>().text = LangData.Get("Text_1116");
		Detail.FindChild("Labelgold").FindChild("event").gameObject.SetActive(isEventGold);

		Detail.FindChild("Labelexp").GetComponent<UILabel>().text = LangData.Get("Text_9");
		Detail.FindChild("Labelexp").FindChild("event").gameObject.SetActive(isEventExp);
		
		Detail.FindChild("Labeltime").GetComponent<UILabel>().text = LangData.Get("Text_477");
		Detail.FindChild("Clear").GetComponent<UILabel>().text = LangData.Get("Text_478");
		
		transform.FindChild("Bottom").FindChild("replayBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_479");
		transform.FindChild("Bottom").FindChild("exitBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_480");
		
		rImg.GetComponent<UISprite>().spriteName = "gameover_text_win";
		rImg.GetComponent<UISprite>().MakePixelPerfect();

		UISprite stone=Ani.FindChild("piece").GetComponent<UISprite>();
		string Name = string.Empty;
		// A StoneType outside these five cases leaves the prefab sprite in place and Name empty,
		// so the piece label ends up blank.
		switch(StoneType){
		case (int)StoneInfo.ID.SP_FLAME :
			stone.spriteName="Up_stone_01";
			Name = LangData.Get("Text_896");
			break;
		case (int)StoneInfo.ID.SP_WATER :
			stone.spriteName="Up_stone_03";
			Name = LangData.Get("Text_895");
			break;
		case (int)StoneInfo.ID.SP_LIGHT :
			stone.spriteName="Up_stone_02";
			Name = LangData.Get("Text_899");
			break;
		case (int)StoneInfo.ID.SP_DARK :
			stone.spriteName="Up_stone";
			Name = LangData.Get("Text_897");
			break;
		case (int)StoneInfo.ID.SP_WIND :
			stone.spriteName="Up_stone_04";
			Name = LangData.Get("Text_898");
			break;
		}
		
		Ani.GetComponent<TweenPosition>().enabled=false;
		dInfo = DailyDungeonData.I.GetDungeon(SingletonMono<Managers>.I.Map.CurrentDungeonIndex).Value;
		Ani.FindChild("Label").GetComponent<UILabel>().text=Name;
		// A positive piece count shows the slot in full colour with an orange count. Zero or a
		// negative count greys out all four parts with the same dark grey.
		if(GetPiece>0){
			Ani.FindChild("slot").GetComponent<UISprite>().color=Color.white;
			Ani.FindChild("PieceCnt").GetComponent<UILabel>().color=new Color(0.99607843f,0.5568628f,0,1);
			Ani.FindChild("piece").GetComponent<UISprite>().color=Color.white;
			Ani.FindChild("x").GetComponent<UISprite>().color=Color.white;
		}
		else{
			Ani.FindChild("slot").GetComponent<UISprite>().color=new Color(0.29411766f, 0.29411766f, 0.29411766f, 1);
			Ani.FindChild("PieceCnt").GetComponent<UILabel>().color=new Color(0.29411766f, 0.29411766f, 0.29411766f, 1);
			Ani.FindChild("piece").GetComponent<UISprite>().color=new Color(0.29411766f, 0.29411766f, 0.29411766f, 1);
			Ani.FindChild("x").GetComponent<UISprite>().color=new Color(0.29411766f, 0.29411766f, 0.29411766f, 1);
		}
		Ani.FindChild("PieceCnt").GetComponent<UILabel>().text = GetPiece.ToString();
		if (ClearLevel == 0) {
			t.FindChild("diff").GetComponent<UISprite>().spriteName = "button_easy00";
			t.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_460");
		} else if (ClearLevel == 1) {
			t.FindChild("diff").GetComponent<UISprite>().spriteName = "button_normal00";
			t.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_461");
		} else if (ClearLevel == 2) {
			t.FindChild("diff").GetComponent<UISprite>().spriteName = "button_hard00";
			t.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_462");
		}
		
		// Gold picked up during play is added to the clear reward, for example PlayGold 120 plus
		// ClearGold 500 shows 620. This must happen before PlayGold is reset to 0 below.
		int cg=SingletonMono<Managers>.I.Battle.PlayGold+ClearGold;
		int ce=ClearExp;
		Detail.FindChild("exp").GetComponent<UILabel>().text = CFunc.T(ce);
		Detail.FindChild("gold").GetComponent<UILabel>().text = CFunc.T(cg);
		// PlayTime is truncated to whole seconds before formatting, so 95.9 shows as 95 seconds.
		Detail.FindChild("time").GetComponent<UILabel>().text = CFunc.SecToFullTime((int)PlayTime, 0);
		
		MasterData.MasterInfo Info = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.SelectMasterIndex).Value;			
		// The master model comes from an asset bundle and is parented under tPoint. It is moved to
		// the UI layer and scaled by 70 so that it renders within this screen.
		GameObject _Lp = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundle(AssetBundleData.player, Info.Resources);
		_Lp.transform.parent = tPoint;
		SingletonMono<Managers>.I.QuestMgr.eEventState = EventState.Victory;
		_Lp.GetComponent<Player>().UIInit(Info.Resources, 2, Info.Texture, string.Empty);
		CFunc.SetChildLayer(_Lp, LayerMask.NameToLayer("UI"));		
		_Lp.transform.localScale = new Vector3(70,70,70);
		
		// Cleared so that gold from this battle is not carried into the next one.
		SingletonMono<Managers>.I.Battle.PlayGold = 0;
		SingletonMono<Managers>.I.Mob.NowBattleDropHero.Clear(); 
		SingletonMono<Managers>.I.QuestMgr.eEventState = EventState.Victory;
		// In quest mode only the exit path remains.
		if(SingletonMono<Managers>.I.Battle.IsQuest){
			transform.FindChild("Bottom").FindChild("replayBtn").gameObject.SetActive(false);
		}
		
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public static UIResultDaily GetInst(){
		return s_inst;
	}
	
	public static bool GetActive(){
		if(s_inst == null){
			return false;
		}
		return s_inst.gameObject.activeSelf;
	}
	
	
	/// <summary>
	/// With bActive true, Inst creates the screen if needed and the values are stored for Start to
	/// read. With false, every other argument is ignored and any existing instance is torn down.
	/// </summary>
	public static  void SetActive(bool bActive, int ClearGold, int ClearExp, float PlayTime, int ClearLevel, int StoneType, int GetPiece, bool isLevelUp, bool isEventGold = false, bool isEventExp = false)
	{
		UIResultDaily UI = null;
		if(bActive){
			UI = Inst;
			UI.ClearGold = ClearGold;
			UI.ClearExp = ClearExp;
			UI.PlayTime = PlayTime;
			UI.ClearLevel = ClearLevel;
			UI.isLevelUp = isLevelUp;
			UI.GetPiece = GetPiece;
			UI.StoneType = StoneType;
			UI.isEventGold = isEventGold;
			UI.isEventExp = isEventExp;
		}

		else{
			UI = s_inst;
			if(UI){
				// Deactivating first fires OnDisable straight away, which nulls s_inst and unloads
				// assets, while Destroy only completes at the end of the frame.
				if(UI.gameObject.activeSelf){
					UI.gameObject.SetActive(false);
				}
				Destroy(UI.gameObject);
			}
		}
		
	}

	/// <summary>
	/// UIButton.current identifies the clicked button by its name. firstCheck lets only the first
	/// replay or exit click act, so repeated clicks cannot call ExitGame twice.
	/// </summary>
	public void OnBtnClick(){
		if(UIButton.current.gameObject.name.Equals("replayBtn")){
			if(!firstCheck){
				OnEscapekey();
				firstCheck = true;
				CFunc.GetUICM().exitType = ExitType.DailyDungeonReady;
			}
		}
		else if(UIButton.current.gameObject.name.Equals("exitBtn")){
			if(!firstCheck){
				OnEscapekey();
				firstCheck = true;
				// Only the exit path passes the pending level-up flag on to the stage manager.
				SingletonMono<Managers>.I.Stage.isLevelup = isLevelUp;
				CFunc.GetUICM().exitType = ExitType.Village;
			}
		}
	}

	
	/// <summary>
	/// Only asks the HUD to exit. This screen does not destroy itself here, unlike
	/// UIResultPiece.OnEscapekey.
	/// </summary>
	public void OnEscapekey(){
		CFunc.GetHUDC().ExitGame(true);
	}
	
}
