/*
 * Sets up the bottom clone by adding a Waiting_Ctrl to its Icon child and running it at speed -3.
 */
using UnityEngine;
using UnityEngine.UI;

public class BottomClone_Ctrl : HelloComponentCtrl
{
    GameObject _Icon;

    public override void Init()
    {
        base.Init();

        _Icon = _View["/BottomClone/Icon"].gameObject;
        Waiting_Ctrl waitingCtrl = _Icon.AddComponent<Waiting_Ctrl>();
        waitingCtrl.Init();
        waitingCtrl.SetSpeed(-3);
    }
}
