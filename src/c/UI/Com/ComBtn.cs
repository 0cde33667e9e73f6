/*
 * One-way animated button. A click cross-fades the "off" icon and text out and the "on" pair in,
 * then notifies listeners. Only Close switches it back. Update counts elapsed time so that clicks
 * are ignored until both fade phases have had time to finish.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ComBtn : MonoBehaviour
{
    public float _Start = 0.02f;
    public float _DurationOff = 0.2f;    //关闭动画时间比例
    public float _DurationOn = 1;        //开启动画时间比例

    public Image _OnIconObj;            //作为开启按钮图标
    public Text _OnTextObj;            //作为开启按钮文字
    public Image _OffIconObj;            //作为关闭按钮图标
    public Text _OffTextObj;            //作为关闭按钮文字
    public bool _On;

    public delegate void OnComBtnClick();
    /// <summary>
    /// Starts with an empty delegate that outside callers cannot remove, so invoking the event
    /// never hits null.
    /// </summary>
    private event OnComBtnClick _OnComBtnClick = delegate () { };

    private float _CurTime;                //当前动画已进行时间
    private bool _IsChange;             //在执行动画中
    public void AddClickListener(OnComBtnClick cb)
    {
        _OnComBtnClick += cb;
    }
    public void DelClickListener(OnComBtnClick cb)
    {
        _OnComBtnClick -= cb;
    }
    // Use this for initialization
    void Start()
    {
        // The very short _Start fade sets the initial visible pair to match _On without a
        // noticeable animation.
        if (_On)
        {
            _OnIconObj.DOFade(1, _Start);
            _OnTextObj.DOFade(1, _Start);
            _OffIconObj.DOFade(0, _Start);
            _OffTextObj.DOFade(0, _Start);
        }
        else
        {
            _OnIconObj.DOFade(0, _Start);
            _OnTextObj.DOFade(0, _Start);
            _OffIconObj.DOFade(1, _Start);
            _OffTextObj.DOFade(1, _Start);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (_IsChange)
        {
            _CurTime += Time.deltaTime;

            // With the defaults, the lock lasts 0.2 + 1 = 1.2 seconds after a click.
            if (_CurTime > _DurationOn + _DurationOff)
            {
                _IsChange = false;
            }
        }
    }

    public void OnClick()
    {
        if (_IsChange)
        {
            return;
        }
        // Clicking an already-on button does nothing; turning it off is left to Close.
        if (_On)
        {
            return;
        }
        _IsChange = true;
        _CurTime = 0;

        // Listeners run before _On is set to true.
        _OnComBtnClick();
        _On = true;

        // The on icon fades in only after the off icon has finished fading out, so the two never
        // show at full strength together. The text pair runs the same chain in parallel.
        _OffIconObj.DOFade(0, _DurationOff).OnComplete(() =>
        {
            _OnIconObj.DOFade(1, _DurationOn).OnComplete(() =>
            {

            });
        });

        _OffTextObj.DOFade(0, _DurationOff).OnComplete(() =>
        {
            _OnTextObj.DOFade(1, _DurationOn).OnComplete(() =>
            {
            });
        });
    }

    public void Close()
    {
        if (!_On)
        {
            return;
        }
        _On = false;
        // Kills any fade still running, so an unfinished turn-on animation cannot finish after the
        // turn-off fades begin.
        _OnIconObj.DOKill();
        _OffIconObj.DOKill();
        _OnTextObj.DOKill();
        _OffTextObj.DOKill();
        _OnIconObj.DOFade(0, _DurationOff).OnComplete(() =>
        {
            _OffIconObj.DOFade(1, _DurationOn).OnComplete(() =>
            {

            });
        });
        _OnTextObj.DOFade(0, _DurationOff).OnComplete(() =>
        {
            _OffTextObj.DOFade(1, _DurationOn).OnComplete(() =>
            {

            });
        });
    }
}
