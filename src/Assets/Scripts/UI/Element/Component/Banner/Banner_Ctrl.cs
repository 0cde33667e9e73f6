/*
 * Runs a five-slide image banner. A horizontal drag snaps to the next or previous slide, the
 * indicator dots mark the current one, and LoadBannerImage fills the slides from numbered files
 * beside the current book's icon. Init must run first, because the drag handlers and the loader
 * both use the arrays and transforms it finds. Whether images are read locally or downloaded
 * depends on HelloState.UserState, and repeated requests during a load collapse into one extra
 * run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using DG.Tweening;
using UnityEngine.EventSystems;

public class Banner_Ctrl : HelloComponentCtrl , IBeginDragHandler, IEndDragHandler
{

    private const int _MaxNum = 5; ///< 最大值，不超过5

    private ProceduralImage[] _Indicators = new ProceduralImage[_MaxNum]; ///< 图片指示器
    private Image[] _Images = new Image[_MaxNum];  ///< 图
    private int _Index;

    private ScrollRect _ScrollRect;
    private RectTransform _Content;
    private Vector2 _StartPos;
    /// <summary>
    /// Minimum horizontal drag, in anchored units, that changes the slide.
    /// </summary>
    public float _Threshold = 30f;
    private bool _IsLoading = false;
    private bool _LoadAgain = false; ///< 加载中又请求了一次（如换了书）

    public override void Init()
    {
        base.Init();
        _Index = 0;
        for (int i = 0; i < _MaxNum; i++)
        {
            _Indicators[i] = _View["/Banner/Index" + i].GetComponent<ProceduralImage>();
            _Images[i] = _View["/Banner/Viewport/Content/" + i].GetComponent<Image>();

            if (i == _Index)
            {
                _Indicators[i].color = Color.black;
            }
            else
            {
                _Indicators[i].color = Color.white;
            }
        }

        _ScrollRect = _View["/Banner"].GetComponent<ScrollRect>();
        _Content = _View["/Banner/Viewport/Content"] as RectTransform;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Stops a running snap tween so it does not fight the new drag, then records where the
        // drag starts.
        _Content.DOKill();
        _StartPos = _Content.anchoredPosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Vector2 endPos = _Content.anchoredPosition;
        // A drag to the left of more than the threshold moves forward. Start x 0 and end x -50
        // give -50 < -30, so the index rises by one, clamped to 4. A 20-unit drag leaves the index
        // unchanged and the content snaps back.
        if (endPos.x - _StartPos.x < -_Threshold)
        {
            _Index++;
            if (_Index > _MaxNum - 1)
            {
                _Index = _MaxNum - 1;
            }
        }
        else if (endPos.x - _StartPos.x > _Threshold)
        {
            _Index--;
            if (_Index < 0)
            {
                _Index = 0;
            }
        }

        for (int i = 0; i < _MaxNum; i++)
        {
            if (i == _Index)
            {
                _Indicators[i].color = Color.black;
            }
            else
            {
                _Indicators[i].color = Color.white;
            }
        }

        // Stops ScrollRect inertia so that only the tween moves the content.
        _ScrollRect.StopMovement();
        ShowImage(_Index);
    }

    void ShowImage(int index)
    {
        // Slides are 750 units apart: index 2 tweens x to -1500 in 0.618 seconds.
        _Content.DOAnchorPosX(-750 * index, 0.618f);
    }

    public async void LoadBannerImage()
    {
        // A call made during a load only sets _LoadAgain; the running call restarts once when it
        // ends, so any number of such calls cause at most one rerun.
        if (_IsLoading)
        {
            _LoadAgain = true;
            return;
        }

        _IsLoading = true;
        for (int i = 0; i < _MaxNum; i++)
        {
            string name = (i + 1).ToString();
            // Drops the icon's last four characters and appends the slide number and .jpg, so
            // /b/cover.png gives /b/cover1.jpg. CurBook must be set and its icon at least four
            // characters long.
            string icon = HelloTUnitySingleton<HelloState>.Ins.CurBook.icon.Substring(0, HelloTUnitySingleton<HelloState>.Ins.CurBook.icon.Length - 4) + name + ".jpg";
            Texture2D texture = null;

            // A path that resolves outside persistentDataPath gets no texture, which clears the
            // slide.
            if (!IsUnderPersistentDataPath(Application.persistentDataPath + icon))
            {
                texture = null;
            }
            else if (HelloTUnitySingleton<HelloState>.Ins.UserState < 0)
            {
                string path = Application.persistentDataPath + icon;
                texture = await HelloTUnitySingleton<HelloCommon>.Ins.LoadTexture2DLocal(path);
            }
            else
            {
                string url = HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip + icon;
                string path = Application.persistentDataPath + icon;
                texture = await HelloTUnitySingleton<HelloCommon>.Ins.LoadTexture2D(url, path);
            }

            // Unity's bool conversion is false for a null or destroyed texture, and that clears
            // the sprite.
            if (texture)
            {
                _Images[i].sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                _Images[i].sprite = null;
            }
        }
        _IsLoading = false;
        if (_LoadAgain)
        {
            _LoadAgain = false;
            LoadBannerImage();
        }
    }

    private static bool IsUnderPersistentDataPath(string path)
    {
        // GetFullPath collapses .. segments before the prefix test. The trailing separator stops a
        // sibling folder whose name merely starts with the root's name from matching.
        string root = System.IO.Path.GetFullPath(Application.persistentDataPath)
            .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
            + System.IO.Path.DirectorySeparatorChar;
        string full = System.IO.Path.GetFullPath(path);
        return full.StartsWith(root, System.StringComparison.Ordinal);
    }
}
