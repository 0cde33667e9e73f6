using TMPro;
using UnityEngine;

// The bar of the mark whose label the user clicked (PagePPT3D): its name and what the teacher wrote about it.
public class MarkBar : MonoBehaviour
{
    public TextMeshProUGUI _Name;
    public TextMeshProUGUI _Content;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnShowMarkInfo(MarkInfo mark)
    {
        _Name.text = mark._Name;
        _Content.text = mark._Content;
    }
}
