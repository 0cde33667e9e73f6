/*
 * Fills one list item for a 3D task with its name, avatar, teacher and share time. Clicking the
 * item stores the task id and name in HelloState and opens the PPT2DPage.
 */
using UnityEngine;
using UnityEngine.UI;
public class T3DClone_Ctrl : HelloComponentCtrl
{

	Task3DInfo _T3DInfo;
	Button _EnterPPT;
	Text _Name;
	RawImage _Avatar;
	Text _Teacher;
	Text _CreateTime;
	public override void Init()
	{
		base.Init();
		_EnterPPT = _View["/3DClone/BG"].GetComponent<Button>();
		_Name = _View["/3DClone/BG/Bottom/Title"].GetComponent<Text>();
		_Avatar = _View["/3DClone/BG/Bottom/Avatar/Header"].GetComponent<RawImage>();
		_Teacher = _View["/3DClone/BG/Bottom/Text"].GetComponent<Text>();
		_CreateTime = _View["/3DClone/BG/Bottom/Time"].GetComponent<Text>();
	}

	public void Start()
	{
		_EnterPPT.onClick.AddListener(OnClickEnter);
	}

	public void OnDestroy()
	{
		_EnterPPT.onClick.RemoveListener(OnClickEnter);
	}

	/// <summary>
	/// Because this method is async void, the name appears at once, while the teacher and time are
	/// set only after the avatar load finishes.
	/// </summary>
	public async void SetInfo(Task3DInfo t3d)
	{
		_T3DInfo = t3d;

		_Name.text = _T3DInfo.name;

		// A negative UserState loads the avatar only from the local persistent-data path.
		// Otherwise it loads by URL, built from the user's ip plus the image path, with the local
		// path also passed. Either branch clears the avatar when the load returns nothing.
		if (HelloTUnitySingleton<HelloState>.Ins.UserState < 0)
		{
			string path = Application.persistentDataPath + _T3DInfo.image;
			Texture2D avatarTx = await HelloTUnitySingleton<HelloCommon>.Ins.LoadTexture2DLocal(path);
			if (avatarTx)
			{
				_Avatar.texture = avatarTx;
			}
			else
			{
				_Avatar.texture = null;
			}
		}
		else
		{
			string url = HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip + _T3DInfo.image;
			string path = Application.persistentDataPath + _T3DInfo.image;
			Texture2D avatarTx = await HelloTUnitySingleton<HelloCommon>.Ins.LoadTexture2D(url, path);
			if (avatarTx)
			{
				_Avatar.texture = avatarTx;
			}
			else
			{
				_Avatar.texture = null;
			}
		}

		_Teacher.text = _T3DInfo.teacher;
		// The label prefix is followed by the createTime string as given.
		_CreateTime.text = "分享时间：" + _T3DInfo.createTime;
	}

	async private void OnClickEnter()
	{
		HelloTUnitySingleton<HelloState>.Ins.CurCourseID = _T3DInfo.id;
		HelloTUnitySingleton<HelloState>.Ins.CurCourseName = _T3DInfo.name;
		await HelloTUnitySingleton<HelloPage>.Ins.Show("PPT2DPage", PageOpenAndCloseType.Right);
	}
}
