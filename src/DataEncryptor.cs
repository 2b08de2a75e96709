/*
 * Turns strings and key/value data into transport text. The two EncryptData overloads serialize to
 * JSON and Base64 the UTF-8 bytes. eData and dData run Rijndael in ECB mode with PKCS7 padding,
 * keyed by NetUtil.encKey, with Base64 around the cipher bytes. passEncrypt1 reverses and frames a
 * password before Base64. EncryptValue and DecryptData are plain UTF-8/Base64 round trips, so
 * DecryptData undoes EncryptData and EncryptValue, while only dData undoes eData. Every member
 * except Md5Sum is static, and none keeps state of its own beyond reading NetUtil's fields.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;


public class DataEncryptor : MonoBehaviour 
{
    public static string EncryptData(SocketJSONObject sjo)
    {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(sjo.ToString());
        string str = System.Convert.ToBase64String(bytes);
        return str;
    }

    public static string EncryptData(Dictionary<string, string> p_data)
    {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(new JSONObject(p_data).ToString());
        string str = System.Convert.ToBase64String(bytes);
        return str;
    }

    public static string eData(string toEncrypt)
    {
        // The UTF-8 byte length of NetUtil.encKey must be a legal Rijndael key size (16, 24 or 32
        // bytes), or assigning Key throws.
        byte[] key = Encoding.UTF8.GetBytes(NetUtil.encKey);
        byte[] IV = Encoding.UTF8.GetBytes(NetUtil.encSalt);
        byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);

        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = key;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        ICryptoTransform cTransform = rDel.CreateEncryptor(rDel.Key, IV);
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }

    public static string dData(string toDecrypt)
    {
        byte[] key = Encoding.UTF8.GetBytes(NetUtil.encKey);
        // FromBase64String throws FormatException on text that is not valid Base64, and
        // TransformFinalBlock throws CryptographicException when the PKCS7 padding does not check
        // out, for example under a different key.
        byte[] toEncryptArray = Convert.FromBase64String(toDecrypt);
        byte[] IV = Encoding.UTF8.GetBytes(NetUtil.encSalt);

        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = key;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        ICryptoTransform cTransform = rDel.CreateDecryptor(rDel.Key, IV);
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

        return Encoding.UTF8.GetString(resultArray);
    }

    public static string EncryptValue(string _data)
    {
        byte[] encArray = System.Text.Encoding.UTF8.GetBytes(_data);
        string toReturn = System.Convert.ToBase64String(encArray);
        return toReturn;
    }

    public static string DecryptData(string p_data)
    {
        byte[] decArray = System.Convert.FromBase64String(p_data);
        string toReturn = System.Text.Encoding.UTF8.GetString(decArray);
        return toReturn;
    }

    //비밀번호 레벨 1
    public static string passEncrypt1(string _pass)
    {
        // For input "abc" the Base64 input becomes "01" + "cba" + passKey2 + szVersion, so a
        // change to either NetUtil field changes every result.
        char[] arr = _pass.ToCharArray();
        System.Array.Reverse(arr);
        string newPass = new string(arr);

        newPass = newPass + NetUtil.passKey2;
        newPass = "01" + newPass + NetUtil.szVersion;

        byte[] encArray = System.Text.Encoding.UTF8.GetBytes(newPass);
        string toReturn = System.Convert.ToBase64String(encArray);

        return toReturn;
    }

    public string Md5Sum(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        string hashString = string.Empty;
        // Each byte becomes lowercase hex padded to two digits (10 gives "a", padded to "0a"), so
        // the 16-byte MD5 digest yields 32 characters.
        for (int i = 0; i < hashBytes.Length; i++)
        {
             hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }
        return hashString.PadLeft(32, '0');
    }
}
