using System.IO;
using System.Linq;
using System.Text;
using SocketIO;
using UnityEngine;
using Xunit;

// The rules of CFunc as the screens and reply handlers use them.
public class CoreRulesTests : IClassFixture<ServerFixture>
{
	public CoreRulesTests(ServerFixture f) { f.BootToLogin(); }

	// An active label anywhere in the scene that shows text.
	public static bool Shows(string text)
	{
		return Engine.Roots.Any(r => r.activeInHierarchy && r.GetComponentsInChildren<UILabel>().Any(l => l.gameObject.activeInHierarchy && l.text == text));
	}

	[Fact]
	public void RemainingTimesReadAsTheirLabelsMeanThem()
	{
		// The month pass info box (UIMonthListener, pressed): days, then hh:mm:ss.
		Managers.I.UserInfo.MonthRemainTime = 2 * 86400 + 3 * 3600 + 4 * 60 + 5.7f;
		GameObject month = (GameObject)Object.Instantiate(Resources.Load("UI/UIMonthListener"));
		UICamera.Notify(month, "OnPress", true);
		Assert.Equal(LangData.Get("Text_29") + ": 2d 03:04:05", month.transform.Find("infobox/Label1").GetComponent<UILabel>().text);
		// Action point refill and play times (type 0) always show hours; shop and raid timers (type 1) drop them under an hour.
		Assert.Equal("00:05:00", CFunc.SecToFullTime(300));
		Assert.Equal("05:00", CFunc.SecToFullTime(300, 1));
		Assert.Equal("25:00:01", CFunc.SecToFullTime(90001, 1));
		// Mail keep time: days and hours, or hours and minutes on the last day.
		Assert.Equal("6d 23h", CFunc.SecToFullTime2(6 * 86400 + 23 * 3600 + 59 * 60));
		Assert.Equal("5h 30m", CFunc.SecToFullTime2(5 * 3600 + 30 * 60));
		// UIPvpBattle: the time left of the duel season (days long; 0 = ended).
		Assert.Equal("7d 00:00:00", CFunc.SecToFullTime3(7 * 86400));
		Assert.Equal("00:00:00", CFunc.SecToFullTime3(-5));
	}

	[Fact]
	public void ServerErrorCodeShowsItsTextFromTheErrorTable()
	{
		// Rows of Text_Error_<lang>.csv go through CSVParser as DataTableLoader.DownloadCSV passes them.
		Assert.True(CSVParser.LoadFile(EUtil.CSVType.Text_Error, Encoding.UTF8.GetBytes("990001,That hero is busy@@ try later\n")));
		CFunc.Loading(true);
		Managers.I.Web.RevSlotChange(new SocketIOEvent("slotchange", new SocketJSONObject("{\"e\":990001}")));
		Assert.True(Shows("That hero is busy, try later"));
		Assert.False(UILoading.GetActive());
	}

	[Fact]
	public void TextTablesAreFetchedUnderTheLanguageSuffix()
	{
		// LangData.Init names the files Text_*_<suffix>; the server hands data/Text_UI_EN.csv for English.
		string[] row = File.ReadAllLines(Path.Combine(ServerFixture.Root, "data", "Text_UI_EN.csv"))[0].Split(',');
		LangData.Init(EUtil.Language.English);
		Assert.True(ServerFixture.Until(() => Managers.I.ReadData.Text_UI && Managers.I.ReadData.Text_Error, 10f));
		Assert.Equal(row[1].Replace("@@", ","), LangData.Get(row[0]));
	}

	[Fact]
	public void ScreensOpenUnderTheHudAndLeaveWithIt()
	{
		// UILoading.SetActive makes its screen and attaches it with UIChildAttach, as the other screens do.
		CFunc.Loading(true);
		Transform loading = UILoading.GetInst().transform;
		Assert.Equal("UIChild", loading.parent.name);
		Assert.Same(CFunc.GetHUD().transform, loading.root);
		Assert.Equal(Vector3.one, loading.localScale);
		// A scene change drops every screen under the HUD, the HUD itself stays.
		CFunc.DeleteUIChild();
		Engine.Frame();
		Assert.False(UILoading.GetActive());
		Assert.Equal(0, CFunc.GetHUDChild("UIChild").transform.childCount);
		Assert.NotNull(CFunc.GetHUD());
	}
}
