// Stand-in for the Google Analytics V4 plug-in (GoogleAnalyticsV4 component, global namespace): each hit is
// written to the log.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public string bundleVersion;

	public void LogScreen(string title)
	{
		Debug.Log("GoogleAnalytics stand-in: screen " + title);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Debug.Log("GoogleAnalytics stand-in: event " + eventCategory + "/" + eventAction + " " + eventLabel + " = " + value);
	}

	public void LogItem(string transID, string name, string sku, string category, double price, long quantity)
	{
		Debug.Log("GoogleAnalytics stand-in: item " + transID + " " + name + " sku " + sku + " category " + category + " price " + price + " x" + quantity);
	}
}
