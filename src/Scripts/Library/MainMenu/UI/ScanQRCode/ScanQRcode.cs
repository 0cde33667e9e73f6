/*
 * A QR scanner panel. Init shows the panel, broadcasts EventCloseAR and starts OnStart. OnStart
 * waits for camera permission, starts the webcam, sizes and orients the preview, and enables
 * scanning. Update then starts a decode attempt every 0.2 seconds. The first decoded text is shown
 * with the success object, and scanning, the scan animation and the camera all stop. OnClose stops
 * scanning, the coroutines and the camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZXing;

/// <summary>
/// An event with no payload, broadcast when the scanner opens.
/// </summary>
class EventCloseAR
{

}
public class ScanQRcode : MonoBehaviour
{

    private WebCamTexture _CameraTexture;
    private BarcodeReader _BarcodeReader;
    public RawImage _Texture;
    public Color32[] _Data;
    public bool _IsScan;
    public Text _ShowInfo;
    private float _Timer;

    public GameObject SucessObj;
    public GameObject ScanAnim;


    // Use this for initialization
    public void Init()
    {
        _IsScan = false;
        _Timer = 0f;
        gameObject.SetActive(true);
        SucessObj.SetActive(false);
        ScanAnim.GetComponent<ScanAnim>().isPlayAnim = false;
        HelloX.EventSystemType.Broadcast(new EventCloseAR());
        StartCoroutine(OnStart());
    }

    IEnumerator OnStart()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            UnityEngine.Android.Permission.RequestUserPermission(UnityEngine.Android.Permission.Camera);
        }

        // If permission is refused, nothing below runs and _IsScan stays false.
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);

        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            _BarcodeReader = new BarcodeReader();
            _CameraTexture = new WebCamTexture();
            _CameraTexture.Play();
            if (Application.platform == RuntimePlatform.Android)
            {
                // The width scales the camera aspect to the screen width, and the -90° turn makes
                // the image upright. A 1920x1080 feed on a 1080-wide screen gets a 1920x1080 rect,
                // shown 1080 wide and 1920 tall.
                _Texture.rectTransform.sizeDelta = new Vector2((float)(Screen.width * _CameraTexture.width) / _CameraTexture.height, Screen.width);
                _Texture.rectTransform.rotation = Quaternion.Euler(0, 0, -90);//旋转90度
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                _Texture.rectTransform.sizeDelta = new Vector2((float)(Screen.width * _CameraTexture.width) / _CameraTexture.height, Screen.width);
                _Texture.rectTransform.localScale = new Vector3(-1, 1, 1);
                _Texture.rectTransform.rotation = Quaternion.Euler(0, 0, 90);
            }
            else
            {
                float ratio = (float)_CameraTexture.width / _CameraTexture.height;
                _Texture.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height * ratio);
                _Texture.rectTransform.localScale = new Vector3(-1, 1, 1);

            }
            _Texture.texture = _CameraTexture;
            _IsScan = true;
            ScanAnim.GetComponent<ScanAnim>().isPlayAnim = true;
        }
    }

    // Update is called once per frame
    void Update()
    {

        if (_IsScan)
        {
            _Timer += Time.deltaTime;
            if (_Timer > 0.2f)
            {
                StartCoroutine(ScanQRCode());
                // Subtracting keeps the leftover time, so attempts stay near five per second, with
                // at most one starting per frame.
                _Timer -= 0.2f;
            }
        }

    }

    IEnumerator ScanQRCode()
    {

        _Data = _CameraTexture.GetPixels32();

        // Decoding runs synchronously when the coroutine starts; the yield only ends it.
        var result = _BarcodeReader.Decode(_Data, _CameraTexture.width, _CameraTexture.height);
        if (result != null)
        {
            _ShowInfo.text = result.Text;
            SucessObj.SetActive(true);
            _IsScan = false;
            ScanAnim.GetComponent<ScanAnim>().isPlayAnim = false;
            _CameraTexture.Stop();
        }

        yield return new WaitForEndOfFrame();
    }

    public void OnClose()
    {
        _IsScan = false;
        // Also stops an OnStart that is still waiting for permission.
        StopAllCoroutines();
        StopCoroutine(ScanQRCode());

        if (_CameraTexture != null && _CameraTexture.isPlaying)
            _CameraTexture.Stop();
    }

}
