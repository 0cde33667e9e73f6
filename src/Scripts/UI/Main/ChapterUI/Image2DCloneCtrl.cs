/*
 * Shows one entry of a picture list as a tappable RawImage and, on tap, puts the list and this
 * entry's index into HelloState and opens "ImagePage". Init must run before Start, since Start
 * wires up the button that Init looks up. SetInfo reads the picture from the persistent data
 * folder when UserState is negative or the file is already there. Otherwise it fetches it from the
 * user's server address, passing the local path as well. A failed load leaves the image empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Image2DClone_Ctrl : HelloComponentCtrl
{

    private List<PictureInfoClass> _Pics;
    private int _Index;
    private string _Path;

    private RawImage _Image;
    private Button _Enter;

    public override void Init()
    {
        base.Init();

        _Image = _View["/Image2DClone"].GetComponent<RawImage>();
        _Enter = _View["/Image2DClone"].GetComponent<Button>();
    }

    void Start()
    {
        _Enter.onClick.AddListener(OnClick);
    }

    void OnDestroy()
    {
        _Enter.onClick.RemoveListener(OnClick);
    }

    public async void SetInfo(List<PictureInfoClass> pics, int index)
    {
        _Pics = pics;
        _Index = index;
        // Indexes the list directly, so index has to be a valid position in pics.
        _Path = _Pics[_Index]._Url;

        string localFullPath = Application.persistentDataPath + _Path;
        if (HelloState.Ins.UserState < 0 || System.IO.File.Exists(localFullPath))
        {
            var texture2D = await HelloCommon.Ins.LoadTexture2DLocal(localFullPath);
            if (texture2D)
            {
                _Image.texture = texture2D;
            }
            else
            {
                _Image.texture = null;
            }
        }
        else
        {
            string remoteFullPath = HelloState.Ins.UserInfo.ip + _Path;
            var texture2D = await HelloCommon.Ins.LoadTexture2D(remoteFullPath, localFullPath);
            if (texture2D)
            {
                _Image.texture = texture2D;
            }
            else
            {
                _Image.texture = null;
            }
        }
    }

    private void OnClick()
    {
        HelloState.Ins.Images = _Pics;
        HelloState.Ins.ImageIndex = _Index;
        HelloPage.Ins.Show("ImagePage", PageOpenAndCloseType.Normal);
    }

}
