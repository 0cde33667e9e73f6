/*
 * Static helpers for file hashing and for normalising paths and creating directories from them.
 */
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public class utils
{
    public static string GetMD5FromFile(string fileName)
    {
        try
        {
            // Any exception, such as a missing file, returns an empty string.
            FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(file);
            file.Close();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                // Each byte becomes two lowercase hex digits, giving a 32-character MD5 string.
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }
        catch (System.Exception)
        {
            return "";
        }
    }

    public static string GetStdPath(string path)
    {
        // Double backslashes are replaced first so each pair becomes one slash, e.g. "a\\b\c"
        // becomes "a/b/c".
        return path.Replace("\\\\", "/").Replace("\\", "/");
    }

    public static void CreatePath(string path)
    {
        string str = GetStdPath(path);
        // A trailing slash means the path is a directory; otherwise the last segment is treated as
        // a file name, so "data/cfg/x.json" creates "data/cfg".
        if (str.EndsWith("/"))
        {
            Directory.CreateDirectory(str);
        }
        else
        {
            int i = str.LastIndexOf("/");
            Directory.CreateDirectory(str.Substring(0, i));
        }
    }

    public static string GetStreamingAssetsPath()
    {
        //X 返回的路径是标准路径，是以/分割的，并且没有结尾的/
        return Application.streamingAssetsPath;
    }
}
