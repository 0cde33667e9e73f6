/*
 * Builds time-limited signed URLs. CalculateAuthA MD5-hashes the path after ".com", an expiry
 * timestamp, a random GUID, a user id and a static key, then appends the expiry, random value, id
 * and hash to the URL as an auth_key parameter. Each call overwrites the singleton's shared
 * instance fields, so those fields hold only the latest URL.
 */
using System.Security.Cryptography;
using System.Text;

public enum AuthenticationAUrlType
{
    HttpGet,
}

public class AuthenticationA : TSingleton<AuthenticationA>
{
    private string OriUrl="";
    private string rand="";
    private long timestamp;
    private string md5hash="";

    public string CalculateAuthA(string _OriUrl, int _Hour = 24)
    {
        OriUrl = _OriUrl;
        // Ticks / 10^7 minus 62135596800 gives Unix seconds. The expiry is that plus _Hour hours
        // less 30 minutes, so 24 gives now + 84600 s.
        timestamp = System.DateTime.Now.ToUniversalTime().Ticks / 10000000 - 62135596800 + _Hour * 3600-1800; 
        rand = System.Guid.NewGuid().ToString("N");
        string _md5 = _OriUrl.Substring(_OriUrl.IndexOf(".com") + 4)+"-"+timestamp+"-"+rand+"-"+uid+"-"+ auth_key;
        md5hash = HashString(_md5);
        _authA= OriUrl+"?auth_key=" + timestamp + "-" + rand + "-" + uid + "-" + md5hash;
        return _authA;
    }

    // A URL signed for the given use; a GET link is valid for 24 hours.
    public string CalculateAuthA(string _OriUrl, AuthenticationAUrlType _Type)
    {
        return CalculateAuthA(_OriUrl, 24);
    }
    private string _authA = "";
    static string auth_key = "<AUTH_KEY>";
    static string uid = "0";
    static string DomainName = "assets.example";
    static MD5 md5 = MD5.Create();

    public static string HashString( string sourceString)
    {
        return HashString(Encoding.UTF8, sourceString);
    }

    /// <summary>
    /// Each hash byte becomes two lowercase hex digits, so an MD5 hash yields 32 characters.
    /// </summary>
    public static string HashString(Encoding encode, string sourceString)
    {
        byte[] ret = md5.ComputeHash(encode.GetBytes(sourceString));
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < ret.Length; i++)
        {
            sb.Append(ret[i].ToString("x2"));
        }

        return sb.ToString();
    }
}
