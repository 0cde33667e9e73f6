/*
 * Floating recording control that appears and disappears on EventToggleRecord and can be dragged
 * around the screen. Show fades it in and calls TurnOn, which starts CameraMgr recording and a
 * once-per-second clock. Hide fades it out and calls TurnOff, which stops both and broadcasts
 * EventStopRecord, and then Hide broadcasts EventHideRecordPanel. _On guards TurnOn and TurnOff,
 * so repeated calls do nothing.
 */
using DG.Tweening;
using GallaRio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class RecordPanel : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public CanvasGroup _Canvas;

    public RectTransform _Self;

    public RectTransform _PlayAndStop;
    public UniformModifier _PlayAndStopUM;
    public GameObject _OffObj;
    public GameObject _OnObj;

    int min = 0;
    int sec = 0;
    public Text _ShowTime;

    private bool _On = false;

    //坐标位置偏移量
    private Vector3 m_offset;

    private void OnEventToggleRecord(EventToggleRecord e)
    {
        if (e._Show)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    private void Awake()
    {
        EventSystemType.Register<EventToggleRecord>(OnEventToggleRecord);
    }

    private void OnDestroy()
    {
        EventSystemType.UnRegister<EventToggleRecord>(OnEventToggleRecord);
    }

    public void OnToggle()
    {
        if (_On)
        {
            TurnOff();
        }
        else
        {
            TurnOn();
        }
    }

    public void TurnOn()
    {
        if (_On)
        {
            return;
        }
        _On = true;

        // The radius drops 50 per second and is clamped at 5; over the 0.6 s tween that is 30,
        // exactly the span from 35 down to 5, and TurnOff does the reverse.
        _PlayAndStop.DOSizeDelta(new Vector2(24, 24), 0.6f).onUpdate = () =>
        {
            _PlayAndStopUM.Radius -= Time.deltaTime * 50.0f;
            if (_PlayAndStopUM.Radius < 5)
            {
                _PlayAndStopUM.Radius = 5;
            }
        };
        _OnObj.SetActive(true);
        _OffObj.SetActive(false);
        _Self.DOKill();
        _Self.DOSizeDelta(new Vector2(180, 80), 0.6f);

        min = 0;
        sec = 0;
        _ShowTime.text = "00:00";

        // InvokeRepeating finds EverySecond by name, so renaming that method stops the clock
        // without any error.
        InvokeRepeating("EverySecond", 1f, 1f);
        TSubUnitySingleton<CameraMgr>.Ins.StartRecord();
    }

    public void TurnOff()
    {
        if (!_On)
        {
            return;
        }
        _On = false;

        _PlayAndStop.DOSizeDelta(new Vector2(60, 60), 0.6f).onUpdate = () =>
        {
            _PlayAndStopUM.Radius += Time.deltaTime * 50.0f;
            if (_PlayAndStopUM.Radius > 35)
            {
                _PlayAndStopUM.Radius = 35;
            }
        };
        _Self.DOSizeDelta(new Vector2(222, 80), 0.6f).onComplete = () =>
        {
            // Swapped only after the resize ends, whereas TurnOn swaps them at once.
            _OnObj.SetActive(false);
            _OffObj.SetActive(true);
        };

        // CancelInvoke with no arguments cancels every pending Invoke on this component, not just
        // EverySecond.
        CancelInvoke();
        TSubUnitySingleton<CameraMgr>.Ins.StopRecord();

        GallaRio.EventSystemType.Broadcast<EventStopRecord>(new EventStopRecord());
    }

    public void EverySecond()
    {
        sec++;

        // Example: at 00:59 the next tick makes sec 60, which rolls over to 0 and shows 01:00.
        if (sec >= 60)
        {
            sec = 0;
            min++;
        }
        
        // From 100 minutes on, three digits are used, e.g. 100:00; when min reaches 999 the clock
        // stops and the text keeps its last value, 998:59.
        if (min < 100)
        {
            _ShowTime.text = string.Format("{0:D2}:{1:D2}", min, sec);
        }
        else if (min < 999)
        {
            _ShowTime.text = string.Format("{0:D3}:{1:D2}", min, sec);
        }
        else
        {
            CancelInvoke();
        }
    }

    public void Show()
    {
        _Canvas.DOFade(1, 0.6f).onComplete = () => {
            _Canvas.interactable = true;
            _Canvas.blocksRaycasts = true;
        };
        TurnOn();
    }

    public void Hide()
    {
        // Input is cut at once rather than after the fade, so the panel cannot be used while it
        // disappears.
        _Canvas.interactable = false;
        _Canvas.blocksRaycasts = false;
        _Canvas.DOKill();
        _Canvas.DOFade(0, 0.6f);
        TurnOff();

        GallaRio.EventSystemType.Broadcast<EventHideRecordPanel>(new EventHideRecordPanel());
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        Vector3 pos;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(_Self, eventData.position, eventData.pressEventCamera, out pos);
        // The offset between panel and pointer keeps the grab point under the finger instead of
        // snapping the panel's pivot to it.
        m_offset = transform.position - pos;
    }

    public void OnDrag(PointerEventData eventData)
    {
        SetDraggedPosition(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    private void SetDraggedPosition(PointerEventData eventData)
    {
        Vector3 pos;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(_Self, eventData.position, eventData.pressEventCamera, out pos);
        _Self.position = ReturnZonePos(pos + m_offset);
    }

    /// <summary>
    /// Treats the world position as screen pixels: x stays between 0 and Screen.width minus the
    /// current width, and y between 100 and Screen.height minus 88. The width switches between 180
    /// and 222 with the record state, so the right bound moves with it.
    /// </summary>
    private Vector3 ReturnZonePos(Vector3 pos)
    {
        if (pos.x < 0)
            pos.x = 0;
        if (pos.x > Screen.width- _Self.sizeDelta.x)
            pos.x = Screen.width- _Self.sizeDelta.x;

        if (pos.y < 100)
        {
            pos.y = 100;
        }
        if (pos.y > Screen.height - 88)
        {
            pos.y = Screen.height - 88;
        }

        return pos;
    }
}
