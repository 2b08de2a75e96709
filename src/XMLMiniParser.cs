/*
 * Pulls attribute tables out of a small XML subset by cutting the string step by step. ParseString
 * removes the header, reads the attributes of the system element, keeps only the text inside it,
 * then reads and cuts off self-closing body elements one at a time until none is left. Each table
 * maps attribute names to values with their quotes removed.
 */
using System.Collections;
using System;


public static class XMLMiniParser
{
    /// <summary>
    /// The first item is the system table, or null when no system element is found; body tables
    /// follow in document order.
    /// </summary>
    public static ArrayList ParseString(string aXMLString, EUtil.DataType dType)
    {
        ArrayList tParseResults = new ArrayList();
        aXMLString = RemoveXMLHeaderTag(aXMLString);
        Hashtable tSystemProperties = GetElementAttributes(aXMLString, "system", dType);
        tParseResults.Add(tSystemProperties);

        aXMLString = RemoveSystemTag(aXMLString);

        Hashtable tElementProperties = GetElementAttributes(aXMLString, "body", dType);
        while (tElementProperties != null)
        {
            tParseResults.Add(tElementProperties);
            aXMLString = RemoveBodyTag(aXMLString);
            tElementProperties = GetElementAttributes(aXMLString, "body", dType);
        }

        return tParseResults;
    }
    private static Hashtable GetElementAttributes(string aXMLString, string aElementName, EUtil.DataType dType)
    {
        // Only the first '>' in the string is used, so the wanted element must be the first tag
        // left; ParseString cuts earlier tags away before each call. Otherwise null is returned.
        int tElementStartPosition = aXMLString.IndexOf("<" + aElementName + " ");
        int tElementEndPosition = aXMLString.IndexOf(">");

        if (tElementStartPosition > -1 && tElementEndPosition > tElementStartPosition)
        {
            Hashtable tElementPropertyHashtable = new Hashtable();

            // Skips '<', the name and the space: for "<body " at 0 the attributes start at 6.
            int tAttributeStringStartPosition = (tElementStartPosition + 2) + aElementName.Length;
            int tAttributeStringLength = tElementEndPosition - tAttributeStringStartPosition;

            // Takes everything up to '>' and drops a trailing '/' if present. With '>' at 12, length 12-6 = 6 gives a="1"/, then a="1".
            string tAttributeString = aXMLString.Substring(tAttributeStringStartPosition, tAttributeStringLength);
            tAttributeString = tAttributeString.Trim().TrimEnd('/').Trim();

            // Splitting on single spaces and then on '=' expects each value quoted and free of
            // spaces and '='.
            string[] tAttributeTokenArray = tAttributeString.Split(new char[] { ' ' });

            foreach (string tAttributeToken in tAttributeTokenArray)
            {
                string tToken = tAttributeToken.ToString();

                if (tToken != "/")
                {
                    string[] tPropertyTokenCombo = tToken.Split(new char[] { '=' });
                    string tProperty = tPropertyTokenCombo[0].ToString();
                    string tValue = tPropertyTokenCombo[1].ToString();
                    // The first and last characters, the quotes, are dropped; a repeated name
                    // keeps its last value.
                    tElementPropertyHashtable[tProperty] = tValue.Substring(1, tValue.Length - 2);
                }
            }
            return tElementPropertyHashtable;
        }
        return null;
    }

    private static string RemoveBodyTag(string aXMLString)
    {
        int tElementStartPosition = aXMLString.IndexOf("<body ");
        // Cuts through the first "/>", so the next body becomes the leading tag.
        int tElementEndPosition = aXMLString.IndexOf("/>");

        if (tElementStartPosition > -1 && tElementEndPosition > tElementStartPosition)
        {
            int tTargetStrinStartPosition = tElementEndPosition + 2;
            aXMLString = aXMLString.Substring(tTargetStrinStartPosition);
        }
        return aXMLString;
    }
    private static string RemoveSystemTag(string aXMLString)
    {
        // Keeps the text between the first '>' and "</system>": <system v="1"><body
        // a="x"/></system> becomes <body a="x"/>.
        int tElementStartPosition = aXMLString.IndexOf(">");
        int tElementEndPosition = aXMLString.IndexOf("</system>");

        if (tElementStartPosition > -1 && tElementEndPosition > tElementStartPosition)
        {
            int tResultStringStartPosition = tElementStartPosition + 1;
            int tResultStringLength = tElementEndPosition - tResultStringStartPosition;
            aXMLString = aXMLString.Substring(tResultStringStartPosition, tResultStringLength);
        }
        return aXMLString;
    }

    private static string RemoveXMLHeaderTag(string aXMLString)
    {
        int tElementStartPosition = aXMLString.IndexOf("<?xml");
        int tElementEndPosition = aXMLString.IndexOf("?>");

        if (tElementStartPosition > -1 && tElementEndPosition > tElementStartPosition)
        {
            // Adding 2 skips the "?>" itself.
            int tTargetStrinStartPosition = tElementEndPosition + 2;
            aXMLString = aXMLString.Substring(tTargetStrinStartPosition);
        }
        return aXMLString;
    }
}
