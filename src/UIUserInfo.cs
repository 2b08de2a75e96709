/*
 * Shows a player profile panel, either for the local user or for another user, with name, guild
 * marks, duel stats, the master's skills, a three-team deck of hero models, a team stat polygon
 * and a rank sprite. SetActive(true) creates the panel from a prefab and sets isMyInfo, Start then
 * fills it, and SetActive(false) tears it down. Team buttons change iSelectTeam and call
 * SetDeckData, which rebuilds the hero models and the polygon. Hero slot buttons open a hero
 * popup, and MasterBtn swaps the deck view for a master skill view. The hero models, the master
 * model and the polygon live outside the panel's own hierarchy, so OnDisable and OnDestroy remove
 * them explicitly.
 */
using UnityEngine;

public class UIUserInfo : MonoBehaviour {
	/// <summary>
	/// The one live panel. OnEnable sets it and OnDisable clears it, so GetInst and GetActive see
	/// null once the panel has been disabled.
	/// </summary>
	static UIUserInfo s_inst = null;

	/// <summary>
	/// Instantiates the prefab under the UI root and resets its position and scale. The getter
	/// never assigns s_inst itself; it relies on OnEnable running during Instantiate to set it, so
	/// an inactive prefab would leave it returning null.
	/// </summary>
	static UIUserInfo Inst {
		get {
			if (s_inst == null) {
				GameObject inst = (GameObject)Instantiate(Resources.Load("UI/UIUserInfo", typeof(GameObject)),
				                                                     Vector3.zero, Quaternion.identity);
				inst.name = "UIUserInfo";
				CFunc.UIChildAttach(inst);
				inst.gameObject.transform.localPosition = new Vector3(0, 0, 0);
				inst.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}

	/// <summary>
	/// Unlike Inst, this never creates the panel and returns null when none is live.
	/// </summary>
	public static UIUserInfo GetInst() {
		return s_inst;
	}
	
	public Transform Top;
	public Transform Center;
	public Transform Bottom;
	public Transform[] Btns;
	public Transform MasterBtn;
	public Transform[] HeroBtn;

	/// <summary>
	/// Selected team, 0 to 2. It indexes deckInfos and the Btns array. For the local user, Start
	/// seeds it from the saved BattleTeam option; for another user it starts at 0.
	/// </summary>
	int iSelectTeam;

	GameObject newMaster;
	/// <summary>
	/// Four hero models. Index i sits under the point child named i, and an entry is null where the
	/// team has no hero in that slot.
	/// </summary>
	GameObject[] newHeros;

	Transform Point;
	/// <summary>
	/// Stat polygon. It is parented under the scene object "InfoValue", not under this panel, so
	/// destroying the panel does not remove it.
	/// </summary>
	GameObject myObject;
	/// <summary>
	/// Found once by path under "3DUI" and then cached, so later toggles skip the scene search.
	/// </summary>
	GameObject play_info2;

	bool isShowMasterInfo = false;
	bool isMyInfo = false;

	void Update() {
		
	}

	/// <summary>
	/// isMyInfo is only read in Start, which runs once per instance, so it takes effect for a
	/// freshly created panel. Deactivating before Destroy makes OnDisable run at once, clearing
	/// s_inst; Destroy itself completes later in the frame.
	/// </summary>
	public static void SetActive(bool bActive, bool isMyInfo = false) {
		UIUserInfo inst = null;
		if(bActive == true) {
			inst = Inst;
			inst.isMyInfo = isMyInfo;
		} else {
			inst = s_inst;
			if(inst) {
				if(inst.gameObject.activeSelf) inst.gameObject.SetActive(false);
				Destroy(inst.gameObject);
			}
		}
	}

	/// <summary>
	/// Registering here is what makes the Inst getter return the new instance.
	/// </summary>
	void OnEnable() {
		s_inst = this;
		CFunc.UserInfoUIMode(true);
	}

	void OnDisable() {
		if (myObject != null) {
			DestroyImmediate(myObject);
		}
		// Leaves user-info UI mode only when the UI manager reports it is in a stack menu.
		if (CFunc.GetUICM().IsInStackMenu)
			CFunc.UserInfoUIMode(false);
		s_inst = null;
		// Runs after the polygon and s_inst are released, so assets referenced only by this panel
		// can be freed.
		Resources.UnloadUnusedAssets();
	}

	void OnDestroy() {
		// The master and hero models were loaded outside the prefab and only parented under Point,
		// so they are destroyed here explicitly.
		if(newMaster) Destroy(newMaster);
		if(newHeros != null) {
			for(int i=0; i<newHeros.Length; ++i) {
				Destroy(newHeros[i]);
			}
			newHeros = null;
		}
	}

	/// <summary>
	/// Uses DestroyImmediate so that each slot is empty before SetDeckData parents new models in
	/// the same frame. OnClick reads child 0 of a slot, and a model still pending destruction would
	/// be found there first.
	/// </summary>
	void ResetCharacter() {
		if(newHeros != null) {
			for(int i=0; i<newHeros.Length; ++i) {
				DestroyImmediate(newHeros[i]);
			}
		}
		// Also removes the UIHeroInfo label that CreateSlotUIHero placed in each of the four
		// slots.
		for(int i=0; i<4; ++i) {
			if(Center.FindChild("point").FindChild(i.ToString()).FindChild("UIHeroInfo")) {
				DestroyImmediate(Center.FindChild("point").FindChild(i.ToString()).FindChild("UIHeroInfo").gameObject);
			}
		}
	}

	public static bool GetActive()
	{
		if (s_inst == null)
			return false;
		return s_inst.gameObject.activeSelf;
	}

	// Use this for initialization
	void Start () {
		// Order matters here. Point and newHeros must exist before SetDeckData uses them, and
		// SetDeckData creates myObject, which MasterInfoShow then toggles.
		Point = Center.FindChild("point");
		newHeros = new GameObject[4];
		if (isMyInfo) { iSelectTeam = CFunc.GetOption().BattleTeam; }

		InitString();
		SetDeckData();
		SetBtnImage();
		MasterInfoShow(isShowMasterInfo);
	}

	void InitString()
	{
		Top.FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_1200");

		var topName = Top.FindChild("TopName");
		var togIndo = Top.FindChild("Infos");

		Texture obj = null;
		MasterData.MasterInfo masterInfo;

		// Both branches fill the same widgets. One reads the local user's fields and the other
		// reads OtherUserInfoData.
		if (isMyInfo)
		{
			// The nation number is appended to the sprite name, for example Nation 3 gives
			// "select_Country_icon03".
			topName.FindChild("Nation").GetComponent<UISprite>().spriteName = string.Format("select_Country_icon0{0}", SingletonMono<Managers>.I.UserInfo.Nation);
			if (SingletonMono<Managers>.I.UserInfo.IsGuild)
			{
				// Guild marks are two textures loaded by id from the guild image bundle. MarkB
				// gets depth 30, and both are scaled to 0.8.
				obj = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage,
					"MarkB" + SingletonMono<Managers>.I.Guild.MyGuild.MarkB.ToString());
				topName.FindChild("MarkB").GetComponent<UITexture>().mainTexture = obj;
				topName.FindChild("MarkB").GetComponent<UITexture>().MakePixelPerfect();
				topName.FindChild("MarkB").GetComponent<UITexture>().depth = 30;
				topName.FindChild("MarkB").transform.localScale = new Vector3(0.8f, 0.8f, 1);

				obj = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage,
					"MarkA" + SingletonMono<Managers>.I.Guild.MyGuild.MarkA.ToString());
				topName.FindChild("MarkA").GetComponent<UITexture>().mainTexture = obj;
				topName.FindChild("MarkA").GetComponent<UITexture>().MakePixelPerfect();
				topName.FindChild("MarkA").transform.localScale = new Vector3(0.8f, 0.8f, 1);
			}
			else
			{
				// Without a guild, both mark widgets are hidden rather than cleared.
				topName.FindChild("MarkB").gameObject.SetActive(false);
				topName.FindChild("MarkA").gameObject.SetActive(false);
			}

			topName.FindChild("name").GetComponent<UILabel>().text = string.Format("Lv.{0} {1}", SingletonMono<Managers>.I.UserInfo.UserLevel,
				SingletonMono<Managers>.I.UserInfo.NickName);

			togIndo.FindChild("Fame").GetComponent<UILabel>().text = SingletonMono<Managers>.I.UserInfo.ReputationPoint.ToString();
			togIndo.FindChild("BP").GetComponent<UILabel>().text = SingletonMono<Managers>.I.UserInfo.DuelScore.ToString();
			togIndo.FindChild("Like").GetComponent<UILabel>().text = SingletonMono<Managers>.I.UserInfo.LikeCount.ToString();
			if (SingletonMono<Managers>.I.UserInfo.IsDuelJoin)
			{
				togIndo.FindChild("DualRank").GetComponent<UILabel>().text = SingletonMono<Managers>.I.UserInfo.BeforeDuelRanking.ToString();
				// The Korean build appends a localized suffix after the rank number. Other
				// languages show the bare number.
				if (LangData.lType == EUtil.Language.Korean) togIndo.FindChild("DualRank").GetComponent<UILabel>().text += LangData.Get("Text_1089");
				togIndo.FindChild("DualPercent").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_905"),
					SingletonMono<Managers>.I.UserInfo.BeforeDuelPercent);
			}
			else
			{
				togIndo.FindChild("DualRank").GetComponent<UILabel>().text = "--";
				togIndo.FindChild("DualPercent").GetComponent<UILabel>().text = "--";
			}

			// The resolved master record drives the Active and Passive sections below.
			masterInfo = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.SelectMasterIndex).Value;
		}
		else
		{
			topName.FindChild("Nation").GetComponent<UISprite>().spriteName = string.Format("select_Country_icon0{0}", SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.Nation);
			if (SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.IsGuild)
			{
				obj = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage,
					"MarkB" + SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.MarkB.ToString());
				topName.FindChild("MarkB").GetComponent<UITexture>().mainTexture = obj;
				topName.FindChild("MarkB").GetComponent<UITexture>().MakePixelPerfect();
				topName.FindChild("MarkB").GetComponent<UITexture>().depth = 30;
				topName.FindChild("MarkB").transform.localScale = new Vector3(0.8f, 0.8f, 1);

				obj = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage,
					"MarkA" + SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.MarkA.ToString());
				topName.FindChild("MarkA").GetComponent<UITexture>().mainTexture = obj;
				topName.FindChild("MarkA").GetComponent<UITexture>().MakePixelPerfect();
				topName.FindChild("MarkA").transform.localScale = new Vector3(0.8f, 0.8f, 1);
			}
			else
			{
				topName.FindChild("MarkB").gameObject.SetActive(false);
				topName.FindChild("MarkA").gameObject.SetActive(false);
			}

			topName.FindChild("name").GetComponent<UILabel>().text = string.Format("Lv.{0} {1}",
				SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.level, SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.nickname);

			togIndo.FindChild("Fame").GetComponent<UILabel>().text = SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.ReputationPoint.ToString();
			togIndo.FindChild("BP").GetComponent<UILabel>().text = SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.DuelScore.ToString();
			togIndo.FindChild("Like").GetComponent<UILabel>().text = SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.LikeCount.ToString();
			if (SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.IsBoforeDuelJoin)
			{
				togIndo.FindChild("DualRank").GetComponent<UILabel>().text = SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.DuelRank.ToString();
				if (LangData.lType == EUtil.Language.Korean) togIndo.FindChild("DualRank").GetComponent<UILabel>().text += LangData.Get("Text_1089");
				togIndo.FindChild("DualPercent").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_905"),
					SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.DuelPercent);
			}
			else
			{
				togIndo.FindChild("DualRank").GetComponent<UILabel>().text = "--";
				togIndo.FindChild("DualPercent").GetComponent<UILabel>().text = "--";
			}

			masterInfo = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.masterIndex).Value;
		}
		topName.FindChild("NationText").GetComponent<UILabel>().text = LangData.Get("Text_904");
		topName.FindChild("GuildText").GetComponent<UILabel>().text = LangData.Get("Text_28");
		togIndo.FindChild("LikeText").GetComponent<UILabel>().text = LangData.Get("Text_910");
		togIndo.FindChild("BPText").GetComponent<UILabel>().text = LangData.Get("Text_567");
		togIndo.FindChild("FameText").GetComponent<UILabel>().text = LangData.Get("Text_564");
		togIndo.FindChild("DualText").GetComponent<UILabel>().text = LangData.Get("Text_629");

		//마스터
		var masterInfoTr = Top.FindChild("MasterInfo");
		var passiveTr = masterInfoTr.FindChild("Passive");
		var activeTr = masterInfoTr.FindChild("Active");
		
		passiveTr.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_109");
		activeTr.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_106");
		
		//액티브
		if (masterInfo.ActiveSkillIndex1 != -1)
		{
			var sprite = activeTr.FindChild("SkillBox1").FindChild("Texture").GetComponent<UITexture>();
			sprite.gameObject.SetActive(true);
			obj = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.masterskillimage,
				masterInfo.ActiveSkillIcon1.ToString());
			sprite.mainTexture = obj;

			var skillInfo = SkillData.I.GetSkill(masterInfo.ActiveSkillIndex1);
			if (skillInfo != null)
			{
				activeTr.FindChild("SkillName1").GetComponent<UILabel>().text = LangData.Get(skillInfo.Value.SkillName);
				activeTr.FindChild("SkillText1").GetComponent<UILabel>().text = LangData.Get(skillInfo.Value.SkillContent);
			}
		}
		else
		{
			activeTr.FindChild("SkillBox1").FindChild("Texture").gameObject.SetActive(false);
			activeTr.FindChild("SkillSprite1").gameObject.SetActive(false);
			activeTr.FindChild("SkillName1").GetComponent<UILabel>().text = string.Empty;
			activeTr.FindChild("SkillText1").GetComponent<UILabel>().text = string.Empty;
		}

		if (masterInfo.ActiveSkillIndex2 != -1)
		{
			var sprite = activeTr.FindChild("SkillBox2").FindChild("Texture").GetComponent<UITexture>();
			sprite.gameObject.SetActive(true);
			obj = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.masterskillimage,
				masterInfo.ActiveSkillIcon2.ToString());
			sprite.mainTexture = obj;

			var skillInfo = SkillData.I.GetSkill(masterInfo.ActiveSkillIndex2);
			if (skillInfo != null)
			{
				activeTr.FindChild("SkillName2").GetComponent<UILabel>().text = LangData.Get(skillInfo.Value.SkillName);
				activeTr.FindChild("SkillText2").GetComponent<UILabel>().text = LangData.Get(skillInfo.Value.SkillContent);
			}
		}
		else
		{
			activeTr.FindChild("SkillBox2").FindChild("Texture").gameObject.SetActive(false);
			activeTr.FindChild("SkillSprite2").gameObject.SetActive(false);
			activeTr.FindChild("SkillName2").GetComponent<UILabel>().text = string.Empty;
			activeTr.FindChild("SkillText2").GetComponent<UILabel>().text = string.Empty;
		}

		//패시브
		for (var i = 0; i < 4; ++i)
		{
			var label = passiveTr.FindChild(string.Format("Skill{0}", i + 1)).GetComponent<UILabel>();
			if (masterInfo.Buffs[i] != -1)
			{
				var buffInfo = BuffData.I.GetBuffInfo(masterInfo.Buffs[i]).Value;
				label.text = LangData.GetBuff(buffInfo.Desc);
			}
			else
			{
				label.text = string.Empty;
			}
		}

		//그래프 및 랭크
		var tr = Center.FindChild("Class");

		tr.FindChild("Label0").GetComponent<UILabel>().text = LangData.Get("Text_99");
		tr.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_100");
		tr.FindChild("Label2").GetComponent<UILabel>().text = LangData.Get("Text_101");
		tr.FindChild("Label3").GetComponent<UILabel>().text = LangData.Get("Text_102");
		tr.FindChild("Label4").GetComponent<UILabel>().text = LangData.Get("Text_1179");

		masterInfoTr.FindChild("MasterInfoCloseBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_490");

		Bottom.FindChild("OneBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1193");
		Bottom.FindChild("TwoBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1194");
		Bottom.FindChild("ThreeBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1195");
	}

	/// <summary>
	/// Rebuilds everything that depends on iSelectTeam: the polygon, the hero models, the slot
	/// buttons, the rank, the leader skill text and, only once, the master model.
	/// </summary>
	void SetDeckData() {
		// Runs first so that myObject exists before the SetActive calls on it further down.
		SetValueInfo();
		ResetCharacter();
		for(int i=0; i<HeroBtn.Length; ++i) {
			HeroBtn[i].gameObject.SetActive(false);
		}

		int cnt = 0;

		UserManager.HeroInfo leaderHero = null;

		// Clears stale references so that empty slots read as null in ResetAni and OnDestroy.
		for (var k = 0; k < newHeros.Length; k++)
			newHeros[k] = null;
		
		if (isMyInfo)
		{
			for (int i=0; i<4; ++i) {
				// Asks for slot i of the currently selected deck and this team. A null result
				// means the slot is empty and its button stays hidden.
				UserManager.HeroInfo heroInfo = SingletonMono<Managers>.I.UserInfo.GetHero(CFunc.GetUICM().SelectDeck, iSelectTeam, i);
				if (heroInfo != null) {
					bool leader = SingletonMono<Managers>.I.UserInfo.CheckSlotLeaderMob(CFunc.GetUICM().SelectDeck, iSelectTeam, heroInfo.MobAccountID);
					if(leader) {
						leaderHero = heroInfo;
						leader = true;
					}

					MobData.MobInfo mobInfo = MobData.I.GetMobInfo(heroInfo.MobIndex).Value;
					newHeros[i] = CreateSlotUIHero(heroInfo.MobLevel, mobInfo.Index, (EUtil.MobSlot)(i+1), leader);
					// The model is named by its MobAccountID, and OnClick parses that name back to
					// find the hero.
					newHeros[i].name = heroInfo.MobAccountID.ToString();

					HeroBtn[i].gameObject.SetActive(true);
					cnt++;
				}
			}
		} else {
			// For another user, the slots come straight from the heros array of the selected team.
			// The leader is the hero whose MobAccountID matches leaderMobAccountID.
			for (int i=0; i<SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.deckInfos[iSelectTeam].heros.Length; ++i) {
				UserManager.HeroInfo heroInfo = SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.deckInfos[iSelectTeam].heros[i];
				if (heroInfo != null) {
					bool leader = false;
					if(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.deckInfos[iSelectTeam].leaderMobAccountID == heroInfo.MobAccountID) {
						leaderHero = heroInfo;
						leader = true;
					}
					
					MobData.MobInfo mobInfo = MobData.I.GetMobInfo(heroInfo.MobIndex).Value;
					newHeros[i] = CreateSlotUIHero(heroInfo.MobLevel, mobInfo.Index, (EUtil.MobSlot)(i+1), leader);
					newHeros[i].name = heroInfo.MobAccountID.ToString();
					
					HeroBtn[i].gameObject.SetActive(true);
					cnt++;
				}
			}
		}
		
		// With no heroes, the leader text, class label, rank sprite and polygon are hidden.
		if (cnt <= 0)
		{
			Bottom.FindChild("LeaderSkillDesc").gameObject.SetActive(false);
			Center.FindChild("Class").FindChild("class").gameObject.SetActive(false);
			Center.FindChild("Class").FindChild("rating").gameObject.SetActive(false);
			myObject.SetActive(false);
		}
		else
		{
			Bottom.FindChild("LeaderSkillDesc").gameObject.SetActive(true);
			Center.FindChild("Class").gameObject.SetActive(true);
			
			float fattack, fdefense, fer, fdodge, fluck;
			
			fattack = 0;
			fdefense = 0;
			fer = 0;
			fdodge = 0;
			fluck = 0;

			myObject.SetActive(true);

			if (isMyInfo) {
				SingletonMono<Managers>.I.UserInfo.GetAttributeTeamValue(CFunc.GetUICM().SelectDeck, iSelectTeam, out fattack, out fdefense, out fer, out fdodge, out fluck);
			} else {
				SingletonMono<Managers>.I.UserInfo.GetAttributeTeamValue(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData, iSelectTeam, out fattack, out fdefense, out fer, out fdodge, out fluck);
			}
			
			// The five team stats are turned into a rank sprite name, which is then sized to its
			// native pixels.
			string rank = CFunc.GetRank(fattack, fdefense, fer, fdodge, fluck);

			Center.FindChild("Class").FindChild("rating").gameObject.SetActive(true);
			Center.FindChild("Class").FindChild("rating").GetComponent<UISprite>().spriteName = rank;
			Center.FindChild("Class").FindChild("rating").GetComponent<UISprite>().MakePixelPerfect();

			Center.FindChild("Class").FindChild("class").gameObject.SetActive(true);
			Center.FindChild("Class").FindChild("class").GetComponent<UILabel>().text = "CLASS";

			// The leader skill text comes from the leader hero's LeaderSkillIndex buff. If no buff
			// is found, a fallback localized text is shown instead.
			var mobInfo = MobData.I.GetMobInfo(leaderHero.MobIndex);
			var buffInfo = BuffData.I.GetBuffInfo(mobInfo.Value.LeaderSkillIndex);
			if (buffInfo.HasValue)
			{
				Bottom.FindChild("LeaderSkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set(
					string.Format("{0} {1}", LangData.Get("Text_117"), LangData.GetBuff(buffInfo.Value.Desc)));
			}
			else
				Bottom.FindChild("LeaderSkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set(LangData.Get("Text_118"));
		}

		// 마스터
		if(!newMaster) {

			// The master model is built only while newMaster is empty. Switching teams keeps it
			// because the master does not depend on the team.
			MasterData.MasterInfo masterData;

			if (isMyInfo)
			{
				masterData = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.SelectMasterIndex).Value;
			}
			else
			{
				masterData = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.masterIndex).Value;
			}

			newMaster = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundle(EUtil.AssetBundleData.player, masterData.Resources);

			foreach(Transform tr in Point.FindChild("Master")) {
				DestroyImmediate(tr);
			}

			newMaster.transform.parent = Point.FindChild("Master");

			newMaster.GetComponent<Player>().UIInit(masterData.Resources, 0, masterData.Texture, string.Empty);

			// Moves the whole model hierarchy to the UI layer so it renders with the UI.
			CFunc.SetChildLayer(newMaster, LayerMask.NameToLayer("UI"));

			// 캐릭터 설정
			newMaster.transform.localScale = new Vector3(50f, 50f, 50f);
			// The collider is disabled so the model does not take clicks meant for the buttons.
			newMaster.GetComponent<CapsuleCollider>().enabled = false;
		}
	}
	
	/// <summary>
	/// Loads a hero model from the mob bundle and adds a UIHeroInfo label above it in slot
	/// eSlotNum. Returns null when the mob index is unknown.
	/// </summary>
	public GameObject CreateSlotUIHero(int level, int iMobIndex, EUtil.MobSlot eSlotNum, bool leader) {
		var mobInfo = MobData.I.GetMobInfo(iMobIndex);

		if (mobInfo.HasValue == false) return null;

		GameObject newMaster =
			SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundle(EUtil.AssetBundleData.mob,
				mobInfo.Value.imageName);
		newMaster.tag = "MyMob";
		CFunc.SetChildLayer(newMaster, LayerMask.NameToLayer("UI"));
		// 파티클 끄기.
		foreach(ParticleSystem ps in newMaster.GetComponentsInChildren<ParticleSystem>()) {
			// Deactivating particle objects keeps effects from playing in the profile view.
			ps.gameObject.SetActive(false);
		}
		
		var inst = (GameObject)Instantiate( Resources.Load("UI/UIHeroInfo", typeof(GameObject)), Vector3.zero, Quaternion.identity);

		const string sTextobjName = "UIHeroInfo";

		// Slots are 1-based and point children are 0-based. For example, SetDeckData's i = 2
		// passes MobSlot 3, which becomes child "2".
		int _eSlotNum = (int)eSlotNum - 1;

		// The model is parented before the label, so in a slot that ResetCharacter emptied it
		// becomes child 0, which OnClick relies on.
		newMaster.transform.parent = Point.FindChild(_eSlotNum.ToString());
		inst.name = sTextobjName;
		inst.transform.parent = Point.FindChild(_eSlotNum.ToString());
		inst.gameObject.transform.localPosition = Vector3.zero;
		inst.gameObject.transform.localScale = Vector3.one;
		// Passes the model, 210, the localized name, rating, level and the leader flag to the
		// label.
		inst.GetComponent<UIHeroInfo>().Init(newMaster, 210f, LangData.Get( mobInfo.Value.Name), mobInfo.Value.Rating, level, true, leader);
		// Tilts the label 25 degrees about X.
		inst.transform.localRotation = Quaternion.Euler(new Vector3(25, 0, 0));
		
		newMaster.transform.localPosition = Vector3.zero;
		newMaster.GetComponent<Body>().UISetup(false, eSlotNum, mobInfo.Value, level, true);
		newMaster.GetComponent<Body>().AnimCtrl.PlayOrder(EUtil.EOrderType.Stand);
		newMaster.transform.localScale = new Vector3(40f, 40f, 40f);
		newMaster.GetComponent<CapsuleCollider>().enabled = false;
		return newMaster;
	}

	/// <summary>
	/// Puts the master into "BattleStand" and every existing hero back to Stand, skipping null
	/// slots.
	/// </summary>
	void ResetAni() {
		newMaster.GetComponent<Player>().SetAni("BattleStand");
		for (int i = 0; i < newHeros.Length; i++) {
			if(newHeros[i] != null) {
				newHeros[i].GetComponent<Body>().AnimCtrl.PlayOrder(EUtil.EOrderType.Stand);
			}
		}
	}

	void SetBtnImage() {
		for (int i=0; i<Btns.Length; ++i) {
			// Disables only the button of the current team. For example, iSelectTeam 1 disables
			// Btns[1] and enables the others.
			Btns[i].GetComponent<UIButton>().isEnabled = (iSelectTeam == i) ? false : true;
		}
	}

	/// <summary>
	/// Each team button sets iSelectTeam. For the local user it also saves that team for the
	/// current BattleDeck, and then it refreshes the buttons and the deck.
	/// </summary>
	public void OnBtnClick() {
		if (UIButton.current.name.Equals("OneBtn")) {
			iSelectTeam = 0;
			if(isMyInfo) {
				CFunc.GetOption().SaveBattleDeckTeam(CFunc.GetOption().BattleDeck, 0);
			}
			
			SetBtnImage();
			SetDeckData();
		} else if (UIButton.current.name.Equals("TwoBtn")) {
			iSelectTeam = 1;
			if(isMyInfo) {
				CFunc.GetOption().SaveBattleDeckTeam(CFunc.GetOption().BattleDeck, 1);
			}
			
			SetBtnImage();
			SetDeckData();
		} else if (UIButton.current.name.Equals("ThreeBtn")) {
			iSelectTeam = 2;
			if(isMyInfo) {
				CFunc.GetOption().SaveBattleDeckTeam(CFunc.GetOption().BattleDeck, 2);
			}

			SetBtnImage();
			SetDeckData();
		} else if (UIButton.current.name.Equals("MasterInfoCloseBtn")) {
			MasterInfoShow(false);
		}
	}

	/// <summary>
	/// The master panel and the deck view are shown as complementary sets: stats, bottom bar,
	/// class, polygon and "play_info2" are visible only when the master panel is hidden.
	/// </summary>
	void MasterInfoShow(bool isShow) {
		isShowMasterInfo = isShow;
		Top.FindChild("Infos").gameObject.SetActive(!isShow);
		Bottom.gameObject.SetActive(!isShow);
		Center.FindChild("Class").gameObject.SetActive(!isShow);

		Top.FindChild("MasterInfo").gameObject.SetActive(isShow);
		myObject.SetActive(!isShow);

		if(play_info2 == null) {
			play_info2 = GameObject.Find("3DUI").transform.FindChild("player_info").FindChild("play_info2").gameObject;
		}
		play_info2.SetActive(!isShow);
	}

	public void OnClick() {
		// Slot and master buttons are ignored while the master panel is open.
		if (isShowMasterInfo) return;

		if (UIButton.current.name.Equals("Btn0")) {
			// Reads the MobAccountID from the name of the slot's first child, the hero model.
			int nHeroIndex = int.Parse((Point.FindChild("0").GetChild(0).transform.gameObject).name);
			if(isMyInfo) {
				// The local user's hero is looked up by account id. Another user's hero is
				// searched in the selected team through GetHero.
				UserManager.HeroInfo hero = SingletonMono<Managers>.I.UserInfo.GetHero(nHeroIndex);
				UIPopupInfo.SetActive(true, UIPopupInfo.InfoState.My, UICardList.SlotState.UserInfo, 0, iSelectTeam, hero);
			} else {
				UserManager.HeroInfo hero = GetHero(nHeroIndex);
				UIPopupInfo.SetActive(true, UIPopupInfo.InfoState.Other, UICardList.SlotState.UserInfo, 0, iSelectTeam, hero);
			}
		} else if (UIButton.current.name.Equals("Btn1")) {
			int nHeroIndex = int.Parse((Point.FindChild("1").GetChild(0).transform.gameObject).name);
			if(isMyInfo) {
				UserManager.HeroInfo hero = SingletonMono<Managers>.I.UserInfo.GetHero(nHeroIndex);
				UIPopupInfo.SetActive(true, UIPopupInfo.InfoState.My, UICardList.SlotState.UserInfo, 0, iSelectTeam, hero);
			} else {
				UserManager.HeroInfo hero = GetHero(nHeroIndex);
				UIPopupInfo.SetActive(true, UIPopupInfo.InfoState.Other, UICardList.SlotState.UserInfo, 0, iSelectTeam, hero);
			}
		} else if (UIButton.current.name.Equals("Btn2")) {
			int nHeroIndex = int.Parse((Point.FindChild("2").GetChild(0).transform.gameObject).name);
			if(isMyInfo) {
				UserManager.HeroInfo hero = SingletonMono<Managers>.I.UserInfo.GetHero(nHeroIndex);
				UIPopupInfo.SetActive(true, UIPopupInfo.InfoState.My, UICardList.SlotState.UserInfo, 0, iSelectTeam, hero);
			} else {
				UserManager.HeroInfo hero = GetHero(nHeroIndex);
				UIPopupInfo.SetActive(true, UIPopupInfo.InfoState.Other, UICardList.SlotState.UserInfo, 0, iSelectTeam, hero);
			}
		} else if (UIButton.current.name.Equals("Btn3")) {
			int nHeroIndex = int.Parse((Point.FindChild("3").GetChild(0).transform.gameObject).name);
			if(isMyInfo) {
				UserManager.HeroInfo hero = SingletonMono<Managers>.I.UserInfo.GetHero(nHeroIndex);
				UIPopupInfo.SetActive(true, UIPopupInfo.InfoState.My, UICardList.SlotState.UserInfo, 0, iSelectTeam, hero);
			} else {
				UserManager.HeroInfo hero = GetHero(nHeroIndex);
				UIPopupInfo.SetActive(true, UIPopupInfo.InfoState.Other, UICardList.SlotState.UserInfo, 0, iSelectTeam, hero);
			}
		} else if (UIButton.current.name.Equals("MasterBtn")) {
			MasterInfoShow(true);
		}
	}

	/// <summary>
	/// Does a linear search of the other user's selected team by MobAccountID, skipping null slots,
	/// and returns null when there is no match.
	/// </summary>
	UserManager.HeroInfo GetHero(int MobAccountID) {
		for(int i=0; i<SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.deckInfos[iSelectTeam].heros.Length; ++i) {
			if(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.deckInfos[iSelectTeam].heros[i] != null && MobAccountID == SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.deckInfos[iSelectTeam].heros[i].MobAccountID) {
				return SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.deckInfos[iSelectTeam].heros[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Replaces the stat polygon with one built from the selected team's five stats.
	/// </summary>
	void SetValueInfo()
	{
		if(myObject != null) {
			DestroyImmediate(myObject);
		}

		float fattack, fdefense, fer, fdodge, fluck;
		
		fattack = 0;
		fdefense = 0;
		fer = 0;
		fdodge = 0;
		fluck = 0;

		if (isMyInfo) {
			SingletonMono<Managers>.I.UserInfo.GetAttributeTeamValue(CFunc.GetUICM().SelectDeck, iSelectTeam, out fattack, out fdefense, out fer, out fdodge, out fluck);
		} else {
			SingletonMono<Managers>.I.UserInfo.GetAttributeTeamValue(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData, iSelectTeam, out fattack, out fdefense, out fer, out fdodge, out fluck);
		}


		// A fresh object is created every call; the old one was destroyed above.
		myObject = new GameObject();
		myObject.name = "PolygonTeamSetting";

		

		Mesh newMesh = new Mesh ();

		MeshFilter MeshF = myObject.AddComponent<MeshFilter>();
		MeshRenderer MeshR = myObject.AddComponent<MeshRenderer>();

		newMesh = CFunc.CreateMesh(0, fattack,fdefense,fer,fdodge,fluck);

		// The material is loaded from the Resources path built by CFunc.SetString.
		Material newMaterial = Resources.Load(CFunc.SetString("Material/uivalue")) as Material;

		MeshR.material = newMaterial;
		MeshF.mesh = newMesh;

		// The polygon is attached under the scene object "InfoValue", then offset and turned 180
		// degrees about Y.
		myObject.transform.parent = GameObject.Find("InfoValue").transform;
		myObject.transform.localPosition = new Vector3 (29.75f, -3.1f,-2);
		myObject.transform.localRotation = Quaternion.Euler (0.0f,180.0f,0.0f);
	}

	/// <summary>
	/// Returns false when it only closed the master panel, and true when that panel was not open.
	/// </summary>
	public bool Back() {
		if(isShowMasterInfo) {
			MasterInfoShow(false);
			return false;
		}

		return true;
	}
}
