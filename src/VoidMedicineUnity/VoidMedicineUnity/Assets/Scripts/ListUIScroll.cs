/*
 * Caches its own RectTransform and reads the content's child count on Start, alongside a
 * configurable maximum height.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class ListUIScroll : MonoBehaviour
{
    public float _MaxHeight = 640;

    private RectTransform _RectTransform;

    public RectTransform _Content;

    private void Start()
    {
        _RectTransform = gameObject.GetComponent<RectTransform>();
        int childCount = _Content.transform.childCount;
    }
}
