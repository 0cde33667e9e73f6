// A help topic of the help table (HelloDB, /AutoGen/DB/HelpConfigData.json): its title and its num pictures img0, img1, ...
public class HelpConfigData
{
    public string cate;
    /// <summary>
    /// num must not exceed 4. Pictures are read by reflection as img0..img{num-1}, and no img4
    /// field exists.
    /// </summary>
    public int num;
    public string img0;
    public string img1;
    public string img2;
    public string img3;
}
