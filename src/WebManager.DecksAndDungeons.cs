/*
 * Client side of a Socket.IO exchange for a card game: heroes, team decks, hero selling and
 * dungeon clears. Each Send method builds an object whose "pN" field names the request and whose
 * "arg" array holds positional values, then emits it on the "fromclient" event. Each Rev or Recv
 * handler first ignores a null payload, then treats any "e" value other than "0" as an error: it
 * shows a popup and clears the loading indicator. On success it writes server values into the
 * UserInfo held by the Managers singleton and refreshes the UI. Most Send methods turn the loading
 * indicator on, and their matching handlers turn it off.
 */
using UnityEngine;
using SocketIO;
using System.Collections.Generic;
using UnityEngine.UI;


public partial class WebManager : MonoBehaviour {

	/// <summary>
	/// Rebuilds the local hero collection and deck layout from one server reply, then moves on from
	/// login. Unlike the other handlers here, it reads no "e" error field. Each numeric field is
	/// read with int.Parse on its ToString form, so a missing or non-numeric field throws and ends
	/// the handler before the login step.
	/// </summary>
	public void RevHeroList(SocketIOEvent e){
		if (e.data == null) { 
			return;
		}

		if(CFunc.isWebLog){ Debug.Log("RevHeroList received: " + e.name + " " + e.data); }

		if (e.data.GetField("d") != null) {
			for(int i =0; i<e.data["d"].Count; i++){


				// A HeroInfo joins per-account values from the reply (level, exp, lock state,
				// three equip slots) with per-species values looked up in MobData by MobIndex.
				UserManager.HeroInfo heroInfo = new UserManager.HeroInfo();
				heroInfo.MobAccountID	   = int.Parse(e.data.GetField("d")[i].GetField("MobAccountID").ToString());
				heroInfo.AccountID		   = int.Parse(e.data.GetField("d")[i].GetField("AccountID").ToString());
				heroInfo.MobLevel          = int.Parse(e.data.GetField("d")[i].GetField("MobLevel").ToString());
				heroInfo.MaxLevel          = int.Parse(e.data.GetField("d")[i].GetField("MaxLevel").ToString());
				heroInfo.MobExp            = int.Parse(e.data.GetField("d")[i].GetField("MobExp").ToString());
				heroInfo.MobIndex          = int.Parse(e.data.GetField("d")[i].GetField("MobIndex").ToString());
				heroInfo.IsLock            = int.Parse(e.data.GetField("d")[i].GetField("IsLock").ToString());
				heroInfo.EquipItem0        = int.Parse(e.data.GetField("d")[i].GetField("EquipItem0").ToString());
				heroInfo.EquipItem1        = int.Parse(e.data.GetField("d")[i].GetField("EquipItem1").ToString());
				heroInfo.EquipItem2        = int.Parse(e.data.GetField("d")[i].GetField("EquipItem2").ToString());
				heroInfo.IsNew				= false;

				// A hero whose MobIndex is not in MobData is logged and skipped, so it never
				// reaches UserInfo. Deck entries in "dd" that reference its MobAccountID are still
				// written below.
				MobData.MobInfo? mobInfo = MobData.I.GetMobInfo(heroInfo.MobIndex);
				if(mobInfo.HasValue == false){
					Debug.LogError("Not Found Mob Index : "+heroInfo.MobIndex);
					continue;
				}

				heroInfo.LeaderSkillIndex	= mobInfo.Value.LeaderSkillIndex;
				heroInfo.Avoid			    = mobInfo.Value.Avoid;
				heroInfo.Accuracy			= mobInfo.Value.Accuracy;
				heroInfo.Rating			    = mobInfo.Value.Rating;
				heroInfo.eProperty		    = mobInfo.Value.eProperty;
				// totalValue starts at zero for every loaded hero; nothing in this handler
				// computes it.
				heroInfo.totalValue			= 0f;
				heroInfo.LeaderSkillIndex	= mobInfo.Value.LeaderSkillIndex;
				heroInfo.Cost				= mobInfo.Value.Cost;

				// passcv is the next free position in PassvieSkillIndexs. The species' four base
				// passive skills are packed first with the -1 entries skipped, then each of the
				// server's extra skills A to D that is not -1 is appended. Example: base
				// {3,-1,7,-1} fills positions 0 and 1, so passcv is 2; if PassiveSkillA is 12, it
				// goes to position 2 and passcv becomes 3.
				int passcv = 0;
				for(int j=0; j<4; j++){
					if(mobInfo.Value.PassiveSkillIndexs[j] != -1 && passcv < 4){
						heroInfo.PassvieSkillIndexs[passcv] = mobInfo.Value.PassiveSkillIndexs[j];
						passcv++;
					}		
				}

				int addpass = int.Parse(e.data.GetField("d")[i].GetField("PassiveSkillA").ToString());
				if(addpass != -1){
					heroInfo.PassvieSkillIndexs[passcv] = addpass;
					passcv++;
				}

				addpass = int.Parse(e.data.GetField("d")[i].GetField("PassiveSkillB").ToString());
				if(addpass != -1){
					heroInfo.PassvieSkillIndexs[passcv] = addpass;
					passcv++;
				}

				addpass = int.Parse(e.data.GetField("d")[i].GetField("PassiveSkillC").ToString());
				if(addpass != -1){
					heroInfo.PassvieSkillIndexs[passcv] = addpass;
					passcv++;
				}

				addpass = int.Parse(e.data.GetField("d")[i].GetField("PassiveSkillD").ToString());
				if(addpass != -1){
					heroInfo.PassvieSkillIndexs[passcv] = addpass;
					passcv++;
				}


				SingletonMono<Managers>.I.UserInfo.AddHeros(heroInfo, true);
				
			}
		}

		// Each "dd" entry overwrites one team. DeckIdx and TeamIdx index straight into the
		// HeroDeckInfos and teamInfos arrays, so they must be within those arrays' bounds. The
		// four slot values and LeaderSlot are stored exactly as received.
		if (e.data.GetField ("dd") != null) {
			for(int i=0; i<e.data ["dd"].Count; i++){
				int DeckIndex = int.Parse (e.data.GetField ("dd") [i].GetField ("DeckIdx").ToString ());
				int TeamIndex = int.Parse (e.data.GetField ("dd") [i].GetField ("TeamIdx").ToString ());
				int a0 = int.Parse (e.data.GetField ("dd") [i].GetField ("Slot0").ToString ());
				int a1 = int.Parse (e.data.GetField ("dd") [i].GetField ("Slot1").ToString ());
				int a2 = int.Parse (e.data.GetField ("dd") [i].GetField ("Slot2").ToString ());
				int a3 = int.Parse (e.data.GetField ("dd") [i].GetField ("Slot3").ToString ());
				int leaderSlot = int.Parse (e.data.GetField ("dd") [i].GetField ("LeaderSlot").ToString ());

				SingletonMono<Managers>.I.UserInfo.HeroDeckInfos [DeckIndex].teamInfos [TeamIndex].leaderIndex = leaderSlot;
				SingletonMono<Managers>.I.UserInfo.HeroDeckInfos [DeckIndex].teamInfos [TeamIndex].mobAccountIndex0 = a0;
				SingletonMono<Managers>.I.UserInfo.HeroDeckInfos [DeckIndex].teamInfos [TeamIndex].mobAccountIndex1 = a1;
				SingletonMono<Managers>.I.UserInfo.HeroDeckInfos [DeckIndex].teamInfos [TeamIndex].mobAccountIndex2 = a2;
				SingletonMono<Managers>.I.UserInfo.HeroDeckInfos [DeckIndex].teamInfos [TeamIndex].mobAccountIndex3 = a3;
			}
		}
		// Runs whether or not "d" and "dd" were present, so an empty reply still completes login.
		CFunc.isLogin = true;
		// A user outside a guild gets the login TapJoy quest request and is sent to the Village
		// stage. A guild member instead triggers a guild-info request for GuildIndex, with 0 as
		// the second argument.
		if(!SingletonMono<Managers>.I.UserInfo.IsGuild){
			SingletonMono<Managers>.I.TapJoyMgr.RequestTapJoyQuest(PlacementEnum.Login);
			SingletonMono<Managers>.I.Stage.Next (EUtil.MapType.Village, "Village", EUtil.BGType.Black);
		}else{
			SendGetguildinfo(SingletonMono<Managers>.I.UserInfo.GuildIndex,0);
		}
	}


