/*
 * An on-screen toast message. SetInfo sets its text and level colours. Update fades the image and
 * text out once the lifetime passes and then destroys the object. Every EventOnMessage broadcast
 * received while it lives slides it down another 70 units. The listener is registered in Awake and
 * removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using HelloX;

public class MsgItem : MonoBehaviour
{
    public RectTransform _RectTransform;
    public Image _Image;
    public Text _Content;

    public float _LifeTime = 3;
    float _CurTime;
    float _AimPosY;
    bool _Moving;
    bool _OnDestroy;

    void OnEventOnMessage(EventOnMessage e)
    {
        Move();
    }

    // Use this for initialization
    void Awake()
    {
        EventSystemType.Register<EventOnMessage>(OnEventOnMessage);
        _CurTime = 0;
        // Any lifetime set in the inspector is replaced by 3 seconds here.
        _LifeTime = 3f;
        _OnDestroy = false;
        _AimPosY = 35f;
        _Moving = false;
        var temp = _RectTransform.localPosition;
        temp.z = _AimPosY;
        _RectTransform.localPosition = temp;
    }

    private void OnDestroy()
    {
        EventSystemType.UnRegister<EventOnMessage>(OnEventOnMessage);
    }

    // Use this for initialization
    void Start() {
    
    }

    // Update is called once per frame
    void Update()
    {
        if (_OnDestroy)
            return;
        _CurTime += Time.deltaTime;
        if (_CurTime > _LifeTime)
        {
            // Set first so the fades and Destroy start only once.
            _OnDestroy = true;
            _Image.DOFade(0, 1f);
            _Content.DOFade(0, 1f).onComplete = () => { Destroy(gameObject); };
        }
    }

    public void SetInfo(string content, int level)
    {
        _Content.text = content;

        // Levels other than the three listed leave the current colours unchanged.
        switch (level)
        {
            case (int)EventOnMessage.Level.Normal:
                _Image.color = new Color32(222, 250, 217, 255);
                _Content.color = new Color32(62, 62, 80, 255);
                break;
            case (int)EventOnMessage.Level.Warning:
                _Image.color = new Color32(250, 239, 214, 255);
                _Content.color = new Color32(62, 62, 80, 255);
                break;
            case (int)EventOnMessage.Level.Error:
                _Image.color = new Color32(255, 77, 60, 255);
                _Content.color = new Color32(255, 255, 255, 255);
                break;
        }
    }

    public void Move()
    {
        if (_Moving)
        {
            // Kills the unfinished slide so the new, lower target takes over.
            _RectTransform.DOKill();
        }
        // Targets accumulate: from the starting 35, two messages give -35 and then -105.
        _AimPosY -= 70f;
        _Moving = true;
        _RectTransform.DOAnchorPosY(_AimPosY, 1).onComplete = () => { _Moving = false; };
    }
}
