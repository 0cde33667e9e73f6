// A line of a version file (name|md5|size) under the other version's names for VersionEntry.
public class FileEntry : VersionEntry
{
    public string _Name { get { return name; } set { name = value; } }
    public string _MD5 { get { return md5; } set { md5 = value; } }
    public long _Size { get { return size; } set { size = (int)value; } }
}
