// A line of a version file (name|md5|size): VersionEntry, its fields also reached as _Name, _MD5, _Size.
public class FileEntry : VersionEntry
{
    public string _Name { get { return name; } set { name = value; } }
    public string _MD5 { get { return md5; } set { md5 = value; } }
    public long _Size { get { return size; } set { size = (int)value; } }
}
