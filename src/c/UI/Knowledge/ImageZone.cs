/*
 * Paged image viewer for a book's detail pictures. Dragging past a threshold, or using the
 * previous and next buttons, changes the page index, which is clamped to the range 0 to 4. The
 * content then tweens to that page and the spot indicators update. Reset clears the old sprites
 * and starts a coroutine that downloads up to five images one after another.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ImageZone : MonoBehaviour, IEndDragHandler, IBeginDragHandler
{
    public int _Index;
    public const int _MaxNum = 5;

    /// <summary>
    /// A drag must move more than this many units horizontally to change page; shorter drags snap
    /// back to the current page.
    /// </summary>
    public float _Threshold = 30;
    public float _MoveTime = 0.5f;

    //图片
    Texture2D[] Textures = new Texture2D[_MaxNum];
    RectTransform _Self;
    Vector2 _StartPos;
    ScrollRect _ScrollRect;
    Book _Book;

    public Image[] BookDetailsImg;
    public GameObject PreBtn;
    public GameObject NextBtn;
    public Image[] SpotImgs;
    void Awake()
    {
        _Self = GetComponent<RectTransform>();
        _ScrollRect = GetComponent<ScrollRect>();
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        _Self.DOKill();
        // Stopping the running tween first keeps a page-change animation from fighting the new
        // drag.
        _StartPos = _Self.anchoredPosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Vector2 EndPos = _Self.anchoredPosition;
        // Dragging left (negative delta) goes to the next page: from x = 0 to x = -40 gives -40 <
        // -30, so the index goes up by one.
        if (EndPos.x - _StartPos.x < -_Threshold)
        {
            _Index++;
            if (_Index >= _MaxNum)
            {
                _Index = _MaxNum - 1;
            }
        }
        else if (EndPos.x - _StartPos.x > _Threshold)
        {
            _Index--;
            if (_Index < 0)
            {
                _Index = 0;
            }
        }
        SetShowImage(_Index);
        SetSpotImgsShow(_Index);
    }
    void SetShowImage(int i)
    {
        _ScrollRect.StopMovement();
        // Each page is 750 units to the left of the previous one, so index 2 tweens to x = -1500.
        // StopMovement cancels the ScrollRect's inertia so it does not fight the tween.
        _Self.DOAnchorPosX(-750 * i, _MoveTime);
    }
    IEnumerator LoadIcon(string bookUri)
    {
        // Page n is requested as the base path plus "n.jpg" with n from 1 to 5, signed through
        // CalculateAuthA. Requests run one at a time.
        Textures = new Texture2D[_MaxNum];
        for (int i = 0; i < _MaxNum; i++)
        {
            System.Uri uri;
            uri = new System.Uri(TSingleton<AuthenticationA>.Ins.CalculateAuthA(bookUri + (i + 1).ToString() + ".jpg", AuthenticationAUrlType.HttpGet));
            using UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(uri);
            yield return uwr.SendWebRequest();
            // A failed request is only logged and leaves that slot null, so the page keeps the
            // null sprite that Reset set.
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log(uwr.error);
            }
            else
            {
                Textures[i] = DownloadHandlerTexture.GetContent(uwr);
            }
        }
        // Sprites are applied only after all five requests have finished.
        SetBookDetailsImgShow();
    }
    void SetBookDetailsImgShow()
    {
        for (int i = 0; i < _MaxNum; i++)
        {
            if (Textures[i] != null)
            {
                BookDetailsImg[i].sprite = Sprite.Create(Textures[i], new Rect(0, 0, Textures[i].width, Textures[i].height), new Vector2(0.5f, 0.5f));
            }
        }
    }
    public void OnClickPre()
    {
        _Index--;
        if (_Index < 0)
        {
            _Index = 0;
        }
        SetShowImage(_Index);
        SetSpotImgsShow(_Index);
    }
    public void OnClickNext()
    {
        _Index++;
        if (_Index > _MaxNum - 1)
        {
            _Index = _MaxNum - 1;
        }
        SetShowImage(_Index);
        SetSpotImgsShow(_Index);
    }
    public void Reset(Book book)
    {
        _Book = book;
        // Clearing the sprites first keeps the previous book's images from showing while the new
        // ones load.
        for (int i = 0; i < BookDetailsImg.Length; i++)
        {
            BookDetailsImg[i].sprite = null;
        }

        _Index = 0;
        // Stopping the earlier load keeps images from the previous book from being applied after
        // this one.
        StopAllCoroutines();
        // Drops the last four characters of the icon path: "a/cover.jpg" becomes "a/cover", so
        // page 1 is requested as "a/cover1.jpg". A path shorter than four characters throws
        // ArgumentOutOfRangeException.
        StartCoroutine(LoadIcon(_Book._BookIcon.Substring(0, _Book._BookIcon.Length - 4)));
        SetSpotImgsShow(0);
    }
    void SetSpotImgsShow(int index)
    {
        for (int i = 0; i < SpotImgs.Length; i++)
        {
            if (index == i)
            {
                // The current spot tweens to the highlight color and every other spot tweens to
                // white over the same time as the page move.
                SpotImgs[i].DOColor(new Color(0.1333f, 0.7058f, 0.8165f), _MoveTime);
            }
            else
            {
                SpotImgs[i].DOColor(new Color(255f / 255, 255f / 255, 255f / 255), _MoveTime);
            }
        }
    }
}
