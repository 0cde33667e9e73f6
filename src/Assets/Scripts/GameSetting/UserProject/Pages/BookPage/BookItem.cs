using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

// A book of the student's in BookPage: its cover and details; tapping it makes it the book in use
// (as "use now" in BookDetailsPage does), which opens its chapters.
public class BookItem : MonoBehaviour
{
    public Image _IconImg;
    public Text _BookName;
    public Text _Version;
    public Text _Publisher;
    public Text _Author;

    private Book _Book;

    public void SetInfo(Book book)
    {
        _Book = book;
        _BookName.text = book._BookName;
        _Version.text = book._Version;
        _Publisher.text = book._Pubisher + "出版";
        _Author.text = "主编：" + book._Author;
        if (book._BookIcon != null && book._BookIcon != "")
        {
            StartCoroutine(LoadIcon(book));
        }
    }

    IEnumerator LoadIcon(Book book)
    {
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

    public void OnClick()
    {
        TSingleton<StudentInfo>.Ins._CurBookID = _Book._ID;
        TSingleton<StudentInfo>.Ins._CurBook = _Book;
        SendMsg30001();
        GallaRio.EventSystemType.Broadcast(new EventOnUseBook());
    }

    void SendMsg30001()
    {
        JsonData json = new JsonData();
        json["code"] = 30001;
        json["data"] = new JsonData();
        json["data"].SetJsonType(JsonType.Object);
        json["data"]["id"] = _Book._ID;
        XWebsocket.Ins.SendMsg(json);
    }
}
