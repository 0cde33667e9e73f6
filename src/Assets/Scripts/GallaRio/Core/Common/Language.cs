/*
 * Stores the chosen AppLanguage on a scene singleton, and each SetLanguage call runs every
 * registered OnChange callback, even when the value is unchanged.
 */
using UnityEngine;

public enum AppLanguage
{
    Cn,
    En,
}

//X 语言设计基础
public class LanguageMgr : TSubUnitySingleton<LanguageMgr>
{
    public AppLanguage _Language;
    public delegate void OnChange();
    private event OnChange _OnChange = () => {};
    public override void Awake()
    {
        base.Awake();
    }
    public void SetLanguage(AppLanguage language)
    {
        _Language = language;
        _OnChange();
    }

    public void AddListenerOnChange(OnChange cb)
    {
        _OnChange += cb;
    }

    public void DelListenerOnChange(OnChange cb)
    {
        _OnChange -= cb;
    }
}
