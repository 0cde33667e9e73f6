using TMPro;
using UnityEngine;

// The bar of the part the user tapped (PageMain, PagePPT3D): its name and description from the model's noun file, in the language
// HelloState.CnOrEn sets (true: English).
public class ObjBar : MonoBehaviour
{
    public TextMeshProUGUI _Name;
    public TextMeshProUGUI _Desc;

    private string _ObjName;

    void Awake()
    {
        HelloEventSystem.Register<EventLanguageChange>(OnEventLanguageChange);
    }

    void OnDestroy()
    {
        HelloEventSystem.UnRegister<EventLanguageChange>(OnEventLanguageChange);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnClickObject(string name)
    {
        _ObjName = name;
        Reflesh();
    }

    void OnEventLanguageChange(EventLanguageChange e)
    {
        Reflesh();
    }

    void Reflesh()
    {
        NounEntry ne = HelloState.Ins.GetNoun(_ObjName);
        if (ne == null)
        {
            _Name.text = _ObjName;
            _Desc.text = "";
            return;
        }
        _Name.text = HelloState.Ins.CnOrEn ? ne.en_name : ne.cn_name;
        _Desc.text = HelloState.Ins.CnOrEn ? ne.en_desc : ne.cn_desc;
    }
}
