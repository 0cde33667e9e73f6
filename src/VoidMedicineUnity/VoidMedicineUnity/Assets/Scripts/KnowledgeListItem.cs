/*
 * Each instance is one selectable row in the knowledge list. SetInfo shows the Chinese name and
 * asks the server, with message 40000, for the English name; the reply updates both names, and the
 * label follows the current language. A click selects the model and broadcasts the label text, and
 * every row compares that text with its own to highlight or unhighlight itself.
 */
using UnityEngine;
using HelloX;
using UnityEngine.UI;
using LitJson;

internal class EventKnowledgeListItemClick
{
    public string _Name;
}

public class KnowledgeListItem : MonoBehaviour
{
    public Image _Self;
    public Text _Name;

    /// <summary>
    /// Holds the name last sent in a 40000 request. Every row listens for 40000 replies, so each
    /// row accepts only the reply whose chName equals this value.
    /// </summary>
    private string _Flag = "";

    private string _CnName = "";
    private string _EnName = "";

    private GameObject _Model;

    public Color _DefaultColor;
    public Color _HighColor;

    void OnEventKnowledgeListItemClick(EventKnowledgeListItemClick e)
    {
        if(_Name.text.Equals(e._Name))
        {
            OnSelect();
        }
        else
        {
            OnUnSelect();
        }
    }

    private void OnChangeLanguage()
    {
        // Until a 40000 reply arrives, _EnName is empty, so switching to English shows an empty
        // label.
        if(TSubUnitySingleton<LanguageMgr>.Ins._Language== AppLanguage.En)
        {
            SetInfoInner(_EnName);
        }
        else
        {
            SetInfoInner(_CnName);
        }
    }

    private void Awake()
    {
        EventSystemType.Register<EventKnowledgeListItemClick>(OnEventKnowledgeListItemClick);
        TSubUnitySingleton<LanguageMgr>.Ins.AddListenerOnChange(OnChangeLanguage);

        TSubUnitySingleton<XWebsocket>.Ins.AddMsgListener(40000, OnMsg40000);
    }

    private void OnDestroy()
    {
        EventSystemType.UnRegister<EventKnowledgeListItemClick>(OnEventKnowledgeListItemClick);
        TSubUnitySingleton<LanguageMgr>.Ins.DelListenerOnChange(OnChangeLanguage);

        TSubUnitySingleton<XWebsocket>.Ins.DelMsgListener(40000, OnMsg40000);
    }

    private void Update()
    {
        
    }

    public void SetInfo(string name, GameObject go)
    {
        this._CnName = name;
        this._EnName = "";
        _Name.text = name;

        _Model = go;

        Send40000(name);
    }

    private void SetInfoInner(string name)
    {
        _Name.text = name;
    }

    public void OnItemClick()
    {
        TSubUnitySingleton<ModelMgr>.Ins.ClickObject(_Model);
        // Rows match on their displayed text, so two rows with the same label would both
        // highlight.
        EventSystemType.Broadcast(new EventKnowledgeListItemClick { _Name = _Name.text} );
    }

    public void OnSelect()
    {
        _Self.color = _HighColor;
    }

    public void OnUnSelect()
    {
        _Self.color = _DefaultColor;
    }

    private void Send40000(string name)
    {
        this._Flag = name;

        JsonData json = new JsonData();
        json["code"] = 40000;
        json["data"] = new JsonData();
        json["data"].SetJsonType(JsonType.Object);
        json["data"]["chName"] = name;
        TSubUnitySingleton<XWebsocket>.Ins.SendMsg(json);
    }

    private void OnMsg40000(JsonData json)
    {
        // Replies with a nonzero resp_code, or with another row's chName, are ignored.
        if((int)json["resp_code"]==0 && json["datas"]["chName"].ToString().Equals(this._Flag))
        {
            this._CnName = json["datas"]["chName"].ToString();
            this._EnName = json["datas"]["enName"].ToString();
            if (TSubUnitySingleton<LanguageMgr>.Ins._Language == AppLanguage.En)
            {
                _Name.text = _EnName;
            }
            else
            {
                _Name.text = _CnName;
            }
        }
    }
}
