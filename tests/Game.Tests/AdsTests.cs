/*
 * Each test starts a fresh player through the shared ServerFixture, drives the client's AdsMgr or
 * Web calls, and checks the popup shown, the client's totals and the account the fixture's server
 * keeps. Replies arrive later, so checks wait on ServerFixture.Until with a condition and a time
 * limit.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Rewarded videos, partner-app offers and the Tapjoy placements. No ad is available unless the test's own
// call makes the IronSource stand-in reward a video; the partner list is empty, so the test sends the clicks.
public class AdsTests : IClassFixture<ServerFixture>
{
	const string Reward = "UI/UIChild/UIRewardPopup/";
	readonly ServerFixture f;
	public AdsTests(ServerFixture f) { this.f = f; }

	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }
	int ServerGold { get { return f.Host.State.Accounts[Managers.I.UserInfo.AccountID].Gold; } }

	[Fact]
	public void AWatchedVideoIsPaidAndNoVideoPaysNothing()
	{
		f.NewPlayerInVillage("Viewer", 2, 100);
		Managers.I.AdsMgr.ShowVideo(AdsManager.AdsZoneType.NormalDungeon);
		// Without NextVideoRewarded no popup may appear within two seconds and gold stays at the
		// starting 100; after one rewarded video, 100 + 100 = 200 on both client and server.
		Assert.False(ServerFixture.Until(() => UIRewardPopup.GetActive(), 2f));
		Assert.Equal(100, ServerGold);
		IronSourceStandIn.NextVideoRewarded = true;
		Managers.I.AdsMgr.ShowVideo(AdsManager.AdsZoneType.NormalDungeon);
		Assert.True(ServerFixture.Until(() => UIRewardPopup.GetActive() && Label(Reward + "Grid/Reward0/Result") == "Gold x 100"));
		Assert.Equal(200, Managers.I.UserInfo.Gold);
		Assert.Equal(200, ServerGold);
	}

	[Fact]
	public void PartnerAppIsPaidOnce()
	{
		f.NewPlayerInVillage("Partner", 2);
		Managers.I.Web.SendClickCrossShock("partner1");
		Managers.I.Web.SendRewardCrossShock(1);
		Assert.True(ServerFixture.Until(() => UIRewardPopup.GetActive() && Label(Reward + "Grid/Reward0/Result") == "Jalsanix x 20"));
		Assert.Equal(20, Managers.I.UserInfo.Jalsanix);
		ServerFixture.Click(Reward + "OkBtn");
		// A second claim for the same partner raises the plain popup instead, and the server keeps
		// only the first 20 Jalsanix.
		Managers.I.Web.SendRewardCrossShock(1);
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("There is no reward to receive.", Label("UI/UIChild/UIPopup/Label2"));
		Assert.Equal(20, f.Host.State.Accounts[Managers.I.UserInfo.AccountID].Jalsanix);
	}

	[Fact]
	public void TheLoginPlacementFindsNoContent()
	{
		TextWriter out0 = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		// Until with a condition never met just lets one second pass so the login placement can
		// log its answer; finally restores the console even if setup throws.
		try { f.NewPlayerInVillage("Offerwall", 2); ServerFixture.Until(() => false, 1f); }
		finally { Console.SetOut(out0); }
		Assert.Contains("Tapjoy Login => no ad available", log.ToString());
	}
}
