using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Reuses list items: a pushed item leaves its list and waits, hidden, under the cache until a list of the same key pops it.
public class HelloCache : HelloTUnitySingleton<HelloCache>
{
    private Dictionary<string, Stack<GameObject>> _Caches = new Dictionary<string, Stack<GameObject>>();

    public void Init()
    {
        _Caches.Clear();
    }

    public void PushCache(string key, GameObject go)
    {
        if (!_Caches.ContainsKey(key))
            _Caches.Add(key, new Stack<GameObject>());
        go.SetActive(false);
        go.transform.SetParent(transform, false);
        _Caches[key].Push(go);
    }

    public void PushCacheImage(string key, GameObject go)
    {
        foreach (var image in go.GetComponentsInChildren<RawImage>(true))
            image.texture = null;
        PushCache(key, go);
    }

    public GameObject PopCache(string key)
    {
        if (!_Caches.ContainsKey(key))
            return null;
        while (_Caches[key].Count > 0)
        {
            GameObject go = _Caches[key].Pop();
            if (go != null)
                return go;
        }
        return null;
    }
}
