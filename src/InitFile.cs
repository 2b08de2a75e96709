/*
 * Keeps a key=value settings table in a Hashtable and persists it as a text file in
 * Application.persistentDataPath, named after the given name plus ".txt". Load clears the table
 * and refills it line by line through Set. Save writes every entry back in the same format. Get
 * returns null for unknown keys.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;


public class InitFile : MonoBehaviour
{
    public Hashtable keyValues;

    protected StreamReader sr;
    protected MemoryStream memoryStream;
    private TextAsset txtFile;


    public string Get(string key)
    {
        if (keyValues.ContainsKey(key))
            return (string)keyValues[key];

        return null;
    }

    /// <summary>
    /// Removing an existing key first makes Add act as an overwrite, since Hashtable.Add throws on
    /// a duplicate key. The loop breaks right after Remove so enumeration does not continue over
    /// the changed table.
    /// </summary>
    public void Set(string key, string val)
    {
        foreach (System.Collections.DictionaryEntry de in keyValues)
        {
            if (key.Equals(de.Key))
            {
                keyValues.Remove(key);
                break;
            }
        }

        keyValues.Add(key, val);
    }


    public bool Load(string szName)
    {
        if (keyValues == null)
            keyValues = new Hashtable();

        keyValues.Clear();

        string line = string.Empty;
        string strPath = string.Empty;

        strPath = Application.persistentDataPath + "/" + szName + ".txt";

        try
        {
            if (File.Exists(strPath))
            {
                sr = new StreamReader(strPath, true);
                line = sr.ReadLine();
            }

            while (line != null)
            {
                int i;
                // The split is at the first '=', so "a=b=c" stores key "a" with value "b=c"; lines
                // with no '=' or starting with '=' are skipped.
                i = line.IndexOf("=");
                if (i > 0)
                    Set(line.Substring(0, i), line.Substring(i + 1));

                line = sr.ReadLine();
            }

            sr.Close();
            return true;
        } 
        catch
        {
            // Any exception while opening, reading or closing makes Load return false; entries
            // read before the failure stay in the table.
            return false;
        }
    }

    public void Save(string szName)
    {
        string txtPath;
        txtPath = Application.persistentDataPath + "/" + szName + ".txt";

        StreamWriter sw = File.CreateText(txtPath);

        foreach (DictionaryEntry de in keyValues)
        {
            sw.WriteLine(de.Key + "=" + de.Value);
        }

        sw.Close();
    }
}
