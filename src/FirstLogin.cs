/*
 * Snaps a horizontally dragged page strip to one of _MaxNum pages and highlights the matching dot
 * in SpotImgs. OnBeginDrag records where the strip started, and OnEndDrag compares the drop point
 * with _Threshold to move _Index by one. SetShowImage then tweens to that page and SetSpotImgsShow
 * recolours the dots.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FirstLogin : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public const int _MaxNum = 4;

    public float _Threshold = 30.0f;

    public float _MoveTime = 0.5f;

    public int _Index;

    RectTransform _Self;

    Vector2 _StartPos;

    ScrollRect _ScrollRect;

    public Image[] SpotImgs;

    private void Awake()
    {
        _Self = GetComponent<RectTransform>();
        _ScrollRect = GetComponent<ScrollRect>();

        SetSpotImgsShow(_Index);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Kills a running snap tween so it does not fight the finger during the new drag.
        _Self.DOKill();

        _StartPos = _Self.anchoredPosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Vector2 endPos = _Self.anchoredPosition;

        // Example with _Threshold 30: a start x of 0 and an end x of -50 give -50 < -30, so the
        // next page is chosen; a shift of 20 either way keeps _Index and just snaps back.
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

        SetShowImage(_Index);
        SetSpotImgsShow(_Index);
    }

    private void SetShowImage(int i)
    {
        // Stops ScrollRect inertia so it cannot keep moving the content during the tween; page i
        // sits at x = -750 * i, e.g. page 2 at -1500.
        _ScrollRect.StopMovement();
        _Self.DOAnchorPosX(-750 * i, _MoveTime);
    }

    private void SetSpotImgsShow(int index)
    {
        for (int i = 0; i < SpotImgs.Length; ++i)
        {
            if (index == i)
            {
                SpotImgs[i].DOColor(new Color(0.1333f, 0.7058f, 0.8165f), _MoveTime);
            }
            else
            {
                SpotImgs[i].DOColor(new Color(1, 1, 1), _MoveTime);
            }
        }
    }
}
