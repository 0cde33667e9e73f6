// Checks of a typed phone number and password (HelloCommon.IsTel / IsPwd).
public class RegularVerification
{
    /// <summary>
    /// Both checks defer to the shared HelloCommon singleton, which holds the rules.
    /// </summary>
    public bool UserTelNumeIsLegal(string tel)
    {
        return HelloTUnitySingleton<HelloCommon>.Ins.IsTel(tel);
    }

    public bool UserPasswordIsLegal(string pwd)
    {
        return HelloTUnitySingleton<HelloCommon>.Ins.IsPwd(pwd);
    }
}
