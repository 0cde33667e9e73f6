/*
 * Multi-purpose toolbar button with an icon and a text for each state. With _Toggle set it keeps
 * an on or off look; without it, a click plays a short flash and returns to the off look, though
 * _On still flips. The string OnClick dispatches on a name to camera reset, AR/3D view, language,
 * animation, the exercise page or the record panel, reading the _On value set by the parameterless
 * OnClick. A button named AR turns itself off when an EventCloseAR arrives.
 */
using UnityEngine;
using DG.Tweening;
using HelloX;
using UnityEngine.UI;

/// <summary>
/// Broadcast by the AR branch with the button's new _On value.
/// </summary>
internal class EventToogleAR
{
    public bool _AR;
}

internal class EventToggleRecord
{
    public bool _Show;
}

public class MainSubBtn : MonoBehaviour
{
    public bool _Toggle = false;
    public Image _OffIconObj;
    public Text _OffTextObj;
    public Image _OnIconObj;
    public Text _OnTextObj;

    public float _Start = 0.02f;
    public float _DurationOff = 0.02f;
    public float _DurationStay = 0.1f;
    public float _DurationOn = 0.02f;

    /// <summary>
    /// This private field is not serialized, so every button starts off, matching the off look that
    /// Start applies.
    /// </summary>
    private bool _On;

    /// <summary>
    /// Set while a fade runs; clicks that arrive meanwhile are dropped.
    /// </summary>
    private bool _IsChange;

    private void Start()
    {
        _OnIconObj.DOFade(0, _Start);
        _OnTextObj.DOFade(0, _Start);
        _OffIconObj.DOFade(1, _Start);
        _OffTextObj.DOFade(1, _Start);

        EventSystemType.Register<EventCloseAR>(OnEventCloseAR);
    }

    private void OnDestroy()
    {
        EventSystemType.UnRegister<EventCloseAR>(OnEventCloseAR);
    }

    public void OnClick()
    {
        if (_IsChange)
            return;
        _IsChange = true;

        _On = !_On;

        // The icon chain and the text chain both clear _IsChange, so the button unlocks when the
        // first chain finishes; with equal durations both end together.
        if (_Toggle)
        {
            if (_On)
            {
                _OffIconObj.DOFade(0, _DurationOff).OnComplete(() =>
                {
                    _OnIconObj.DOFade(1, _DurationOn).OnComplete(() =>
                    {
                        _IsChange = false;
                    });
                });
                _OffTextObj.DOFade(0, _DurationOff).OnComplete(() =>
                {
                    _OnTextObj.DOFade(1, _DurationOn).OnComplete(() =>
                    {
                        _IsChange = false;
                    });
                });
            }
            else
            {
                _OnIconObj.DOFade(0, _DurationOff).OnComplete(() =>
                {
                    _OffIconObj.DOFade(1, _DurationOn).OnComplete(() =>
                    {
                        _IsChange = false;
                    });
                });
                _OnTextObj.DOFade(0, _DurationOff).OnComplete(() =>
                {
                    _OffTextObj.DOFade(1, _DurationOn).OnComplete(() =>
                    {
                        _IsChange = false;
                    });
                });
            }
        }
        else
        {
            // In momentary mode, off fades out, on fades in, holds, then the steps reverse. The
            // defaults total 0.02 + 0.02 + 0.1 + 0.02 + 0.02 = 0.18 s.
            Sequence seqicon = DOTween.Sequence();
            seqicon.Append(_OffIconObj.DOFade(0, _DurationOff));
            seqicon.Append(_OnIconObj.DOFade(1, _DurationOn));
            seqicon.AppendInterval(_DurationStay);
            seqicon.Append(_OnIconObj.DOFade(0, _DurationOff));
            seqicon.Append(_OffIconObj.DOFade(1, _DurationOn));

            Sequence seqText = DOTween.Sequence();
            seqText.Append(_OffTextObj.DOFade(0, _DurationOff));
            seqText.Append(_OnTextObj.DOFade(1, _DurationOn));
            seqText.AppendInterval(_DurationStay);
            seqText.Append(_OnTextObj.DOFade(0, _DurationOff));
            seqText.Append(_OffTextObj.DOFade(1, _DurationOn));

            seqicon.onComplete = () =>
            {
                _IsChange = false;
            };
            seqText.onComplete = () =>
            {
                _IsChange = false;
            };
        }
    }

    /// <summary>
    /// Expects OnClick() to have flipped _On already, as OnEventCloseAR does by calling the two in
    /// that order.
    /// </summary>
    public void OnClick(string name)
    {
        if (name.Equals("Reset"))
        {
            TSubUnitySingleton<CameraMgr>.Ins.ResetCamera();
        }
        else if(name.Equals("AR"))
        {
            // Turning AR on leaves 3D with Set3D(false). Turning AR off returns to 3D and hides
            // the record panel. In both cases the new state is then broadcast.
            if(_On)
            {
                TSubUnitySingleton<CameraMgr>.Ins.Set3D(false);
            }
            else
            {
                TSubUnitySingleton<CameraMgr>.Ins.Set3D(true);
                EventSystemType.Broadcast(new EventToggleRecord { _Show =false });
            }
            EventSystemType.Broadcast(new EventToogleAR { _AR=_On });
        }
        else if (name.Equals("En"))
        {
            if (_On)
            {
                TSubUnitySingleton<LanguageMgr>.Ins.SetLanguage(AppLanguage.En);
            }
            else
            {
                TSubUnitySingleton<LanguageMgr>.Ins.SetLanguage(AppLanguage.Cn);
            }
        }
        else if(name.Equals("3D"))
        {
            if(_On)
            {
                TSubUnitySingleton<ModelMgr>.Ins.PlayAnim();
            }
            else 
            {
                TSubUnitySingleton<ModelMgr>.Ins.StopAnim();
            }
        }
        else if (name.Equals("Exercise"))
        {
            TSubUnitySingleton<PageMgr>.Ins.Open("AnswerSubjectPage", PageOpenAndCloseType.Normal);
        }
        else if (name.Equals("Record"))
        {
            EventSystemType.Broadcast(new EventToggleRecord { _Show = _On });
        }
    }

    /// <summary>
    /// Turns an on button off without running OnClick(string). In toggle mode it kills any running
    /// fades first, so the off cross-fade is not overridden.
    /// </summary>
    public void Cancel()
    {
        if (!_On)
            return;
        _IsChange = true;
        _On = false;

        if (_Toggle)
        {
            _OnIconObj.DOKill();
            _OffIconObj.DOKill();
            _OnTextObj.DOKill();
            _OffTextObj.DOKill();

            _OnIconObj.DOFade(0, _DurationOff).OnComplete(() =>
            {
                _OffIconObj.DOFade(1, _DurationOn).OnComplete(() =>
                {
                    _IsChange = false;
                });
            });
            _OnTextObj.DOFade(0, _DurationOff).OnComplete(() =>
            {
                _OffTextObj.DOFade(1, _DurationOn).OnComplete(() =>
                {
                    _IsChange = false;
                });
            });
        }
    }

    void OnEventCloseAR(EventCloseAR e)
    {
        // name here is the GameObject's name, so only a button object named "AR" reacts, and only
        // while it is on.
        if(name.Equals("AR"))
        {
            if(_On)
            {
                OnClick();
                // Calling OnClick first flips _On to false, so the AR branch switches back to 3D
                // and broadcasts AR off.
                OnClick("AR");
            }
        }
    }
}
