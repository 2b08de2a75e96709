/*
 * Reads a byte buffer as text lines and stores each line as a key/value pair in the table picked
 * by cType. Each line is split on commas: the first field is the key, the second is the value with
 * "@@" turned back into a comma, and any further fields are ignored.
 */
using System.IO;
using System;

public static class CSVParser {
    public static bool LoadFile(EUtil.CSVType cType, byte[] b)
    {
        MemoryStream stream = new MemoryStream(b);
        StreamReader sr = new StreamReader(stream);
        int line = 0;
        string text = sr.ReadLine();
        while (text != null)
        {
            string[] curLineArray = text.Split(',');   // ,로 잘라낸 각 스트림을 curLineArray변수에 저장

            if (curLineArray.Length == 0)
            {
                // 첫 데이터가 없을 경우
                continue;
            }
            else
            {
                // 이전에 읽은 Text.file 마지막 줄에 데이터가 없을 경우
                if (curLineArray.Length < 2)
                {
                    // A line without a comma gives one field and is skipped; its type and line
                    // index are logged only when web logging is on.
                    if (CFunc.isWebLog)
                    {
                        UnityEngine.Debug.Log("LoadFile : " + cType.ToString());
                        UnityEngine.Debug.Log("line : " + line + " inputData : " + text);
                    }
                    // Reading here before continue keeps the loop moving past the skipped line.
                    text = sr.ReadLine();
                    line++;
                    continue;
                }
            }
            string key = curLineArray[0];
            // For example "greet,Hi@@ there,x" gives key "greet" and value "Hi, there".
            curLineArray[1] = curLineArray[1].Replace("@@", ",");

            if (curLineArray[0] == null || curLineArray[1] == null)
            {
                s.err(s.LogType.File, "Lang Load Error!!");
                return false;
            }
            else
            {
                // Error, buff and word types each have their own store; every other type goes to
                // LangData.Set.
                if (cType == EUtil.CSVType.Text_Error)
                {
                    LangData.SetError(curLineArray[0], curLineArray[1]);
                }
                else if(cType == EUtil.CSVType.Text_Buff)
                {
                    LangData.SetBuff(curLineArray[0], curLineArray[1]);
                }
                else if(cType == EUtil.CSVType.Text_Words)
                {
                    DData.Set(curLineArray[0], curLineArray[1]);
                }
                else
                    LangData.Set(curLineArray[0], curLineArray[1]);
            }
            text = sr.ReadLine();
            line++;
        }
        sr.Dispose();
        sr = null;
        stream.Dispose();
        stream = null;
        return true;
    }
}
