using UnityEngine;

// A page manager that hands everything to HelloPage: its pages open, close and stack there by name,
// LeftShift and RightShift being HelloPage's Left and Right.
public class PageMgr : TSubUnitySingleton<PageMgr>
{
    public void Open(string name, PageOpenAndCloseType type = PageOpenAndCloseType.Normal)
    {
        _ = HelloTUnitySingleton<HelloPage>.Ins.Show(name, ToPageType(type));
    }

    // opens the page and hands it the data
    public async void Open<T>(T data, string name, PageOpenAndCloseType type = PageOpenAndCloseType.Normal)
    {
        await HelloTUnitySingleton<HelloPage>.Ins.Show(name, ToPageType(type));

        Transform t = GameObject.Find("Canvas").transform.Find(name);
        _BasePage page = t != null ? t.GetComponent<_BasePage>() : null;
        if (page == null)
            return;

        switch (type)
        {
            case PageOpenAndCloseType.LeftShift: page.OnLeftShiftIn<T>(data); break;
            case PageOpenAndCloseType.RightShift: page.OnRightShiftIn<T>(data); break;
            default: page.OnOpen<T>(data); break;
        }
    }

    public void Close(PageOpenAndCloseType type = PageOpenAndCloseType.None)
    {
        HelloPageCtrl page = HelloTUnitySingleton<HelloPage>.Ins.CloseSecondary(ToPageType(type));
        // back to the page it was opened from
        if (page != null && page._From != null)
            HelloTUnitySingleton<HelloPage>.Ins.ShowSecondaryPage(page._From.name);
    }

    // closes every open page
    public void Empty()
    {
        HelloTUnitySingleton<HelloPage>.Ins.CloseSecondaryAll(PageOpenAndCloseType.None);
    }

    private static PageOpenAndCloseType ToPageType(PageOpenAndCloseType type)
    {
        switch (type)
        {
            case PageOpenAndCloseType.LeftShift: return PageOpenAndCloseType.Left;
            case PageOpenAndCloseType.RightShift: return PageOpenAndCloseType.Right;
            default: return type;
        }
    }
}
