/*
 * Writes a byte array to localPath on a MultiThread worker, creating or truncating the file.
 * Buffered data may not reach disk until OnFinished closes the stream.
 */
using System.IO;
using UnityEngine;


public class WriteDataThread : MultiThread
{
    public byte[] bytes;
    public string localPath = string.Empty;
    FileStream fileStream;

    public WriteDataThread(string ppath, byte[] pbytes)
    {
        localPath = ppath;
        bytes = pbytes;
    }
    protected override void ThreadFunction()
    {
        fileStream = new FileStream(localPath, FileMode.Create);
        fileStream.Write(bytes, 0, bytes.Length);
        
        while (fileStream == null)
        {
        }
    }

    protected override void OnFinished()
    {
        fileStream.Close();
    }
}
