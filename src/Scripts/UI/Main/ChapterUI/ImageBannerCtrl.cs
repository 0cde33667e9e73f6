/*
 * Pages horizontally through the pictures held in HelloState, one 750-unit-wide page per picture.
 * Load sends the current children back to HelloCache, takes or builds one clone per picture in
 * list order, and then jumps to HelloState.ImageIndex. A flag stops a second Load from starting
 * while one is still awaiting. A drag is measured from OnBeginDrag to OnEndDrag, moves at most one
 * page, and is animated with DOTween.
 */
using DG.Tweening;
using HelloExtension;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ImageBanner_Ctrl : HelloComponentCtrl, IBeginDragHandler, IEndDragHandler
{
    private int _Index;
    private int _MaxNum;

    private ScrollRect _ScrollRect;
    private RectTransform _Content;
    private GameObject _ImageClone;
    //滑动阈值
    public float _Threshold = 30;

    //滑动起始坐标
    private Vector2 _StartPos;

    private bool _IsLoading;

    public override void Init()
    {
        base.Init();

        _Index = 0;
        _MaxNum = 0;

        _ScrollRect = _View["/ImageBanner"].GetComponent<ScrollRect>();
        _Content = _View["/ImageBanner/Viewport/Content"] as RectTransform;
        _ImageClone = _View["/ImageBanner/Viewport/ImageBanner_ImageClone"].gameObject;
    }

    public async void Load()
    {
        // A second call made while the first is still awaiting returns at once, so clones are not
        // added twice.
        if (_IsLoading) return;
        _IsLoading = true;
        
        _Index = HelloState.Ins.ImageIndex;
        _MaxNum = HelloState.Ins.Images.Count;

        for (int i = _Content.childCount - 1; i >= 0; i--)
        {
            var child = _Content.GetChild(i);
            // Each existing child goes back to the cache under the same key that PopCache uses
            // below, so the loop can reuse it.
            HelloCache.Ins.PushCacheImage("_ImageBanner_ImageClone", child.gameObject);
        }
        

        _Content.anchoredPosition = new Vector2(0, _Content.anchoredPosition.y);
        for (int i = 0; i < _MaxNum; i++)
        {
            var item = HelloCache.Ins.PopCache("_ImageBanner_ImageClone");
            // A null result means the cache had none left. A fresh copy of the template gets its
            // LoadImage_Ctrl added and initialised once, while a reused one already carries it.
            if(item == null)
            {
                item = GameObject.Instantiate(_ImageClone);
                item.name = "ImageClone";
                item.gameObject.SetActive(true);
                item.transform.SetParent(_Content, false);
                item.transform.localScale = Vector3.one;
                LoadImage_Ctrl ctrl = item.AddComponent<LoadImage_Ctrl>();
                ctrl.Init();
                ctrl.SetInfo(HelloState.Ins.Images[i]._Url);
                ctrl.Load();
            }
            else
            {
                item.name = "ImageClone";
                item.gameObject.SetActive(true);
                item.transform.SetParent(_Content, false);
                item.transform.localScale = Vector3.one;
                var ctrl = item.GetComponent<LoadImage_Ctrl>();
                ctrl.SetInfo(HelloState.Ins.Images[i]._Url);
                ctrl.Load();
            }
        }

        // The jump to the stored index happens only after this 0.03-second wait.
        await new WaitForSeconds(0.03f);
        ShowImageIm(_Index);

        _IsLoading = false;
    }

    public void LoadImage(int index)
    {
        
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Stops any running page tween so the drag starts from where the content actually is.
        _Content.DOKill();
        //滑动开始位置
        _StartPos = _Content.anchoredPosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Vector2 endPos = _Content.anchoredPosition;

        // With a threshold of 30, a drag from x 0 to x -50 gives -50, which moves to the next
        // page, clamped at the last index. A drag of +40 moves back a page, clamped at 0. Anything
        // within ±30 keeps the index, so the content snaps back.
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
        
        ShowImage(_Index);
        }

    private void ShowImage(int index, float t = 0.618f)
    {
        _ScrollRect.StopMovement();
        // Page i sits at x = -750 * i, so index 2 goes to -1500 over 0.618 seconds by default.
        // StopMovement before and after clears ScrollRect inertia so that only the tween moves the
        // content.
        _Content.DOAnchorPosX(-750 * index, t).onComplete = delegate ()
        {
            _ScrollRect.StopMovement();

            
        };
    }

    private void ShowImageIm(int index)
    {
        // Same target position as ShowImage, but set at once without animation.
        _Content.anchoredPosition = new Vector2(-750 * index, _Content.anchoredPosition.y);
    }

}
