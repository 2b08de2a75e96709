/*
 * Asks Tapjoy for the content of a named placement and shows it as soon as it is ready. Initialize
 * must run before any request so that the ready and failure handlers are attached.
 */
using UnityEngine;
using TapjoyUnity;

// Tapjoy placements shown at game moments (login, tutorial end, shop, dungeon entry, results).
public class TapjoyManager : MonoBehaviour
{
	public virtual void Initialize()
	{
		// Removing a handler before adding it keeps each static handler attached once, even if
		// Initialize runs again.
		TJPlacement.OnContentReady -= OnContentReady;
		TJPlacement.OnContentReady += OnContentReady;
		TJPlacement.OnRequestFailure -= OnRequestFailure;
		TJPlacement.OnRequestFailure += OnRequestFailure;
	}

	public void RequestTapJoyQuest(PlacementEnum placement)
	{
		RequestTapJoyRequest(placement.ToString());
	}

	public void RequestTapJoyRequest(string placementName)
	{
		TJPlacement placement = TJPlacement.CreatePlacement(placementName);
		placement.RequestContent();
	}

	static void OnContentReady(TJPlacement placement)
	{
		placement.ShowContent();
	}

	static void OnRequestFailure(TJPlacement placement, string error)
	{
		Debug.Log("Tapjoy " + placement.GetName() + " => " + error);
	}
}
