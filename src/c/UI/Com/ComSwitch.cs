/*
 * Animated two-icon switch. Each click flips _On, reports the new value to listeners, and plays a
 * fade. In toggle mode the fade leaves the matching icon showing. Otherwise a full on-then-off
 * sequence plays and the switch ends up looking off again. Update unlocks clicks once the matching
 * duration has passed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ComSwitch : MonoBehaviour
{
    public float _Start = 0.02f;
    public float _DurationOff = 0.2f;    //关闭动画时间比例
    public float _DurationOn = 1;        //开启动画时间比例

    public bool _Toggle;                //保留动画状态，点击是否来回播放动画
    public Image _OnIconObj;            //作为开启按钮
    public Image _OffIconObj;            //作为关闭按钮

    public delegate void OnComSwitchClick(bool on);
    /// <summary>
    /// Starts with an empty delegate that outside callers cannot remove, so the invocation never
    /// hits null.
    /// </summary>
    private event OnComSwitchClick _OnComSwitchClick = delegate (bool on) { };

    private bool _On;
    private float _CurTime;                //当前动画已进行时间
    private bool _IsChange;             //在执行动画中
    public void AddClickListener(OnComSwitchClick cb)
    {
        _OnComSwitchClick += cb;
    }
    public void DelClickListener(OnComSwitchClick cb)
    {
        _OnComSwitchClick -= cb;
    }
    // Use this for initialization
    void Start()
    {
        // The switch always starts visually off, matching _On's default of false.
        _OnIconObj.DOFade(0, _Start);
        _OffIconObj.DOFade(1, _Start);
    }

    // Update is called once per frame
    void Update()
    {
        if (_IsChange)
        {
            _CurTime += Time.deltaTime;

            if (_Toggle)
            {
                if (_CurTime > _DurationOn + _DurationOff)
                {
                    _IsChange = false;
                }
            }
            else
            {
                // The non-toggle sequence has four fades, so the lock doubles: (1 + 0.2) * 2 = 2.4
                // seconds with the defaults.
                if (_CurTime > (_DurationOn + _DurationOff) * 2)
                {
                    _IsChange = false;
                }
            }
        }
    }

    public void OnClick()
    {
        if (_IsChange)
        {
            return;
        }
        _IsChange = true;
        _CurTime = 0;
        Debug.Log("OnClick...");
        // _On flips even in non-toggle mode, so listeners get alternating true and false values
        // although the icons always return to the off look.
        _On = !_On;
        _OnComSwitchClick(_On);

        if (_Toggle)
        {
            if (_On)
            {
                _OffIconObj.DOFade(0, _DurationOff).OnComplete(() =>
                {
                    _OnIconObj.DOFade(1, _DurationOn).OnComplete(() =>
                    {

                    });
                });
            }
            else
            {
                _OnIconObj.DOFade(0, _DurationOff).OnComplete(() =>
                {
                    _OffIconObj.DOFade(1, _DurationOn).OnComplete(() =>
                    {

                    });
                });
            }
        }
        else
        {
            // The four appended fades play one after another: off out, on in, on out, off in.
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(_OffIconObj.DOFade(0, _DurationOff));
            mySequence.Append(_OnIconObj.DOFade(1, _DurationOn));
            mySequence.Append(_OnIconObj.DOFade(0, _DurationOff));
            mySequence.Append(_OffIconObj.DOFade(1, _DurationOn));
        }
    }
}
