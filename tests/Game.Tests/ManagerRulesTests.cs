using System.Collections.Generic;
using GameServer;
using SocketIO;
using Soomla.Store;
using UnityEngine;
using Xunit;

// The shop, mail and guild managers as their screens and reply handlers use them.
public class ManagerRulesTests : IClassFixture<ServerFixture>
{
	public ManagerRulesTests(ServerFixture f) { f.BootToLogin(); }

	static void Recv(System.Action<SocketIOEvent> handler, string name, string json) { handler(new SocketIOEvent(name, new SocketJSONObject(json))); }

	[Fact]
	public void PurchaseIsSentOnlyWhenTheStoreTakesThePayment()
	{
		List<string> seen = new List<string>();
		GameServerHost.Log = l => { lock (seen) seen.Add(l); };
		try
		{
			Assert.True(ServerFixture.Until(() => CFunc.isConnecting));
			// One product with a market id and its Play Store price, as the title loading passes the tables; then the store catalog.
			Managers.I.Loader.ArraySet(EUtil.DataType.ProductData, "<system>\n<body ProductIndex=\"0\" Name=\"Product_0\" Product_ID=\"gem_pack_1\" ShopCategory=\"1\" RecommendIndex=\"0\" ProductType=\"1\" RefIndex=\"0\" Quantity=\"100\" BonusQuantity=\"0\" SaleStatus=\"1\" StartSales=\"\" EndSales=\"\" ConstraintType=\"0\" ConstraintValues=\"0\" ConstraintResetCycle=\"0\" FreePurchaseCycle=\"0\" DecoType=\"0\" Icon=\"i\" Desc0=\"\" Desc1=\"\"/>\n</system>");
			Managers.I.Loader.ArraySet(EUtil.DataType.ProductPrice, "<system>\n<body ProductIndex=\"0\" MarketType=\"" + (int)EUtil.MarketType.PlayStore + "\" MoneyType=\"0\" SellPrice=\"1\"/>\n</system>");
			Managers.I.ShopMgr.SetupShop();
			Assert.True(ServerFixture.Until(() => Managers.I.ShopMgr.isLoaded, 2f));
			string item = StoreInfo.CurrencyPacks[0].ItemId;
			// UIBuyZemPopup's buy: unpaid, the overlay goes and nothing reaches the server.
			Managers.I.ShopMgr.RequestBuy(item);
			Assert.True(UILoading.GetActive());
			ServerFixture.Until(() => false, 0.5f);
			Assert.False(UILoading.GetActive());
			// Paid: the receipt goes to the server, which grants the product.
			StoreStandIn.NextPurchaseSucceeds = true;
			Managers.I.ShopMgr.RequestBuy(item);
			Assert.True(ServerFixture.Until(() => { lock (seen) return seen.Exists(l => l.Contains("<- buyproduct_inapp [")); }, 5f));
			lock (seen) Assert.Single(seen, l => l.Contains("<- buyproduct_inapp ["));
		}
		finally { GameServerHost.Log = null; }
	}

	static string Post(int index, int type, string extra)
	{
		return "{\"Index\":" + index + ",\"PostType\":" + type + ",\"TitleType\":0,\"Title\":\"t\",\"RemainTime\":3600,\"IsUnLimitPost\":0" + extra + "}";
	}

