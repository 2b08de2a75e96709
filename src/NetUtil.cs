/*
 * Holds static build settings, key strings and server settings, and builds URLs from them. The
 * data, bundle and banner getters return http URLs built from host, port, directory, platform type
 * and build number. GetZip returns a socket.io websocket address on the game server. GameServerIP
 * and GameDataIP replace hosts at run time, and GameDataIP moves the data, bundle and banner hosts
 * together.
 */
using UnityEngine;


public static class NetUtil
{
    // buildinfo
    public static string buildVersion = string.Empty;
    public static string buildVersionNum = "121";
    public static bool exclusiveVersion = false;

    /// <summary>
    /// passKey2, encKey, encSalt and szVersion feed DataEncryptor's password and Rijndael routines,
    /// so changing them changes what passEncrypt1, eData and dData produce.
    /// </summary>
    public static string passKey1 = "PASS_KEY_1_PLACEHOLDER";
    public static string passKey2 = "PASS_KEY_2_PLACEHOLDER";
    public static string encKey = "ENC_KEY_PLACEHOLDER_0000000000000";
    public static string encSalt = "ENC_IV_PLACEHLDR";
    public static string szVersion = "1.0.8";

    public static string s_localurl = string.Empty;
    public static string szBundleVersion = "108";
    public static string s_reviewurl = "https://play.google.com/store/apps/details?id=com.qualavio.hexmonwar";

    public static string pType = "aos";

    public static string patchServerIP = "patchhost.example";
    public static string patchServerPort = "80";
    public static string patchServerDirectory = "hexmonwarconfig";

    public static string gameServerIP = "gamehost.example";
    public static string gameServerPort = "8880";

    public static string dataServerIP = "gamehost.example";
    public static string dataServerPort = "80";
    public static string dataDirectory = "hexmonwardata";

    public static string bundleServerIP = "gamehost.example";
    public static string bundleServerPort = "80";

    public static string bannerServerIP = "gamehost.example";
	public static string bannerDirectory = "hexmonwarbanner";
	public static string bannerServerPort = "80";

    /// <summary>
    /// Built once by the static initializer from the fields above, which run in textual order.
    /// Later host or port changes do not update this field, unlike the getters below, which rebuild
    /// on each call.
    /// </summary>
    public static string s_patchURL = "http://" + patchServerIP + ":" + patchServerPort + "/" + patchServerDirectory + "/" + buildVersionNum + "/";


    public static void GameServerIP(string ip, string port)
    {
        gameServerIP = ip;
        gameServerPort = port;

        Debug.Log(ip + " - " + port);
    }

    public static void GameDataIP(string ip)
    {
        dataServerIP = ip;
        bundleServerIP = ip;
		bannerServerIP = ip;
    }


    public static string GetData()
    {
        // With pType "aos" and build "121" the path ends in "/hexmonwardata/aos/121/data/";
        // GetBundle differs only in the host and the "/bundle/" ending.
        string s_datapath = "http://" + dataServerIP + ":" + dataServerPort + "/" + dataDirectory + "/" + pType + "/" + buildVersionNum + "/data/";
        return s_datapath;
    }

    public static string GetBundle()
    {
        string s_bundlepath = "http://" + bundleServerIP + ":" + bundleServerPort + "/" + dataDirectory + "/" + pType + "/" + buildVersionNum + "/bundle/";
        return s_bundlepath;
    }

    public static string GetZip()
    {
        string s_zippath = "ws://" + gameServerIP + ":" + gameServerPort + "/socket.io/?EIO=4&transport=websocket";
        return s_zippath;
    }

	public static string GetBanner()
	{
		string s_zippath = "http://" + bannerServerIP + ":" + bannerServerPort + "/" + bannerDirectory + "/" + pType + "/" + buildVersionNum + "/";
		return s_zippath;
	}
}
