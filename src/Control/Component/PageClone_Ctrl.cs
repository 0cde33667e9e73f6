/*
 * Renders one slide page. It sizes the page for a 16:9 or 4:3 layout, loads its background, and
 * lays out its pictures, videos and text boxes as children of the background image. SetInfo wires
 * the drag callbacks into the CustomScrollRect. LoadPageData then returns every existing
 * background child to HelloCache and refills the background from the page's three lists, reusing
 * pooled objects before instantiating the hidden templates. A leftward drag of at least 200 units
 * opens PPT3DPage for the page's model pages, when the page has model info.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.IO;
using System;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// 单页组件
/// </summary>
public class PageClone_Ctrl : HelloComponentCtrl
{
    /// <summary>
    /// ppt布局比例 0 16:9 1 4:3
    /// </summary>
    private float _Ratio;

    /// <summary>
    /// 页数据实体
    /// </summary>
    private PageClass _Page;

    /// <summary>
    /// 页滑动区
    /// </summary>
    private CustomScrollRect _ScrollRect;

    /// <summary>
    /// 是否含有模型
    /// </summary>
    private Image _Flag;

    /// <summary>
    /// 背景图
    /// </summary>
    private Image _BG;

    /// <summary>
    /// 2D图片组件
    /// </summary>
    private GameObject _Image2DClone;

    /// <summary>
    /// 2D视频组件
    /// </summary>
    private GameObject _Video2DClone;

    /// <summary>
    /// 2D文字组件
    /// </summary>
    private GameObject _Text2DClone;

    /// <summary>
    /// Screen x at drag start and end; their difference decides the swipe direction.
    /// </summary>
    private float _BeginX;
    private float _EndX;

    public override void Init()
    {
        base.Init();
        _ScrollRect = transform.GetComponent<CustomScrollRect>();
        _Flag = _View["/PageClone/Flag"].GetComponent<Image>();
        _BG = _View["/PageClone/Viewport/Content/BG"].GetComponent<Image>();
        _Image2DClone = _View["/PageClone/Viewport/Image2DClone"].gameObject;
        _Video2DClone = _View["/PageClone/Viewport/Video2DClone"].gameObject;
        _Text2DClone = _View["/PageClone/Viewport/Text2DClone"].gameObject;
    }

    /// <summary>
    /// 开拖代理
    /// </summary>
    /// <param name="eventData"></param>
    private void OnBeginDragDelegate(PointerEventData eventData)
    {
        _BeginX = eventData.position.x;
    }

    /// <summary>
    /// 拖动了
    /// </summary>
    /// <param name="eventData"></param>
    private void OnDragDelegate(PointerEventData eventData)
    {
    }

    /// <summary>
    /// 结束拖动
    /// </summary>
    /// <param name="eventData"></param>
    private async void OnEndDragDelegate(PointerEventData eventData)
    {
        _EndX = eventData.position.x;
        // Under 200 units either way does nothing. For example, a drag from 600 to 350 gives -250,
        // a leftward swipe that opens the 3D pages, while +250 only logs.
        float xdistance = _EndX - _BeginX;
        Debug.Log("OnEndDragDelegate = " + xdistance);
        if (xdistance > -200f && xdistance < 200)
        {
            Debug.Log("OnEndDragDelegate cancel...");
        }
        else if (xdistance <= -200f)
        {
            Debug.Log("OnEndDragDelegate left...");
            // Pages without model info ignore the swipe; SetInfo also hides _Flag for them.
            if (_Page._ModelInfo == null)
                return;
            // Stores the model pages for the 3D view, hides the main pages, pushes them onto the
            // stash, then shows PPT3DPage.
            HelloTUnitySingleton<HelloState>.Ins.Cur3DPages = _Page._ModelInfo._ModelPagelist;
            HelloTUnitySingleton<HelloPage>.Ins.HideMainAll(PageOpenAndCloseType.Hide);
            HelloTUnitySingleton<HelloPage>.Ins.StashPush(PageOpenAndCloseType.Stash);
            // The handler ends only after the show completes, but as async void the scroll rect
            // cannot await it.
            await HelloTUnitySingleton<HelloPage>.Ins.Show("PPT3DPage", PageOpenAndCloseType.Normal);
        }
        else if (xdistance >= 200f)
        {
            Debug.Log("OnEndDragDelegate right...");
        }
    }

    /// <summary>
    /// 开始滚动代理
    /// </summary>
    /// <param name="eventData"></param>
    private void OnScrollDelegate(PointerEventData eventData)
    {
        Debug.Log("OnScrollDelegate");
    }

    public void SetInfo(PageClass page, int ratio)
    {
        // Runs on every SetInfo call: the scroll rect gets its Init and the four callbacks here,
        // not in this class's Init.
        _ScrollRect.Init();
        _ScrollRect.AddEvents(this.OnBeginDragDelegate, this.OnDragDelegate, this.OnEndDragDelegate, this.OnScrollDelegate);

        _Page = page;
        // The int code is stored as a float and later compared with 0 to pick the content height.
        _Ratio = ratio;
        var rt = transform as RectTransform;
        // Code 0 gives 750 by 421.88, and any other value gives 750 by 562.5.
        if (ratio == 0)
        {
            rt.sizeDelta = new Vector2(750, 421.88f);
        }
        else
        {
            rt.sizeDelta = new Vector2(750, 750 / (4f / 3f));
        }

        // _Flag is visible only when the page has model info, which matches the pages that accept
        // the 3D swipe.
        if (_Page._ModelInfo == null)
        {
            _Flag.gameObject.SetActive(false);
        }
        else
        {
            _Flag.gameObject.SetActive(true);
        }
        LoadPageData();
    }

    /// <summary>
    /// 加载页数据
    /// </summary>
    private void LoadPageData()
    {
        //加载背景图
        if (_Page._CurrentPic != null && !string.IsNullOrEmpty(_Page._CurrentPic._Url))
        {
            // LoadImage is async, so the background appears later while the child layout below
            // goes on at once.
            LoadImage(_BG, _Page._CurrentPic._Url);
        }
        else
        {
            // With no background picture, any sprite left from an earlier page is cleared.
            _BG.sprite = null;
        }

        //清理复用对象
        for (int i = _BG.transform.childCount - 1; i >= 0; i--)
        {
            // Walks the children from the last index down, so the indices stay valid if pushing a
            // child into the cache moves it out of _BG. Children are pooled by name, and any name
            // other than the image or video clone goes to the text pool.
            var child = _BG.transform.GetChild(i);
            if (child.gameObject.name.Equals("Image2DClone"))
            {
                HelloTUnitySingleton<HelloCache>.Ins.PushCache("_Image2DClone", child.gameObject);
            }
            else if (child.gameObject.name.Equals("Video2DClone"))
            {
                HelloTUnitySingleton<HelloCache>.Ins.PushCache("_Video2DClone", child.gameObject);
            }
            else
            {
                HelloTUnitySingleton<HelloCache>.Ins.PushCache("_Text2DClone", child.gameObject);
            }
        }
        
        //图片
        {
            // Each picture pops a pooled Image2DClone or instantiates the template. New objects
            // get a controller added and Init called once; reused objects keep their existing
            // controller and only get SetInfo.
            int count = _Page._PictureInfolist.Count;
            for (int i = 0; i < count; i++)
            {
                PictureInfoClass picture = _Page._PictureInfolist[i];
                GameObject go = HelloTUnitySingleton<HelloCache>.Ins.PopCache("_Image2DClone");
                if (go == null)
                {
                    go = UnityEngine.Object.Instantiate(_Image2DClone);
                    go.name = "Image2DClone";
                    go.gameObject.SetActive(true);
                    go.transform.SetParent(_BG.transform, false);
                    go.transform.localScale = Vector3.one;
                    RectTransform rect = go.transform as RectTransform;
                    // 422 and 563 are the 16:9 and 4:3 page heights from SetInfo, rounded.
                    // Positions and sizes are fractions of 750 by that height, so _PosXpro 0.1 and
                    // _PosYpro -0.2 at 16:9 give (75, -84.4).
                    float h = _Ratio == 0 ? 422 : 563;
                    rect.localPosition = new Vector3(picture._PosXpro * 750, picture._PosYpro * h);
                    rect.sizeDelta = new Vector3(picture._Widthpro * 750, picture._Heightpro * h);

                    Image2DClone_Ctrl ctrl = go.AddComponent<Image2DClone_Ctrl>();
                    ctrl.Init();
                    // The controller receives the whole picture list plus this picture's index,
                    // not a single entry.
                    ctrl.SetInfo(_Page._PictureInfolist, i);
                }
                else
                {
                    go.name = "Image2DClone";
                    go.gameObject.SetActive(true);
                    go.transform.SetParent(_BG.transform, false);
                    go.transform.localScale = Vector3.one;
                    RectTransform rect = go.transform as RectTransform;
                    float h = _Ratio == 0 ? 422 : 563;
                    rect.localPosition = new Vector3(picture._PosXpro * 750, picture._PosYpro * h);
                    rect.sizeDelta = new Vector3(picture._Widthpro * 750, picture._Heightpro * h);

                    Image2DClone_Ctrl ctrl = go.GetComponent<Image2DClone_Ctrl>();
                    ctrl.SetInfo(_Page._PictureInfolist, i);
                }
            }
        }

        //视频
        {
            // Videos follow the same pop-or-instantiate steps as pictures; the controller gets
            // only the video's _Url.
            int count = _Page._ViedoInfolist.Count;
            for (int i = 0; i < count; i++)
            {
                ViedoInfoClass video = _Page._ViedoInfolist[i];
                GameObject go = HelloTUnitySingleton<HelloCache>.Ins.PopCache("_Video2DClone");
                if (go == null)
                {
                    go = UnityEngine.Object.Instantiate(_Video2DClone);
                    go.name = "Video2DClone";
                    go.gameObject.SetActive(true);
                    go.transform.SetParent(_BG.transform, false);
                    go.transform.localScale = Vector3.one;
                    RectTransform rect = go.transform as RectTransform;
                    float h = _Ratio == 0 ? 422 : 563;
                    rect.localPosition = new Vector3(video._PosXpro * 750, video._PosYpro * h);
                    rect.sizeDelta = new Vector3(video._Widthpro * 750, video._Heightpro * h);

                    Video2DClone_Ctrl ctrl = go.AddComponent<Video2DClone_Ctrl>();
                    ctrl.Init();
                    ctrl.SetInfo(video._Url);
                }
                else
                {
                    go.name = "Video2DClone";
                    go.gameObject.SetActive(true);
                    go.transform.SetParent(_BG.transform, false);
                    go.transform.localScale = Vector3.one;
                    RectTransform rect = go.transform as RectTransform;
                    float h = _Ratio == 0 ? 422 : 563;
                    rect.localPosition = new Vector3(video._PosXpro * 750, video._PosYpro * h);
                    rect.sizeDelta = new Vector3(video._Widthpro * 750, video._Heightpro * h);

                    Video2DClone_Ctrl ctrl = go.GetComponent<Video2DClone_Ctrl>();
                    ctrl.SetInfo(video._Url);
                }
            }
        }

        //文本
        foreach (var text in _Page._TextInfolist)
        {
            // Text boxes follow the same steps in a foreach, and the controller receives the whole
            // text info entry.
            GameObject go = HelloTUnitySingleton<HelloCache>.Ins.PopCache("_Text2DClone");
            if (go == null)
            {
                go = UnityEngine.Object.Instantiate<GameObject>(_Text2DClone);
                go.name = "Text2DClone";
                go.gameObject.SetActive(true);
                go.transform.SetParent(_BG.transform, false);
                go.transform.localScale = Vector3.one;
                RectTransform rect = go.transform as RectTransform;
                float h = _Ratio == 0 ? 422 : 563;
                    rect.localPosition = new Vector3(text._PosXpro * 750, text._PosYpro * h);
                rect.sizeDelta = new Vector3(text._Widthpro * 750, text._Heightpro * h);

                Text2DClone_Ctrl ctrl = go.AddComponent<Text2DClone_Ctrl>();
                ctrl.Init();
                ctrl.SetInfo(text);
            }
            else
            {
                go.name = "Text2DClone";
                go.gameObject.SetActive(true);
                go.transform.SetParent(_BG.transform, false);
                go.transform.localScale = Vector3.one;
                RectTransform rect = go.transform as RectTransform;
                float h = _Ratio == 0 ? 422 : 563;
                    rect.localPosition = new Vector3(text._PosXpro * 750, text._PosYpro * h);
                rect.sizeDelta = new Vector3(text._Widthpro * 750, text._Heightpro * h);

                Text2DClone_Ctrl ctrl = go.GetComponent<Text2DClone_Ctrl>();
                ctrl.SetInfo(text);
            }
        }
    }

    /// <summary>
    /// Loads a texture for key and sets it as a sprite that covers the whole texture, with a
    /// centered pivot. When UserState is negative it reads only persistentDataPath plus "/" plus
    /// key. Otherwise it requests UserInfo.ip plus key, with no separator added there, and passes
    /// the same local path to LoadTexture2D.
    /// </summary>
    private async void LoadImage(Image obj, string key)
    {
        if (key.Equals(""))
            return;
        if (HelloTUnitySingleton<HelloState>.Ins.UserState < 0)
        {
            string localpath = Application.persistentDataPath + "/" + key;
            var t = await HelloTUnitySingleton<HelloCommon>.Ins.LoadTexture2DLocal(localpath);
            if (t)
            {
                obj.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                // A failed or missing texture clears the sprite.
                obj.sprite = null;
            }
        }
        else
        {
            string url = HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip + key;
            string localpath = Application.persistentDataPath + "/" + key;
            var t = await HelloTUnitySingleton<HelloCommon>.Ins.LoadTexture2D(url, localpath);
            if (t)
            {
                obj.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                obj.sprite = null;
            }
        }
    }
}
