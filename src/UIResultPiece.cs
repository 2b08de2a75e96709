/*
 * Shows the piece-dungeon victory screen, created and fed in the same order as the daily result:
 * SetActive, then Inst, then OnEnable sets s_inst, then the fields are assigned, then Start runs.
 * Start fills the reward labels and loads the piece texture and name for the dungeon's related
 * monster. It then compares the player's hero-book count for that monster with the production
 * requirement. If the count is still short, or there is no entry, the bottom buttons appear at
 * once; otherwise the Ani tween starts, held back while a piece popup is open after a first clear.
 * AniFinish builds a card effect whose MakeBtn leads to manufacturing, and the remaining buttons
 * leave the screen, open the dungeon list or play a bonus video.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EUtil;
public class UIResultPiece : MonoBehaviour {

	/// <summary>
	/// Assigned in OnEnable and cleared in OnDisable, so static callers see null once the screen is
	/// disabled.
	/// </summary>
	private static UIResultPiece s_inst;

	public Transform info;
	public Transform rImg;
	public Transform tPoint;
	public Transform Detail;
	public Transform t;
	public Transform Ani;
	private int ClearLevel = -1;
	private bool isLevelUp;
	private int GetPiece;
	private int ClearGold;
	private int ClearExp;
	private float PlayTime;
	private int MobIndex;
	private int DungeonIndex;
	/// <summary>
	/// A value of 1 makes Start wait for the piece popup to close before starting the tween. Any
	/// other value starts the tween immediately.
	/// </summary>
	private int IsFirstClear;
	private bool isEventGold;
	private bool isEventExp;
	PieceDungeonData.DungeonInfo dInfo;
	/// <summary>
	/// The card effect instance built by AniFinish. Each AniFinish call destroys the previous one
	/// first, and isEnableCheck shows or hides it.
	/// </summary>
	private GameObject _itemInfo;
	Vector3 vOne = new Vector3(-196, 5, 0);
	Vector3 vTwo = new Vector3(-186, 5, 0);

	protected List<Body> _NowGetHero;
	/// <summary>
	/// firstCheck guards the buttons that leave the screen. mFirstCheck guards MakeBtn and is
	/// re-armed only by isEnableCheck(true, ...).
	/// </summary>
	public bool firstCheck = false;
	public bool mFirstCheck = false;
	
	public Transform LevelUpEffect;
	
	/// <summary>
	/// Instantiate runs OnEnable on the new object, which sets s_inst, so the getter returns the
	/// new component.
	/// </summary>
	static UIResultPiece Inst{
		get
		{
			if(s_inst == null)
			{
				GameObject obj = (GameObject)Instantiate( Resources.Load( "UI/UIResultPiece", typeof(GameObject) ), Vector3.zero, Quaternion.identity );
				obj.name = "UIResultPiece";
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
		Resources.UnloadUnusedAssets();
	}
	void Reset(){
	}
	void Delete(){
		CFunc.isCameraAni = false;
		_NowGetHero.Clear();
		_NowGetHero = null;
		Reset();
		DestroyImmediate(gameObject);
	}
	/// <summary>
	/// Linear search of _NowGetHero by stat data index. The list exists only from Start until
	/// Delete nulls it.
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
		
		info.FindChild("Bottom").FindChild("replayBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_479");
		info.FindChild("Bottom").FindChild("exitBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_480");
		info.FindChild("Bottom").FindChild("listBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_481");
		// The bonus button is shown only when the ad manager reports a video ready for this zone.
		info.FindChild("Bottom").FindChild("ShowVideoBtn").FindChild("Label").GetComponent<UILabel>().text = "Bonus";

		info.FindChild("Bottom").FindChild("ShowVideoBtn").gameObject.SetActive(SingletonMono<Managers>.I.AdsMgr.IsReady(AdsManager.AdsZoneType.PieceDungeon));
		// The whole bottom bar starts hidden. It is revealed by the hero-book check below or by
		// AniFinish.
		info.FindChild("Bottom").gameObject.SetActive(false);
		
		rImg.GetComponent<UISprite>().spriteName = "gameover_text_win";
		rImg.GetComponent<UISprite>().MakePixelPerfect();

		// DungeonIndex comes from SetActive. The dungeon's RelatedMonster then keys the piece
		// texture, the production info and the hero-book lookup below.
		dInfo = PieceDungeonData.I.GetDungeon(DungeonIndex).Value;			
		Texture texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(AssetBundleData.pieceimage,"Piece_"+dInfo.RelatedMonster);
		Ani.FindChild("piece").GetComponent<UITexture>().mainTexture = texture;
		
		var pinfo = TrainingProductionData.I.GetTrainingProductionInfo(dInfo.RelatedMonster).Value;
		Ani.FindChild("Label").GetComponent<UILabel>().text = LangData.Get(pinfo.szPieceName);
	
		Ani.GetComponent<TweenPosition>().enabled = false;
		// A positive piece count shows full colour with an orange count. Zero greys out the slot,
		// count, piece texture and "x".
		if(GetPiece>0){
			Ani.FindChild("slot").GetComponent<UISprite>().color=Color.white;
			Ani.FindChild("PieceCnt").GetComponent<UILabel>().color=new Color(0.99607843f,0.5568628f,0,1);
			Ani.FindChild("piece").GetComponent<UITexture>().color=Color.white;
			Ani.FindChild("x").GetComponent<UISprite>().color=Color.white;
		}
		else{
			Ani.FindChild("slot").GetComponent<UISprite>().color=new Color(0.29411766f, 0.29411766f, 0.29411766f, 1);
			Ani.FindChild("PieceCnt").GetComponent<UILabel>().color=new Color(0.29411766f, 0.29411766f, 0.29411766f, 1);
			Ani.FindChild("piece").GetComponent<UITexture>().color=new Color(0.29411766f, 0.29411766f, 0.29411766f, 1);
			Ani.FindChild("x").GetComponent<UISprite>().color=new Color(0.29411766f, 0.29411766f, 0.29411766f, 1);
		}
		Ani.FindChild("PieceCnt").GetComponent<UILabel>().text=GetPiece.ToString();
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
		
		// Play gold is added to the clear gold before PlayGold is zeroed just below, for example
		// 80 plus 300 shows 380.
		int cg=SingletonMono<Managers>.I.Battle.PlayGold+ClearGold;
		int ce=ClearExp;
		Detail.FindChild("exp").GetComponent<UILabel>().text = CFunc.T(ce);
		Detail.FindChild("gold").GetComponent<UILabel>().text = CFunc.T(cg);
		Detail.FindChild("time").GetComponent<UILabel>().text = CFunc.SecToFullTime((int)PlayTime, 0);
		
		SingletonMono<Managers>.I.QuestMgr.eEventState = EventState.Victory;
		SingletonMono<Managers>.I.Battle.PlayGold = 0;
		
		// For example, a book count of 3 against RequirValues 10 shows the buttons immediately. A
		// count of 10 or more plays the tween instead.
		var herobook=SingletonMono<Managers>.I.UserInfo.GetBookHeroPiece(dInfo.RelatedMonster);
		if(herobook != null){
			if(herobook.Count < pinfo.RequirValues){
				info.FindChild("Bottom").gameObject.SetActive(true);
			}
			else{
				// After a first clear, SetAniStart holds the tween back until UIPopupPiece closes.
				if(IsFirstClear == 1){
					StartCoroutine(SetAniStart());
				}
				else{
					Ani.GetComponent<TweenPosition>().enabled = true;
					Ani.GetComponent<TweenPosition>().ResetToBeginning();
				}
			}
		}
		else{
			info.FindChild("Bottom").gameObject.SetActive(true);
		}
		
		SingletonMono<Managers>.I.Mob.NowBattleDropHero.Clear(); 
		SingletonMono<Managers>.I.QuestMgr.eEventState = EventState.Victory;
		// Quest mode hides replay, list and video, leaving only exit once the bar is revealed.
		if(SingletonMono<Managers>.I.Battle.IsQuest){
			info.FindChild("Bottom").FindChild("replayBtn").gameObject.SetActive(false);
			info.FindChild("Bottom").FindChild("listBtn").gameObject.SetActive(false);
			info.FindChild("Bottom").FindChild("ShowVideoBtn").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Checks every 0.5 seconds. While the piece popup is active it starts a fresh copy of itself
	/// and ends, so one check stays pending until the popup closes. Destroying this object stops
	/// the chain.
	/// </summary>
	IEnumerator SetAniStart(){
		yield return new WaitForSeconds(0.5f);
		if(UIPopupPiece.GetActive()){
			StartCoroutine(SetAniStart());
		}
		else{
			Ani.GetComponent<TweenPosition>().enabled = true;
			Ani.GetComponent<TweenPosition>().ResetToBeginning();
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public static UIResultPiece GetInst(){
		return s_inst;
	}
	
	public static bool GetActive(){
		if(s_inst == null){
			return false;
		}
		return s_inst.gameObject.activeSelf;
	}
	
	
	/// <summary>
	/// With bActive false every other argument is ignored, which is why the button handlers pass
	/// zeros.
	/// </summary>
	public static  void SetActive(bool bActive, int ClearGold, int ClearExp, float PlayTime, int ClearLevel, int DungeonIndex, int MobIndex, int GetPiece, int IsFirstClear, bool isLevelUp, bool isEventGold = false, bool isEventExp = false)
	{
		UIResultPiece UI = null;
		if(bActive){
			UI = Inst;
			UI.ClearGold = ClearGold;
			UI.ClearExp = ClearExp;
			UI.PlayTime = PlayTime;
			UI.MobIndex = MobIndex;
			UI.ClearLevel = ClearLevel;
			UI.isLevelUp = isLevelUp;
			UI.DungeonIndex = DungeonIndex;
			UI.GetPiece = GetPiece;
			UI.IsFirstClear = IsFirstClear;
			UI.isEventGold = isEventGold;
			UI.isEventExp = isEventExp;
		}
		else{
			UI = s_inst;
			if(UI)
			{
				// Deactivating first runs OnDisable at once, nulling s_inst before Destroy
				// completes at the end of the frame.
				if(UI.gameObject.activeSelf){
					UI.gameObject.SetActive(false);
				}
				Destroy(UI.gameObject);
			}

		}
		
	}
	
	/// <summary>
	/// The leaving branches destroy the screen, set exitType and then call OnEscapekey. Its own
	/// SetActive(false, ...) finds s_inst already null and does nothing, so only the HUD exit takes
	/// effect there.
	/// </summary>
	public void OnBtnClick(){
		if(UIButton.current.gameObject.name.Equals("replayBtn")){
			if(!firstCheck){
				SetActive(false, 0,0,0,0,0,0,0,0,false);
				firstCheck = true;
				CFunc.GetUICM().exitType = ExitType.PieceDungeonReady;
				OnEscapekey();
			}
		}
		else if(UIButton.current.gameObject.name.Equals("exitBtn")){
			if(!firstCheck){
				SetActive(false, 0,0,0,0,0,0,0,0,false);
				firstCheck = true;
				SingletonMono<Managers>.I.Stage.isLevelup = isLevelUp;
				CFunc.GetUICM().exitType = ExitType.Village;
				OnEscapekey();
			}
		}
		else if(UIButton.current.gameObject.name.Equals("listBtn")){
			if(!firstCheck){
				SetActive(false, 0,0,0, 0,0,0,0,0,false);
				firstCheck = true;
				CFunc.GetUICM().exitType = ExitType.PieceDungeon;
				OnEscapekey();
			}
		}
		else if(UIButton.current.gameObject.name.Equals("MakeBtn")){
			if(!mFirstCheck){
				mFirstCheck = true;
				CFunc.GetUICM().SelectHeroBookIndex = MobIndex;
				CFunc.GetUICM().BeforeUI = UIManager.UICommand.None;
				isEnableCheck(false,false);
				CFunc.GetUICM().SetUICommand(UIManager.UICommand.Manufacture, MainUIMode.TopMenu);
			}
		}
		else if(UIButton.current.gameObject.name.Equals("ShowVideoBtn")){
			AudioController.StopAll();
			SingletonMono<Managers>.I.AdsMgr.ShowVideo(AdsManager.AdsZoneType.PieceDungeon, DungeonIndex, ClearLevel);
		}
	}

	/// <summary>
	/// Shows or hides the info panel and the card effect together. It needs _itemInfo, which exists
	/// only after AniFinish, and passing true re-arms MakeBtn.
	/// </summary>
	public void isEnableCheck(bool b, bool effect){
		info.gameObject.SetActive(b);
		_itemInfo.SetActive(effect);
		if(b){
			mFirstCheck = false;
		}
	}
	
	/// <summary>
	/// Tears the screen down first, then asks the HUD to exit.
	/// </summary>
	public void OnEscapekey(){
		SetActive(false, 0,0,0,0,0,0,0,0,false);
		CFunc.GetHUDC().ExitGame(true);
	}
	
	/// <summary>
	/// Destroys any earlier card, then builds a new one for the dungeon's related monster. It fills
	/// in the icon, property sprite, level-1 name and rating stars, then stops the tween and shows
	/// the bottom buttons.
	/// </summary>
	public void AniFinish(){
		if(_itemInfo != null){
			Destroy(_itemInfo);
			_itemInfo = null;
		}
		dInfo = PieceDungeonData.I.GetDungeon(DungeonIndex).Value;
		var Info = MobData.I.GetMobInfo(dInfo.RelatedMonster).Value;
		_itemInfo = Instantiate(Resources.Load("UI/UIResultPieceCardEffect")) as GameObject;
		_itemInfo.name = "UIResultPieceCardEffect";
		CFunc.UIChildAttach(_itemInfo);
		_itemInfo.transform.localPosition = new Vector3(0,0,-200f);
		_itemInfo.transform.localScale = Vector3.one;
		
		_itemInfo.transform.FindChild("MakeBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_482");
		Texture texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(AssetBundleData.monimage,"Mon"+Info.Icon);
		_itemInfo.transform.FindChild("info").FindChild("img").GetComponent<UITexture>().mainTexture = texture;
		var obj = _itemInfo.transform.FindChild("info").FindChild("img").gameObject;
		{
			obj.name = Info.Index.ToString();
			_itemInfo.transform.FindChild("info").FindChild("p").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(Info.eProperty);
			_itemInfo.transform.FindChild("info").FindChild("name").GetComponent<UILabel>().text = LangData.Get("Text_Level")+"1 "+LangData.Get(Info.Name);
			// The delegate routes MakeBtn clicks to OnBtnClick, where UIButton.current's name
			// "MakeBtn" selects the manufacture branch.
			EventDelegate OnbtnKey = new EventDelegate();
			OnbtnKey.Set(this, "OnBtnClick");
			_itemInfo.transform.FindChild("MakeBtn").GetComponent<UIButton>().onClick.Add(OnbtnKey);
			
			// Star children are named "0" to "6". For example, Rating 4 shows stars 0 to 3 and
			// hides 4 to 6, and a rating of 7 or more shows all seven.
			for(int i=0;i<7;i++){
				if(i < Info.Rating){
					_itemInfo.transform.FindChild("info").FindChild(""+i).gameObject.SetActive(true);
				}
				else{
					_itemInfo.transform.FindChild("info").FindChild(""+i).gameObject.SetActive(false);
				}
			}

			Ani.GetComponent<TweenPosition>().enabled = false;
			info.FindChild("Bottom").gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Hides the bonus button so it cannot be offered again on this screen.
	/// </summary>
	public void SuccessVideo(){
		info.FindChild("Bottom").FindChild("ShowVideoBtn").gameObject.SetActive(false);
	}
}
