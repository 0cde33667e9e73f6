/*
 * Shows short-lived success and warning banners and a spinning loading indicator, each driven by a
 * broadcast event that any page can send. A banner fills its title and tips from the event, shows
 * itself, and hides again two seconds later through Invoke. The loading indicator stays up until
 * EventCloseLoading arrives and rotates every frame while active.
 */
using UnityEngine;
using TMPro;
using Hello;

public class PageMessage : HelloPageBase
{
    private Transform _Success;
    private TextMeshProUGUI _SuccessTitle;
    private TextMeshProUGUI _SuccessTips;

    private Transform _Warning;
    private TextMeshProUGUI _WarningTitle;
    private TextMeshProUGUI _WarningTips;

    private Transform _Loading;


    private void Awake()
    {
        Init();

        HelloPage.Load(gameObject.name, this);

        _Success = _View["/PageMessage/Success"];
        _SuccessTitle = _View["/PageMessage/Success/Title"].GetComponent<TextMeshProUGUI>();
        _SuccessTips = _View["/PageMessage/Success/Tips"].GetComponent<TextMeshProUGUI>();

        _Warning = _View["/PageMessage/Warning"];
        _WarningTitle = _View["/PageMessage/Warning/Title"].GetComponent<TextMeshProUGUI>();
        _WarningTips = _View["/PageMessage/Warning/Tips"].GetComponent<TextMeshProUGUI>();

        _Loading = _View["/PageMessage/Loading"];


        HelloEventSystem.Register<EventShowSuccess>(OnEventShowSuccess);
        HelloEventSystem.Register<EventShowWarning>(OnEventShowWarning);
        HelloEventSystem.Register<EventShowLoading>(OnEventShowLoading);
        HelloEventSystem.Register<EventCloseLoading>(OnEventCloseLoading);
    }

    private void Update()
    {
        // While active, the spinner turns 200 degrees per second; decreasing z turns it clockwise
        // on screen.
        if (_Loading.gameObject.activeSelf)
        {
            Vector3 rot = _Loading.eulerAngles;
            rot.z -= 200 * Time.deltaTime;
            _Loading.eulerAngles = rot;
        }
    }

    private void OnDestroy()
    {
        HelloEventSystem.UnRegister<EventShowSuccess>(OnEventShowSuccess);
        HelloEventSystem.UnRegister<EventShowWarning>(OnEventShowWarning);
        HelloEventSystem.UnRegister<EventShowLoading>(OnEventShowLoading);
        HelloEventSystem.UnRegister<EventCloseLoading>(OnEventCloseLoading);
    }

    private void OnEventShowSuccess(EventShowSuccess e)
    {
        _SuccessTitle.text = e._Title;
        _SuccessTips.text = e._Tips;
        _Success.gameObject.SetActive(true);

        // Cancelling first restarts the two-second timer, so a second success shown within that
        // window stays up a full two seconds instead of closing on the first timer.
        CancelInvoke("CloseSuccess");
        Invoke("CloseSuccess", 2.0f);
    }

    private void OnEventShowWarning(EventShowWarning e)
    {
        _WarningTitle.text = e._Title;
        _WarningTips.text = e._Tips;
        _Warning.gameObject.SetActive(true);

        // Warnings get the same timer reset; the two banners have separate timers and can be shown
        // together.
        CancelInvoke("CloseWarning");
        Invoke("CloseWarning", 2.0f);
    }

    private void OnEventShowLoading(EventShowLoading e)
    {
        _Loading.gameObject.SetActive(true);
    }

    private void OnEventCloseLoading(EventCloseLoading e)
    {
        _Loading.gameObject.SetActive(false);
    }


    /// <summary>
    /// Invoke finds these methods by name string, so renaming them means changing the strings in
    /// the two handlers as well.
    /// </summary>
    private void CloseSuccess()
    {
        _Success.gameObject.SetActive(false);
    }

    private void CloseWarning()
    {
        _Warning.gameObject.SetActive(false);
    }
}
