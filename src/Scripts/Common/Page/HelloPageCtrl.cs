/*
 * Gives every page the same show, hide and slide transitions. Init indexes the page's nodes, makes
 * sure a CanvasGroup exists and measures the parent canvas for slide distances. Visibility is set
 * through the CanvasGroup's alpha, interactable and raycast flags rather than SetActive, so a
 * hidden page stays active.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

// Base of the program's pages. HelloPage instantiates a page's view, adds its controller and calls Init;
// the page starts hidden, and HelloPage opens and closes it through the transitions below.
public class HelloPageCtrl : MonoBehaviour
{
    public PageOpenAndCloseType _Type;
    public HelloPageCtrl _From;     // the page that CloseAndShow closed to open this one

    // Every node of the page by "/" + its path from the page's root, e.g. "/JoinClassPage/BG/SubBG/JoinBtn".
    protected Dictionary<string, Transform> _View = new Dictionary<string, Transform>();
    protected CanvasGroup _CanvasGroup;
    protected RectTransform _Self;
    protected float _ShowTime = 0.3f;
    protected float _ScreenWidth;
    protected float _ScreenHeight;

    public virtual void Init()
    {
        _View.Clear();
        HelloComponentCtrl.AddView(_View, transform, "");
        _Self = transform as RectTransform;
        _CanvasGroup = GetComponent<CanvasGroup>();
        if (_CanvasGroup == null)
            _CanvasGroup = gameObject.AddComponent<CanvasGroup>();
        // Slide distances are in the parent canvas's units. When the parent is not a
        // RectTransform, screen pixels are used instead.
        RectTransform canvas = transform.parent as RectTransform;
        _ScreenWidth = canvas != null ? canvas.rect.width : Screen.width;
        _ScreenHeight = canvas != null ? canvas.rect.height : Screen.height;
        Hide();
    }

    protected void Show()
    {
        _CanvasGroup.alpha = 1;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;
    }

    protected void Hide()
    {
        _CanvasGroup.alpha = 0;
        _CanvasGroup.interactable = false;
        _CanvasGroup.blocksRaycasts = false;
    }

    private void ShiftIn(Vector2 from)
    {
        _Self.anchoredPosition = from;
        // For example, on a canvas 1080 wide, OnLeftShiftIn places the page at (-1080,0) and
        // tweens it to (0,0) over 0.3 seconds, while showing it at once.
        _Self.DOAnchorPos(Vector2.zero, _ShowTime);
        Show();
    }

    private void ShiftOut(Vector2 to)
    {
        _Self.DOAnchorPos(to, _ShowTime);
        // The page is hidden at once while the tween is still running, so it turns invisible and
        // stops taking input at the start of the slide.
        Hide();
    }

    public virtual void OnOpen()
    {
        // Snapping back to zero undoes the offscreen position that an earlier shift out left
        // behind.
        _Self.anchoredPosition = Vector2.zero;
        Show();
    }

    public virtual void OnClose()
    {
        Hide();
    }

    public virtual void OnLeftShiftIn()
    {
        ShiftIn(new Vector2(-_ScreenWidth, 0));
    }

    public virtual void OnLeftShiftOut()
    {
        ShiftOut(new Vector2(-_ScreenWidth, 0));
    }

    public virtual void OnRightShiftIn()
    {
        ShiftIn(new Vector2(_ScreenWidth, 0));
    }

    public virtual void OnRightShiftOut()
    {
        ShiftOut(new Vector2(_ScreenWidth, 0));
    }

    public virtual void OnBottomShiftIn()
    {
        ShiftIn(new Vector2(0, -_ScreenHeight));
    }

    public virtual void OnBottomShiftOut()
    {
        ShiftOut(new Vector2(0, -_ScreenHeight));
    }

    public virtual void OnStashIn()
    {
        Show();
    }

    public virtual void OnStashOut()
    {
        Hide();
    }

    public virtual void OnShow()
    {
        Show();
    }

    public virtual void OnHide()
    {
        Hide();
    }
}
