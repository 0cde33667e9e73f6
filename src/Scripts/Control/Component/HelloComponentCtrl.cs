using System.Collections.Generic;
using UnityEngine;

// Base of the program's list items and widgets: Init fills _View with every node by "/" + its path from the item's root.
public class HelloComponentCtrl : MonoBehaviour
{
    protected Dictionary<string, Transform> _View = new Dictionary<string, Transform>();
    protected RectTransform _Self;

    public virtual void Init()
    {
        _View.Clear();
        AddView(_View, transform, "");
        _Self = transform as RectTransform;
    }

    public static void AddView(Dictionary<string, Transform> view, Transform t, string parent)
    {
        string path = parent + "/" + t.name;
        view[path] = t;
        foreach (Transform child in t)
            AddView(view, child, path);
    }
}
