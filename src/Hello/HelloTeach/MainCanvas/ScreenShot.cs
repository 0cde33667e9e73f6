// The screenshot flash of the other version's 3D pages: the program's ScreenShot_Ctrl in the page's view, which sets itself up.
public class ScreenShot : ScreenShot_Ctrl
{
    void Awake()
    {
        Init();
    }
}
