/*
 * Shows one class as a list row with its avatar, name and creator, and opens the join page for it.
 * The join button stores the class id in HelloState.CurOtherClassID before showing JoinClassPage,
 * so HelloState.CurOtherClass already names this class when the page opens.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
public class Class2Clone_Ctrl : HelloComponentCtrl
{
    private ClassInfo _ClassInfo;

    private RawImage _Avatar;///< 班级图标
    private Text _ClassName;///< 班级名称
    private Text _Teacher;///< 老师名称

    private Button JoinClassBtn; ///< 加入班级

    public override void Init()
    {
        base.Init();
        JoinClassBtn = _View["/Class2Clone/JoinClassBtn"].GetComponent<Button>();
        _Avatar = _View["/Class2Clone/Avatar/Header"].GetComponent<RawImage>();
        _ClassName = _View["/Class2Clone/ClassName"].GetComponent<Text>();
        _Teacher = _View["/Class2Clone/Teacher"].GetComponent<Text>();
    }

    void Start()
    {
        // Start runs after Init, which must already have found the button.
        JoinClassBtn.onClick.AddListener(OnClickJoinClassBtn);
    }

    void OnDestroy()
    {
        JoinClassBtn.onClick.RemoveListener(OnClickJoinClassBtn);
    }

    public void SetInfo(ClassInfo ci)
    {
        _ClassInfo = ci;

        // Not awaited, so the name and teacher text appear before the avatar arrives.
        LoadAvatar();
        _ClassName.text = _ClassInfo.name;
        _Teacher.text = "老师：" + _ClassInfo.creator;
    }

    async void OnClickJoinClassBtn()
    {
        HelloState.Ins.CurOtherClassID = _ClassInfo.id;
        await HelloPage.Ins.Show("JoinClassPage", PageOpenAndCloseType.Bottom);
    }

    private async void LoadAvatar()
    {
        // A null or empty image path leaves the current texture as it is.
        if (_ClassInfo.image == null || _ClassInfo.image.Equals(""))
        {
            return;
        }
        string url = HelloState.Ins.UserInfo.ip + _ClassInfo.image;
        string path = Application.persistentDataPath + _ClassInfo.image;
        // A path that resolves outside persistentDataPath clears the avatar instead of loading it.
        if (!IsUnderPersistentDataPath(path))
        {
            _Avatar.texture = null;
            return;
        }
        // Passes both the server URL (the user's ip plus the image path) and the local path under
        // persistentDataPath.
        Texture2D texture = await HelloTUnitySingleton<HelloCommon>.Ins.LoadTexture2D(url, path);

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
        // Resolves both paths to full form first; the trailing separator keeps out a folder whose
        // name only starts with the root's name.
        string root = System.IO.Path.GetFullPath(Application.persistentDataPath)
            .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
            + System.IO.Path.DirectorySeparatorChar;
        string full = System.IO.Path.GetFullPath(path);
        return full.StartsWith(root, System.StringComparison.Ordinal);
    }
}
