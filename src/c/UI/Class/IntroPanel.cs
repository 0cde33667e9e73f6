/*
 * Fills a read-only class info panel from a Class object. A null or empty notice or creation time
 * shows a placeholder instead of a blank label.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntroPanel : MonoBehaviour
{
    public Text _ClassName;
    public Text _ClassNotice;
    public Text _TeacherName;
    public Text _CreatorTime;

    Class _Class;
    public void SetInfo(Class classInfo)
    {
        _Class = classInfo;
        _ClassName.text = classInfo._Name;
        if (classInfo._Notice == null || classInfo._Notice == "")
        {
            _ClassNotice.text = "公告：暂无";
        }
        else
        {
            _ClassNotice.text = "公告：" + classInfo._Notice;
        }
        // The creator is appended as-is with no empty check, unlike the notice and the creation
        // time.
        _TeacherName.text = "老师: " + classInfo._Creator;
        if (classInfo._CreateTime == null || classInfo._CreateTime == "")
        {
            _CreatorTime.text = "创建时间：不明";
        }
        else
        {
            _CreatorTime.text = "创建时间：" + classInfo._CreateTime;
        }


    }
    /// <summary>
    /// Only hides the panel; the stored class and the labels stay as they are until the next
    /// SetInfo.
    /// </summary>
    public void OnClickComp()
    {
        gameObject.SetActive(false);
    }
}
