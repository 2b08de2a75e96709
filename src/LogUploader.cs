using UnityEngine;
using System.Collections;

public class LogUploader : MonoBehaviour
{
    public void UploadFile(string uploadURL)
    {
        StartCoroutine(UploadFileCo(uploadURL));
    }


    IEnumerator UploadFileCo(string uploadURL)
    {
        WWW localFile = new WWW("file:///" + Application.persistentDataPath + "/log.txt");
        // Waits until the local read has finished before the error check.
        yield return localFile;

        if (localFile.error == null)
        {
            s.dbg(s.LogType.File, "Loaded file successfully");
        }
        else
        {
            s.err(s.LogType.File, "Open file error: " + localFile.error);
            // When the log cannot be read, nothing is uploaded.
            yield break;
        }

        WWWForm postForm = new WWWForm();
        // The log is sent as the multipart field "file", with file name log.txt and type
        // text/plain.
        postForm.AddBinaryData("file", localFile.bytes, "log.txt", "text/plain");


        WWW www = null;
        www = new WWW(uploadURL, postForm);

        yield return www;
        if (www.error == null)
        {
            s.dbg(s.LogType.File, www.text);
        }
        else
        {
            s.err(s.LogType.File, "Error " + www.error);
            yield break;
        }
    }
}
