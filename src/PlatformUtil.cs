using UnityEngine;
using System;
using System.Globalization;
using System.IO;

/// <summary>
/// Bridge to the device: local pushes, the store page, achievements, the device id and
/// country, and the sign-out of the platform account.
/// </summary>
public static class PlatformUtil
{
    // Local pushes are scheduled by the device; here they are only logged.
    public static void ActionPointLocalPush()
    {
        Debug.Log("[LocalPush] action point full");
    }

    public static void FreePurchaseLocalPush(int remainSec)
    {
        Debug.Log("[LocalPush] free purchase in " + remainSec + "s");
    }

    public static void GiftLocalPush()
    {
        Debug.Log("[LocalPush] gift");
    }

    public static void OpenPlayStore(string url)
    {
        Application.OpenURL(url);
    }

    // Achievements are reported only while signed in to the platform (callers check
    // Social.localUser.authenticated), so these only log.
    public static void IncrementAchievement(string id)
    {
        Debug.Log("[Achievement] increment " + id);
    }

    public static void ReportProgress(string id)
    {
        Debug.Log("[Achievement] progress " + id);
    }

    /// <summary>
    /// A device id made once and kept in the preferences.
    /// </summary>
    public static string GetUDID()
    {
        string udid = PlayerPrefs.GetString("UDID", string.Empty);
        if (udid == string.Empty)
        {
            udid = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString("UDID", udid);
            PlayerPrefs.Save();
        }
        return udid;
    }

    public static string GetCountryCode()
    {
        try
        {
            return new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName;
        }
        catch (ArgumentException)
        {
            return "US";
        }
    }

    /// <summary>
    /// Drops the preferences and the files of the application (a new app version starts clean).
    /// </summary>
    public static void ClearApplicationData()
    {
        PlayerPrefs.DeleteAll();
        DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath);
        if (!dir.Exists)
            return;
        foreach (FileInfo file in dir.GetFiles())
            file.Delete();
        foreach (DirectoryInfo sub in dir.GetDirectories())
            sub.Delete(true);
    }

    public static void SignOut()
    {
        Debug.Log("[Platform] sign out");
    }
}
