/*
 * Runs battle cutscene steps: capture attempts on the clicked monster, quest escape and capture
 * scenes, battle-end reporting, and the pre-battle dialogue. State is shared through the Managers
 * singleton and static CFunc flags such as isCameraAni, isCaptureMode and eTalkTarget. The
 * dialogue steps form a chain. Each step shows one talk line and records the speaker in
 * CFunc.eTalkTarget. One second later AutoBattleTalk plays the camera clip named after the next
 * step, and the chain ends at daesa_camera_enemy_start. Clips are chosen by searching the main
 * camera's Animation states for a matching clip name.
 */
using System.Collections;
using UnityEngine;

public class CameraEvent : MonoBehaviour
{
	void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Rolls one capture attempt and does nothing when Mob.CheckClickMob is unset. The roll is an
	/// integer from 0 to 99 and succeeds when it is at or below the truncated percent, so a percent
	/// p wins on p+1 of 100 rolls. Ratings of 5 or more keep a chance of 0 and still succeed on a
	/// roll of 0. Bosses get -1 and can never succeed. Success resets HuntFailCount and failure
	/// increments it.
	/// </summary>
	public void CaptureStartEvent()
	{
		if (SingletonMono<Managers>.I.Mob.CheckClickMob)
		{
			CFunc.ActiveAllCapture(false, SingletonMono<Managers>.I.Mob.CheckClickMob);
			SingletonMono<Managers>.I.Mob.DeleteHpMark(SingletonMono<Managers>.I.Mob.CheckClickMob.name);
			int captureRoll = Random.Range(0, 100);
			float captureChance = 0f;
			MobData.MobInfo myData = SingletonMono<Managers>.I.Mob.CheckClickMob.Stat.MyData;
			if (myData.Rating < 5)
			{
				CaptureData.CaptureInfo? rating = CaptureData.I.GetRating(SingletonMono<Managers>.I.Mob.CheckClickMob.Stat.MyData.Rating);
				float baseChance = rating.Value.Base;
				// Chance grows with the cube of missing HP. When HP/MaxHP comes to 0.5, (1-0.5)^3
				// = 0.125; with Base 20 and Coefficient 60 that gives 20 + 7.5 = 27.5, which is
				// capped at the rating's Max and later truncated to 27. rating.Value throws if
				// GetRating returns no entry.
				captureChance = baseChance + Mathf.Pow(1f - SingletonMono<Managers>.I.Mob.CheckClickMob.Stat.HP / SingletonMono<Managers>.I.Mob.CheckClickMob.Stat.MaxHP, 3f) * rating.Value.Coefficient;
				if (captureChance > rating.Value.Max)
				{
					captureChance = rating.Value.Max;
				}
			}
			// The clamp runs before the boss override, so the -1 set below is not pulled back to
			// 0.
			if (captureChance > 100f)
			{
				captureChance = 100f;
			}
			else if (captureChance < 0f)
			{
				captureChance = 0f;
			}
			if (SingletonMono<Managers>.I.Mob.CheckClickMob.IsBoss)
			{
				captureChance = -1f;
			}
			int capturePercent = (int)captureChance;
			GameObject huntEffect = (GameObject)Object.Instantiate(Resources.Load("Effect/hunt"));
			huntEffect.name = "hunt";
			Debug.Log("Capture HP => " + SingletonMono<Managers>.I.Mob.CheckClickMob.Stat.HP + "@@@" + SingletonMono<Managers>.I.Mob.CheckClickMob.Stat.MaxHP);
			Debug.Log("Capture Percent => " + capturePercent + "% //" + captureRoll);
			if (captureRoll <= capturePercent)
			{
				huntEffect.GetComponent<CaptureTime>().Init(SingletonMono<Managers>.I.Mob.CheckClickMob.transform.parent.position, true);
				SingletonMono<Managers>.I.UserInfo.HuntFailCount = 0;
			}
			else
			{
				huntEffect.GetComponent<CaptureTime>().Init(SingletonMono<Managers>.I.Mob.CheckClickMob.transform.parent.position, false);
				SingletonMono<Managers>.I.UserInfo.HuntFailCount++;
			}
			huntEffect.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		}
	}

