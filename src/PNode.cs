/*
 * Handles what happens when a collider enters this object's trigger. A collider tagged
 * "BattleTrigger" or on the "MyMob" layer ends the current mini zone, starts the battle music and
 * puts the game into BattleReady mode. If the mob manager reports a boss for that collider, a
 * camera-driven intro runs in the chain OnTriggerEnter, SetBoss, SetBattleR and then
 * SetBattleReady; otherwise SetBattleReady runs at once. A collider tagged "SpawnSettingTrigger"
 * or on the "SpTrigger" layer spawns the next enemy setting in dungeon battles. The code reads and
 * writes shared state in CFunc and Managers.I.Map.
 */
using System.Collections;
using UnityEngine;

public class PNode : MonoBehaviour
{
	public Vector3 startPos = Vector3.zero;

	private string OBJ_NAME_TRIGGER = string.Empty;

	private void Start()
	{
		base.transform.position = startPos;
	}

	private void Update()
	{
	}

	private void OnGUI()
	{
	}

	private void OnTriggerEnter(Collider obj)
	{
		if (obj == null)
		{
			return;
		}
		if (obj.gameObject.CompareTag("BattleTrigger") || obj.gameObject.layer == LayerMask.NameToLayer("MyMob"))
		{
			CFunc.GetHUDC().MiniZoneEnd(Managers.I.Map.NowFightZoneIndx);
			Managers.I.Sound.BgmSoundPlay(CM_SOUND.BGM_03_BATTLE_THEME);
			CFunc.eGameMode = EUtil.GameMode.BattleReady;
			// CheckBoss is looked up by the collider's name, so the boss branch depends on how
			// trigger objects are named.
			GameObject boss = Managers.I.Mob.CheckBoss(obj.name);
			if (boss != null)
			{
				CFunc.GetHUDC().BattleUIVisible(false);
				CFunc.isCameraAni = true;
				GameObject cam = Camera.main.gameObject;
				string szCompare = "boss_emergence_start";
				float le = 0f;
				// SetBoss, and so the rest of the boss sequence, starts only when the camera's
				// Animation holds a clip with exactly this name.
				foreach (AnimationState state in cam.GetComponent<Animation>())
				{
					if (szCompare.Equals(state.clip.name))
					{
						cam.GetComponent<Animation>().clip = state.clip;
						le = cam.GetComponent<Animation>().clip.length;
						StartCoroutine(SetBoss(le, obj, boss));
						break;
					}
				}
				// Play() runs whichever clip is currently assigned, so it still plays even if no
				// clip matched above.
				cam.GetComponent<Animation>().Play();
			}
			else
			{
				Managers.I.Mob.MyPlayer.SetAni("Stand");
				SetBattleReady(obj);
			}
		}
		// This check is independent of the battle branch above, so a collider matching both tests
		// runs both.
		if (!obj.gameObject.CompareTag("SpawnSettingTrigger") && obj.gameObject.layer != LayerMask.NameToLayer("SpTrigger"))
		{
			return;
		}
		if (Managers.I.Battle.MainBattleType == EUtil.BattleType.Dungeon)
		{
			MapManager map = Managers.I.Map;
			MapManager map2 = Managers.I.Map;
			// map and map2 are the same manager, and the index is incremented before use: a
			// setting index of 2 becomes 3, and 3 is passed to EnemyMonsterSetting.
			int mapFightZoneSettingIndex = map2.MapFightZoneSettingIndex + 1;
			map2.MapFightZoneSettingIndex = mapFightZoneSettingIndex;
			map.EnemyMonsterSetting(mapFightZoneSettingIndex);
		}
	}