	/// <summary>
	/// Requests the "likecount" value for the current AccountID and shows no loading indicator.
	/// RecvMyInfo reads a "likecount" field from a reply.
	/// </summary>
	public void SendMyInfo(){
		SocketJSONObject jsonObj = new SocketJSONObject (SocketJSONObject.Type.OBJECT);
		jsonObj.AddField ("pN", "likecount");
		
		SocketJSONObject argument = new SocketJSONObject (SocketJSONObject.Type.ARRAY);
		jsonObj.AddField ("arg", argument);
		argument.Add (SingletonMono<Managers>.I.UserInfo.AccountID);
		
		Emit("fromclient", jsonObj);
	}	
	public void RecvMyInfo(SocketIOEvent e){
		if(e.data == null){ 
			return;
		}
		// Standard error check: "e" is compared as a string to "0". The popup uses the localized
		// title Text_38, a message from CFunc.SetError built from the error code, and a callback
		// that does nothing.
		if(!e.data["e"].ToString().Equals("0")){
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"),  CFunc.SetError( e.data["e"].ToString()), delegate(bool result) {});
			CFunc.Loading(false);
			return;
		}
		// On success, LikeCount is replaced with the server's value.
		SingletonMono<Managers>.I.UserInfo.LikeCount		= int.Parse(e.data.GetField("likecount").ToString () );

		CFunc.Loading(false);

		// The MyInfo screen is opened only when UIUserInfo is not already active. If it is active,
		// only LikeCount changes.
		if(!UIUserInfo.GetActive())
		CFunc.GetUICM().SetUICommand(UIManager.UICommand.MyInfo,EUtil.MainUIMode.TopMenu);
	}