	/// <summary>
	/// Clears the capture and camera-animation flags and all monster marks. It shows the capture
	/// button again when Mob.CheckHPDown returns true and HunterBtnClick is still false.
	/// </summary>
	public void CaptureEndEvent()
	{
		CFunc.isCaptureMode = false;
		CFunc.isCameraAni = false;
		SingletonMono<Managers>.I.UserInfo.HunterBtnClick = false;
		SingletonMono<Managers>.I.Mob.DeleteAllMobMark();
		if (SingletonMono<Managers>.I.Mob.CheckHPDown() && !SingletonMono<Managers>.I.UserInfo.HunterBtnClick)
		{
			CFunc.GetHUDC().VisibleCaptureButton(true);
		}
	}

	/// <summary>
	/// If no Animation state matches the clip name, the loop leaves the clip unchanged and Play
	/// starts whichever clip was already set.
	/// </summary>
	public void QuestCameraEvent()
	{
		CFunc.isAuto = false;
		CFunc.isCameraAni = true;
		GameObject cameraObject = Camera.main.gameObject;
		string[] clipNames = new string[1] { "quest_boss_escape_11" };
		foreach (AnimationState state in cameraObject.GetComponent<Animation>())
		{
			if (clipNames[0].Equals(state.clip.name))
			{
				cameraObject.GetComponent<Animation>().clip = state.clip;
				break;
			}
		}
		cameraObject.GetComponent<Animation>().Play();
	}

	/// <summary>
	/// Only quests 52 and 55 have a scene, and both act on the object named Valkyrie_4.
	/// </summary>
	public void QuestEventStartCamera()
	{
		if (!SingletonMono<Managers>.I.Battle.IsQuest)
		{
			return;
		}
		if (SingletonMono<Managers>.I.QuestMgr.CurrentQuestIndex == 52)
		{
			CFunc.GetHUDC().BattleUIVisible(false);
			Transform valkyrie = GameObject.Find("Valkyrie_4").transform;
			if (valkyrie != null)
			{
				StartCoroutine(EscapeQuestEventAfter(valkyrie));
			}
		}
		else if (SingletonMono<Managers>.I.QuestMgr.CurrentQuestIndex == 55)
		{
			CFunc.GetHUDC().BattleUIVisible(false);
			Transform valkyrie = GameObject.Find("Valkyrie_4").transform;
			if (valkyrie != null)
			{
				StartCoroutine(CaptureQuestEventAfter(valkyrie));
			}
		}
	}

	private IEnumerator EscapeQuestEventAfter(Transform target)
	{
		yield return new WaitForSeconds(1f);
		Transform tMark2 = CFunc.GetHUDC().GetBattleTalk();
		tMark2.gameObject.SetActive(true);
		tMark2.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("303");
		yield return new WaitForSeconds(2.5f);
		Transform t = CFunc.GetHUDC().GetBattleTalk();
		tMark2.gameObject.SetActive(false);
		Body pBody = target.GetComponent<Body>();
		GameObject effect = (GameObject)Object.Instantiate(Resources.Load("Effect/teleport"));
		effect.name = "return2";
		effect.transform.position = pBody.transform.position;
		Object.Destroy(target.gameObject);
		yield return new WaitForSeconds(1f);
		Object.Destroy(effect);
		UIQuestEvent.SetActive(true);
	}

	/// <summary>
	/// Same ending as the escape scene but with a capture effect. The target is destroyed 1.9 s
	/// after the effect appears.
	/// </summary>
	private IEnumerator CaptureQuestEventAfter(Transform target)
	{
		yield return new WaitForSeconds(1f);
		GameObject effect = (GameObject)Object.Instantiate(Resources.Load("Effect/HuntQuestEvent"));
		effect.name = "hunt";
		effect.transform.position = target.position;
		effect.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		yield return new WaitForSeconds(1.9f);
		Object.Destroy(target.gameObject);
		yield return new WaitForSeconds(1f);
		Object.Destroy(effect);
		UIQuestEvent.SetActive(true);
	}

	public void BossStartEvent()
	{
	}

	public void BossEndEvent()
	{
	}

	public void EndEvent()
	{
	}

