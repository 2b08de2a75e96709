// Stand-in for the Tapjoy plug-in (namespace TapjoyUnity): event tracking writes what it is given to the log;
// offerwall placements answer "no ad available" (RequestContent raises TJPlacement.OnRequestFailure next frame).
using System;
using UnityEngine;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static void TrackEvent(string name, long value)
		{
			Debug.Log("Tapjoy stand-in: TrackEvent " + name + " = " + value);
		}

		public static void TrackEvent(string category, string name, string parameter1, string parameter2,
			string value1Name, long value1, string value2Name, long value2, string value3Name, long value3)
		{
			Debug.Log("Tapjoy stand-in: TrackEvent " + category + "/" + name + " " + parameter1 + " " + parameter2 + " "
				+ value1Name + "=" + value1 + " " + value2Name + "=" + value2 + " " + value3Name + "=" + value3);
		}

		public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId)
		{
			Debug.Log("Tapjoy stand-in: TrackPurchase " + productId + " " + productPrice + " " + currencyCode + " " + campaignId);
		}
	}

	public class TJPlacement
	{
		public static event Action<TJPlacement, string> OnRequestFailure;
		/// <summary>
		/// Never raised in this stub, because RequestContent always fails. Tapjoy raises it once a
		/// placement's content has loaded.
		/// </summary>
		public static event Action<TJPlacement> OnContentReady;

		readonly string name;

		TJPlacement(string name)
		{
			this.name = name;
		}

		public static TJPlacement CreatePlacement(string placementName)
		{
			return new TJPlacement(placementName);
		}

		public string GetName() { return name; }

		public void RequestContent()
		{
			Debug.Log("Tapjoy stand-in: RequestContent " + name + " -> no ad available");
			Engine.Post(() => { if (OnRequestFailure != null) OnRequestFailure(this, "no ad available"); });
		}

		public void ShowContent()
		{
			Debug.Log("Tapjoy stand-in: ShowContent " + name + " -> no content");
		}
	}
}
