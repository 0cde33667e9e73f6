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

    public void SetInfo( Class class1)
    {
        _class = class1;
        StartCoroutine(LoadIcon(class1));
        _ClassName.text = class1._Name;
        _ClassID = class1._ID;
        _TeacherName.text ="老师：" + class1._Creator;
    }

    IEnumerator LoadIcon(Class class1)
    {
        if (class1._Icon != null && class1._Icon != "")
        {
            if (!class1._Icon.Contains("https://"))
            {
                class1._Icon = "https://assets.example/" + class1._Icon;
            }
            string imageURL = TSingleton<AuthenticationA>.Ins.CalculateAuthA(class1._Icon);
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
