/*
 * Shows one of the classes in HelloState's my-class table as a list row with avatar, name, notice,
 * creator and creation time, and offers view and leave buttons. Both buttons first store the class
 * id in HelloState.CurMyClassID, which HelloState.CurMyClass reads. They then open MyClassPage
 * from the right or LeaveClassPage from the bottom. The avatar loads the same way as in
 * Class2Clone_Ctrl.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;

public class ClassClone_Ctrl : HelloComponentCtrl
{
    private ClassInfo _ClassInfo;

    private RawImage _Avatar;///< 班级图标
    private Text _Name;///< 班级名称
    private Text _Notice;///< 班级签名
    private Text _Teacher;///< 老师名称
    private Text _CreateTime;///< 创建时间


    private Button _ViewBtn;///< 查看按钮
    private Button _ExitBtn; ///< 退出班级

    public override void Init()
    {
        base.Init();
        _Avatar = _View["/ClassClone/Avatar/Header"].GetComponent<RawImage>();
        _Name = _View["/ClassClone/Name"].GetComponent<Text>();
        _Notice = _View["/ClassClone/Notice"].GetComponent<Text>();
        _Teacher = _View["/ClassClone/Teacher"].GetComponent<Text>();
        _CreateTime = _View["/ClassClone/CreateTime"].GetComponent<Text>();

        _ExitBtn = _View["/ClassClone/ExitBtn"].GetComponent<Button>();
        _ViewBtn = _View["/ClassClone/ViewBtn"].GetComponent<Button>();
    }

    void Start()
    {
        // Listeners are added here and removed in OnDestroy, so each row registers once; Init must
        // have run before Start.
        _ExitBtn.onClick.AddListener(OnClickExitBtn);
        _ViewBtn.onClick.AddListener(OnClickViewBtn);
    }

    void OnDestroy()
    {
        _ExitBtn.onClick.RemoveListener(OnClickExitBtn);
        _ViewBtn.onClick.RemoveListener(OnClickViewBtn);
    }

    public void SetInfo(ClassInfo ci)
    {
        _ClassInfo = ci;

        // Started without awaiting, so the text fields below are filled while the image is still
        // loading.
        LoadAvatar();
        _Name.text = _ClassInfo.name;
        _Notice.text = _ClassInfo.notice;
        _Teacher.text = "老师：" + _ClassInfo.creator;
        _CreateTime.text = "创建时间：" + _ClassInfo.createTime;
    }

    async void OnClickExitBtn()
    {
        // Set before Show so that CurMyClass already names this class when the page opens.
        HelloState.Ins.CurMyClassID = _ClassInfo.id;
        await HelloPage.Ins.Show("LeaveClassPage", PageOpenAndCloseType.Bottom);
    }

    async void OnClickViewBtn()
    {
        HelloState.Ins.CurMyClassID = _ClassInfo.id;
        await HelloPage.Ins.Show("MyClassPage", PageOpenAndCloseType.Right);
    }

    private async void LoadAvatar()
    {
        // A null or empty image leaves the avatar's current texture unchanged.
        if (_ClassInfo.image == null || _ClassInfo.image.Equals(""))
        {
            return;
        }
        string url = HelloState.Ins.UserInfo.ip + _ClassInfo.image;
        string path = Application.persistentDataPath + _ClassInfo.image;
        // Refuses paths that resolve outside persistentDataPath and clears the avatar.
        if (!IsUnderPersistentDataPath(path))
        {
            _Avatar.texture = null;
            return;
        }
        Texture2D texture = await HelloTUnitySingleton<HelloCommon>.Ins.LoadTexture2D(url, path);

        // A null or destroyed texture converts to false and clears the avatar.
        if (texture)
        {
            _Avatar.texture = texture;
        }
        else
        {
            _Avatar.texture = null;
        }
    }

    private static bool IsUnderPersistentDataPath(string path)
    {
        // GetFullPath resolves .. segments first. Appending the separator means a folder named
        // like the root plus extra letters does not pass.
        string root = System.IO.Path.GetFullPath(Application.persistentDataPath)
            .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
            + System.IO.Path.DirectorySeparatorChar;
        string full = System.IO.Path.GetFullPath(path);
        return full.StartsWith(root, System.StringComparison.Ordinal);
    }
}
