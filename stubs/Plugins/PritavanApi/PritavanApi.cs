// Stand-in for the coupon service client PritavanApi (global namespace): no coupon is known here, so every
// code gets a failure reply {"result":"fail","code":"none"} (the fields UIInputPopup reads). The vendor's own
// error codes are unknown, so the code is one the client has no special text for (its generic message).
using UnityEngine;

public static class PritavanApi
{
	public static string getBonus(string code)
	{
		Debug.Log("PritavanApi stand-in: getBonus " + code + " -> unknown coupon");
		return "{\"result\":\"fail\",\"code\":\"none\"}";
	}
}