	/// <summary>
	/// Runs the first part at once, then finishes after ResultEvent returns, so the result UI mode
	/// switch happens at the end of this frame.
	/// </summary>
	private IEnumerator SetUIMode()
	{
		yield return new WaitForEndOfFrame();
		CFunc.BattleResultUIMode();
	}

	/// <summary>
	/// Every branch reports a win. Guild battles and non-friend PvP report to the server. Friend
	/// PvP opens the result screen locally with the current duel score and rank as the before
	/// values. Other battles report a clear by dungeon type. In quest battles, Daily and Piece send
	/// their own clear and any other type sends a quest clear for QuestNum; a non-quest dungeon of
	/// another type sends nothing.
	/// </summary>
	public void ResultEvent()
	{
		if (CFunc.GetOption().gameOption.BattleEndVib == 1)
		{
			Handheld.Vibrate();
		}
		StartCoroutine(SetUIMode());
		if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
		{
			SingletonMono<Managers>.I.Web.SendEndAttackGuild(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.accountID, SingletonMono<Managers>.I.Guild.EnemyGuild.Index, EUtil.BattleResult.Win);
			SingletonMono<Managers>.I.UserInfo.OtherUserInfoData = null;
		}
		else if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Pvp)
		{
			if (SingletonMono<Managers>.I.Battle.PvpMode == EUtil.PvpMode.Friend)
			{
				UIPvpResult.ResultInfo resultInfo = new UIPvpResult.ResultInfo();
				resultInfo.isWin = true;
				resultInfo.beforeDuelScore = SingletonMono<Managers>.I.UserInfo.DuelScore;
				resultInfo.beforeRank = SingletonMono<Managers>.I.UserInfo.DuelRanking;
				UIPvpResult.SetActive(true, resultInfo, false);
			}
			else
			{
				SingletonMono<Managers>.I.Web.SendEndPvp(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.accountID, SingletonMono<Managers>.I.Battle.PvpMode, true);
			}
		}
		else if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Tournament)
		{
			UIResult.SetActive(true, true, 0, 0, 0, false, false, false, null);
		}
		else if (!SingletonMono<Managers>.I.Battle.IsQuest)
		{
			if (SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Normal)
			{
				SingletonMono<Managers>.I.Web.SendDungeonClear();
			}
			else if (SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Daily)
			{
				SingletonMono<Managers>.I.Web.SendDailyDungeonClear();
			}
			else if (SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Piece)
			{
				SingletonMono<Managers>.I.Web.SendPieceDungeonClear();
			}
		}
		else if (SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Daily)
		{
			SingletonMono<Managers>.I.Web.SendDailyDungeonClear();
		}
		else if (SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Piece)
		{
			SingletonMono<Managers>.I.Web.SendPieceDungeonClear();
		}
		else
		{
			SingletonMono<Managers>.I.Web.SendQuestClear(SingletonMono<Managers>.I.UserInfo.QuestNum);
		}
	}

	/// <summary>
	/// First talk step: shows the map NPC's first line and sets Rival, so AutoBattleTalk next plays
	/// daesa_camera_enemy_player.
	/// </summary>
	public void daesa_camera_start_enemy()
	{
		CFunc.eTalkTarget = EUtil.BattleTalkTarget.Rival;
		Transform battleTalk = CFunc.GetHUDC().GetBattleTalk();
		battleTalk.gameObject.SetActive(true);
		MasterData.MasterInfo masterInfo = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.Map.CurrentMapNPC).Value;
		battleTalk.FindChild("Label").GetComponent<UILabel>().text = LangData.Get(masterInfo.Dialogue_1);
		StartCoroutine(AfterNext());
	}

	public void daesa_camera_enemy_player()
	{
		CFunc.eTalkTarget = EUtil.BattleTalkTarget.My;
		Transform battleTalk = CFunc.GetHUDC().GetBattleTalk();
		battleTalk.gameObject.SetActive(true);
		battleTalk.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_447");
		StartCoroutine(AfterNext());
	}

	/// <summary>
	/// Third step: shows the NPC's second line and sets RivalTwo, which leads to
	/// daesa_camera_enemy_start.
	/// </summary>
	public void daesa_camera_player_enemy()
	{
		CFunc.eTalkTarget = EUtil.BattleTalkTarget.RivalTwo;
		Transform battleTalk = CFunc.GetHUDC().GetBattleTalk();
		battleTalk.gameObject.SetActive(true);
		MasterData.MasterInfo masterInfo = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.Map.CurrentMapNPC).Value;
		battleTalk.FindChild("Label").GetComponent<UILabel>().text = LangData.Get(masterInfo.Dialogue_2);
		StartCoroutine(AfterNext());
	}

	public void daesa_camera_enemy_start()
	{
		CFunc.GetHUDC().BattleUIVisible(true);
		StartCoroutine(LastTalk());
	}

	/// <summary>
	/// After 0.3 s, applies tournament or PvP HUD settings, clears isCameraAni and plays the
	/// rival's Call animation if a rival exists.
	/// </summary>
	private IEnumerator LastTalk()
	{
		yield return new WaitForSeconds(0.3f);
		if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Tournament)
		{
			CFunc.GetHUDC().SettingTournamentUI();
		}
		else if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle || SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Pvp)
		{
			CFunc.GetHUDC().SettingPvpUI();
		}
		CFunc.isCameraAni = false;
		if ((bool)SingletonMono<Managers>.I.Mob.Rival)
		{
			SingletonMono<Managers>.I.Mob.Rival.SetRivalAni("Call");
		}
	}

	private IEnumerator AfterNext()
	{
		yield return new WaitForSeconds(1f);
		AutoBattleTalk();
	}

	/// <summary>
	/// Returns early once a PvP battle has ended, which leaves the talk bubble shown and halts the
	/// chain.
	/// </summary>
	public void AutoBattleTalk()
	{
		if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Pvp && SingletonMono<Managers>.I.Battle.EndPvp)
		{
			return;
		}
		CFunc.GetHUDC().GetBattleTalk().gameObject.SetActive(false);
		GameObject cameraObject = Camera.main.gameObject;
		if (CFunc.eTalkTarget == EUtil.BattleTalkTarget.Rival)
		{
			string[] clipNames = new string[1] { "daesa_camera_enemy_player" };
			foreach (AnimationState state in cameraObject.GetComponent<Animation>())
			{
				if (clipNames[0].Equals(state.clip.name))
				{
					cameraObject.GetComponent<Animation>().clip = state.clip;
					break;
				}
			}
			cameraObject.GetComponent<Animation>().Play();
		}
		else if (CFunc.eTalkTarget == EUtil.BattleTalkTarget.My)
		{
			string[] clipNames = new string[1] { "daesa_camera_player_enemy" };
			foreach (AnimationState state in cameraObject.GetComponent<Animation>())
			{
				if (clipNames[0].Equals(state.clip.name))
				{
					cameraObject.GetComponent<Animation>().clip = state.clip;
					break;
				}
			}
			cameraObject.GetComponent<Animation>().Play();
		}
		else if (CFunc.eTalkTarget == EUtil.BattleTalkTarget.RivalTwo)
		{
			string[] clipNames = new string[1] { "daesa_camera_enemy_start" };
			foreach (AnimationState state in cameraObject.GetComponent<Animation>())
			{
				if (clipNames[0].Equals(state.clip.name))
				{
					cameraObject.GetComponent<Animation>().clip = state.clip;
					break;
				}
			}
			cameraObject.GetComponent<Animation>().Play();
		}
	}

	/// <summary>
	/// Starts the PvP intro: marks the camera animation as running, hides the battle UI and begins
	/// the talk chain.
	/// </summary>
	public void pvp_start_ani()
	{
		CFunc.isCameraAni = true;
		CFunc.GetHUDC().BattleUIVisible(false);
		daesa_camera_start_enemy();
	}

	/// <summary>
	/// Clears isCameraAni before handing control to BossRaid; the action hook below leaves the flag
	/// as it is.
	/// </summary>
	public void ground_boss_camera_ani()
	{
		CFunc.isCameraAni = false;
		SingletonMono<Managers>.I.BossRaid.PlayBossRaid();
	}

	public void ground_boss_escape_camera_ani()
	{
		CFunc.isCameraAni = false;
		SingletonMono<Managers>.I.BossRaid.EndPlayBossRaid();
	}

	public void ground_boss_action_camera_ani()
	{
		SingletonMono<Managers>.I.BossRaid.ActionCameraBossRaid();
	}
}
