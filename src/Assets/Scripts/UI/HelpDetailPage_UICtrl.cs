/*
 * Shows one help topic as a titled, scrolling list of images. Sliding in from the right calls
 * LoadPageInfo, which returns old rows to the shared HelloCache under "_ImgClone", loads the
 * HelpConfigData record named by HelloState.HelpPageKey, and fills rows from the cache or by
 * cloning the ImgClone template. Sliding out tweens the page off screen, hides its CanvasGroup
 * when the tween ends, and caches the rows at once. Start uses the button found by Init, so Init
 * must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;


public class HelpDetailPage_UICtrl : HelloPageCtrl
{
    private Button _Back;
    private Text _Title;

    private RectTransform _Content;
    private RectTransform _ImgClone;

    public override void Init()
    {
        base.Init();

        _Back = _View["/HelpDetailPage/Back"].GetComponent<Button>();
        _Title = _View["/HelpDetailPage/Title"].GetComponent<Text>();
        _Content = _View["/HelpDetailPage/BookList/Viewport/Content"] as RectTransform;
        _ImgClone = _View["/HelpDetailPage/BookList/Viewport/ImgClone"] as RectTransform;
    }

    void Start()
    {
        _Back.onClick.AddListener(OnClickBack);
    }

    void OnDestroy()
    {
        _Back.onClick.RemoveListener(OnClickBack);
    }

    public override void OnRightShiftIn()
    {
        base.OnRightShiftIn();
        _CanvasGroup.alpha = 1f;
        _CanvasGroup.interactable = true;
        _CanvasGroup.blocksRaycasts = true;

        // Starts one screen width to the right and tweens to x = 0 over _ShowTime.
        _Self.anchoredPosition = new Vector2(_ScreenWidth, 0);
        _Self.DOAnchorPosX(0, _ShowTime);
        // Resets the list to its top each time the page opens.
        _Content.localPosition = Vector3.zero;

        LoadPageInfo();
    }

    public override void OnRightShiftOut()
    {
        base.OnRightShiftOut();
        _Self.anchoredPosition = new Vector2(0, 0);
        _Self.DOAnchorPosX(_ScreenWidth, _ShowTime).onComplete = () =>
        {
            _CanvasGroup.alpha = 0f;
            _CanvasGroup.interactable = false;
            _CanvasGroup.blocksRaycasts = false;
        };

        ClearInfo();
    }

    public async void LoadPageInfo()
    {
        // Rows from an earlier load go back to the cache before the await, so the pops below can
        // reuse them.
        for (int i = _Content.childCount - 1; i >= 0; i--)
        {
            Transform child = _Content.GetChild(i);
            child.GetComponent<ImgClone_Ctrl>().ClearInfo();
            HelloTUnitySingleton<HelloCache>.Ins.PushCache("_ImgClone", child.gameObject);
        }
        HelpConfigData helpConfigData = await HelloDBManager.GetDataAsync<HelpConfigData>(HelloTUnitySingleton<HelloState>.Ins.HelpPageKey);
        _Title.text = helpConfigData.cate;

        for (int i = 0; i < helpConfigData.num; i++)
        {
            string imgKey = "img" + i;
            // The field name comes from the index: with num = 3 it reads img0, img1 and img2, so
            // HelpConfigData needs a public field for every index below num, or GetField returns
            // null and GetValue throws.
            string imgName = typeof(HelpConfigData).GetField(imgKey).GetValue(helpConfigData) as string;
            GameObject img = HelloTUnitySingleton<HelloCache>.Ins.PopCache("_ImgClone");
            // A null pop means the cache is empty, so a new row is cloned from the template and
            // given its ImgClone_Ctrl; cached rows already carry that component.
            if (img == null)
            {
                img = Instantiate(_ImgClone.gameObject);
                img.name = "ImgClone";
                img.gameObject.SetActive(true);
                // Passing false keeps the clone's local layout values instead of preserving its
                // world position.
                img.transform.SetParent(_Content, false);
                img.transform.localScale = Vector3.one;
                ImgClone_Ctrl ctrl = img.AddComponent<ImgClone_Ctrl>();
                ctrl.Init();
                ctrl.SetInfo(imgName);
            }
            else
            {
                img.name = "ImgClone";
                img.gameObject.SetActive(true);
                img.transform.SetParent(_Content, false);
                img.transform.localScale = Vector3.one;

                ImgClone_Ctrl ctrl = img.GetComponent<ImgClone_Ctrl>();
                ctrl.Init();
                ctrl.SetInfo(imgName);
            }
        }
    }

    private void OnClickBack()
    {
        HelloTUnitySingleton<HelloPage>.Ins.CloseSecondary(PageOpenAndCloseType.None);
    }

    private void ClearInfo()
    {
        // Same recycling as the start of LoadPageInfo; run on slide-out so the rows wait in the
        // cache while the page is hidden.
        for (int i = _Content.childCount - 1; i >= 0; i--)
        {
            Transform child = _Content.GetChild(i);
            child.GetComponent<ImgClone_Ctrl>().ClearInfo();
            HelloTUnitySingleton<HelloCache>.Ins.PushCache("_ImgClone", child.gameObject);
        }
    }
}
