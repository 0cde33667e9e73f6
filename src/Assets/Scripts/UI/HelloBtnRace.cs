using UnityEngine;
using UnityEngine.UI;

// A button of a radio group (_Group, _No): clicking it broadcasts EventClickBtnRace; on EventDefaultBtnRace or EventClickBtnRace
// of its group it shows _Selected when it is the one chosen.
public class HelloBtnRace : MonoBehaviour
{
    public string _Group;
    public int _No;
    public GameObject _Selected;

    private Button _Btn;

    void Awake()
    {
        _Btn = GetComponent<Button>();
        _Btn.onClick.AddListener(OnClick);

        HelloEventSystem.Register<EventDefaultBtnRace>(OnEventDefaultBtnRace);
        HelloEventSystem.Register<EventClickBtnRace>(OnEventClickBtnRace);
    }

    void OnDestroy()
    {
        _Btn.onClick.RemoveListener(OnClick);

        HelloEventSystem.UnRegister<EventDefaultBtnRace>(OnEventDefaultBtnRace);
        HelloEventSystem.UnRegister<EventClickBtnRace>(OnEventClickBtnRace);
    }

    public void SetInfo(string group, int no)
    {
        _Group = group;
        _No = no;
    }

    void OnClick()
    {
        HelloEventSystem.Broadcast(new EventClickBtnRace { group = _Group, no = _No });
    }

    void OnEventDefaultBtnRace(EventDefaultBtnRace e)
    {
        Select(e.group, e.no);
    }

    void OnEventClickBtnRace(EventClickBtnRace e)
    {
        Select(e.group, e.no);
    }

    void Select(string group, int no)
    {
        if (group == _Group && _Selected != null)
            _Selected.SetActive(no == _No);
    }
}
