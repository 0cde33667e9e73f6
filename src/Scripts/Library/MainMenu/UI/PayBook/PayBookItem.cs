/*
 * An entry in the paid-book list. SetData copies a Book's fields into the labels, shows or hides
 * the purchased marker from _flag, and starts an icon download through a signed URL. While alive,
 * the item listens for EventReturnBookID and shows the marker when the reported ID matches its
 * book. Clicking opens the detail page for that book.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using HelloX;
using UnityEngine.Networking;

public class PayBookItem : MonoBehaviour
{
    private string _ID;
    public Image _IconImg;
    public Text _BookName;
    public Text _Version;
    public Text _Publisher;
    public Text _Price;
    public Text _OriginalPrice;
    public Text _PurchNum;
    public Text _Author;
    public GameObject PurchIden;
    public Book _Book;

    private void OnEnable()
    {
        EventSystemType.Register<EventReturnBookID>(OnEventReturnBookID);
    }

    private void OnEventReturnBookID(EventReturnBookID obj)
    {
        if (obj.BookID != null)
        {
            // Compares against _Book, so SetData must have run before a matching event arrives.
            if (_Book._ID == obj.BookID)
            {
                PurchIden.SetActive(true);
                Debug.Log("购买成功改变标识");
            }
        }
    }

    public void SetData(Book Book)
    {
        _ID = Book._ID;
        _Book = Book;
        _BookName.text = Book._BookName;
        // Only 0 and 1 change the marker; other values keep its current state.
        if (Book._flag == 0)
        {
            PurchIden.SetActive(false);
        }
        else if (Book._flag == 1)
        {
            PurchIden.SetActive(true);
        }
        if (Book._BookIcon != null && Book._BookIcon != "")
        {
            StartCoroutine(LoadIcon(Book));
        }
        _Version.text = Book._Version;
        _Publisher.text = Book._Pubisher + "出版";
        _Author.text = "主编：" + Book._Author;
        _Price.text = "￥<size=40>" + Book._Price + "</size>/年";
        _OriginalPrice.gameObject.SetActive(false);
        // Shown only when present and textually different from the price; price 98 with original
        // 128 gives "  原价￥128/年".
        if (Book._OriginalPrice != null && Book._OriginalPrice != "" && Book._OriginalPrice != Book._Price)
        {
            _OriginalPrice.text = "  原价￥" + Book._OriginalPrice + "/年";
            _OriginalPrice.gameObject.SetActive(true);
        }
        _PurchNum.text = Book._PurchNum + "人已买";
    }

    IEnumerator LoadIcon(Book book)
    {
        // The icon URL is signed with the default 24-hour validity before download. A failure is
        // only logged and leaves the previous sprite in place.
        string imageURL = TSingleton<AuthenticationA>.Ins.CalculateAuthA(book._BookIcon);
        var uwr = UnityWebRequestTexture.GetTexture(new System.Uri(imageURL));
        yield return uwr.SendWebRequest();
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log(uwr.error);
        }
        else
        {
            Texture2D tempPic = ((DownloadHandlerTexture)uwr.downloadHandler).texture;
            _IconImg.sprite = Sprite.Create(tempPic, new Rect(0, 0, tempPic.width, tempPic.height), new Vector2(0.5f, 0.5f));
        }
    }

    public void OnClickPayBookItem()
    {
        TSubUnitySingleton<PageMgr>.Ins.Open<Book>(_Book, "BookDetailsPage", PageOpenAndCloseType.RightShift);
    }

    private void OnDestroy()
    {
        EventSystemType.UnRegister<EventReturnBookID>(OnEventReturnBookID);
    }
}
