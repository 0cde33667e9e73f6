// Stand-in for Mega Cache's MegaCacheOBJ and MegaCacheData (global): plays nothing, keeps the source, the opened cache file and the animate flag.
using System.IO;
using UnityEngine;

public enum MegaCacheData { Mesh, File }

public class MegaCacheOBJ : MonoBehaviour
{
    public string cachefile = "";
    public bool animate;
    public MegaCacheData datasource = MegaCacheData.Mesh;
    public bool imageCreated;

    public void ChangeSource(MegaCacheData src) => datasource = src;
    public void OpenCache(string filename) { if (File.Exists(filename)) cachefile = filename; }
    public void CreateImageFromCacheFile() => imageCreated = File.Exists(cachefile);
}
