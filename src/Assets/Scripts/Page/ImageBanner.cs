// The image banner of PageImagePlayer: an ImageBanner_Ctrl in the page's view, which sets itself up.
public class ImageBanner : ImageBanner_Ctrl
{
    void Awake()
    {
        Init();
    }
}
