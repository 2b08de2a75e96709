/*
 * Handles server messages for a reward update and for the startup server-status check.
 * RecvRewardCrossShock shows an error popup for a nonzero "e" code. Otherwise it stores the new
 * Jalsanix balance, refreshes the HUD and shows the gained amount in a reward popup.
 * CheckServerStatus emits a "checkserverstatus" request and shows the loading indicator.
 * RecvCheckServerStatus hides that indicator and branches on the "a" status code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class WebManager : MonoBehaviour
{
	public void RecvRewardCrossShock(SocketIO.SocketIOEvent e)
	{
		if (e.data == null)
		{
			return;
		}
		if (CFunc.isWebLog)
		{
			Debug.Log("RecvRewardCrossShock received: " + e.name + " " + e.data);
		}
		// Any code other than "0" counts as failure; CFunc.SetError turns it into the popup text,
		// and the popup callback does nothing.
		if (!e.data["e"].ToString().Equals("0"))
		{
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), delegate(bool result)
			{
			}, string.Empty, string.Empty, string.Empty);
			CFunc.Loading(false);
			return;
		}
		CFunc.Loading(false);
		// CurrentJalsanix replaces the stored balance outright rather than adding GetJalsanix to it; the
		// HUD refresh below must follow this assignment to show the new value.
		Managers.I.UserInfo.Jalsanix = int.Parse(e.data.GetField("CurrentJalsanix").ToString());
		CFunc.GetHUDC().TopInfos.SetValueUpdate();
		List<UserManager.RewardItem> list = new List<UserManager.RewardItem>();
		UserManager.RewardItem rewardItem = new UserManager.RewardItem();
		rewardItem.rType = EUtil.RewardType.Jalsanix;
		// The popup lists only the gained amount, e.g. GetJalsanix 50 with CurrentJalsanix 150 shows 50
		// while the HUD shows 150.
		rewardItem.Value = int.Parse(e.data.GetField("GetJalsanix").ToString());
		list.Add(rewardItem);
		UIRewardPopup.SetActive(true, UIRewardPopup.RewardRecvType.TimeBonus, -1, list, -1, -1, 0);
	}

	public void CheckServerStatus()
	{
		SocketJSONObject socketJSONObject = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		// The request is sent on the "fromclient" event, with pN naming the command and
		// NetUtil.pType added to the arg array.
		socketJSONObject.AddField("pN", "checkserverstatus");
		SocketJSONObject socketJSONObject2 = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		socketJSONObject.AddField("arg", socketJSONObject2);
		socketJSONObject2.Add(NetUtil.pType);
		Emit("fromclient", socketJSONObject);
		// The loading indicator shown here is hidden in RecvCheckServerStatus once the reply
		// arrives.
		CFunc.Loading(true);
	}

	public void RecvCheckServerStatus(SocketIO.SocketIOEvent e)
	{
		if (e.data == null)
		{
			return;
		}
		CFunc.Loading(false);
		// Codes other than 200, 400 and 404 do nothing beyond hiding the loading indicator.
		switch (int.Parse(e.data.GetField("a").ToString()))
		{
		case 200:
			Managers.I.ReadData.Initialize();
			// exclusiveVersion decides which version check request follows a successful status.
			if (NetUtil.exclusiveVersion)
			{
				Managers.I.Web.SendVersionCheckerEx();
				Debug.Log("Exclusive Version");
			}
			else
			{
				Managers.I.Web.SendVersionChecker();
			}
			break;
		case 400:
			// Closing either notice popup quits the application.
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, "Notice", "Server is having a maintenance, Please try again later.", delegate(bool result)
			{
				Application.Quit();
			}, string.Empty, string.Empty, "OK");
			break;
		case 404:
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, "Notice", "Server is currently down.", delegate(bool result)
			{
				Application.Quit();
			}, string.Empty, string.Empty, "OK");
			break;
		}
	}
}
