/*
 * Switches an InputField between showing its text and masking it as a password, swapping two icons
 * to match; _Show is true while the text is visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class Eye : MonoBehaviour
{
    public GameObject _ShowObj;
    public GameObject _HideObj;
    public InputField _Input;
    public bool _Show;

    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

    public void OnClick()
    {
        if (_Show)
        {
            _ShowObj.SetActive(false);
            _HideObj.SetActive(true);
            // ForceLabelUpdate redraws the label at once, so the new content type shows without
            // waiting for the next edit.
            _Input.contentType = InputField.ContentType.Password;
            _Input.ForceLabelUpdate();
        }
        else
        {
            _ShowObj.SetActive(true);
            _HideObj.SetActive(false);
            _Input.contentType = InputField.ContentType.Standard;
            _Input.ForceLabelUpdate();
        }
        _Show = !_Show;
    }

    /// <summary>
    /// Goes back to the masked state whatever the current one is.
    /// </summary>
    public void OnResetEye()
    {
        _Show = false;
        _ShowObj.SetActive(false);
        _HideObj.SetActive(true);
        _Input.contentType = InputField.ContentType.Password;
        _Input.ForceLabelUpdate();
    }
}
