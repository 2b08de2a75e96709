/*
 * Runs the village NPC conversation camera. NpcCameraTalk plays the clip "Camera_<npc name>_in",
 * waits for its length and then opens the quest. NpcCameraTalkReverse plays the matching "_out"
 * clip, using the name saved in szNpcName by the earlier call. After the out clip, the village HUD
 * returns and the current quest is sent to a menu, a server request or the NPC quest dialog.
 */
using System.Collections;
using UnityEngine;

public class CameraEventVillage : MonoBehaviour
{
	private string szNpcName = string.Empty;

	void Start()
	{
	}

	private void Update()
	{
	}

	public void NpcCameraTalk(GameObject npc, int iIndex, bool isReturn)
	{
		CFunc.GetHUDC().SetActiveNpcQuest(false);
		CFunc.GetHUDC().SetVillageVisible(false);
		szNpcName = npc.name;
		GameObject cameraObject = Camera.main.gameObject;
		string[] clipNames = new string[1] { "Camera_" + npc.name + "_in" };
		// Stays 0 when no clip matches, so the quest opens after only 0.1 s.
		float clipLength = 0f;
		foreach (AnimationState state in cameraObject.GetComponent<Animation>())
		{
			if (state.clip.name.Equals(clipNames[0]))
			{
				cameraObject.GetComponent<Animation>().clip = state.clip;
				clipLength = cameraObject.GetComponent<Animation>().clip.length;
				break;
			}
		}
		cameraObject.GetComponent<Animation>().Play();
		StartCoroutine(NpcCameraEnd(clipLength, iIndex, isReturn));
	}

	private IEnumerator NpcCameraEnd(float fLength, int index, bool isReturn)
	{
		yield return new WaitForSeconds(fLength + 0.1f);
		SingletonMono<Managers>.I.QuestMgr.SetQuest(index, isReturn);
	}

	public void NpcCameraTalkReverse()
	{
		CFunc.GetHUDC().SetVillageVisible(false);
		GameObject cameraObject = Camera.main.gameObject;
		float clipLength = 0f;
		string[] clipNames = new string[1] { "Camera_" + szNpcName + "_out" };
		foreach (AnimationState state in cameraObject.GetComponent<Animation>())
		{
			if (state.clip.name.Equals(clipNames[0]))
			{
				cameraObject.GetComponent<Animation>().clip = state.clip;
				clipLength = cameraObject.GetComponent<Animation>().clip.length;
				break;
			}
		}
		cameraObject.GetComponent<Animation>().Play(clipNames[0]);
		StartCoroutine(NpcCameraReverseEnd(clipLength));
	}

	private IEnumerator NpcCameraReverseEnd(float fLength)
	{
		yield return new WaitForSeconds(fLength + 0.1f);
		CFunc.GetHUDC().SetActiveNpcQuest(true);
		CFunc.GetHUDC().SetVillageVisible(true);
		QuestData.QuestInfo ev = QuestData.I.GetQuest(SingletonMono<Managers>.I.UserInfo.QuestNum).Value;
		NpcData.NpcInfo nInfo = NpcData.I.GetNpc(ev.NpcIndex).Value;
		GameObject obj = CFunc.GetHUDC().GetNpc(nInfo.Name);
		SingletonMono<Managers>.I.Stage.SettingVillageBtn();
		// Nothing happens below the quest's LimitLevel. When CheckProcessExtraQuest is true, the
		// quest type picks a UI command or web request, and unlisted types do nothing. Otherwise
		// the NPC quest dialog opens for the quest index.
		if (SingletonMono<Managers>.I.UserInfo.UserLevel >= ev.LimitLevel)
		{
			if (SingletonMono<Managers>.I.QuestMgr.CheckProcessExtraQuest())
			{
				if (ev.type.Equals("Daily"))
				{
					int selectedDungeon = 0;
					// Maps the local weekday to a dungeon number, from Monday 1 to Sunday 7.
					// DayOfWeek.ToString yields the enum names, so every case can match.
					switch (System.DateTime.Today.DayOfWeek.ToString())
					{
					case "Monday":
						selectedDungeon = 1;
						break;
					case "Tuesday":
						selectedDungeon = 2;
						break;
					case "Wednesday":
						selectedDungeon = 3;
						break;
					case "Thursday":
						selectedDungeon = 4;
						break;
					case "Friday":
						selectedDungeon = 5;
						break;
					case "Saturday":
						selectedDungeon = 6;
						break;
					case "Sunday":
						selectedDungeon = 7;
						break;
					}
					CFunc.GetUICM().SelectDungeon = selectedDungeon;
					CFunc.GetUICM().SetUICommand(UIManager.UICommand.DailyDungeonBattleReady, EUtil.MainUIMode.TopMenu);
				}
				else if (ev.type.Equals("Expedition"))
				{
					CFunc.GetUICM().SetUICommand(UIManager.UICommand.DungeonMain, EUtil.MainUIMode.TopMenu);
				}
				else if (ev.type.Equals("Piece"))
				{
					CFunc.GetUICM().SetUICommand(UIManager.UICommand.PieceDungeon, EUtil.MainUIMode.TopMenu);
				}
				else if (ev.type.Equals("DuelContents"))
				{
					SingletonMono<Managers>.I.Web.SendGetPvpInfo();
				}
				else if (ev.type.Equals("Friend"))
				{
					SingletonMono<Managers>.I.Web.SendFriendList();
				}
			}
			else
			{
				UINpcQuest.SetActive(true, true, obj, ev.Index.ToString());
			}
		}
	}

	public void settitleLogin()
	{
	}
}
