/*
 * Keeps inactive GameObjects in a static dictionary keyed by their clone name, for reuse instead
 * of new instantiation. ReturnToPool deactivates an object, stores it and parents it under a group
 * object named after the prefab. The two GetObjectFromPool overloads either take the whole list
 * for a prefab or hand out one object, reactivated under a new parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ObjectPool : MonoBehaviour
{
    /// <summary>
    /// Set by the most recent Awake; the pool dictionary itself is static and shared.
    /// </summary>
    public static ObjectPool instance;
    /// <summary>
    /// Per-prefab cap; ReturnToPool drops the oldest entries to stay below it before adding.
    /// </summary>
    int Maximum = 50;
    private void Awake()
    {
        instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    static Dictionary<string, ArrayList> pool = new Dictionary<string, ArrayList>();

    public ArrayList GetObjectFromPool(string PrefabName)
    {
        // Keys use Unity's clone suffix, e.g. "Bullet" is looked up as "Bullet(Clone)".
        string name = PrefabName + "(Clone)";
        if (pool.ContainsKey(name) && pool[name].Count > 0)
        {
            ArrayList list = pool[name];
            // The whole list is removed from the pool and returned; null if none is stored.
            pool.Remove(name);
            return list;
        }
        else
        {
            return null;
        }

    }

    public UnityEngine.Object GetObjectFromPool(string PrefabName,Transform parent)
    {
        string name = PrefabName + "(Clone)";
        UnityEngine.Object obj;
        if (pool.ContainsKey(name) && pool[name].Count > 0)
        {
            ArrayList list = pool[name];
            // Hands out the oldest stored object, then activates it and reparents it keeping its
            // local transform.
            obj = list[0] as GameObject;
            list.RemoveAt(0);
            (obj as GameObject).SetActive(true);
            (obj as GameObject).transform.SetParent(parent, false);
        }
        else
        {
            return null;
        }
        return obj;
    }

    public void ReturnToPool(GameObject obj)
    {
        string name = obj.name;
        if (pool.ContainsKey(name))
        {
            ArrayList list = pool[name];
            while (list.Count >= Maximum)
            {
                list.RemoveAt(0);
            }
            list.Add(obj);
        }
        else
        {
            pool[name] = new ArrayList { obj };
        }
        GameObject parentObj = null;
        if (transform.childCount>0)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                // The group object name swaps "(Clone)" for "s", e.g. "Bullet(Clone)" is grouped
                // under "Bullets"; the last matching child is used.
                if (obj.name.Replace("(Clone)", "s") == transform.GetChild(i).name)
                {
                    parentObj = transform.GetChild(i).gameObject;
                }
            }
        }
        if (parentObj == null)
        {
            parentObj = new GameObject(obj.name.Replace("(Clone)","s"));
            parentObj.transform.SetParent(transform);
        }

        obj.SetActive(false);
        obj.transform.SetParent(parentObj.transform);
    }
}
