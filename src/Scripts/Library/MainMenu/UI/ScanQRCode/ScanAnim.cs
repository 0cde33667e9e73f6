/*
 * Scrolls the scan-line texture upward at half a UV unit per second, wrapping every two seconds,
 * and parks it at 1.31 when stopped.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScanAnim : MonoBehaviour
{

    public RawImage _ScanAnim;
    public bool isPlayAnim = false;

    // Update is called once per frame
    void Update()
    {
        if (isPlayAnim)
        {
            var rect = _ScanAnim.uvRect;
            rect.y += Time.deltaTime * 0.5f;
            rect.y %= 1;
            _ScanAnim.uvRect = rect;
        }
        else
        {
            var rect = _ScanAnim.uvRect;
            rect.y = 1.31f;
            _ScanAnim.uvRect = rect; ;
        }
    }
}
