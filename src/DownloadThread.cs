/*
 * Downloads a URL with WWW on a MultiThread worker and keeps writing the percentage to the
 * title-loading screen until the request is done, then reports 100% in OnFinished.
 */
using UnityEngine;

public class DownloadThread : MultiThread
{
    public EUtil.DataType eType;
    public WWW wwwDownload;
    public string path = string.Empty;



    public DownloadThread(string ppath, EUtil.DataType et)
    {
        path = ppath;
        eType = et;
    }
    protected override void ThreadFunction()
    {

        wwwDownload = new WWW(path);

        while (!wwwDownload.isDone)
        {
            // The cast truncates, so a progress of 0.456 shows as 45%.
            UITitleLoading.SetProgressResult(CFunc.GetPatchMessage(eType) + ": " + (int)(wwwDownload.progress * 100) + "%");
        }
    }

    protected override void OnFinished()
    {
        UITitleLoading.SetProgressResult(CFunc.GetPatchMessage(eType) + ": 100%");
    }
}