	private IEnumerator SetBoss(float le, Collider obj, GameObject boss)
	{
		// Waits for the start clip plus half a second, so a 3-second clip resumes after 3.5
		// seconds.
		yield return new WaitForSeconds(le + 0.5f);
		CFunc.MCamera().SetCameraMotionBlur(true, 1f);
		boss.GetComponent<Body>().AnimCtrl.PlayOrder(EUtil.EOrderType.Win);
		boss.GetComponent<Body>().AnimCtrl.Ani.speed = 0.7f;
		// This wait is WinTime seconds of game time; the 0.7 speed set above does not lengthen it.
		yield return new WaitForSeconds(boss.GetComponent<Body>().AnimCtrl.WinTime);
		CFunc.MCamera().SetGrayScaleEffect(true);
		// Speed 0 freezes the boss pose while the gray-scale effect and the boss info panel are
		// shown; it is set back to 1 after the 2-second hold.
		boss.GetComponent<Body>().AnimCtrl.Ani.speed = 0f;
		UIBossInfo.SetActive(true, boss.GetComponent<Body>());
		yield return new WaitForSeconds(2f);
		UIBossInfo.SetActive(false, null);
		CFunc.MCamera().SetCameraMotionBlur(false, 0.8f);
		CFunc.MCamera().SetGrayScaleEffect(false);
		boss.GetComponent<Body>().AnimCtrl.Ani.speed = 1f;
		string szCompare = "boss_emergence_end";
		float le2 = 0f;
		GameObject cam = Camera.main.gameObject;
		foreach (AnimationState item in cam.GetComponent<Animation>())
		{
			if (szCompare.Equals(item.clip.name))
			{
				cam.GetComponent<Animation>().clip = item.clip;
				le2 = cam.GetComponent<Animation>().clip.length;
				StartCoroutine(SetBattleR(le2, obj));
				break;
			}
		}
		cam.GetComponent<Animation>().Play();
	}

	private IEnumerator SetBattleR(float le, Collider obj)
	{
		// The battle UI is shown again at the start of the end clip, before its length has
		// elapsed.
		CFunc.GetHUDC().BattleUIVisible(true);
		yield return new WaitForSeconds(le);
		Managers.I.Mob.MyPlayer.SetAni("Stand");
		SetBattleReady(obj);
	}

	/// <summary>
	/// Normal and Tournament battles hide the battle UI and play the "daesa_camera_start_enemy"
	/// camera clip, while every other battle type adds enemy rigidbodies and gauge bars and
	/// advances NowFightZoneIndx. All branches register the trigger and store its grandparent's
	/// name as strNowground, so the trigger needs a parent and a grandparent.
	/// </summary>
	private void SetBattleReady(Collider obj)
	{
		if (Managers.I.Battle.MainBattleType == EUtil.BattleType.Normal)
		{
			CFunc.isCameraAni = true;
			CFunc.GetHUDC().BattleUIVisible(false);
			GameObject cam = Camera.main.gameObject;
			string szCompare = "daesa_camera_start_enemy";
			foreach (AnimationState state in cam.GetComponent<Animation>())
			{
				if (szCompare.Equals(state.clip.name))
				{
					cam.GetComponent<Animation>().clip = state.clip;
					break;
				}
			}
			cam.GetComponent<Animation>().Play();
			Managers.I.Map.SettingBattleTrigger(obj.gameObject);
			Managers.I.Map.strNowground = obj.transform.parent.parent.name;
		}
		else if (Managers.I.Battle.MainBattleType == EUtil.BattleType.Tournament)
		{
			CFunc.isCameraAni = true;
			CFunc.GetHUDC().BattleUIVisible(false);
			GameObject cam = Camera.main.gameObject;
			string szCompare2 = "daesa_camera_start_enemy";
			foreach (AnimationState state in cam.GetComponent<Animation>())
			{
				if (szCompare2.Equals(state.clip.name))
				{
					cam.GetComponent<Animation>().clip = state.clip;
					break;
				}
			}
			cam.GetComponent<Animation>().Play();
			Managers.I.Map.SettingBattleTrigger(obj.gameObject);
			Managers.I.Map.strNowground = obj.transform.parent.parent.name;
		}
		else
		{
			Managers.I.Mob.AddEnemyRigidbody(obj.name);
			Managers.I.Mob.AddEnemyGaugeBar();
			Managers.I.Map.NowFightZoneIndx++;
			Managers.I.Map.SettingBattleTrigger(obj.gameObject);
			Managers.I.Map.strNowground = obj.transform.parent.parent.name;
		}
	}
}