	[Fact]
	public void TakenGiftsLeaveTheMailboxAndTheNewMarkFollows()
	{
		// The top bar redraws the level and master portrait from their tables when rewards come in.
		Managers.I.UserInfo.UserLevel = Managers.I.UserInfo.SelectMasterIndex = 1;
		UserLevelupData.Delete();
		MasterData.Delete();
		Managers.I.Loader.ArraySet(EUtil.DataType.User_LevelUpEXPData, "<system>\n<body Index=\"1\" UserLevel=\"1\" RequireEXP=\"100\" TotalActionPoint=\"10\" TeamCost=\"3\"/>\n</system>");
		Managers.I.Loader.ArraySet(EUtil.DataType.MasterData, "<system>\n<body MasterIndex=\"1\" MasterName=\"m\" MasterType=\"0\" ActiveSkill1Index=\"-1\" ActiveSkill1Count=\"0\" ActiveSkill1Icon=\"0\" ActiveSkill2Index=\"-1\" ActiveSkill2Count=\"0\" ActiveSkill2Icon=\"0\" PassiveSkill1Index=\"-1\" PassiveSkill2Index=\"-1\" PassiveSkill3Index=\"-1\" PassiveSkill4Index=\"-1\" Description=\"d\" Resources=\"m\" Texture=\"m\" Head=\"h\" Glove=\"g\" Bust=\"b\" Dialogue_1=\"t\" Dialogue_2=\"t\" Status=\"0\" BuyPrice=\"0\" MoneyType=\"0\" />\n</system>");
		string gift = ",\"GiftType1\":" + (int)EUtil.RewardType.Gold + ",\"GiftSubIndex1\":0,\"GiftValue1\":100";
		string notice = ",\"Note\":\"n\",\"IsGetGift\":0" + gift + ",\"GiftType2\":-1,\"GiftType3\":-1,\"GiftType4\":-1,\"GiftType5\":-1";
		Recv(Managers.I.Web.RevPostList, "postlist", "{\"e\":0,\"FriendShipMailLastIndex\":0,\"RandomMailLastIndex\":0,\"GiftMailLastIndex\":6,\"NoticeMailLastIndex\":9,\"GetFriendshipPointOfTotay\":0,"
			+ "\"GiftPostList\":[" + Post(5, (int)EUtil.MailPostType.Gift, gift) + "," + Post(6, (int)EUtil.MailPostType.Gift, gift) + "],"
			+ "\"NoticePostList\":[" + Post(9, (int)EUtil.MailPostType.Notice, notice) + "]}");
		MailManager mail = Managers.I.MailMgr;
		string taken = "{\"e\":0,\"IsRandomBox\":0,\"RewardList\":[{\"Type\":" + (int)EUtil.RewardType.Gold + ",\"SubIndex\":0,\"Value\":100,\"ReceiveType\":0}],\"ChangeList\":[],";
		// A gift post goes once taken; the mark stays while gifts are left.
		Recv(Managers.I.Web.RevGetPostGift, "getpostgift", taken + "\"DelPostIndex\":5,\"PostType\":" + (int)EUtil.MailPostType.Gift + "}");
		Assert.Equal(new[] { 6 }, mail.giftPost.ConvertAll(p => p.Index));
		Assert.True(Managers.I.UserInfo.IsNewPost);
		Recv(Managers.I.Web.RevGetPostGift, "getpostgift", taken + "\"DelPostIndex\":6,\"PostType\":" + (int)EUtil.MailPostType.Gift + "}");
		Assert.Empty(mail.giftPost);
		Assert.True(Managers.I.UserInfo.IsNewPost);
		// A notice stays readable with its gift taken, and then nothing is new.
		Recv(Managers.I.Web.RevGetPostGift, "getpostgift", taken + "\"DelPostIndex\":9,\"PostType\":" + (int)EUtil.MailPostType.Notice + "}");
		Assert.True(mail.GetNoticePost(9).IsGetGift);
		Assert.False(Managers.I.UserInfo.IsNewPost);
	}

	[Fact]
	public void HandingTheGuildOverMakesTheOtherMemberMaster()
	{
		LangData.Set("Text_314", "Master");
		LangData.Set("Text_315", "Vice master");
		GuildManager g = Managers.I.Guild;
		Managers.I.UserInfo.AccountID = 1001;
		g.MyGuild._guildUsers.Add(new GuildManager.GuildUserInfo { AccountID = 1001, Grade = GuildManager.GuildMyPosition.Leader });
		g.MyGuild._guildUsers.Add(new GuildManager.GuildUserInfo { AccountID = 1002, Grade = GuildManager.GuildMyPosition.JointLeader });
		Assert.True(g.CheckGuildMaster());
		// UIGuildInfo's grade buttons step one grade up or down from the member's grade.
		Assert.Equal("Master", g.GetGuildMyPositionString(g.GetGuildPosition(1002) + 1));
		// The appointguildgrade reply of the master entrust (type 2: no screen to refresh).
		Recv(Managers.I.Web.RevAppointguildgrade, "appointguildgrade", "{\"e\":0,\"type\":2,\"d\":[{\"guildindex\":3,\"accountid\":1001,\"grade\":" + (int)GuildManager.GuildMyPosition.JointLeader
			+ ",\"tagetaccountid\":1002,\"targetgrade\":" + (int)GuildManager.GuildMyPosition.Leader + "}]}");
		Assert.False(g.CheckGuildMaster());
		Assert.Equal("Vice master", g.GetGuildMyPositionString(g.GetGuildMyPosition()));
		Assert.Equal(GuildManager.GuildMyPosition.Leader, g.GetGuildPosition(1002));
		// Someone not in the guild counts as the lowest grade.
		Assert.Equal(GuildManager.GuildMyPosition.Recon, g.GetGuildPosition(4242));
	}
}
