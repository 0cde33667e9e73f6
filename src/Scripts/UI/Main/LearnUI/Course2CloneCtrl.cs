/*
 * Shows one book as a card with icon, name, version, publisher and author, plus one of three
 * badges and a use button chosen from the book's payment fields. Init puts the card in its unpaid
 * state with the button hidden before any data arrives. SetInfo returns a Task, so a caller can
 * wait until the icon has loaded and the card is filled. Pressing the button records the book id
 * in HelloState, then closes this page and shows "ChapterPage".
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class Course2Clone_Ctrl : HelloComponentCtrl
{
    private Book _Book;

    private RawImage _Icon;
    private Text _BookName;
    private Text _Version;
    private Text _Publish;
    private Text _Author;
    private GameObject _NoPayObject;
    private GameObject _HasPayObject;
    private GameObject _HasPayOutTimeObject;

    private Button _UseBtn;



    public override void Init()
    {
        base.Init();

        _Icon = _View["/Book2Clone/Icon/Image"].GetComponent<RawImage>();
        _BookName = _View["/Book2Clone/BookName"].GetComponent<Text>();
        _Version = _View["/Book2Clone/Version"].GetComponent<Text>();
        _Publish = _View["/Book2Clone/Publish"].GetComponent<Text>();
        _Author = _View["/Book2Clone/Author"].GetComponent<Text>();
        _NoPayObject = _View["/Book2Clone/NoPay"].gameObject;
        _NoPayObject.gameObject.SetActive(true);
        _HasPayObject = _View["/Book2Clone/HasPay"].gameObject;
        _HasPayObject.SetActive(false);
        _HasPayOutTimeObject = _View["/Book2Clone/HasPayOutTime"].gameObject;
        _HasPayOutTimeObject.SetActive(false);
        _UseBtn = _View["/Book2Clone/UseBtn"].GetComponent<Button>(); _UseBtn.gameObject.SetActive(false);

    }

    void Start()
    {
        _UseBtn.onClick.AddListener(OnClickUse);
    }

    void OnDestroy()
    {
        _UseBtn.onClick.RemoveListener(OnClickUse);
    }

    /// <summary>
    /// Labels and badges are set only after the icon load finishes, so until then the card keeps
    /// whatever it showed before.
    /// </summary>
    public async Task SetInfo(Book book)
    {
        _Book = book;

        // A negative UserState reads the icon only from the persistent data folder. Otherwise
        // LoadTexture2D gets both the server path and the local path.
        if (HelloState.Ins.UserState < 0)
        {
            string localFullPath = Application.persistentDataPath + book.icon;
            var texture2D = await HelloCommon.Ins.LoadTexture2DLocal(localFullPath);
            if (texture2D)
            {
                _Icon.texture = texture2D;
            }
            else
            {
                // A failed load empties the icon rather than leaving the previous book's image.
                _Icon.texture = null;
            }
        }
        else
        {
            string remoteFullPath = HelloState.Ins.UserInfo.ip + book.icon;
            string localFullPath = Application.persistentDataPath + book.icon;
            var texture2D = await HelloCommon.Ins.LoadTexture2D(remoteFullPath, localFullPath);
            if (texture2D)
            {
                _Icon.texture = texture2D;
            }
            else
            {
                _Icon.texture = null;
            }
        }
        _BookName.text = book.name;
        _Version.text = book.version;
        _Publish.text = book.publish;
        _Author.text = book.author;

        // A flag of 0 means unpaid, so only the unpaid badge shows and there is no use button. Any
        // other flag hides that badge and shows the button. An isLate of 0 then shows the paid
        // badge, and any other value shows the out-of-time badge.
        if (book.flag == 0)
        {
            _NoPayObject.SetActive(true);
            _HasPayObject.SetActive(false);
            _HasPayOutTimeObject.SetActive(false);
            _UseBtn.gameObject.SetActive(false);
        }
        else
        {
            _NoPayObject.SetActive(false);

            if (book.isLate == 0)
            {
                _HasPayObject.SetActive(true);
                _HasPayOutTimeObject.SetActive(false);
            }
            else
            {
                _HasPayObject.SetActive(false);
                _HasPayOutTimeObject.SetActive(true);
            }
            _UseBtn.gameObject.SetActive(true);
        }
    }

    private async void OnClickUse()
    {
        HelloDebugger.Log("---------OnClickEnter : " + _BookName.text);
        // Uses _Book, so SetInfo must have run before the button is pressed.
        HelloState.Ins.CurBookID = _Book.id;
        await HelloPage.Ins.CloseAndShow("ChapterPage", PageOpenAndCloseType.Left, PageOpenAndCloseType.Right);
    }
}
