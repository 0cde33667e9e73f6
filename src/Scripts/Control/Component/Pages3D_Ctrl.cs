/*
 * Component controller that only runs base initialization; UpdateSize has an empty body.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using DG.Tweening;

public class Pages3D_Ctrl : HelloComponentCtrl
{
    public override void Init()
    {
        base.Init();
    }

    public void UpdateSize()
    {
        
    }
}
