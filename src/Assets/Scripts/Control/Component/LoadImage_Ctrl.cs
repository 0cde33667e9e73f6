/*
 * Loads the image at _Path into a RawImage and sizes it to fit a 750 by 1334 box. Load reads the
 * file under persistentDataPath when UserState is negative or the file already exists. Otherwise
 * it fetches from the user's ip plus _Path through LoadTexture2D, which also receives the local
 * path. SetInfo must set _Path before Load runs.
 */
using DG.Tweening;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class LoadImage_Ctrl : HelloComponentCtrl
{
    private string _Path;
    private RawImage _Image;

    public override void Init()
    {
        base.Init();
        _Image = _View["/ImageClone/RawImage"].GetComponent<RawImage>();
    }

    public void SetInfo(string path)
    {
        _Path = path;
    }

    /// <summary>
    /// async void, so callers cannot await it or observe its failures.
    /// </summary>
    public async void Load()
    {
        // _Path is appended directly, with no separator added between it and persistentDataPath.
        var localpath = Application.persistentDataPath + _Path;
        if (HelloTUnitySingleton<HelloState>.Ins.UserState < 0 || File.Exists(localpath))
        {
            var t = await HelloTUnitySingleton<HelloCommon>.Ins.LoadTexture2DLocal(localpath);
            if (t)
            {
                _Image.texture = t;
                const float Ratio = 750f / 1334;
                float textRatio = (float)t.width / t.height;
                // A texture narrower than 750:1334 fills the height, otherwise the width. For
                // example, 500x2000 becomes 333.5 by 1334 and 1000x1000 becomes 750 by 750.
                if (Ratio > textRatio)
                {
                    float w = 1334 * textRatio;
                    float h = 1334;
                    (_Image.transform as RectTransform).sizeDelta = new Vector2(w, h);
                }
                else
                {
                    float w = 750;
                    float h = 750 / textRatio;
                    (_Image.transform as RectTransform).sizeDelta = new Vector2(w, h);
                }
            }
            else
            {
                // A failed load clears the texture but leaves the previous size in place.
                _Image.texture = null;
            }
        }
        else
        {
            var url = HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip + _Path;
            var t = await HelloTUnitySingleton<HelloCommon>.Ins.LoadTexture2D(url, localpath);
            if (t)
            {
                _Image.texture = t;
                const float Ratio = 750f / 1334;
                float textRatio = (float)t.width / t.height;
                if (Ratio > textRatio)
                {
                    float w = 1334 * textRatio;
                    float h = 1334;
                    (_Image.transform as RectTransform).sizeDelta = new Vector2(w, h);
                }
                else
                {
                    float w = 750;
                    float h = 750 / textRatio;
                    (_Image.transform as RectTransform).sizeDelta = new Vector2(w, h);
                }
            }
            else
            {
                _Image.texture = null;
            }
        }
    }
}