	//--------------팀 리더 
	public void SendSlotChanage(int MobAccountID,int DeckIndex,int TeamIndex , int slotIndex , int LeaderIndex){

		// The loading indicator is shown before the emit, and the reply handler clears it on both
		// paths.
		CFunc.Loading (true);

		SocketJSONObject jsonObj = new SocketJSONObject (SocketJSONObject.Type.OBJECT);
		jsonObj.AddField ("pN", "slotchange");

		SocketJSONObject argument = new SocketJSONObject (SocketJSONObject.Type.ARRAY);
		jsonObj.AddField ("arg", argument);
		// The arguments are sent in wire order: AccountID, MobAccountID, LeaderIndex, DeckIndex,
		// TeamIndex, slotIndex. This is not the order of the method's parameters, so a new value
		// must be inserted at the position the server reads it.
		argument.Add (SingletonMono<Managers>.I.UserInfo.AccountID);
		argument.Add (MobAccountID);
		argument.Add (LeaderIndex);
		argument.Add (DeckIndex);
		argument.Add (TeamIndex);
		argument.Add (slotIndex);		
		Emit("fromclient", jsonObj);
	}

	/// <summary>
	/// Only reports an error through the SlotChange popup. A successful reply changes no local deck
	/// state here; it only clears the loading indicator.
	/// </summary>
	public void RevSlotChange(SocketIOEvent e){
		if(e.data == null){ 
			return;
		}

		if(!e.data["e"].ToString().Equals("0")){
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.SlotChange, LangData.Get("Text_38"), CFunc.SetError( e.data["e"].ToString()), delegate(bool result) {
			});
			CFunc.Loading(false);
			return ;
		}



