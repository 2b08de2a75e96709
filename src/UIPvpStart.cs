/*
 * Runs the pre-battle versus screen for a duel and then hands control to the battle stage.
 * SetActive(true) creates the popup from a prefab through Inst, and Start fills the labels and
 * textures for the selected PvP mode, the player and the opponent, then launches the PlayAni
 * coroutine. PlayAni staggers tweens for the ground, both player panels and the VS mark, shows a
 * random opponent quick chat outside real-time mode, runs a six-step countdown and then calls
 * StartPvp, which sets battle state, picks the map and moves to the battle zone before destroying
 * the popup. Quick-chat buttons can be pressed while the animation runs.
 */
using UnityEngine;
using System.Collections;

public class UIPvpStart : MonoBehaviour 
{ 
	private static UIPvpStart	s_inst = null;
	/// <summary>
	/// Language keys for the four quick-chat lines; a chat type is an index into this array, and
	/// Quick1Btn to Quick4Btn map to 0 to 3.
	/// </summary>
	string[] quickChat = new string[]{"QuickChat01","QuickChat02","QuickChat03","QuickChat04"}; 
	private static UIPvpStart Inst
	{
		get
		{
			if( s_inst == null )
			{
				// Instantiating the prefab runs OnEnable at once, which sets s_inst, so the value
				// returned below is the new copy.
				GameObject obj = (GameObject)Object.Instantiate( Resources.Load("UI/UIPvpStart", typeof(GameObject)), Vector3.zero, Quaternion.identity ); 
				obj.name = "UIPvpStart";
				CFunc.UIChildAttach(obj);
				obj.gameObject.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
				obj.gameObject.transform.localScale = Vector3.one;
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
		// Clearing here lets GetActive report false as soon as the popup is disabled, before the
		// deferred Destroy completes.
		s_inst = null;
		Resources.UnloadUnusedAssets();
	}
	
	public static bool GetActive()
	{
		if( null == s_inst )
		{
			return false;
		}
		
		return s_inst.gameObject.activeSelf;
	}
	
	public static void SetActive( bool bActive )
	{
		UIPvpStart kObject = null;
		if( bActive )
		{
			kObject = UIPvpStart.Inst;
		}
		else
		{
			kObject = s_inst;
			if( kObject )
			{
				// Deactivating first runs OnDisable immediately, so s_inst is already null when
				// Destroy is queued.
				if( kObject.gameObject.activeSelf )
				{
					kObject.gameObject.SetActive( false );
				}
				GameObject.Destroy( kObject.gameObject );
			}
		}
	}
	
	public static UIPvpStart GetInst()
	{
		return s_inst;
	}
	
	void Start () 
	{
		InitString();
		StartCoroutine(PlayAni());
	}
	
	void Update () 
	{
		
	}
	
	void InitString()
	{
		Transform widgetTransform;
		
		widgetTransform = transform.FindChild("DetailTop").FindChild("topname");
		widgetTransform.GetComponent<UILabel>().text = LangData.Get("Text_927");
		
		widgetTransform = transform.FindChild("Text");
		widgetTransform.GetComponent<UILabel>().text = LangData.Get("Text_1100");
	
		
		widgetTransform = transform.FindChild("Desc").FindChild("Label");
		widgetTransform.GetComponent<UILabel>().text = LangData.Get("Text_1101");
		
		string name="",text="",sprite="";
		EUtil.PvpMode mode = SingletonMono<Managers>.I.Battle.PvpMode;
		// Each mode sets the mode title, the point text and the background sprite; AI and Real
		// format Text_583 with their own win score, and the Text child ends hidden for AI and
		// visible for Friend and Real.
		switch(mode)
		{
		case EUtil.PvpMode.AI:
			name = LangData.Get("Text_582");
			text = string.Format(LangData.Get("Text_583"),EtcData.WinDS_Normal);
			sprite = "battle_mode_ai00";
			transform.FindChild("Text").gameObject.SetActive(false);
			break;
		case EUtil.PvpMode.Friend:
			name =LangData.Get("Text_585");
			text = LangData.Get("Text_586");
			sprite = "battle_mode_Fb00";
			transform.FindChild("Text").gameObject.SetActive(false);
			transform.FindChild("Text").gameObject.SetActive(true);
			break;
		case EUtil.PvpMode.Real:
			name =LangData.Get("Text_584");
			text = string.Format(LangData.Get("Text_583"),EtcData.WinDS_RealTime);
			sprite = "battle_mode_live00";
			transform.FindChild("Text").gameObject.SetActive(true);
			break;
		}
		
		Transform selectMode = transform.FindChild("SelectMode");
		// Friend mode hides the mode Sprite and moves the Point label to x 0, keeping its y and z.
		if(SingletonMono<Managers>.I.Battle.PvpMode ==EUtil.PvpMode.Friend)
		{
			selectMode.FindChild("Sprite").gameObject.SetActive(false);
			Vector3 temp = selectMode.FindChild("Point").localPosition;
			temp.x = 0;
			selectMode.FindChild("Point").localPosition = temp;
		}
		selectMode.FindChild("Name").GetComponent<UILabel>().text = name;
		selectMode.FindChild("Point").GetComponent<UILabel>().text = text;
		selectMode.FindChild("Background").GetComponent<UISprite>().spriteName = sprite;
		
		Transform myInfo = transform.FindChild("Ani").FindChild("MyInfo");
		// The selected master's Texture name is loaded twice, from the playerimage bundle for the
		// small icon and from portraitimage for the large one; MakePixelPerfect sizes the portrait
		// widget to its texture. The lookup is read with .Value, so SelectMasterIndex must have an
		// entry.
		MasterData.MasterInfo? masterData = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.SelectMasterIndex);
		Texture icon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage,masterData.Value.Texture);
		myInfo.FindChild("Texture").GetComponent<UITexture>().mainTexture = icon;
		myInfo.FindChild("Level").GetComponent<UILabel>().text = string.Format("Lv.{0} {1}",SingletonMono<Managers>.I.UserInfo.UserLevel,SingletonMono<Managers>.I.UserInfo.NickName);
		myInfo.FindChild("Point").GetComponent<UILabel>().text = string.Format("{0} : {1}",LangData.Get("Text_1102"),SingletonMono<Managers>.I.UserInfo.DuelScore);                                
		icon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.portraitimage,masterData.Value.Texture);
		myInfo.FindChild("Texture2").GetComponent<UITexture>().mainTexture = icon;
		myInfo.FindChild("Texture2").GetComponent<UITexture>().MakePixelPerfect();
		
