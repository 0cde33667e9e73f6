/*
 * Shows the current knowledge item's name as a title while a model is shown and clears it on hide.
 * It subscribes in Awake and unsubscribes in OnDestroy, so a destroyed title is not called.
 */
using UnityEngine;
using UnityEngine.UI;
using HelloX;

public class IndexTop : MonoBehaviour
{
    public Text _Title;

    void OnEventOnModelShow(EventOnModelShow e)
    {
        _Title.text = e._Knowledge._Name;
    }

    void OnEventOnModelHide(EventOnModelHide e)
    {
        _Title.text = "";
    }

    private void Awake()
    {
        EventSystemType.Register<EventOnModelShow>(OnEventOnModelShow);
        EventSystemType.Register<EventOnModelHide>(OnEventOnModelHide);
    }

    private void OnDestroy()
    {
        EventSystemType.UnRegister<EventOnModelShow>(OnEventOnModelShow);
        EventSystemType.UnRegister<EventOnModelHide>(OnEventOnModelHide);
    }
}
