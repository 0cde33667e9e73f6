// The screenshot flash of the 3D pages: a ScreenShot_Ctrl in the page's view, which sets itself up.
public class ScreenShot : ScreenShot_Ctrl
{
    void Awake()
    {
        Init();
    }
}
