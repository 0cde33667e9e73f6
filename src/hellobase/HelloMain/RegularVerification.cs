// The other version's input checks are the program's (HelloCommon.IsTel / IsPwd).
public class RegularVerification
{
    public bool UserTelNumeIsLegal(string tel)
    {
        return HelloTUnitySingleton<HelloCommon>.Ins.IsTel(tel);
    }

    public bool UserPasswordIsLegal(string pwd)
    {
        return HelloTUnitySingleton<HelloCommon>.Ins.IsPwd(pwd);
    }
}
