/*
 * A search-result row for a class. SetInfo fills the name and teacher labels and downloads the
 * teacher icon through a signed URL. The add button fills and opens the JoinClassPanel found by
 * name under ClassesPage at the hierarchy root.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class SearchClassItem : MonoBehaviour
{
    public Image _TeacherIcon;
    public Text _ClassName;
    private string _ClassID;
    public Text _TeacherName;
    private Class _class;

    public void SetInfo( Class classInfo)
    {
        _class = classInfo;
        StartCoroutine(LoadIcon(classInfo));
        _ClassName.text = classInfo._Name;
        _ClassID = classInfo._ID;
        _TeacherName.text ="老师：" + classInfo._Creator;
    }

    IEnumerator LoadIcon(Class classInfo)
    {
        if (classInfo._Icon != null && classInfo._Icon != "")
        {
            if (!classInfo._Icon.Contains("https://"))
            {
                classInfo._Icon = "https://assets.example/" + classInfo._Icon;
            }
            string imageURL = TSingleton<AuthenticationA>.Ins.CalculateAuthA(classInfo._Icon);
            // The request is disposed when the coroutine finishes, and errors are only logged.
            using var uwr = UnityWebRequestTexture.GetTexture(new System.Uri(imageURL));
            yield return uwr.SendWebRequest();
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log(uwr.error);
            }
            else
            {
                Texture2D tempPic = ((DownloadHandlerTexture)uwr.downloadHandler).texture;
                _TeacherIcon.sprite = Sprite.Create(tempPic, new Rect(0, 0, tempPic.width, tempPic.height), new Vector2(0.5f, 0.5f));
            }
        }
    }


    public void OnClickAddClass()
    {
        transform.root.Find("ClassesPage").Find("JoinClassPanel").GetComponent<JoinClassPanel>().SetInfo(_class);
        transform.root.Find("ClassesPage").Find("JoinClassPanel").gameObject.SetActive(true);

    }
}