		CFunc.Loading (false);
	}

	//--------------팀 셋팅
	public void SendTeamSlotChanage(int DeckIndex , UserManager.teamInfo team){
		
		// Sends a whole team in eight values: AccountID, DeckIndex, then the team's index, its
		// leaderIndex and its four mobAccountIndex values.
		CFunc.Loading (true);
		
		SocketJSONObject jsonObj = new SocketJSONObject (SocketJSONObject.Type.OBJECT);
		jsonObj.AddField ("pN", "teamslotchange");
		
		SocketJSONObject argument = new SocketJSONObject (SocketJSONObject.Type.ARRAY);
		jsonObj.AddField ("arg", argument);
		argument.Add (SingletonMono<Managers>.I.UserInfo.AccountID);
		argument.Add (DeckIndex);
		argument.Add (team.index);
		argument.Add (team.leaderIndex);
		argument.Add (team.mobAccountIndex0);
		argument.Add (team.mobAccountIndex1);
		argument.Add (team.mobAccountIndex2);
		argument.Add (team.mobAccountIndex3);
		Emit("fromclient", jsonObj);
	}
	
	/// <summary>
	/// Same handling as RevSlotChange: an error popup on failure, and only the loading indicator
	/// cleared on success.
	/// </summary>
	public void RevTeamSlotChange(SocketIOEvent e){
		if(e.data == null){ 
			return;
		}
		
		if(!e.data["e"].ToString().Equals("0")){
			
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.SlotChange, LangData.Get("Text_38"), CFunc.SetError( e.data["e"].ToString()), delegate(bool result) {
			});
			CFunc.Loading(false);
			return ;
		}
		CFunc.Loading (false);
	}


	//--------------덱 셋팅


	public void SendDeckSlotChanage(int DeckIndex ,UserManager.teamInfo team0 , UserManager.teamInfo team1, UserManager.teamInfo team2){
		
		// Sends a whole deck as 20 values: AccountID and DeckIndex, then six values per team for
		// team0, team1 and team2 in that order (index, leaderIndex, four mobAccountIndex values).
		// That is 2 + 3 × 6 = 20.
		CFunc.Loading (true);
		
		SocketJSONObject jsonObj = new SocketJSONObject (SocketJSONObject.Type.OBJECT);
		jsonObj.AddField ("pN", "deckslotchange");
		
		SocketJSONObject argument = new SocketJSONObject (SocketJSONObject.Type.ARRAY);
		jsonObj.AddField ("arg", argument);
		argument.Add (SingletonMono<Managers>.I.UserInfo.AccountID);
		argument.Add (DeckIndex);
		argument.Add (team0.index);
		argument.Add (team0.leaderIndex);
		argument.Add (team0.mobAccountIndex0);
		argument.Add (team0.mobAccountIndex1);
		argument.Add (team0.mobAccountIndex2);
		argument.Add (team0.mobAccountIndex3);
		argument.Add (team1.index);
		argument.Add (team1.leaderIndex);
		argument.Add (team1.mobAccountIndex0);
		argument.Add (team1.mobAccountIndex1);
		argument.Add (team1.mobAccountIndex2);
		argument.Add (team1.mobAccountIndex3);
		argument.Add (team2.index);
		argument.Add (team2.leaderIndex);
		argument.Add (team2.mobAccountIndex0);
		argument.Add (team2.mobAccountIndex1);
		argument.Add (team2.mobAccountIndex2);
		argument.Add (team2.mobAccountIndex3);
		Emit("fromclient", jsonObj);
	}
	
	/// <summary>
	/// Error reporting only. Success leaves local deck data untouched and clears the loading
	/// indicator.
	/// </summary>
	public void RevDeckSlotChange(SocketIOEvent e){
		if(e.data == null){ 
			return;
		}
		
		if(!e.data["e"].ToString().Equals("0")){
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.SlotChange, LangData.Get("Text_38"), CFunc.SetError( e.data["e"].ToString()), delegate(bool result) {
			});
			CFunc.Loading(false);
			return ;
		}
		
		
		
		CFunc.Loading (false);
	}





	//리더스킬
	public void SendLeaderSlot(int MobAccountID ,int slotGroupIndex , int isSet){
		// The account ID sent comes from the hero's own AccountID, not from UserInfo.AccountID.
		// isSet is sent as an integer flag. Loading is turned on after the emit, unlike the
		// slot-change senders.
		UserManager.HeroInfo hero = SingletonMono<Managers>.I.UserInfo.GetHero (MobAccountID);
		SocketJSONObject jsonObj = new SocketJSONObject (SocketJSONObject.Type.OBJECT);
		jsonObj.AddField ("pN", "leaderslot");

		SocketJSONObject argument = new SocketJSONObject (SocketJSONObject.Type.ARRAY);
		jsonObj.AddField ("arg", argument);
		argument.Add (hero.AccountID);
		argument.Add (hero.MobAccountID);
		argument.Add (slotGroupIndex);
		argument.Add (isSet);

		Emit("fromclient", jsonObj);
		CFunc.Loading(true);
	}

	/// <summary>
	/// Reports errors with the LeaderChange popup ID. On success it only clears loading.
	/// </summary>
	public void RevLeaderSlotChange(SocketIOEvent e){
		if(e.data == null){ 
			return;
		}
		
		if(!e.data["e"].ToString().Equals("0")){
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.LeaderChange, LangData.Get("Text_38"), CFunc.SetError( e.data["e"].ToString()), delegate(bool result) {
			});
			CFunc.Loading(false);
			return ;
		}



		CFunc.Loading (false);
	}











	public void SendSellHero(int MobAccountID){
		// The hero is looked up locally so its AccountID and MobAccountID can be sent. Loading is
		// turned on after the emit.
		UserManager.HeroInfo hero = SingletonMono<Managers>.I.UserInfo.GetHero (MobAccountID);
		SocketJSONObject jsonObj = new SocketJSONObject (SocketJSONObject.Type.OBJECT);
		jsonObj.AddField ("pN", "sellhero");
		
		SocketJSONObject argument = new SocketJSONObject (SocketJSONObject.Type.ARRAY);
		jsonObj.AddField ("arg", argument);
		argument.Add (hero.AccountID);
		argument.Add (hero.MobAccountID);
		
		Emit("fromclient", jsonObj);
		CFunc.Loading(true);
	}
	
	/// <summary>
	/// On success it removes the sold hero and its three equipped items locally, and takes the gold
	/// total from the server.
	/// </summary>
	public void RevSellHero(SocketIOEvent e){
		if (e.data == null) { 
			return;
		}

		if(CFunc.isWebLog){ Debug.Log("RevHeroList received: " + e.name + " " + e.data); }

		if(!e.data["e"].ToString().Equals("0")){
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.sellhero, LangData.Get("Text_38"),  CFunc.SetError( e.data["e"].ToString()), delegate(bool result) {});
			CFunc.Loading(false);
			return ;
		}

		// Only the first element of the "info" array is read. Gold is replaced with the server's
		// total rather than increased by a sale price.
		SocketJSONObject info = e.data.GetField ("info");
		if (info != null) {
			int DelMobAccountID		   = int.Parse(info[0].GetField("DelMobAccountID").ToString());
			SingletonMono<Managers>.I.UserInfo.Gold		   = int.Parse(info[0].GetField("Gold").ToString());
			int DelEquipItem0		   = int.Parse(info[0].GetField("DelEquipItem0").ToString());
			int DelEquipItem1		   = int.Parse(info[0].GetField("DelEquipItem1").ToString());
			int DelEquipItem2		   = int.Parse(info[0].GetField("DelEquipItem2").ToString());

			// The hero and its three equipped item serials, DelEquipItem0 to DelEquipItem2, are
			// removed together, so no item remains that points to a deleted hero.
			SingletonMono<Managers>.I.UserInfo.DeleteHeros (DelMobAccountID);
			SingletonMono<Managers>.I.UserInfo.DeleteItem(new int[]{DelEquipItem0,DelEquipItem1,DelEquipItem2});
			// The card list is refreshed only if it is open. The TeamSetting command runs in
			// either case.
			if(UICardList.GetActive())
				UICardList.GetInst ().SellHeroUpdate ();

			CFunc.GetUICM().SetUICommand(UIManager.UICommand.TeamSetting,EUtil.MainUIMode.TopMenu);
		}
		// The top bar refresh and the loading reset also run when "info" is absent, after the
		// error check has passed.
		CFunc.GetHUDC().TopInfos.SetValueUpdate();
		CFunc.Loading (false);
	}

	public void SendSellTotalHero(int check1,int check2,int check3,int check4,int check20){
		SocketJSONObject jsonObj = new SocketJSONObject (SocketJSONObject.Type.OBJECT);
		jsonObj.AddField ("pN", "selltotalheros");
		
		SocketJSONObject argument = new SocketJSONObject (SocketJSONObject.Type.ARRAY);
		jsonObj.AddField ("arg", argument);
		// Five flags follow the AccountID in the order check1, check2, check3, check4, check20.
		// The reply handler reads per-rate deletion counts 1 to 4.
		argument.Add (SingletonMono<Managers>.I.UserInfo.AccountID);
		argument.Add (check1);
		argument.Add (check2);
		argument.Add (check3);
		argument.Add (check4);
		argument.Add (check20);


		if(CFunc.isWebLog){ Debug.Log("SendSellTotalHero =>"+check1+"@@"+check2+"@@"+check3+"@@"+check4+"@@"+check20); }

		Emit("fromclient", jsonObj);


		CFunc.Loading(true);
	}

	/// <summary>
	/// Handles a bulk sale. It applies the totals from SellInfo, deletes every listed hero and
	/// item, then shows a summary popup.
	/// </summary>
	public void RevSelltotalheros(SocketIOEvent e){
		if (e.data == null) { 
			return;
		}
		
		if(CFunc.isWebLog){ Debug.Log("RevHeroList received: " + e.name + " " + e.data); }
		
		if(!e.data["e"].ToString().Equals("0")){
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.sellhero, LangData.Get("Text_38"),  CFunc.SetError( e.data["e"].ToString()), delegate(bool result) {});
			CFunc.Loading(false);
			return ;
		}
		
		// The counters default to zero, so if SellInfo is absent the summary popup shows zeros and
		// Gold is not changed. TotalGold replaces Gold outright.
		SocketJSONObject info = e.data.GetField ("SellInfo");
		int DelCount_Rate1 = 0;
		int DelCount_Rate2 = 0;
		int DelCount_Rate3 = 0;
		int DelCount_Rate4 = 0;
		int SellGold = 0;
		if (info != null) {
			DelCount_Rate1		   = int.Parse(info[0].GetField("DelCount_Rate1").ToString());
			DelCount_Rate2		   = int.Parse(info[0].GetField("DelCount_Rate2").ToString());
			DelCount_Rate3		   = int.Parse(info[0].GetField("DelCount_Rate3").ToString());
			DelCount_Rate4		   = int.Parse(info[0].GetField("DelCount_Rate4").ToString());
			SellGold 			   = int.Parse(info[0].GetField("SellGold").ToString());
			SingletonMono<Managers>.I.UserInfo.Gold		   = int.Parse(info[0].GetField("TotalGold").ToString());
		}

		// Each DelHero entry removes one hero by MobAccountID. Each DelItem entry below removes
		// one item by its serial number.
		SocketJSONObject DelHero = e.data.GetField ("DelHero");
		if (DelHero != null) {
			for(int i=0; i< DelHero.Count; i++){
				int DelMobAccountID = int.Parse(DelHero[i].GetField("DelMobAccountID").ToString());
				SingletonMono<Managers>.I.UserInfo.DeleteHeros (DelMobAccountID);
			}
		}

		SocketJSONObject DelItem = e.data.GetField ("DelItem");
		if (DelItem != null) {
			for(int i=0; i < DelItem.Count; i++){
				int DelSerialNumber = int.Parse(DelItem[i].GetField("DelSerialNumber").ToString());
				SingletonMono<Managers>.I.UserInfo.DeleteItem(DelSerialNumber);
			}
		}

		if(UICardList.GetActive())
			UICardList.GetInst ().SellHeroUpdate ();

		// BackMenu runs before the Check2 summary popup opens, so the popup appears over the
		// previous menu.
		CFunc.GetUICM().BackMenu();
		UISellCheckPopup.SetActive(true, UISellCheckPopup.PType.Check2, DelCount_Rate1, DelCount_Rate2, DelCount_Rate3, DelCount_Rate4, SellGold );

		CFunc.GetHUDC().TopInfos.SetValueUpdate();
		CFunc.Loading (false);
	}


	/// <summary>
	/// The zone is encoded as the string "0-i-j". For example, i = 2 and j = 5 give "0-2-5". No
	/// loading indicator is shown.
	/// </summary>
	public void SendZoneClear(int i , int j){
		SocketJSONObject jsonObj = new SocketJSONObject (SocketJSONObject.Type.OBJECT);
		jsonObj.AddField ("pN", "zoneclear");
		
		SocketJSONObject argument = new SocketJSONObject (SocketJSONObject.Type.ARRAY);
		jsonObj.AddField ("arg", argument);
		argument.Add (SingletonMono<Managers>.I.UserInfo.AccountID);
		string str = "0-"+i.ToString()+"-"+j.ToString();
		argument.Add (str);
		Emit("fromclient", jsonObj);
	}

	
	/// <summary>
	/// On success only ChangeExp is applied to the payload. The talent point and level-up outputs
	/// are not used afterwards, and loading is cleared only on the error path.
	/// </summary>
	public void RevZoneClear(SocketIOEvent e){
		if (e.data == null) { 
			return;
		}
		
		if(!e.data["e"].ToString().Equals("0")){
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Clear, LangData.Get("Text_38"),  CFunc.SetError( e.data["e"].ToString()), delegate(bool result) {});
			CFunc.Loading(false);
			return ;
		}


		bool isLvUp = false;
		int totalTalentPoint = 0;
		ChangeExp (e.data, out totalTalentPoint, out isLvUp);

	}


	/// <summary>
	/// Sends only the AccountID. Loading is turned on here and cleared by RecvContinueDungeon.
	/// </summary>
	public void SendContinueDungeon(){
		CFunc.Loading (true);
		SocketJSONObject jsonObj = new SocketJSONObject (SocketJSONObject.Type.OBJECT);
		jsonObj.AddField ("pN", "continuedungeon");
		
		SocketJSONObject argument = new SocketJSONObject (SocketJSONObject.Type.ARRAY);
		jsonObj.AddField ("arg", argument);
		argument.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
		Emit("fromclient", jsonObj);
	}

	public void RecvContinueDungeon(SocketIOEvent e){
		if (e.data == null) {  return; }

		if(CFunc.isWebLog){ Debug.Log("RecvContinueDungeon =>"+e.data); }

		// Loading is cleared before the error check, so both the error path and the success path
		// end with it off.
		CFunc.Loading (false);
		if(!e.data["e"].ToString().Equals("0")){
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Clear, LangData.Get("Text_38"),  CFunc.SetError( e.data["e"].ToString()), delegate(bool result) {});
			return;
		}


		SocketJSONObject Info = e.data.GetField ("Info");
		if (Info != null) {
			// Jalsanix is set to the server's current value, and the replay starts only when Info is
			// present.
			SingletonMono<Managers>.I.UserInfo.Jalsanix		   = int.Parse(Info.GetField("CurrentJalsanix").ToString());
			int SpendJalsanix		   = int.Parse(Info.GetField("SpendJalsanix").ToString());
			// The top bar is refreshed with the new Jalsanix before the HUD replay starts.
			CFunc.GetHUDC().TopInfos.SetValueUpdate();
			CFunc.GetHUDC().OnRePlay();
		}



	}

	/// <summary>
	/// Sends 12 values: AccountID, chapter, dungeon, this battle's turn count, player death count,
	/// a master-skill flag (1 if fired, else 0), five drop slots and PlayGold.
	/// </summary>
	public void SendDungeonClear(){
		CFunc.Loading (true);
		SocketJSONObject jsonObj = new SocketJSONObject (SocketJSONObject.Type.OBJECT);
		jsonObj.AddField ("pN", "dungeonclear");
		
		SocketJSONObject argument = new SocketJSONObject (SocketJSONObject.Type.ARRAY);
		jsonObj.AddField ("arg", argument);
		argument.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
		argument.Add(SingletonMono<Managers>.I.Map.CurrentChpaterIndex);  
		argument.Add(SingletonMono<Managers>.I.Map.CurrentDungeonIndex);  
		argument.Add(SingletonMono<Managers>.I.Battle.CountMyTurn);		 
		argument.Add(SingletonMono<Managers>.I.Battle.MyPlayerDieCnt);	

		int skillIndex = 0;
		if(SingletonMono<Managers>.I.Battle.MasterSkillFire){
			skillIndex = 1;
		}
		argument.Add(skillIndex);

		// There are always exactly five drop slots. Dropped heroes' MyData.Index values fill them
		// in order and -1 pads the rest. Example: drops with indices 101 and 205 send 101, 205,
		// -1, -1, -1. Drops after the fifth are not sent.
		for(int i=0; i<5; i++){
			if(i < SingletonMono<Managers>.I.Mob.NowBattleDropHero.Count){
				int index = SingletonMono<Managers>.I.Mob.NowBattleDropHero[i].Stat.MyData.Index;
				argument.Add(index); 
			}else{
				argument.Add(-1); 
			}


		}

		argument.Add(SingletonMono<Managers>.I.Battle.PlayGold); 

		Emit("fromclient", jsonObj);
	}
	
	
	/// <summary>
	/// Applies a normal dungeon clear: progress, gold, unlock effects and experience, then opens
	/// the result screen. Loading is cleared before the error check.
	/// </summary>
	public void RevDungeonclear(SocketIOEvent e){
		if (e.data == null) { 
			return;
		}
		CFunc.Loading (false);
		if(CFunc.isWebLog){ Debug.Log("RevDungeonclear =>"+e.data); }


		if(!e.data["e"].ToString().Equals("0")){
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Clear, LangData.Get("Text_38"),  CFunc.SetError( e.data["e"].ToString()), delegate(bool result) {});
			return;
		}


		// ClearLevel stays -1 and ClearGold stays 0 if ClearInfo is absent, and UIResult still
		// receives them.
		int ClearLevel = -1;
		int ClearGold = 0;
		int ClearChapterIndexOfPrev = 0;
			
		bool isLvUp = false;
		bool isEventGold = false;
		bool isEventExp = false;

		SocketJSONObject ClearInfoObj = e.data.GetField ("ClearInfo");
		if (ClearInfoObj != null) {
			int ChapterIndex = int.Parse(ClearInfoObj[0].GetField("ChapterIndex").ToString());
			int DungeonIndex = int.Parse(ClearInfoObj[0].GetField("DungeonIndex").ToString());
			int CurrentGold = int.Parse(ClearInfoObj[0].GetField("CurrentGold").ToString());
			ClearGold = int.Parse(ClearInfoObj[0].GetField("ClearGold").ToString());
			ClearLevel = int.Parse(ClearInfoObj[0].GetField("ClearLevel").ToString());
			ClearChapterIndexOfPrev = int.Parse(ClearInfoObj[0].GetField("ClearChapterIndex").ToString());    // 이전챕터
			int ClearDungeonIndexOfPrev = int.Parse(ClearInfoObj[0].GetField("ClearDungeonIndex").ToString()); // 이전던전
			int DungeonRotateClearIndex = int.Parse(ClearInfoObj[0].GetField("DungeonRotateClearIndex").ToString());// 마스터셀용 던전로테이션
			int DungeonRotateClearCount = int.Parse(ClearInfoObj[0].GetField("DungeonRotateClearCount").ToString());// 마스터셀용 던전로테이션 클리어카운터

			SingletonMono<Managers>.I.UserInfo.CurrentMasterSkillPoint = int.Parse(ClearInfoObj[0].GetField("CurrentMasterSkillPoint").ToString());
			SingletonMono<Managers>.I.UserInfo.IsAllDungeonClear       = int.Parse(ClearInfoObj[0].GetField("IsAllDungeonClear").ToString());

			// IsOpenBoss and IsOpenNextChapter are 0/1 integers turned into the boss-open and
			// chapter-open effect flags. Any value other than 1 clears the flag.
			int IsOpenBoss				= int.Parse(ClearInfoObj[0].GetField("IsOpenBoss").ToString());
			if(IsOpenBoss == 1){
				SingletonMono<Managers>.I.UserInfo.IsDungeonBossOpenEffect = true;
			}else{
				SingletonMono<Managers>.I.UserInfo.IsDungeonBossOpenEffect = false;
			}
			int IsOpenNextChapter		= int.Parse(ClearInfoObj[0].GetField("IsOpenNextChapter").ToString());
			if(IsOpenNextChapter == 1){
				SingletonMono<Managers>.I.UserInfo.IsChapterOpenEffect = true;
			}else{
				SingletonMono<Managers>.I.UserInfo.IsChapterOpenEffect = false;
			}
			if(CFunc.isWebLog){ Debug.Log("ClearChapterIndex =>"+ClearChapterIndexOfPrev+" ClearDungeonIndex =>"+ClearDungeonIndexOfPrev ); }
			// This reads the previous dungeon's stored ClearLevel before SetDungeonInfoClear
			// overwrites it, so the order matters. A stored level of 0 together with a previous
			// dungeon index of 1, 2 or 3 sets IsDungeonOpenEffect to that index.
			int currentClreaLevel = SingletonMono<Managers>.I.UserInfo.GetDungeonInfo(ClearChapterIndexOfPrev,ClearDungeonIndexOfPrev).ClearLevel;
			if(currentClreaLevel == 0 ){
				currentClreaLevel = 0;
				if(ClearDungeonIndexOfPrev == 1 || ClearDungeonIndexOfPrev == 2 || ClearDungeonIndexOfPrev == 3 ){
					SingletonMono<Managers>.I.UserInfo.IsDungeonOpenEffect = ClearDungeonIndexOfPrev;
				}
			}
			SingletonMono<Managers>.I.UserInfo.SetDungeonInfoClear(ChapterIndex,DungeonIndex,ClearLevel,ClearChapterIndexOfPrev,DungeonRotateClearIndex,DungeonRotateClearCount);
			SingletonMono<Managers>.I.UserInfo.Gold = CurrentGold;

			SingletonMono<Managers>.I.UserInfo.ClearChapterIndex = ClearChapterIndexOfPrev;
			SingletonMono<Managers>.I.UserInfo.ClearDungeonIndex = ClearDungeonIndexOfPrev;
			// PlayGold is overwritten with the server's GetMobGold, replacing the value that
			// SendDungeonClear sent.
			SingletonMono<Managers>.I.Battle.PlayGold = int.Parse(ClearInfoObj[0].GetField("GetMobGold").ToString());

			// The event flags are 0/1 integers; only 1 counts as true.
			isEventGold = int.Parse(ClearInfoObj[0].GetField("IsEventGold").ToString()) == 1 ? true : false;
			isEventExp = int.Parse(ClearInfoObj[0].GetField("IsEventExp").ToString()) == 1 ? true : false;	
		}	
		


		
		int totalTalentPoint = 0;
		// Experience is applied before the reward list is read, and both feed the result screen
		// together with the clear values.
		ChangeExp (e.data, out totalTalentPoint, out isLvUp);

		List<UserManager.RewardItem> rewardItems = GetRewardItems (e.data);

		UIResult.SetActive (true, true, ClearGold , totalTalentPoint, ClearLevel, isLvUp, isEventGold, isEventExp, rewardItems);
	}


	/// <summary>
	/// Sends AccountID, chapter and dungeon index. Loading is cleared by RecvQuickDungeonClear.
	/// </summary>
	public void SendQuickDungeonClear(int chapter ,int dungeonIndex){
		CFunc.Loading (true);
		SocketJSONObject jsonObj  = new SocketJSONObject (SocketJSONObject.Type.OBJECT);
		jsonObj.AddField ("pN", "quickdungeonclear");
		
		SocketJSONObject argument = new SocketJSONObject (SocketJSONObject.Type.ARRAY);
		jsonObj.AddField ("arg", argument);
		argument.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
		argument.Add(chapter);  
		argument.Add(dungeonIndex);  

		Emit("fromclient", jsonObj);
	}

	public void RecvQuickDungeonClear(SocketIOEvent e){
		if (e.data == null) { 
			return;
		}
		CFunc.Loading (false);
		if(CFunc.isWebLog){ Debug.Log("RecvQuickDungeonclear =>"+e.data); }
		
		
		if(!e.data["e"].ToString().Equals("0")){
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Clear, LangData.Get("Text_38"),  CFunc.SetError( e.data["e"].ToString()), delegate(bool result) {});
			return;
		}

		int ClearGold = 0;
		bool isEventGold = false;
		bool isEventExp = false;

		SocketJSONObject ClearInfoObj = e.data.GetField ("ClearInfo");
		if (ClearInfoObj != null) {
			int ChapterIndex = int.Parse(ClearInfoObj[0].GetField("ChapterIndex").ToString());
			int DungeonIndex = int.Parse(ClearInfoObj[0].GetField("DungeonIndex").ToString());
			int CurrentGold = int.Parse(ClearInfoObj[0].GetField("CurrentGold").ToString());

			// Gold, ClearTicket and CurrentActionPoint are replaced with the server's current
			// values, not adjusted by deltas.
			SingletonMono<Managers>.I.UserInfo.Gold = CurrentGold;
			ClearGold = int.Parse(ClearInfoObj[0].GetField("ClearGold").ToString());
			isEventGold = int.Parse(ClearInfoObj[0].GetField("IsEventGold").ToString()) == 1 ? true : false;
			isEventExp = int.Parse(ClearInfoObj[0].GetField("IsEventExp").ToString()) == 1 ? true : false;	
			SingletonMono<Managers>.I.UserInfo.ClearTicket			= int.Parse(ClearInfoObj[0].GetField("CurrentClearTicket").ToString());
			SingletonMono<Managers>.I.UserInfo.CurrentActionPoint   = int.Parse(ClearInfoObj[0].GetField("CurrentActionPoint").ToString());
		}

		bool isLvUp = false;
		int totalTalentPoint = 0;
		ChangeExp (e.data, out totalTalentPoint, out isLvUp);

		// After a level-up it looks up the current quest and that quest's NPC. Calling .Value
		// requires QuestNum to exist in QuestData and the NpcIndex to exist in NpcData; an empty
		// nullable throws InvalidOperationException. The NPC quest UI is given true when UserLevel
		// has reached LimitLevel and false otherwise.
		if(isLvUp){
			QuestData.QuestInfo? questInfo = QuestData.I.GetQuest(SingletonMono<Managers>.I.UserInfo.QuestNum);
			QuestData.QuestInfo _questInfo = questInfo.Value;
			NpcData.NpcInfo? npcInfo = NpcData.I.GetNpc(_questInfo.NpcIndex);
			NpcData.NpcInfo _npcInfo = npcInfo.Value;
			GameObject obj = CFunc.GetHUDC().GetNpc(_npcInfo.Name);
			if(SingletonMono<Managers>.I.UserInfo.UserLevel >= _questInfo.LimitLevel){
			// An existing UINpcQuest instance is reset in place; otherwise a new one is activated
			// with the same arguments.
			if(UINpcQuest.GetInst() != null)
				UINpcQuest.GetInst().Reset(true,obj,_questInfo.Index.ToString());
			else
				UINpcQuest.SetActive(true,true,obj,_questInfo.Index.ToString());	
			}else if(SingletonMono<Managers>.I.UserInfo.UserLevel < _questInfo.LimitLevel){
				if(UINpcQuest.GetInst() != null)
					UINpcQuest.GetInst().Reset(false,obj,_questInfo.Index.ToString());
				else
					UINpcQuest.SetActive(true,false,obj,_questInfo.Index.ToString());	
			}
		}
		
		List<UserManager.RewardItem> rewardItems = GetRewardItems (e.data);

		// The result is shown only if the quick battle popup is still open. The state updates
		// above apply either way.
		if(UIQuickBattlePopup.GetActive())
			UIQuickBattlePopup.GetInst().SetResult(isLvUp, ClearGold , totalTalentPoint, rewardItems, isEventGold, isEventExp);
	}










	
	/// <summary>
	/// Sends four values: AccountID, dungeon index (no chapter), the master-skill flag as 0 or 1,
	/// and PlayGold. No drop list is sent, unlike SendDungeonClear.
	/// </summary>
	public void SendPieceDungeonClear(){
		CFunc.Loading (true);
		SocketJSONObject jsonObj = new SocketJSONObject (SocketJSONObject.Type.OBJECT);
		jsonObj.AddField ("pN", "piecedungeonclear");
		
		SocketJSONObject argument = new SocketJSONObject (SocketJSONObject.Type.ARRAY);
		jsonObj.AddField ("arg", argument);
		argument.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
		argument.Add(SingletonMono<Managers>.I.Map.CurrentDungeonIndex);  

		int skillIndex = 0;
		if(SingletonMono<Managers>.I.Battle.MasterSkillFire){
			skillIndex = 1;
		}
		argument.Add(skillIndex);
		argument.Add(SingletonMono<Managers>.I.Battle.PlayGold); 
		
		Emit("fromclient", jsonObj);
	}
}
