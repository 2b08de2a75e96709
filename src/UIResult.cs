/*
 * Shows the end-of-battle result screen. It displays a win or lose banner, gold, experience and
 * play time, then reveals dropped cards, trophies or a tournament rank, and reward slots, before
 * showing the exit buttons. Callers open it with SetActive(true, ...), which creates the prefab
 * through Inst and copies the battle results into private fields. Unity runs Start later and reads
 * those fields, so they must be passed in that call. Start chains coroutines: SetMonster reveals
 * drops and then enables the buttons, while SetTrophy or SetTrophyBoss place trophies and then
 * start SetRewardItems.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The static s_inst points to the most recently enabled instance, so the static methods can work
/// on the screen without a reference.
/// </summary>
public class UIResult : MonoBehaviour
{
	/// <summary>
	/// Only OnEnable assigns this and only OnDisable clears it, so it is null whenever no result
	/// screen is enabled.
	/// </summary>
	private static UIResult s_inst = null;
	/// <summary>
	/// Banner whose sprite Start switches between the win and lose images.
	/// </summary>
	public Transform rImg;
	public Transform tPoint;

	/// <summary>
	/// Detail panel: Start moves it up for tournaments and to the origin for quests.
	/// </summary>
	public Transform Detail;
	/// <summary>
	/// Ranking panel: it shows the player's rank in tournaments, holds the dungeon name in other
	/// non-quest battles, and is hidden in quests.
	/// </summary>
	public Transform tRanking;
	/// <summary>
	/// Direction of the rank change worked out by SetRanking; it picks the up, down or no-change
	/// arrow, and None leaves the arrow as it is in the prefab.
	/// </summary>
	enum RankState : int
	{
		None = 0,
		Up,
		Down,
		Maintain
	}

	private RankState rState;

	/// <summary>
	/// Local positions for the num2 digit sprite: vOne when the rank has one digit, vTwo when the
	/// num1 sprite sits beside it.
	/// </summary>
	private Vector3 vOne = new Vector3(-196, 5, 0);
	private Vector3 vTwo = new Vector3(-186, 5, 0);

	public Transform t;

	/// <summary>
	/// Creates the screen on first use. The value returned comes from s_inst, which this getter
	/// never sets; it relies on Unity calling OnEnable inside Instantiate, so the prefab must be
	/// saved active or this returns null.
	/// </summary>
	static private UIResult Inst
	{
		get
		{
			if (s_inst == null)
			{
				GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIResult", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				obj.name = "UIResult";
				CFunc.UIChildAttach(obj);
				obj.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				obj.gameObject.transform.localScale = Vector3.one;
			}

			return s_inst;
		}
	}

	void OnEnable()
	{
		s_inst = this;
	}

	/// <summary>
	/// Clearing the reference lets GetActive and Inst see that no screen exists. SetActive(false)
	/// deactivates the object before destroying it, so this runs at once rather than at the end of
	/// the frame.
	/// </summary>
	void OnDisable()
	{
		s_inst = null;
		Resources.UnloadUnusedAssets();
	}

	private void Reset()
	{

	}


	/// <summary>
	/// Tears the screen down at once: it clears the camera animation flag and the revealed-hero
	/// list, then destroys the object in this frame.
	/// </summary>
	void Delete()
	{
		CFunc.isCameraAni = false;
		_NowGetHero.Clear();
		_NowGetHero = null;
		Reset();
		DestroyImmediate(this.gameObject);
	}

	/// <summary>
	/// Heroes whose reveal effect has already played in the current SetMonster run; Start creates
	/// the list and SetMonster clears it when the reveal ends.
	/// </summary>
	protected List<Body> _NowGetHero;
	/// <summary>
	/// Result values copied in by SetActive before Start runs. ClearLevel is how many trophies
	/// SetTrophy places, and ClearLevelInc counts those placed so far.
	/// </summary>
	private int ClearGold = 0;
	private int ClearExp = 0;
	private int ClearLevel = -1;
	private int ClearLevelInc = 0;
	
	/// <summary>
	/// Linear search of the revealed heroes by mob index. SetMonster uses it so the reveal effect
	/// plays once per index even when the same mob drops twice. It needs Start to have created the
	/// list first.
	/// </summary>
	public bool CheckGetMobIndex(int MobIndex)
	{
		foreach (Body mob in _NowGetHero)
		{
			if (mob.Stat.MyData.Index == MobIndex)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Set by the first dungeon main, exit or village click. Later clicks of those buttons are then
	/// ignored, so only one exit request reaches the HUD.
	/// </summary>
	public bool firstCheck = false;
	private bool isVictory = true;
	private bool isLevelUp = false;
	private bool isEventGold = false;
	private bool isEventExp = false;
	public Transform LevelUpEffect;

	/// <summary>
	/// Rewards for the three slots, Reward1 to Reward3; entries past the third are not shown, and
	/// null leaves the slots as they are.
	/// </summary>
	public List<UserManager.RewardItem> rewardItem;

	/// <summary>
	/// The gold shown is the battle's PlayGold plus ClearGold. PlayGold is zeroed near the end of
	/// this method, only after this label has read it.
	/// </summary>
	void Start()
	{
		SingletonMono<Managers>.I.TapJoyMgr.RequestTapJoyRequest(PlacementEnum.Result_.ToString() + CFunc.GetUICM().SelectChapter + "-" + CFunc.GetUICM().SelectDungeon);

		if (UIBattleInfo.GetActive())
			UIBattleInfo.SetActive(false);

		rState = RankState.None;
		// Created here rather than at the declaration, so CheckGetMobIndex only works once Start
		// has run.
		_NowGetHero = new List<Body>();

		CFunc.GetHUDC().MobGaugeAllDelete();

		Transform tDetail = transform.FindChild("Detail");

		tDetail.FindChild("Labelgold").GetComponent<UILabel>().text = LangData.Get("Text_1116");
		tDetail.FindChild("Labelgold").FindChild("gold").GetComponent<UILabel>().text = CFunc.T(SingletonMono<Managers>.I.Battle.PlayGold + ClearGold);
		tDetail.FindChild("Labelgold").FindChild("event").gameObject.SetActive(isEventGold);
		tDetail.FindChild("Labelexp").GetComponent<UILabel>().text = LangData.Get("Text_9");
		tDetail.FindChild("Labelexp").FindChild("exp").GetComponent<UILabel>().text = CFunc.T(ClearExp);
		tDetail.FindChild("Labelexp").FindChild("event").gameObject.SetActive(isEventExp);
		tDetail.FindChild("LabelTime").GetComponent<UILabel>().text = LangData.Get("Text_477");
		tDetail.FindChild("LabelTime").FindChild("time").GetComponent<UILabel>().text = CFunc.SecToFullTime(Mathf.RoundToInt(SingletonMono<Managers>.I.Battle.PlayTime), 0);
		tDetail.FindChild("Labelcard").GetComponent<UILabel>().text = LangData.Get("Text_1118");

		Transform Reward = transform.FindChild("Detail").FindChild("RewardItem");

		// Tournament outside a quest: show the ranking, move the detail panel up, use the
		// tournament button captions, and let SetRanking report the result and show the rank
		// change.
		if (SingletonMono<Managers>.I.Battle.IsQuest == false && SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Tournament)
		{
			tRanking.gameObject.SetActive(true);
			Detail.localPosition = new Vector3(0, 98.39452f, 0);

			transform.FindChild("Bottom").FindChild("mainBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1121");
			transform.FindChild("Bottom").FindChild("exitBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1122");
			transform.FindChild("Bottom").FindChild("villageBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_480");

			tRanking.FindChild("Name").GetComponent<UILabel>().text = LangData.Get("Text_382");
			if (isVictory == true)
				SetRanking(true);
			else
				SetRanking(false);
		}
		else
		{
			// Other non-quest battles show the dungeon name on the ranking panel. Hidden dungeons
			// get a fixed prefix; others show chapter + 1 and the dungeon number, so chapter 0,
			// dungeon 3 reads "1-3 name".
			if(SingletonMono<Managers>.I.Battle.IsQuest == false)
			{
				t.gameObject.SetActive(true);

				DungeonData.DungeonInfo DI = DungeonData.I.GetDungeonInfo(CFunc.GetUICM().SelectChapter, CFunc.GetUICM().SelectDungeon).Value;
				tRanking.FindChild("1").gameObject.SetActive(false);
				if (DI.Hidden)
					tRanking.FindChild("Name").GetComponent<UILabel>().text = string.Format("{0} {1}", LangData.Get("Text_204"), LangData.Get(DI.DungeonName));
				else
					tRanking.FindChild("Name").GetComponent<UILabel>().text = string.Format("{0}-{1} {2}", CFunc.GetUICM().SelectChapter + 1, CFunc.GetUICM().SelectDungeon, LangData.Get(DI.DungeonName));

				// The trophy coroutines decide when the reward slots open. A hidden dungeon always
				// gets one boss trophy; otherwise SetTrophy runs only when ClearLevel is positive.
				// With ClearLevel 0 neither coroutine starts, so SetRewardItems is not started
				// from here.
				if (DI.Hidden)
					StartCoroutine(SetTrophyBoss());
				else if (ClearLevel > 0)
					StartCoroutine(SetTrophy());

			}
			else
			{
				// Quests hide the card list, the ranking and the trophies, and move panel R.
				tDetail.FindChild("Labelcard").gameObject.SetActive(false);
				tDetail.FindChild("cards").gameObject.SetActive(false);
				tRanking.gameObject.SetActive(false);
				t.gameObject.SetActive(false);
				Detail.localPosition = Vector3.zero;
				transform.FindChild("R").localPosition = new Vector3(0, 140, 0);
			}

			transform.FindChild("Bottom").FindChild("mainBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_479");
			transform.FindChild("Bottom").FindChild("exitBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1331");
			transform.FindChild("Bottom").FindChild("villageBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_480");
		}

		// Every bottom button starts hidden; SetMonster enables the right set once the drop reveal
		// ends.
		transform.FindChild("Bottom").FindChild("mainBtn").gameObject.SetActive(false);
		transform.FindChild("Bottom").FindChild("exitBtn").gameObject.SetActive(false);
		transform.FindChild("Bottom").FindChild("villageBtn").gameObject.SetActive(false);
		transform.FindChild("Bottom").FindChild("ShowVideoBtn").gameObject.SetActive(false);
		transform.FindChild("Bottom").FindChild("ShowVideoBtn").FindChild("Label").GetComponent<UILabel>().text = "Bonus";
		// Sets up the three reward slots. Quests hide every slot. With a reward list, slots past
		// its count show as disabled closed slots. Slots that hold a reward shrink to zero scale
		// so SetRewardItems can tween them open. A null list leaves the slots in their prefab
		// state.
		for(int i = 0; i < 3; ++i)
		{
			Transform RewardItem = Reward.FindChild(string.Format("Reward{0}",  i + 1));

			if (SingletonMono<Managers>.I.Battle.IsQuest)
				RewardItem.gameObject.SetActive(false);
			else
			{
				if (rewardItem != null)
				{
					if (i >= rewardItem.Count)
					{
						RewardItem.GetComponent<UIButton>().isEnabled = false;
						RewardItem.FindChild("Open").gameObject.SetActive(false);
						RewardItem.FindChild("Close").gameObject.SetActive(true);
						// Slot index 1 gets a different caption key from slots 0 and 2.
						RewardItem.FindChild("Close").FindChild("Label").GetComponent<UILabel>().text = i == 0 ? LangData.Get("Text_559") : i == 1 ? LangData.Get("Text_558") : LangData.Get("Text_559");
						RewardItem.FindChild("Close").FindChild("Label2").GetComponent<UILabel>().text = LangData.Get("Text_560");
					}
					else
					{
						RewardItem.localScale = Vector3.zero;
					}
				}
			}
		}

		if (isVictory)
			rImg.GetComponent<UISprite>().spriteName = "gameover_text_win";
		else
			rImg.GetComponent<UISprite>().spriteName = "gameover_text_Lose";

		rImg.GetComponent<UISprite>().MakePixelPerfect();

		MasterData.MasterInfo mI = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.SelectMasterIndex).Value;

		// The quest manager's event state follows the battle result.
		if (isVictory)
		{
			SingletonMono<Managers>.I.QuestMgr.eEventState = EUtil.EventState.Victory;
		}
		else
			SingletonMono<Managers>.I.QuestMgr.eEventState = EUtil.EventState.Failed;

		SingletonMono<Managers>.I.Battle.PlayGold = 0;

		// Drop reveal runs alongside any trophy coroutine started above.
		StartCoroutine(SetMonster());
	}

	/// <summary>
	/// Opens the reward slots one at a time. For each slot that holds a reward, it plays a sound
	/// and an effect, tweens the slot from the zero scale set in Start to full size over 0.2 s,
	/// waits, then fills it by reward type. Three rewards take about 0.6 s. Types not listed leave
	/// the slot open but empty.
	/// </summary>
	IEnumerator SetRewardItems()
	{
		Transform Reward = transform.FindChild("Detail").FindChild("RewardItem");

		for (int i = 0; i < 3; ++i)
		{
			string name = string.Format("Reward{0}", i + 1);
			Transform RewardItem = Reward.FindChild(name);

			if (rewardItem != null)
			{
				if (i < rewardItem.Count)
				{
					SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Reward_Effect);
					GameObject effect = (GameObject)Instantiate(Resources.Load("Effect/ui_non", typeof(GameObject)));
					effect.name = "effect";
					effect.transform.parent = Reward;
					effect.transform.localScale = Vector3.one;
					effect.transform.localPosition = RewardItem.transform.localPosition;

					RewardItem.GetComponent<UIButton>().isEnabled = true;
					RewardItem.FindChild("Open").gameObject.SetActive(true);
					RewardItem.FindChild("Close").gameObject.SetActive(false);

					UILabel nameLabel;
					UITexture texture;
					Transform card;

					nameLabel = RewardItem.FindChild("Open").FindChild("Label").GetComponent<UILabel>();
					texture = RewardItem.FindChild("Open").FindChild("Texture").GetComponent<UITexture>();
					card = RewardItem.FindChild("Open").FindChild("Card");

					// The Open content is hidden during the tween, so the slot grows empty and its
					// contents appear only after the wait.
					RewardItem.FindChild("Open").gameObject.SetActive(false);
					TweenScale.Begin(RewardItem.gameObject, 0.2f, Vector3.one);

					yield return new WaitForSeconds(0.2f);

					RewardItem.FindChild("Open").gameObject.SetActive(true);

					switch (rewardItem[i].rType)
					{
						// Currency-like rewards use an icon texture named by the numeric reward
						// type and a "+value" label; a value of 50 reads "+50".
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
						case EUtil.RewardType.Gold:
						case EUtil.RewardType.Jalsanix:
						case EUtil.RewardType.Sticker:
						case EUtil.RewardType.Master:
							{
								card.gameObject.SetActive(false);
								texture.gameObject.SetActive(true);
								string k = string.Format("Image/RewardIcon/{0}", (int)rewardItem[i].rType);
								Texture t = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.rewardiconimage, ((int)rewardItem[i].rType).ToString());
								texture.mainTexture = t;
								nameLabel.text = string.Format("+{0}", rewardItem[i].Value);
							}
							break;
						// A card reward with a mob index below 10000 uses the mob's own icon;
						// higher indexes use the shared "boss" image. Star j shows when j <
						// Rating, so Rating 3 lights stars 0, 1 and 2. Value throws if GetMobInfo
						// finds no entry.
						case EUtil.RewardType.Card:
							{
								card.gameObject.SetActive(true);
								texture.gameObject.SetActive(false);
								MobData.MobInfo? tMobInfo = MobData.I.GetMobInfo(rewardItem[i].SubIndex);
								Transform mainCard = card.FindChild("main");
								Texture t = null;
								if (tMobInfo.Value.Index < 10000)
									t = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + tMobInfo.Value.Icon);
								else
									t = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "boss");
								
								mainCard.FindChild("Image").GetComponent<UITexture>().mainTexture = t;
								mainCard.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(tMobInfo.Value.eProperty);
								Transform star = mainCard.FindChild("Stars");
								for (int j = 0; j < 7; ++j)
								{
									if (j < tMobInfo.Value.Rating)
										star.FindChild(j.ToString()).gameObject.SetActive(true);
									else
										star.FindChild(j.ToString()).gameObject.SetActive(false);
								}

								nameLabel.text = LangData.Get(tMobInfo.Value.Name);
							}
							break;
						case EUtil.RewardType.CardPiece:
							{
								card.gameObject.SetActive(false);
								texture.gameObject.SetActive(true);
								// The piece texture and the training data are keyed by SubIndex
								// minus 1000, so SubIndex 1005 loads "Piece_5" and entry 5.
								int Index = rewardItem[i].SubIndex - 1000;
								Texture t = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.pieceimage, "Piece_" + Index);
								texture.mainTexture = t;
								TrainingProductionData.TrainingProductionInfo tI = TrainingProductionData.I.GetTrainingProductionInfo(Index).Value;
								nameLabel.text = LangData.Get(tI.szPieceName);
							}
							break;
						default:
							break;
					}
				}
			}
		}

		yield break;
	}

	/// <summary>
	/// Boss version: hides the side slots back1 and back3, waits 0.2 s, puts one trophy in back2,
	/// then starts the reward slots.
	/// </summary>
	IEnumerator SetTrophyBoss()
	{
		t.transform.FindChild("back1").gameObject.SetActive(false);
		t.transform.FindChild("back3").gameObject.SetActive(false);

		yield return new WaitForSeconds(0.2f);
		SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Trophy);
		GameObject go = (GameObject)Instantiate(Resources.Load("UI/trophy", typeof(GameObject)), Vector3.zero, Quaternion.identity);
		go.name = "trophy";
		go.transform.parent = t.FindChild("back2").transform;
		go.transform.localPosition = Vector3.zero;
		StartCoroutine(SetRewardItems());

	}

	/// <summary>
	/// Places trophies one per 0.2 s by starting itself again. Each run waits, increments
	/// ClearLevelInc and, while it is at most ClearLevel, puts a trophy in back{ClearLevelInc}.
	/// With ClearLevel 3, trophies land in back1, back2 and back3, and the fourth run starts
	/// SetRewardItems. ClearLevelInc is not reset, so the sequence runs once per screen.
	/// </summary>
	IEnumerator SetTrophy()
	{
		yield return new WaitForSeconds(0.2f);

		ClearLevelInc++;

		if (ClearLevelInc <= ClearLevel)
		{
			SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Trophy);
			GameObject go = (GameObject)Instantiate(Resources.Load("UI/trophy", typeof(GameObject)), Vector3.zero, Quaternion.identity);
			go.name = "trophy";
			string eName = string.Format("back{0}", ClearLevelInc);
			go.transform.parent = t.FindChild(eName).transform;
			go.transform.localPosition = Vector3.zero;
			StartCoroutine(SetTrophy());
		}
		else
		{
			StartCoroutine(SetRewardItems());
			yield break;
		}
	}

	/// <summary>
	/// Reports the tournament result to the server and shows the player's rank. nRanking is
	/// zero-based (0 is first) and is shown as nRanking + 1. The rank only moves when the player's
	/// league matches this tournament's league and their ranking is greater than the tournament's
	/// Index; otherwise it stays the same. A win moves up one, clamped at 0; a loss moves down one,
	/// clamped at the tournament count. With ranking 4, Index 2 and a win, nRanking becomes 3 and
	/// shows as 4 with the up arrow.
	/// </summary>
	void SetRanking(bool isWin)
	{
		Transform tTrophy = tRanking.FindChild("1");
		TournamentData.LeagueInfo LI = TournamentData.I.GetLeague(SingletonMono<Managers>.I.Map.CurrentTourment.Value.TournamentName);

		int nRanking = SingletonMono<Managers>.I.UserInfo.LeagueRanking;
		if (isWin)
		{
			SingletonMono<Managers>.I.Web.SendTournamentClear(1, SingletonMono<Managers>.I.Map.CurrentLeagueNum, SingletonMono<Managers>.I.Map.CurrentTourment.Value.Index);

			if (SingletonMono<Managers>.I.UserInfo.LeagueNum == LI.LeagueIndex)
			{
				if (SingletonMono<Managers>.I.UserInfo.LeagueRanking > SingletonMono<Managers>.I.Map.CurrentTourment.Value.Index)
				{
					nRanking--;
					if (nRanking <= 0) //1위
						nRanking = 0;

					rState = RankState.Up;
				}
				else
				{
					nRanking = SingletonMono<Managers>.I.UserInfo.LeagueRanking;
					rState = RankState.Maintain;
				}
			}
			else
			{
				nRanking = SingletonMono<Managers>.I.UserInfo.LeagueRanking;
				rState = RankState.Maintain;
			}
		}
		else
		{
			SingletonMono<Managers>.I.Web.SendTournamentClear(0, SingletonMono<Managers>.I.Map.CurrentLeagueNum, SingletonMono<Managers>.I.Map.CurrentTourment.Value.Index);
			if (SingletonMono<Managers>.I.UserInfo.LeagueNum == LI.LeagueIndex)
			{
				if (SingletonMono<Managers>.I.UserInfo.LeagueRanking > SingletonMono<Managers>.I.Map.CurrentTourment.Value.Index)
				{
					nRanking++;
					if (nRanking >= TournamentData.I.GetTournamentCount(LI.TournamentName))
						nRanking = TournamentData.I.GetTournamentCount(LI.TournamentName);

					rState = RankState.Down;
				}
				else
				{
					nRanking = SingletonMono<Managers>.I.UserInfo.LeagueRanking;
					rState = RankState.Maintain;
				}
			}
			else
			{
				nRanking = SingletonMono<Managers>.I.UserInfo.LeagueRanking;
				rState = RankState.Maintain;
			}
		}

		if (tTrophy)
		{
			tTrophy.FindChild("name").GetComponent<UILabel>().text = SingletonMono<Managers>.I.UserInfo.NickName;

			// One-digit ranks 1 to 9 use only num2 at vOne, with gold, silver and bronze sprites
			// for 1 to 3 and a plain one otherwise.
			if (nRanking + 1 >= 0 && nRanking + 1 <= 9)
			{
				tTrophy.FindChild("num1").gameObject.SetActive(false);
				tTrophy.FindChild("num2").GetComponent<UISprite>().spriteName = (nRanking + 1).ToString();
				tTrophy.FindChild("num2").localPosition = vOne;
				if (nRanking + 1 == 1)
					tTrophy.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_gold";
				else if (nRanking + 1 == 2)
					tTrophy.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_Silver";
				else if (nRanking + 1 == 3)
					tTrophy.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_bronze";
				else
					tTrophy.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_00";
			}
			else
			{
				// Two-digit ranks put the first digit's "_w" sprite in num1 and the second digit
				// in num2 at vTwo; the second digit uses "_w" only for 1, 2 or 3. Rank 12 gives
				// "1_w" and "2_w", and rank 15 gives "1_w" and "5". Only the first two characters
				// are read.
				tTrophy.FindChild("num2").gameObject.SetActive(true);
				tTrophy.FindChild("num2").localPosition = vTwo;
				string temp = (nRanking+1).ToString();
				tTrophy.FindChild("num1").GetComponent<UISprite>().spriteName = temp[0].ToString() + "_w";
				
				switch(temp[1].ToString())
				{
					case "1":
					case "2":
					case "3":
						tTrophy.FindChild("num2").GetComponent<UISprite>().spriteName = temp[1].ToString() + "_w";
						break;
					default:
						tTrophy.FindChild("num2").GetComponent<UISprite>().spriteName = temp[1].ToString();
						break;
				}
			}

			if (rState == RankState.Up)
			{
				tTrophy.FindChild("updown").GetComponent<UISprite>().spriteName = "change_rank_UP";
				tTrophy.FindChild("updown").GetComponent<UISprite>().MakePixelPerfect();
			}
			else if (rState == RankState.Down)
			{
				tTrophy.FindChild("updown").GetComponent<UISprite>().spriteName = "change_rank_down";
				tTrophy.FindChild("updown").GetComponent<UISprite>().MakePixelPerfect();
			}
			else if (rState == RankState.Maintain)
			{
				tTrophy.FindChild("updown").GetComponent<UISprite>().spriteName = "change_rank_no_change";
				tTrophy.FindChild("updown").GetComponent<UISprite>().MakePixelPerfect();
			}
			
		}
	}

	/// <summary>
	/// Reveals dropped heroes one by one after a 1 s delay. Each drop that has mob info gets a
	/// half-size card under cards/{i}, so the cards panel needs a child for each drop index. A drop
	/// that has not been revealed yet, and for which IsNewBookHero returns false, also gets the
	/// larger UIResultCardEffect and a 3 s pause; the others pause 0.4 s. After the loop it enables
	/// the buttons, clears the drop list and plays the level-up effect.
	/// </summary>
	IEnumerator SetMonster()
	{
		yield return new WaitForSeconds(1.0f);

		for (int i = 0; i < SingletonMono<Managers>.I.Mob.NowBattleDropHero.Count; ++i)
		{
			MobData.MobInfo? _mob = MobData.I.GetMobInfo(SingletonMono<Managers>.I.Mob.NowBattleDropHero[i].Stat.MyData.Index);
			if (_mob.HasValue)
			{
				GameObject _item = Instantiate(Resources.Load("UI/UIResultCardMob")) as GameObject;
				_item.transform.parent = transform.FindChild("Detail").FindChild("cards").FindChild(i.ToString());
				_item.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
				_item.transform.localPosition = new Vector3(0, 0, -1);
				Texture t = null;
				t = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + _mob.Value.Icon);
				_item.transform.FindChild("img").GetComponent<UITexture>().mainTexture = t;
				_item.transform.FindChild("img").gameObject.name = _mob.Value.Index.ToString();
				_item.transform.FindChild("p").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(_mob.Value.eProperty);

				for (int j = 0; j < 7; ++j)
				{
					if (j < _mob.Value.Rating)
						_item.transform.FindChild(j.ToString()).gameObject.SetActive(true);
					else
						_item.transform.FindChild(j.ToString()).gameObject.SetActive(false);
				}

				_item.name = LangData.Get(_mob.Value.Name);
			}

			// !HasValue is tested first, so the else branch only runs when _mob has a value.
			if (!_mob.HasValue || SingletonMono<Managers>.I.UserInfo.IsNewBookHero(SingletonMono<Managers>.I.Mob.NowBattleDropHero[i].Stat.MyData.Index) || CheckGetMobIndex(SingletonMono<Managers>.I.Mob.NowBattleDropHero[i].Stat.MyData.Index))
				yield return new WaitForSeconds(0.4f);
			else
			{
				_NowGetHero.Add(SingletonMono<Managers>.I.Mob.NowBattleDropHero[i]);
				GameObject _itemInfo = Instantiate(Resources.Load("UI/UIResultCardEffect")) as GameObject;
				_itemInfo.transform.localPosition = new Vector3(0, 0, -2);
				Texture effectTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + _mob.Value.Icon);
				_itemInfo.transform.FindChild("info").FindChild("img").GetComponent<UITexture>().mainTexture = effectTexture;
				_itemInfo.transform.FindChild("info").FindChild("img").gameObject.name = _mob.Value.Index.ToString();
				_itemInfo.transform.FindChild("info").FindChild("p").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(_mob.Value.eProperty);
				_itemInfo.transform.FindChild("info").FindChild("name").GetComponent<UILabel>().text = LangData.Get("Text_Level") + "1 " + LangData.Get(_mob.Value.Name);

				for (int j = 0; j < 7; ++j)
				{
					if (j < _mob.Value.Rating)
						_itemInfo.transform.FindChild("info").FindChild(j.ToString()).gameObject.SetActive(true);
					else
						_itemInfo.transform.FindChild("info").FindChild(j.ToString()).gameObject.SetActive(false);
				}

				_itemInfo.name = LangData.Get(_mob.Value.Name);
				_itemInfo.transform.FindChild("info").gameObject.SetActive(false);
				yield return new WaitForSeconds(3.0f);
			}
		}

		// Emptied once every drop has been shown.
		_NowGetHero.Clear();

		// Chooses the buttons by battle type. Quests show only exit in every mode. Non-quest
		// dungeons also show the video button when a NormalDungeon ad is ready. A tournament loss
		// and Defense hide the main button but keep exit and village.
		if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Dungeon)
		{
			if (SingletonMono<Managers>.I.Battle.IsQuest == false)
			{
				transform.FindChild("Bottom").FindChild("mainBtn").gameObject.SetActive(true);
				transform.FindChild("Bottom").FindChild("exitBtn").gameObject.SetActive(true);
				transform.FindChild("Bottom").FindChild("villageBtn").gameObject.SetActive(true);
				transform.FindChild("Bottom").FindChild("ShowVideoBtn").gameObject.SetActive(SingletonMono<Managers>.I.AdsMgr.IsReady(AdsManager.AdsZoneType.NormalDungeon));
			}
			else
			{
				transform.FindChild("Bottom").FindChild("mainBtn").gameObject.SetActive(false);
				transform.FindChild("Bottom").FindChild("exitBtn").gameObject.SetActive(true);
				transform.FindChild("Bottom").FindChild("villageBtn").gameObject.SetActive(false);
			}
		}
		else if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Defense)
		{
			if (SingletonMono<Managers>.I.Battle.IsQuest == false)
			{
				transform.FindChild("Bottom").FindChild("mainBtn").gameObject.SetActive(false);
				transform.FindChild("Bottom").FindChild("exitBtn").gameObject.SetActive(true);
				transform.FindChild("Bottom").FindChild("villageBtn").gameObject.SetActive(true);
			}
			else
			{
				transform.FindChild("Bottom").FindChild("mainBtn").gameObject.SetActive(false);
				transform.FindChild("Bottom").FindChild("exitBtn").gameObject.SetActive(true);
				transform.FindChild("Bottom").FindChild("villageBtn").gameObject.SetActive(false);
			}
		}
		else if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Tournament)
		{
			if (isVictory == true)
			{
				if (SingletonMono<Managers>.I.Battle.IsQuest == false)
				{
					transform.FindChild("Bottom").FindChild("mainBtn").gameObject.SetActive(true);
					transform.FindChild("Bottom").FindChild("exitBtn").gameObject.SetActive(true);
					transform.FindChild("Bottom").FindChild("villageBtn").gameObject.SetActive(true);
				}
				else
				{
					transform.FindChild("Bottom").FindChild("mainBtn").gameObject.SetActive(false);
					transform.FindChild("Bottom").FindChild("exitBtn").gameObject.SetActive(true);
					transform.FindChild("Bottom").FindChild("villageBtn").gameObject.SetActive(false);
				}
			}
			else
			{
				transform.FindChild("Bottom").FindChild("mainBtn").gameObject.SetActive(false);
				transform.FindChild("Bottom").FindChild("exitBtn").gameObject.SetActive(true);
				transform.FindChild("Bottom").FindChild("villageBtn").gameObject.SetActive(true);
			}
		}
		else
		{
			if (SingletonMono<Managers>.I.Battle.IsQuest == false)
			{
				transform.FindChild("Bottom").FindChild("mainBtn").gameObject.SetActive(true);
				transform.FindChild("Bottom").FindChild("exitBtn").gameObject.SetActive(true);
				transform.FindChild("Bottom").FindChild("villageBtn").gameObject.SetActive(true);
			}
			else
			{
				transform.FindChild("Bottom").FindChild("mainBtn").gameObject.SetActive(false);
				transform.FindChild("Bottom").FindChild("exitBtn").gameObject.SetActive(true);
				transform.FindChild("Bottom").FindChild("villageBtn").gameObject.SetActive(false);
			}
		}
		// The drop list lives on the Mob manager and is cleared after the reveal, so the next
		// result screen starts with only its own drops.
		SingletonMono<Managers>.I.Mob.NowBattleDropHero.Clear();

		if (isLevelUp)
		{
			SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Quick_Win);
			LevelUpEffect.gameObject.SetActive(true);
		}
	}

	
	void Update()
	{

	}

	/// <summary>
	/// Returns null when no result screen is enabled.
	/// </summary>
	public static UIResult GetInst()
	{
		return s_inst;
	}

	public static bool GetActive()
	{
		if (s_inst == null)
			return false;
		return s_inst.gameObject.activeSelf;
	}

	/// <summary>
	/// SetActive(true) creates or reuses the screen through Inst and stores the results, which
	/// Start reads afterwards. If the screen already exists, the fields are overwritten but Start
	/// does not run again. SetActive(false) deactivates the screen, which runs OnDisable and clears
	/// s_inst, then destroys it; it does nothing when there is no screen.
	/// </summary>
	public static void SetActive(bool bActive, bool isVictory = false, int ClearGold = 0, int ClearExp = 0, int ClearLevel = 0, bool isLevelUp = false, bool isEventGold = false, bool isEventExp = false, List<UserManager.RewardItem> rewardItem = null)
	{
		UIResult inst = null;

		if (bActive)
		{
			inst = UIResult.Inst;
			inst.isVictory = isVictory;
			inst.ClearGold = ClearGold;
			inst.ClearExp = ClearExp;
			inst.ClearLevel = ClearLevel;
			inst.isLevelUp = isLevelUp;
			inst.isEventGold = isEventGold;
			inst.isEventExp = isEventExp;
			inst.rewardItem = rewardItem;
		}
		else
		{
			inst = s_inst;
			if (inst)
			{
				if (inst.gameObject.activeSelf)
					inst.gameObject.SetActive(false);

				Destroy(inst.gameObject);
			}
		}
	}

	public void OnBtnClick()
	{
		// Dispatches on the clicked button's GameObject name, so the names in the prefab must
		// match these strings.
		if (UIButton.current.gameObject.name.Equals("mainBtn"))
		{
			if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Tournament)
			{
				//최종 Tournament Index는 0 이다.
				int tCurrentTournamentIndex = SingletonMono<Managers>.I.Map.CurrentTourment.Value.Index;
				// The next tournament is one index lower, clamped at 0: Index 3 leads to 2, and
				// Index 1 or 0 both lead to 0.
				tCurrentTournamentIndex -= 1;

				if (tCurrentTournamentIndex <= 0)
					tCurrentTournamentIndex = 0;

				Debug.Log("Next Tournament Index => " + tCurrentTournamentIndex);
				TournamentData.TournamentInfo? tourI = TournamentData.I.GetTournament(SingletonMono<Managers>.I.Map.CurrentTourment.Value.TournamentName, tCurrentTournamentIndex);

				// Map and battle state are copied from the new tournament before Stage.Next loads
				// the battle zone with its map image.
				SingletonMono<Managers>.I.Map.CurrentTourment = tourI;
				SingletonMono<Managers>.I.Battle.MainBattleType = EUtil.BattleType.Tournament;
				SingletonMono<Managers>.I.Map.CurrentMapID = tourI.Value.MapIndex;
				SingletonMono<Managers>.I.Map.CurrentMapNPC = tourI.Value.NpcIndex;
				CFunc.eGameMode = EUtil.GameMode.Run;
				SingletonMono<Managers>.I.Map.IsBossMap = false;
				SingletonMono<Managers>.I.Map.CurrentLeagueNum = TournamentData.I.GetLeague(tourI.Value.TournamentName).LeagueIndex;
				SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.BattleZone, tourI.Value.MapImage, EUtil.BGType.Black);
			}
			else if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Dungeon)
			{
				if (firstCheck == false)
				{
					firstCheck = true;
					if (isLevelUp)
					{
						// In a dungeon, a level-up sets the stage's replay flag before the HUD
						// handles the ready-dungeon exit.
						SingletonMono<Managers>.I.Stage.IsRePlayerCententStart = true;
					}
					CFunc.GetUICM().exitType = EUtil.ExitType.CommonDungeonReady;
					OnEscapekey();
				}
			}
			else
			{
				CFunc.eUIMode = EUtil.UIMode.Main;
				SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.LobbyMain, "LobbyMain", EUtil.BGType.Black);
			}
		}
		else if (UIButton.current.gameObject.name.Equals("exitBtn"))
		{
			if (firstCheck == false)
			{
				firstCheck = true;
				CFunc.GetUICM().exitType = EUtil.ExitType.CommonDungeon;
				OnEscapekey();
			}
		}
		else if (UIButton.current.gameObject.name.Equals("villageBtn"))
		{
			if (firstCheck == false)
			{
				firstCheck = true;
				CFunc.GetUICM().exitType = EUtil.ExitType.Village;
				SingletonMono<Managers>.I.Stage.isLevelup = isLevelUp;
				OnEscapekey();
			}
		}
		else if (UIButton.current.gameObject.name.Equals("ShowVideoBtn"))
		{
			// All audio is stopped before the rewarded video plays; SuccessVideo hides the button.
			AudioController.StopAll();
			SingletonMono<Managers>.I.AdsMgr.ShowVideo(AdsManager.AdsZoneType.NormalDungeon, 0, 0);
		}
	}
	/// <summary>
	/// Hands the exit to the HUD with the battle result; the button handlers set the UI manager's
	/// exitType before calling this.
	/// </summary>
	public void OnEscapekey()
	{
		CFunc.GetHUDC().ExitGame(isVictory);
	}
	/// <summary>
	/// Hides the video button.
	/// </summary>
	public void SuccessVideo()
	{
		transform.FindChild("Bottom").FindChild("ShowVideoBtn").gameObject.SetActive(false);
	}
}
