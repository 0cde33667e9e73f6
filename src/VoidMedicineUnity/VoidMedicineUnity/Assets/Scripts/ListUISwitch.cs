/*
 * Two-icon switch that flips _On on each click, tells its listeners the new state, then
 * cross-fades the icons. Clicks are ignored until the cross-fade ends.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ListUISwitch : MonoBehaviour
{
    public Image _OnIconObj;
    public Image _OffIconObj;

    public float _Start = 0.02f;
    public float _DurationOff = 0.2f;
    public float _DurationOn = 1f;

    public bool _On;

    private bool _IsChange;

    public delegate void OnXSwitchClick(bool on);

    /// <summary>
    /// Starts with an empty handler, so invoking the event with no listeners does not throw.
    /// </summary>
    private event OnXSwitchClick _OnXSwitchClick = (on) => { };

    public void AddClickListener(OnXSwitchClick cb)
    {
        this._OnXSwitchClick += cb;
    }

    public void DelClickListener(OnXSwitchClick cb)
    {
        this._OnXSwitchClick -= cb;
    }

    private void Start()
    {
        _OnIconObj.DOFade(1, _Start);
        _OffIconObj.DOFade(0, _Start);
    }

    public void OnClick()
    {
        if (_IsChange)
            return;
        _IsChange = true;

        _On = !_On;
        // Listeners hear the new state before the animation starts.
        _OnXSwitchClick(_On);

        if (_On)
        {
            // The visible icon fades out over _DurationOn and the other fades in over
            // _DurationOff. With the defaults, a click locks the switch for 1 + 0.2 = 1.2 s.
            _OnIconObj.DOFade(0, _DurationOn).OnComplete(() =>
            {
                _OffIconObj.DOFade(1, _DurationOff).OnComplete(() =>
                {
                    _IsChange = false;
                });
            });
        }
        else
        {
            _OffIconObj.DOFade(0, _DurationOn).OnComplete(() =>
            {
                _OnIconObj.DOFade(1, _DurationOff).OnComplete(() =>
                {
                    _IsChange = false;
                });
            });
        }
    }
}
