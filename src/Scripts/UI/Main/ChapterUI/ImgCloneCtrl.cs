/*
 * Fills a UI Image from a picture path. It reads from the persistent data folder when UserState is
 * negative, and otherwise loads through the server address, passing the local path too. The loaded
 * texture is wrapped in a sprite covering its full width and height with a centred pivot. A failed
 * load, or a call to ClearInfo, removes the sprite.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ImgClone_Ctrl : HelloComponentCtrl
{
    private string ImgSrc;

    private Image _Img;

    public override void Init()
    {
        base.Init();

        _Img = _View["/ImgClone"].GetComponent<Image>();
    }

    public async void SetInfo(string src)
    {
        ImgSrc = src;
        if (HelloState.Ins.UserState < 0)
        {
            string localFullPath = Application.persistentDataPath + ImgSrc;
            var texture2D = await HelloCommon.Ins.LoadTexture2DLocal(localFullPath);
            if (texture2D)
            {
                // The rect starts at the texture's corner and spans its size, so the whole texture
                // becomes the sprite.
                _Img.sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                _Img.sprite = null;
            }
        }
        else
        {
            string remoteFullPath = HelloState.Ins.UserInfo.ip + ImgSrc;
            string localFullPath = Application.persistentDataPath + ImgSrc;
            var texture2D = await HelloCommon.Ins.LoadTexture2D(remoteFullPath, localFullPath);
            if (texture2D)
            {
                _Img.sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                _Img.sprite = null;
            }
        }
    }

    public void ClearInfo()
    {
        _Img.sprite = null;
    }
}
