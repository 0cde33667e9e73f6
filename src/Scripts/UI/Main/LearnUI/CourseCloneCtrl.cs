/*
 * Shows one book as a card with icon, name, version, publisher and author. Its enter button stores
 * the book id in HelloState, then closes this page and shows "ChapterPage". SetInfo returns a Task
 * that completes once the icon has loaded and the labels are filled. The icon comes from the
 * persistent data folder alone when UserState is negative, and through LoadTexture2D with server
 * and local paths otherwise.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class CourseClone_Ctrl : HelloComponentCtrl
{
    private Book _Book;

    private RawImage _Icon;
    private Text _BookName;
    private Text _Version;
    private Text _Publish;
    private Text _Author;
    private Button _EnterBtn;

    public override void Init()
    {
        base.Init();

        _Icon = _View["/BookClone/Icon/Header"].GetComponent<RawImage>();
        _BookName = _View["/BookClone/BookName"].GetComponent<Text>();
        _Version = _View["/BookClone/Version"].GetComponent<Text>();
        _Publish = _View["/BookClone/Publish"].GetComponent<Text>();
        _Author = _View["/BookClone/Author"].GetComponent<Text>();
        _EnterBtn = _View["/BookClone/EnterBtn"].GetComponent<Button>();
    }

    void Start()
    {
        _EnterBtn.onClick.AddListener(OnClickEnter);
    }

    void OnDestroy()
    {
        _EnterBtn.onClick.RemoveListener(OnClickEnter);
    }

    public async Task SetInfo(Book book)
    {
        _Book = book;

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
        // Text is written after the icon await, so the labels change only once loading has
        // finished.
        _BookName.text = book.name;
        _Version.text = book.version;
        _Publish.text = book.publish;
        _Author.text = book.author;
    }

    protected async void OnClickEnter()
    {
        HelloDebugger.Log("---------OnClickEnter : " + _BookName.text);
        // Uses _Book, so SetInfo must have run before the button is pressed.
        HelloState.Ins.CurBookID = _Book.id;
        await HelloPage.Ins.CloseAndShow("ChapterPage", PageOpenAndCloseType.Left, PageOpenAndCloseType.Right);
    }
}
