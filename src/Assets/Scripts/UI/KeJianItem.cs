/*
 * Fills one course list entry from a CourseInfo and opens the course page when its enter button is
 * clicked. Awake looks up the child widgets and hooks the button. SetInfo fills the texts and
 * loads the image from local storage or over the network, depending on HelloState.Ins.UserState.
 * The click handler hands the stored course to HelloState before asking HelloPage for the
 * secondary page.
 */
using DG.Tweening;
using Hello;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class KeJianItem : HelloComponentBase
{
    private CourseInfo _CourseInfo; 
    private TextMeshProUGUI _Title;
    private TextMeshProUGUI _Time;
    private RawImage _TeacherHeader;
    private TextMeshProUGUI _TeacherName;
    private Button _BtnView;

    void Awake()
    {
        Init();
        _Title = _View["/KeJianItem/Title"].GetComponent<TextMeshProUGUI>();
        _Time = _View["/KeJianItem/TimeLabel/Time"].GetComponent<TextMeshProUGUI>();
        _TeacherHeader = _View["/KeJianItem/Avatar/RawImage"].GetComponent<RawImage>();
        _TeacherName = _View["/KeJianItem/Teacher"].GetComponent<TextMeshProUGUI>();
        _BtnView = _View["/KeJianItem/BtnEnter"].GetComponent<Button>();

        _BtnView.onClick.AddListener(OnClickView);
    }

    void OnDestroy()
    {
        _BtnView.onClick.RemoveListener(OnClickView);
    }

    public async void SetInfo(CourseInfo ci)
    {
        this._CourseInfo = ci;
        this._Title.text = ci.name;
        this._Time.text = ci.createTime;
        // The same local path is read in the local branch and is passed along with the URL in the
        // network branch.
        string file = HelloUtils.Ins.GetRemoteFile(ci.image);
        if (HelloState.Ins.UserState != 0)
        {
            var tex = await HelloUtils.Ins.ReadLocalTexture2DAsync(file);
            if (tex)
            {
                this._TeacherHeader.texture = tex;
            }
            else
            {
                Debug.Log($"加载失败：找不到文件... file = {file}");
                this._TeacherHeader.texture = null;
            }
        }
        else
        {
            string url = HelloState.Ins.GetNetFile(ci.image);
            var tex = await HelloUtils.Ins.ReadNetTexture2DAsync(url, file);
            if (tex)
            {
                this._TeacherHeader.texture = tex;
            }
            else
            {
                Debug.Log($"下载失败：找不到文件... url = {url}");
                this._TeacherHeader.texture = null;
            }
        }
        // This line runs only after the awaited image load finishes, so the teacher name appears
        // later than the title and time.
        this._TeacherName.text = ci.teacherName;
    }

    void OnClickView()
    {
        // This is the value last given to SetInfo, or null if SetInfo was never called.
        HelloState.Ins.CurCourseInfo = this._CourseInfo;
        HelloPage.Ins.ShowSecondaryPage("PagePPT2D", PageOpenAndCloseType.Normal);
    }
}
