using UnityEngine;
using UnityEngine.UI;

public class IntroPanel : MonoBehaviour
{
    public Text _ClassName;
    public Text _ClassNotice;
    public Text _TeacherName;
    public Text _CreatorTime;

    Class _Class;
    public void SetInfo(Class class1)
    {
        _Class = class1;
        _ClassName.text = class1._Name;
        if (class1._Notice == null || class1._Notice == "")
        {
            _ClassNotice.text = "公告：暂无";
        }
        else
        {
            _ClassNotice.text = "公告：" + class1._Notice;
        }
        _TeacherName.text = "老师: " + class1._Creator;
        if (class1._CreateTime == null || class1._CreateTime == "")
        {
            _CreatorTime.text = "创建时间：不明";
        }
        else
        {
            _CreatorTime.text = "创建时间：" + class1._CreateTime;
        }


    }
    public void OnClickComp()
    {
        gameObject.SetActive(false);
    }
}
