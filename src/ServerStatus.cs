/*
 * Reads the server status from the first data row. A Normal state marks the status table as
 * loaded; any other state opens a popup whose button quits the application.
 */
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Text;
using System;

public static class ServerStatus
{
    static Action<bool> afterPopupAction;


    public static void Delete()
    {
    }

    public static void ReadDataTable(ArrayList pData)
    {
        // Only pData[1] is read; pData[0] is skipped, as in the other table loaders.
        Hashtable hTable = (Hashtable)pData[1];
        string szIndex = hTable["ServerStatus"].ToString();
        EUtil.OverhaulState status = (EUtil.OverhaulState)int.Parse(szIndex);

        if (status == EUtil.OverhaulState.Normal)
        {
            Managers.I.ReadData.SetLoadedData(EUtil.DataType.ServerStatus, true);
        }
        else
        {
            OpenOverhaulPopup(int.Parse(szIndex));
        }
    }

    public static void OpenOverhaulPopup(int value)
    {
        string path = String.Format("Text/title_{0}", "default");
        string path2 = String.Format("Text/msg_{0}", "default");


        TextAsset txtAssetTitle = Resources.Load(path) as TextAsset;
        string szText = Encoding.UTF8.GetString(txtAssetTitle.bytes);
        // Lines are split only on CRLF, so a file saved with bare LF line endings yields a single
        // line.
        string[] pData = Regex.Split(szText, "\r\n");
        txtAssetTitle = Resources.Load(path2) as TextAsset;
        szText = Encoding.UTF8.GetString(txtAssetTitle.bytes);
        string[] pMsg = Regex.Split(szText, "\r\n");

        // Line lan - 1 holds the text for the device language; for example, a language value of 1
        // picks the first line. The checks below only log, and the indexing runs either way.
        int lan = (int)CFunc.GetDeviceLanguage();
        if (pData.Length <= (lan - 1))
        {
            Debug.LogError("check the title text");
        }

        if (pMsg.Length <= (lan - 1))
        {
            Debug.LogError("check the msg text");
        }

        string msg = pMsg[lan - 1];
        string title = pData[lan - 1];

        PopupManager.P.ShowPopup(
            EUtil.PopType.Decide
            , EUtil.PopupID.None
            , title
            , msg
            , (result) =>
            {
                // Every button result ends the application, so loading never continues past a
                // non-Normal status.
                Application.Quit();
            }
            , string.Empty //결정 메시지 없음
            , string.Empty //취소 메시지 없음
            , "Ok"
            );
    }
}
