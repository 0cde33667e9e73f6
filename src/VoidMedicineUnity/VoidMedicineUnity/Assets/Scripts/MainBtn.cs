/*
 * On/off button that cross-fades two icons and reports the new state to its listeners. Start sets
 * the icons for the initial _On value instantly, and clicks that arrive during a cross-fade are
 * ignored.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MainBtn : MonoBehaviour
{
    public bool _On;
    public Image _OffIcon;
    public Image _OnIcon;

    public float _Duration = 0.3f;
    private bool _IsChanging;

    public delegate void OnClickCB(bool on);

    /// <summary>
    /// The empty default handler lets _OnClickCB be invoked before anyone subscribes.
    /// </summary>
    private event OnClickCB _OnClickCB = (on) => { };

    public void AddClickListener(OnClickCB cb)
    {
        this._OnClickCB += cb;
    }

    public void DelClickListener(OnClickCB cb)
    {
        this._OnClickCB -= cb;
    }

    private void Start()
    {
        if (_On)
        {
            _OffIcon.DOFade(0, 0);
            _OnIcon.DOFade(1, 0);
        }
        else
        {
            _OffIcon.DOFade(1, 0);
            _OnIcon.DOFade(0, 0);
        }
    }

    public void OnClick()
    {
        if (_IsChanging)
            return;
        _IsChanging = true;

        _On = !_On;
        _OnClickCB(_On);
        // Fade-out and then fade-in, each _Duration long, so with the default 0.3 s the button
        // stays locked for 0.6 s.
        if (_On)
        {
            _OffIcon.DOFade(0, _Duration).onComplete = () =>
            {
                _OnIcon.DOFade(1, _Duration).onComplete = () =>
                {
                    _IsChanging = false;
                };
            };
        }
        else
        {
            _OnIcon.DOFade(0, _Duration).onComplete = ()=>
            {
                _OffIcon.DOFade(1, _Duration).onComplete = () =>
                {
                    _IsChanging = false;
                };
            };
        }
    }
}
