/*
 * Runs a quick-battle popup that spends a clear ticket to finish the selected dungeon without
 * playing it, then shows the rewards. The static Inst getter creates the popup from a prefab.
 * OnEnable and OnDisable keep s_inst pointing at the live instance. Start fills a "Start" page
 * that asks for confirmation, and OnBtnClick checks action points and tickets before sending the
 * clear request. The public SetResult switches to the "Result" page, and its coroutine reveals up
 * to three reward slots one at a time, keeping "yes" disabled until they are done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class UIQuickBattlePopup : MonoBehaviour {

	/// <summary>
	/// static object
	/// </summary>
	private static UIQuickBattlePopup s_inst = null;

	/// <summary>
	/// Lazily creates the popup from the "UI/UIQuickBattlePopup" prefab and attaches it under the
	/// UI root. The getter never sets s_inst itself. It returns the instance that OnEnable stored
	/// while Instantiate activated the new object.
	/// </summary>
	private static UIQuickBattlePopup Inst
	{
		get {
			if (s_inst == null) {
				GameObject panel = (GameObject)Instantiate(Resources.Load("UI/UIQuickBattlePopup", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				panel.name = "UIQuickBattlePopup";
				CFunc.UIChildAttach (panel);
				
				panel.gameObject.transform.localPosition = Vector3.zero;
				panel.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}

	/// <summary>
	/// Unlike Inst, this never creates the popup; it returns null when no popup is open.
	/// </summary>
	public static UIQuickBattlePopup GetInst()
	{
		return s_inst;		
	}

	/// <summary>
	/// static end
	/// </summary>

		
	private static System.Action<bool> bmm = null;

	void OnEnable()
	{
		s_inst = this;
	}

	/// <summary>
	/// Clearing s_inst here lets the next call to Inst build a fresh popup after this one is
	/// destroyed. Unloading unused assets frees textures the popup loaded.
	/// </summary>
	void OnDisable()
	{
		s_inst = null;
		Resources.UnloadUnusedAssets();
	}

	public static bool GetActive()
	{
		if (s_inst == null)
			return false;
		
		return s_inst.gameObject.activeSelf;
	}
	
	/// <summary>
	/// Passing true creates the popup if needed through Inst. Passing false deactivates it first,
	/// so OnDisable clears s_inst at once, and then destroys it. Calling with false when no popup
	/// exists does nothing.
	/// </summary>
	public static void SetActive(bool bActive)
	{
		UIQuickBattlePopup pPanel =  null;
		if (bActive == true) {
			pPanel = Inst;
		}
		else {
			pPanel = s_inst;
			
			if (pPanel) {
				if (pPanel.gameObject.activeSelf) {
					pPanel.gameObject.SetActive(false);
				}
				Destroy (pPanel.gameObject);
			}
		}
	}

	static private System.Action<bool> bmn;

	bool isStart = true;
	void Start () 
	{
		SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Popup);

		// Looks up the dungeon from the chapter and dungeon currently selected in the UI manager;
		// the same pair is sent to the server when "yes" is pressed.
		DungeonData.DungeonInfo info = DungeonData.I.GetDungeonInfo (CFunc.GetUICM ().SelectChapter, CFunc.GetUICM ().SelectDungeon).Value;

		Transform Result = transform.FindChild ("Result");

		// Only the chapter is shifted to one-based, so chapter index 0 with dungeon 3 shows "1-3"
		// followed by the dungeon name.
		Result.FindChild ("Stage").FindChild ("Label").GetComponent<UILabel> ().text = string.Format ("{0}-{1} {2}", CFunc.GetUICM ().SelectChapter + 1, CFunc.GetUICM ().SelectDungeon, LangData.Get(info.DungeonName));
		Result.FindChild ("Ticket").FindChild ("Text").GetComponent<UILabel> ().text = LangData.Get ("Text_736");
		Result.FindChild ("Labelgold").GetComponent<UILabel> ().text = LangData.Get ("Text_1116");
		Result.FindChild ("Labelexp").GetComponent<UILabel> ().text = LangData.Get ("Text_9");
		Result.FindChild ("Title").GetComponent<UILabel> ().text = LangData.Get ("Text_194");

		Result.FindChild("yes").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_479");
		// Both "yes" buttons show how many clear tickets one quick clear costs.
		Result.FindChild("yes").FindChild ("Count").GetComponent<UILabel> ().text = EtcData.UseClearTicketCount.ToString ();
		Result.FindChild("no").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_490");
		
		// The result page stays hidden until SetResult runs.
		Result.gameObject.SetActive (false);

		Transform Start = transform.FindChild ("Start");

		Start.gameObject.SetActive (true);
		Start.FindChild ("Stage").FindChild ("Label").GetComponent<UILabel> ().text = string.Format ("{0}-{1} {2}", CFunc.GetUICM ().SelectChapter + 1, CFunc.GetUICM ().SelectDungeon, LangData.Get(info.DungeonName));
		Start.FindChild ("Desc").GetComponent<UILabel> ().text = LangData.Get ("Text_690");
		Start.FindChild ("Title").GetComponent<UILabel> ().text =  LangData.Get ("Text_194");
		Start.FindChild ("Ticket").FindChild ("Text").GetComponent<UILabel> ().text = LangData.Get ("Text_736");
		Start.FindChild ("Ticket").FindChild ("Count").GetComponent<UILabel> ().text = SingletonMono<Managers>.I.UserInfo.ClearTicket.ToString();
		Start.FindChild ("yes").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_691");
		Start.FindChild ("yes").FindChild ("Count").GetComponent<UILabel> ().text = EtcData.UseClearTicketCount.ToString ();
		Start.FindChild ("no").FindChild ("Label").GetComponent<UILabel> ().text =  LangData.Get ("Text_490");
	}



	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Swaps the confirmation page for the result page and fills in gold, exp and the event
	/// markers. The "yes" button stays disabled until SetRewardItems finishes, so a new clear can't
	/// start during the reveal.
	/// </summary>
	public void SetResult (bool levelUp,int ClearGold, int ClearExp,List<UserManager.RewardItem> rewardItem,bool isEventGold = false,bool isEventExp = false)
	{
		SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Quick_Win);

        transform.FindChild("Start").gameObject.SetActive(false);

        DungeonData.DungeonInfo info = DungeonData.I.GetDungeonInfo(CFunc.GetUICM().SelectChapter, CFunc.GetUICM().SelectDungeon).Value;

        Transform Result = transform.FindChild("Result");
        Result.gameObject.SetActive(true);
        Result.FindChild("Ticket").FindChild("Count").GetComponent<UILabel>().text = SingletonMono<Managers>.I.UserInfo.ClearTicket.ToString();
        Result.FindChild("Labelgold").FindChild("gold").GetComponent<UILabel>().text = ClearGold.ToString();
		Result.FindChild ("Labelgold").FindChild ("event").gameObject.SetActive (isEventGold);
		Result.FindChild("Labelexp").FindChild("exp").GetComponent<UILabel>().text = ClearExp.ToString();
		Result.FindChild ("Labelexp").FindChild ("event").gameObject.SetActive (isEventExp);
		Result.FindChild("yes").GetComponent<UIButton>().isEnabled = false;

		Transform Reward = Result.FindChild ("RewardItem");
		// Sets up the three fixed reward slots before the reveal. In a quest battle every slot is
		// hidden. With a null list the slots are left as they are. For example, with one reward,
		// Reward1 is shrunk to zero scale so it can be tweened in later, and Reward2 and Reward3
		// are disabled and show the closed face, with Reward2 getting a different caption key.
		for (int i = 0; i < 3; i++) {
			string Rewards = string.Format ("Reward{0}", i + 1);
			Transform RewardItem = Reward.FindChild (Rewards);
	
			if (SingletonMono<Managers>.I.Battle.IsQuest) {
				RewardItem.gameObject.SetActive(false);
				continue;
			}

			if (rewardItem == null)
				continue;

			if (i >= rewardItem.Count) {
				RewardItem.GetComponent<UIButton> ().isEnabled = false;
				RewardItem.FindChild ("Open").gameObject.SetActive (false);
				RewardItem.FindChild ("Close").gameObject.SetActive (true);
				RewardItem.FindChild ("Close").FindChild ("Label").GetComponent<UILabel> ().text = i==1 ? LangData.Get ("Text_558") : LangData.Get ("Text_559");
				RewardItem.FindChild ("Close").FindChild ("Label2").GetComponent<UILabel> ().text = LangData.Get ("Text_560");
			}
			else
			{
				RewardItem.transform.localScale = Vector3.zero;
			}
		}

		// The level-up effect is parented to the popup, so it is destroyed along with it.
		if (levelUp == true)
		{
			GameObject red = (GameObject)Instantiate (Resources.Load("Effect/level_up"));
			red.transform.parent = transform;
			red.transform.localScale = Vector3.one;
			red.transform.localPosition = Vector3.zero;
		}
		StartCoroutine(SetRewardItems(rewardItem));
	}

	/// <summary>
	/// Reveals the rewards in order. It waits 0.5 s after spawning the result effect, then for each
	/// filled slot plays a sound, spawns an effect at the slot, and grows the slot from zero to
	/// full scale over 0.2 s. The "Open" face is hidden during the tween and shown once the slot is
	/// full size.
	/// </summary>
	IEnumerator SetRewardItems(List<UserManager.RewardItem> rewardItem)
	{
		Transform Result = transform.FindChild ("Result");
		Transform Reward = Result.FindChild ("RewardItem");

		GameObject win = (GameObject)Instantiate (Resources.Load("Effect/ui_lose", typeof(GameObject)));
		win.name = "win";
		win.transform.parent = Result;
		win.transform.localScale = Vector3.one;
		win.transform.localPosition = Result.FindChild ("R").localPosition;
		
		yield return new WaitForSeconds(0.5f);

		for (int i = 0; i < 3; i++) {
			string name = string.Format ("Reward{0}", i + 1);
			Transform RewardItem = Reward.FindChild (name);
            EUtil.RewardType type;
            if (rewardItem != null && i < rewardItem.Count)
            {
                SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Reward_Effect);

                GameObject red = (GameObject)Instantiate(Resources.Load("Effect/ui_non", typeof(GameObject)));
                red.name = "effect";
                red.transform.parent = Reward;
                red.transform.localScale = Vector3.one;
                red.transform.localPosition = RewardItem.transform.localPosition;

                RewardItem.GetComponent<UIButton>().isEnabled = true;

                RewardItem.FindChild("Open").gameObject.SetActive(true);
                RewardItem.FindChild("Close").gameObject.SetActive(false);

                UILabel uiName = RewardItem.FindChild("Open").FindChild("Label").GetComponent<UILabel>();
                UITexture texture = RewardItem.FindChild("Open").FindChild("Texture").GetComponent<UITexture>();
                Transform card = RewardItem.FindChild("Open").FindChild("Card");

                RewardItem.FindChild("Open").gameObject.SetActive(false);

                TweenScale.Begin(RewardItem.gameObject, 0.2f, Vector3.one);
                yield return new WaitForSeconds(0.2f);

                RewardItem.FindChild("Open").gameObject.SetActive(true);
                type = rewardItem[i].rType;
                switch (type)
                {
                    case EUtil.RewardType.Card:
                        card.gameObject.SetActive(true);
                        texture.gameObject.SetActive(false);

                        MobData.MobInfo mobinfo = MobData.I.GetMobInfo(rewardItem[i].SubIndex).Value;
                        Transform Target = card.FindChild("main");
                        Texture target;
                        // Mob indices of 10000 or more all share the "boss" image; lower ones load
                        // "Mon" plus their icon name.
                        if (mobinfo.Index < 10000)
                        {
                            target = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(
                                    EUtil.AssetBundleData.monimage, "Mon" + mobinfo.Icon);
                        }
                        else
                        {
                            target = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(
                                    EUtil.AssetBundleData.monimage, "boss");
                        }
                        Target.transform.FindChild("Image").GetComponent<UITexture>().mainTexture = target;
                        Target.transform.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(mobinfo.eProperty);
                        Transform Star = Target.transform.FindChild("Stars");

                        // Seven star objects named "0" to "6" exist, and the first Rating of them
                        // are shown, so Rating 3 lights stars 0, 1 and 2.
                        for (int j = 0; j < 7; j++)
                        {
                            if (j < mobinfo.Rating)
                            {
                                Star.FindChild(j.ToString()).gameObject.SetActive(true);
                            }
                            else
                            {
                                Star.FindChild(j.ToString()).gameObject.SetActive(false);
                            }
                        }
                        uiName.text = LangData.Get(mobinfo.Name);
                        break;

                    case EUtil.RewardType.CardPiece:
                        card.gameObject.SetActive(false);
                        texture.gameObject.SetActive(true);

                        // Piece rewards carry their training index offset by 1000, so SubIndex
                        // 1005 loads "Piece_5" and takes its name from training entry 5.
                        int Index = rewardItem[i].SubIndex - 1000;
                        var asset = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.pieceimage, "Piece_"+ Index);
                        texture.mainTexture = asset;
                        uiName.text = string.Format("{0}", LangData.Get(TrainingProductionData.I.GetTrainingProductionInfo(Index).Value.szPieceName));
                        break;

                    case EUtil.RewardType.Gold:
                    case EUtil.RewardType.Exp:
                    case EUtil.RewardType.ActionPoint:
                    case EUtil.RewardType.FriendshipPoint:
                    case EUtil.RewardType.ReputationPoint:
                    case EUtil.RewardType.ClearTicket:
                    case EUtil.RewardType.DuelCoin:
                    case EUtil.RewardType.DuelScore:
                    case EUtil.RewardType.RaidCoin:
                    case EUtil.RewardType.EvolutionStoneBlue:
                    case EUtil.RewardType.EvolutionStoneRed:
                    case EUtil.RewardType.EvolutionStoneOrange:
                    case EUtil.RewardType.EvolutionStoneGreen:
                    case EUtil.RewardType.EvolutionStoneGray:
                    case EUtil.RewardType.Jalsanix:
                    case EUtil.RewardType.Sticker:
                    case EUtil.RewardType.Master:
                        card.gameObject.SetActive(false);
                        texture.gameObject.SetActive(true);

                        // Each of these reward types uses an icon named after its enum's integer
                        // value, and its label shows the amount as "+Value".
                        var tex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.rewardiconimage, ((int)rewardItem[i].rType).ToString());
                        texture.mainTexture = tex;
                        uiName.text = string.Format("+{0}", rewardItem[i].Value);
                        break;

                    default:
                        break;
                }
            }
        }
		// Runs after every slot is revealed, so a new quick clear can be requested only now.
		Result.FindChild("yes").GetComponent<UIButton>().isEnabled = true;

		yield break;
	}
	
	/// <summary>
	/// Both buttons call this handler, which tells them apart by the name of the pressed object.
	/// </summary>
	public void OnBtnClick()
	{
		if (UIButton.current.name.Equals("yes"))
		{
			// The action point cost is lowered by any positive normal-dungeon event value,
			// truncated to an integer. For example, a cost of 6 with an event value of 2.5 becomes
			// 4.
			int point = EtcData.ConsumeAPMonsterBattle;
        	if(SingletonMono<Managers>.I.TimeEvent.TimeEvents != null)
        	{
	            float value = SingletonMono<Managers>.I.TimeEvent.TimeEvents.GetEventValue(TimeEventManager.TimeEventType.ActionPoint, TimeEventManager.TimeEventContents.NormalDungeon);
	            if (0 < value)
	                point -= (int)value;
	        }

			// With too few action points the popup closes and a yes/no popup offers the shop's
			// Function tab. The early return skips both the clear request and the analytics call.
			if (SingletonMono<Managers> .I.UserInfo.CurrentActionPoint < point) {
				/// 이 상황에서는 당연히 안된다.
				SetActive(false);
				PopupManager.P.ShowPopup (EUtil.PopType.YesNo, EUtil.PopupID.DungeonIn, LangData.Get ("Text_48"), LangData.Get ("Text_467"), (result) => {
					if (result)
					{
                        CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Function;
                        CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
					}
				});			
				return;
			}
            // With no tickets left, only a notice is shown. Destroy is deferred to the end of the
            // frame, so the analytics call below still runs on this object.
            if (SingletonMono<Managers>.I.UserInfo.ClearTicket == 0)
            {
                SetActive(false);
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_692"), LangData.Get("Text_693"), (result) =>
                {
                });
            }
            else
            {
			SingletonMono<Managers>.I.Web.SendQuickDungeonClear (CFunc.GetUICM ().SelectChapter, CFunc.GetUICM ().SelectDungeon);
            }

			AnalyticsManager.AM_QUICKBattle();
		}
		else if (UIButton.current.name.Equals("no"))
		{
			UIQuickBattlePopup.SetActive(false);
		}		
	}
	
}