		// The opponent's panel is filled from OtherUserInfoData the same way the player's panel is
		// filled from UserInfo, and its masterIndex must also have a master entry.
		MasterData.MasterInfo? EnemyMasterData = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.masterIndex);
		
		Transform enemyInfo = transform.FindChild("Ani").FindChild("EnemyInfo");
		icon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage,EnemyMasterData.Value.Texture);
		enemyInfo.FindChild("Texture").GetComponent<UITexture>().mainTexture = icon;
		enemyInfo.FindChild("Level").GetComponent<UILabel>().text = string.Format("Lv.{0} {1}",SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.level,SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.nickname);
		
		int score = SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.DuelScore;
		//자기 위치로 올라갈 수 있는 포인트를 표기
		if(SingletonMono<Managers>.I.Battle.PvpMode == EUtil.PvpMode.Real)
			score += System.Math.Abs(EtcData.LoseDS_RealTime);
		// In Real mode the shown value is DuelScore plus the absolute LoseDS_RealTime, e.g. a
		// score of 1000 with -20 or 20 gives 1020; other modes show DuelScore as is.
		enemyInfo.FindChild("Point").GetComponent<UILabel>().text = string.Format("{0} : {1}",LangData.Get("Text_1102"),score);                                
		icon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.portraitimage,EnemyMasterData.Value.Texture);
		enemyInfo.FindChild("Texture2").GetComponent<UITexture>().mainTexture = icon;
		enemyInfo.FindChild("Texture2").GetComponent<UITexture>().MakePixelPerfect();
		
		int stageLevel = 0;
		string name2 = string.Format("Image/Stage/pvp_stage_back0{0}",stageLevel);
		// The ground texture is always pvp_stage_back00 from the stageimage bundle.
		Texture ani_icon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.stageimage,"pvp_stage_back00");
		
		transform.FindChild("Ani").FindChild("Ground").FindChild("Texture").GetComponent<UITexture>().mainTexture = ani_icon;
		
		// Both talk bubbles start hidden and appear only when OnMyQuickChat or OnOtherQuickChat
		// fills them.
		transform.FindChild("LeftTalk").gameObject.SetActive(false);
		transform.FindChild("RightTalk").gameObject.SetActive(false);
		
		Transform bottomBtn = transform.FindChild("BottomBtn");
		bottomBtn.FindChild("Quick1Btn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_604");
		bottomBtn.FindChild("Quick2Btn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_605");
		bottomBtn.FindChild("Quick3Btn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_606");
		bottomBtn.FindChild("Quick4Btn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_607");
	}
	
	public void OnBtnClick()
	{			
		if(UIButton.current.name.Equals("Quick1Btn"))
		{
			OnMyQuickChat(0);
		}
		else if(UIButton.current.name.Equals("Quick2Btn"))
		{
			OnMyQuickChat(1);
		}
		else if(UIButton.current.name.Equals("Quick3Btn"))
		{
			OnMyQuickChat(2);
		}
		else if(UIButton.current.name.Equals("Quick4Btn"))
		{
			OnMyQuickChat(3);
		}
		
		// Any click routed here hides the whole button bar, so after one press the quick-chat
		// buttons are no longer shown.
		transform.FindChild("BottomBtn").gameObject.SetActive(false);
	}
	
	public void OnMyQuickChat(int type)
	{
		// Types outside 0 to 3 are ignored.
		if(type >= 0 && type < quickChat.Length)
		{
			string str = LangData.Get(quickChat[type]);
			
			if(SingletonMono<Managers>.I.Battle.PvpMode == EUtil.PvpMode.Real)
			{
				// Only real-time matches send the chat type to the server; in every mode the
				// message is also shown locally in the left bubble.
				SingletonMono<Managers>.I.Web.SendPvpChatting_type(type);
			}
			
			GameObject obj = transform.FindChild("LeftTalk").gameObject;
			obj.SetActive(true);
			obj.transform.FindChild("Label").GetComponent<UILabel>().text = str;
		}
	}
	
	/// <summary>
	/// Shows the opponent's chat in the right bubble without sending anything; PlayAni calls it
	/// with a random type outside Real mode.
	/// </summary>
	public void OnOtherQuickChat(int type)
	{
		if(type >= 0 && type < quickChat.Length)
		{
			string str = LangData.Get(quickChat[type]);

			GameObject obj = transform.FindChild("RightTalk").gameObject;
			obj.SetActive(true);
			obj.transform.FindChild("Label").GetComponent<UILabel>().text = str;
		}
	}
	
	
	/// <summary>
	/// Timeline: 0.4 s ground, 0.4 s player slide, 0.2 s VS, 0.4 s opponent slide with the VS
	/// flash, then six countdown steps of 0.3 s plus 0.3 s, about 5 s in all before StartPvp.
	/// </summary>
	IEnumerator PlayAni()
	{
		Transform trAni = transform.FindChild("Ani");
		GameObject doubleObj = trAni.FindChild("Double").gameObject;
		GameObject ground = trAni.FindChild("Ground").gameObject;
		GameObject myInfo = trAni.FindChild("MyInfo").gameObject;
		GameObject enemyInfo = trAni.FindChild("EnemyInfo").gameObject;
		GameObject vsObj = trAni.FindChild("VS").gameObject;
		GameObject vsEffectObj = trAni.FindChild("VSEffect").gameObject;
		
		GameObject centerCount = trAni.FindChild("CenterCount").gameObject;
		GameObject leftCount = trAni.FindChild("LeftCount").gameObject;
		GameObject rightCount = trAni.FindChild("RightCount").gameObject;		
		
		// Everything except the ground starts hidden so each part can be revealed in sequence.
		doubleObj.SetActive(false);
		myInfo.SetActive(false);
		enemyInfo.SetActive(false);
		vsObj.SetActive(false);
		vsEffectObj.SetActive(false);
		leftCount.SetActive(false);
		rightCount.SetActive(false);
		centerCount.SetActive(false);

		float fTime = 0.4f;
		
		// The ground grows from zero height to full scale while the rest waits.
		ground.transform.localScale = new Vector3(1,0,1);
		UITweener tween = TweenScale.Begin(ground,fTime,Vector3.one);
		tween.method = UITweener.Method.EaseOut;
				
		if(SingletonMono<Managers>.I.Battle.PvpDoubleScoreMode)
		{
			doubleObj.SetActive(true);
			// The double-score badge shrinks from 2.8 times to normal size while a ui_x2 effect is
			// spawned at its position as a child of this popup, so it is removed with the popup.
			doubleObj.transform.localScale = new Vector3(2.8f,2.8f,1);
			tween = TweenScale.Begin(doubleObj,fTime,Vector3.one);
			tween.method = UITweener.Method.EaseInOut;
			
			GameObject UIssf = (GameObject)Object.Instantiate(Resources.Load("Effect/ui_x2",typeof(GameObject)));
			UIssf.name = "ui_x2";
			UIssf.transform.parent = transform;
			UIssf.transform.localScale = Vector3.one;
			UIssf.transform.localPosition = doubleObj.transform.localPosition;
		}
		
		
		yield return new WaitForSeconds(fTime);
				
		myInfo.SetActive(true);
		Vector3 startPos = myInfo.transform.localPosition;
		// The player panel slides in from x -240 to 0; the opponent panel later mirrors this from
		// x 240.
		startPos.x = -240;
		myInfo.transform.localPosition = startPos;
		startPos.x = 0;
		tween = TweenPosition.Begin(myInfo,fTime,startPos);
		tween.method = UITweener.Method.EaseOut;
				
		yield return new WaitForSeconds(fTime);
		
		vsObj.SetActive(true);
		// The VS mark fades in from full transparency while shrinking from 3 to 1 over 0.2 s.
		vsObj.GetComponent<UISprite>().color = new Color(1,1,1,0);
		vsObj.transform.localScale = new Vector3(3,3,3);
		fTime = 0.2f;
		tween = TweenColor.Begin(vsObj,fTime,Color.white);
		tween.method  = UITweener.Method.Linear;
		tween = TweenScale.Begin(vsObj,fTime,Vector3.one);		
		tween.method  = UITweener.Method.Linear;
				
		yield return new WaitForSeconds(fTime);
		
		fTime = 0.4f;
		vsEffectObj.GetComponent<UISprite>().color = Color.white;
		vsEffectObj.SetActive(true);
		// The VS flash starts opaque and fades out over 0.4 s, during the same wait as the
		// opponent slide.
		tween = TweenColor.Begin(vsEffectObj,fTime,new Color(1,1,1,0));		
		tween.method  = UITweener.Method.EaseIn;
		
		
		enemyInfo.SetActive(true);
		startPos = enemyInfo.transform.localPosition;
		startPos.x = 240;
		enemyInfo.transform.localPosition = startPos;
		startPos.x = 0;
		tween = TweenPosition.Begin(enemyInfo,fTime,startPos);
		tween.method = UITweener.Method.EaseOut;
		
		yield return new WaitForSeconds(fTime);
		
		if(SingletonMono<Managers>.I.Battle.PvpMode != EUtil.PvpMode.Real)
		{
			// Random.Range with int arguments excludes the upper bound, so the index is 0 to 3.
			int index = UnityEngine.Random.Range(0, quickChat.Length);
			
			OnOtherQuickChat(index);
		}
					
		int count = 5;
		
		UISprite leftSprite = leftCount.GetComponent<UISprite>();
		UISprite rightSprite = rightCount.GetComponent<UISprite>();
		UISprite centerSprite = centerCount.GetComponent<UISprite>();
		
		fTime = 0.3f;
		// Six passes with count falling from 5 to 0 show sprites named 5 to 0 sliding in from both
		// sides, then the matching 5_w to 0_w sprite fading out in the center.
		for(int i = 0; i < 6; ++i)
		{
			leftCount.SetActive(true);
			leftSprite.spriteName = count.ToString();
			leftSprite.MakePixelPerfect();
			leftSprite.color = new Color(1,1,1,0);
			leftCount.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
			startPos = leftCount.transform.localPosition;
			startPos.x = -280;
			leftCount.transform.localPosition = startPos;		
			startPos.x = 0;
			tween = TweenPosition.Begin(leftCount,fTime,startPos);
			tween.method = UITweener.Method.Linear;
			tween = TweenColor.Begin(leftCount,fTime,Color.white);
			tween.method = UITweener.Method.Linear;
			
			rightCount.SetActive(true);
			rightSprite.spriteName = count.ToString();
			rightSprite.MakePixelPerfect();
			rightSprite.color = new Color(1,1,1,0);
			rightCount.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
			startPos = rightCount.transform.localPosition;
			startPos.x = 280;
			rightCount.transform.localPosition = startPos;		
			startPos.x = 0;
			tween = TweenPosition.Begin(rightCount,fTime,startPos);
			tween.method = UITweener.Method.Linear;
			tween = TweenColor.Begin(rightCount,fTime,Color.white);
			tween.method = UITweener.Method.Linear;
			
			yield return new WaitForSeconds(fTime);
			
			
			leftCount.SetActive(false);
			rightCount.SetActive(false);
			
			centerCount.SetActive(true);
			centerSprite.color = Color.white;
			centerSprite.spriteName = string.Format("{0}_w",count);
			centerSprite.MakePixelPerfect();
			
			tween = TweenColor.Begin(centerCount,fTime,new Color(1,1,1,0));
			tween.method = UITweener.Method.Linear;
			
			yield return new WaitForSeconds(fTime);
			
			centerCount.SetActive(false);
			
			--count;
		}
		
		StartPvp();
	}
	
	public void StartPvp()
	{
		int index = 0;
		
		CFunc.isAuto = false;
		CFunc.GetHUDC().AutoButtonEnabled(false);
		SingletonMono<Managers>.I.Map.CurrentTourment = null;
		
		// Real mode uses the map index held by Battle; otherwise Random.Range(0,6) picks 0 to 5,
		// and the index is appended after pvp_0, so 3 loads pvp_03.
		if(SingletonMono<Managers>.I.Battle.PvpMode == EUtil.PvpMode.Real)
			index = SingletonMono<Managers>.I.Battle.PvpMap;
		else
		index = Random.Range(0,6);
		SingletonMono<Managers>.I.Battle.MainBattleType = EUtil.BattleType.Pvp;
		SingletonMono<Managers>.I.Map.CurrentMapNPC = SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.masterIndex;
		CFunc.eGameMode = EUtil.GameMode.BattleReady;
		
		SingletonMono<Managers>.I.Map.IsBossMap = false;
		//퀘스트 예외처리.
		SingletonMono<Managers>.I.Battle.IsQuest = false;
		// IsQuest is reset first and set only when the current quest is of type DuelContents and
		// CheckProcessExtraQuest returns true, which also marks the extra quest as End.
		if(QuestData.I.GetQuest(SingletonMono<Managers>.I.QuestMgr.CurrentQuestIndex).HasValue)
		{
			if(QuestData.I.GetQuest(SingletonMono<Managers>.I.QuestMgr.CurrentQuestIndex).Value.type.Equals("DuelContents"))
			{
				if(SingletonMono<Managers>.I.QuestMgr.CheckProcessExtraQuest())
				{
					SingletonMono<Managers>.I.QuestMgr.IsProcessQuest = EUtil.ExtraQuestType.End;
					SingletonMono<Managers>.I.Battle.IsQuest = true;
				}
			}
		}
		
		SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.BattleZone, string.Format("pvp_0{0}",index), EUtil.BGType.Black);
		// Destroying the popup comes after Stage.Next has been called; when StartPvp runs from
		// PlayAni this also ends the coroutine, which has nothing left to do.
		SetActive(false);
	}
}
