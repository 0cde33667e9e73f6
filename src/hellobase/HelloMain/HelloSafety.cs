// The program's hashing is AuthenticationA's (HashString) and utils' (file MD5).
public class HelloSafety : AuthenticationA
{
    /// <summary>
    /// Static, so callers need no HelloSafety instance to hash a file.
    /// </summary>
    public static string CalcFileMD5(string file)
    {
        return utils.GetMD5FromFile(file);
    }
}
