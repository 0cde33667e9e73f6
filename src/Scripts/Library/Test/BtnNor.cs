/*
 * A test button that cross-fades an off icon and label with an on pair. With _Toggle set, each
 * click switches state: the outgoing pair fades out over _DurationOff, then the incoming pair
 * fades in over _DurationOn. Without it, each click plays a blink that shows the on pair and
 * returns to off. _IsChange and _CurTime block clicks until the animation's length has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class BtnNor : MonoBehaviour {
    public bool _Toggle;
    public Image _OnIconObj;
    public Text _OnTextObj;
    public Image _OffIconObj;
    public Text _OffTextObj;

    public float _Start = 0.02f;
    public float _DurationOff=0.2f;
    public float _DurationOn=1;

    private bool _On;
    private float _CurTime;
    private bool _IsChange;

	// Use this for initialization
	void Start () {
        // Near-instant fades set the starting look: the off pair visible and the on pair hidden.
        _OnIconObj.DOFade(0, _Start);
        _OnTextObj.DOFade(0, _Start);
        _OffIconObj.DOFade(1, _Start);
        _OffTextObj.DOFade(1, _Start);
    }
	
	// Update is called once per frame
	void Update () {
		if(_IsChange )
        {
            _CurTime += Time.deltaTime;
            if (_Toggle)
            {
                // One out-and-in step lasts 0.2 + 1 = 1.2 seconds with the defaults.
                if ( _CurTime> _DurationOn+_DurationOff)
                {
                    _IsChange = false;
                }
            }
            else
            {
                // The blink runs four fades, so it takes twice as long: 2.4 seconds with the
                // defaults.
                if ( _CurTime > (_DurationOn + _DurationOff)*2)
                {
                    _IsChange = false;
                }
            }
        }

	}

    public void OnClick()
    {
        if (_IsChange)
            return;

        _IsChange = true;
        _CurTime = 0;

        Debug.Log("OnClick...");
        if (_Toggle)
        {
            // _On records which pair is showing and picks the direction of the fade.
            _On = !_On;
            if (_On)
            {
                // Icon and text fade at the same time. The incoming fade starts from the outgoing
                // fade's completion callback.
                _OffIconObj.DOFade(0, _DurationOff).OnComplete(
                    () =>
                    {
                        _OnIconObj.DOFade(1, _DurationOn).OnComplete(
                            () =>
                            {

                            }
                            );
                    }
                    );
                _OffTextObj.DOFade(0, _DurationOff).OnComplete(
                    () =>
                    {
                        _OnTextObj.DOFade(1, _DurationOn).OnComplete(
                            () =>
                            {

                            }
                            );
                    }
                    );
            }
            else
            {
                _OnIconObj.DOFade(0, _DurationOff).OnComplete(
                    () =>
                    {
                        _OffIconObj.DOFade(1, _DurationOn).OnComplete(
                            () =>
                            {

                            }
                            );
                    }
                    );
                _OnTextObj.DOFade(0, _DurationOff).OnComplete(
                    () =>
                    {
                        _OffTextObj.DOFade(1, _DurationOn).OnComplete(
                            () =>
                            {

                            }
                            );
                    }
                    );
            }
        }
        else
        {
            // _On still flips here, though the blink ends with the off pair showing.
            _On = !_On;

            // Two sequences, one for icons and one for labels, run in parallel: off out, on in, on
            // out, off in.
            Sequence seq = DOTween.Sequence(); 
            seq.Append(_OffIconObj.DOFade(0, _DurationOff));
            seq.Append(_OnIconObj.DOFade(1, _DurationOn));
            seq.Append(_OnIconObj.DOFade(0, _DurationOff));
            seq.Append(_OffIconObj.DOFade(1, _DurationOn));
            Sequence seq1 = DOTween.Sequence();
            seq1.Append(_OffTextObj.DOFade(0, _DurationOff));
            seq1.Append(_OnTextObj.DOFade(1, _DurationOn));
            seq1.Append(_OnTextObj.DOFade(0, _DurationOff));
            seq1.Append(_OffTextObj.DOFade(1, _DurationOn));
        }
    }
}
