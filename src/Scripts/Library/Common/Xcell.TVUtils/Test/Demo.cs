using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using QFSW.QC;
using HelloX;

public class Demo : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Its only work is calling RenderDontRestore on the main camera at startup.
        Camera.main.RenderDontRestore();
    }

    // Update is called once per frame
    void Update()
    {
       
    }

   
    private void AddMessage()
    {
    }
}
