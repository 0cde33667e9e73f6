/*
 * Singleton that owns the scene's model root and everything done to the parts of the models placed
 * under it: showing and clearing models, click selection with a highlight tint, making parts
 * transparent or hidden, and undoing those steps. Init must run first, because it looks up the
 * root object and builds the shared transparent material. Selection, transparency and hiding share
 * state. A part counts as transparent when its MeshCollider is missing or disabled, and as hidden
 * when it is inactive. Each change pushes a RollbackEntry tagged with the current undo index, so
 * Rollback can pop one user action at a time. Parts are matched by name suffix, with a _DZ part
 * paired to a _TP part found by display name, and other UI learns of changes through broadcast
 * events; the rest moves, spins and scales the root with tweens, drives the model's Animation or
 * fluid cache, and tints a separate split object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.IO;

public class HelloModel : HelloTUnitySingleton<HelloModel>
{
    /// <summary>
    /// Parent of every shown model; it is found by name in Init and stays null until then.
    /// </summary>
    Transform _ModelRoot = null;
    public Transform ModelRoot
    {
        get { return _ModelRoot; }
    }


    public void Init()
    {
        // GameObject.Find returns null when no object named ModelRoot is active, and the
        // .transform access then throws; every later method that walks the root depends on this
        // having run.
        _ModelRoot = GameObject.Find("ModelRoot").transform;

        // One shared material instance goes into every slot of every transparent part, so changing
        // its colour or opacity changes all transparent parts at once.
        _Lucency = new Material(Shader.Find("Custom/Lucency"));
        _Lucency.SetColor("_Color", new Color(0.7058824f, 0.75686276f, 1, 1f));
        _Lucency.SetFloat("_OpacityScale", 0.35f);
    }

    #region CommonOperator
    /// <summary>
    /// The model that the reset, animation, fluid and camera calls act on; ShowModel and Reset set
    /// it, and HideModel and ClearGO clear it.
    /// </summary>
    GameObject _Go = null;

    /// <summary>
    /// Copies of the selected part's materials, taken before tinting and restored on unselect. Only
    /// one selection is cached at a time, so the previous object must be unselected before a new
    /// one is selected.
    /// </summary>
    List<Material> _CurCacheMatrials = new List<Material>();
    /// <summary>
    /// The same cache, kept for the _TP partner of a selected _DZ part.
    /// </summary>
    List<Material> _CurTPCacheMatrials = new List<Material>();
    /// <summary>
    /// Tint written to the selected part's _Color.
    /// </summary>
    public Color _CurHighColor = new Color(0.32f, 0.72f, 0.72f, 0.52f);

    GameObject _CurObject = null;

    public Material _Lucency;

    /// <summary>
    /// Undo history. Entries with equal _Index form one user action; for example, a HideOther that
    /// hid five parts pushes five entries with the same index.
    /// </summary>
    Stack<RollbackEntry> _RollbackObjects = new Stack<RollbackEntry>();
    /// <summary>
    /// Number of undoable actions so far, which is also the index the next action's entries get;
    /// each public action raises it by one after all its entries are pushed.
    /// </summary>
    int _CurRollbackIndex = 0;

    public GameObject ShowModel(GameObject prefab)
    {
        GameObject model = GameObject.Instantiate(prefab);
        // Keeps the prefab's name instead of the name Instantiate gives the copy.
        model.name = prefab.name;
        // worldPositionStays is false, so the local resets below are relative to the root.
        model.transform.SetParent(_ModelRoot, false);
        model.transform.localPosition = Vector3.zero;
        model.transform.localEulerAngles = Vector3.zero;
        model.transform.localScale = Vector3.one;
        // Reset already makes the model current, shows its parts and bakes its colliders; the
        // assignment after it only repeats that.
        Reset(model);
        _Go = model;
        return model;
    }

    public void HideModel()
    {
        _Go = null;
        // Walks backwards because each detach shrinks childCount. Detaching before Destroy takes
        // the child off the root at once, since Destroy only takes effect at the end of the frame.
        for(var i = _ModelRoot.childCount - 1; i >= 0; i--)
        {
            var mod = _ModelRoot.GetChild(i);
            // Children named #DZ# are kept when models are cleared.
            if(mod.name.Equals("#DZ#"))
            {
                continue;
            }
            mod.gameObject.SetActive(false);
            mod.SetParent(null);
            GameObject.Destroy(mod.gameObject);
        }
    }
    #endregion


    #region 选中与取消选中
    public void ClickObject(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        // Restores the old selection's materials before anything else, because the cache lists
        // hold only one selection.
        OnUnselectObject(_CurObject);
        HelloEventSystem.Broadcast<EventCustomUnSelect>();
        // Clicking the selected object again toggles it off and hides the zone bar; any other
        // object becomes the new selection.
        if (go == _CurObject)
        {
            _CurObject = null;

            EventHideZoneBar hideobj = new EventHideZoneBar();
            HelloEventSystem.Broadcast(hideobj);
            EventUnSelect ev = new EventUnSelect();
            HelloEventSystem.Broadcast(ev);
        }
        else
        {
            _CurObject = go;
            OnSelectObject(_CurObject);

            EventShowZoneBar data = new EventShowZoneBar();
            data.type = 0;
            // The bar and the event get the display name; for example, F_Heart_DZ shows as Heart.
            data.name = GetShowName(_CurObject.name);
            HelloEventSystem.Broadcast(data);

            EventSelect ev = new EventSelect();
            ev.name = GetShowName(_CurObject.name);
            HelloEventSystem.Broadcast(ev);
        }
    }

    /// <summary>
    /// Unselects without broadcasting any events.
    /// </summary>
    public void CancelSelectCurObject()
    {
        OnUnselectObject(_CurObject);
        _CurObject = null;
    }

    /// <summary>
    /// Transparent or hidden parts are not tinted and their materials are not cached;
    /// OnUnselectObject skips them by the same checks.
    /// </summary>
    void OnSelectObject(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        if (IsLucency(go))
        {
            return;
        }

        if (IsHide(go))
        {
            return;
        }

        // A _DZ part also shows and tints its _TP partner, caching the partner's materials
        // separately so unselect can restore and hide it again.
        Regex reg = new Regex("(_DZ$)");
        if (reg.IsMatch(go.name))
        {
            GameObject tp_go = GetTP(go.name);
            if (tp_go)
            {
                tp_go.SetActive(true);
                Renderer tp_renderer = tp_go.GetComponent<Renderer>();
                if (tp_renderer)
                {
                    _CurTPCacheMatrials.Clear();
                    for (int i = 0; i < tp_renderer.materials.Length; ++i)
                    {
                        // The copy is taken before SetColor, so the cache keeps the original
                        // colour.
                        Material mat = new Material(tp_renderer.materials[i]);
                        _CurTPCacheMatrials.Add(mat);
                        tp_renderer.materials[i].SetColor("_Color", _CurHighColor);
                    }
                }
            }

            Renderer renderer = go.GetComponent<Renderer>();
            if (renderer)
            {
                _CurCacheMatrials.Clear();
                for (int i = 0; i < renderer.materials.Length; ++i)
                {
                    Material mat = new Material(renderer.materials[i]);
                    _CurCacheMatrials.Add(mat);
                    renderer.materials[i].SetColor("_Color", _CurHighColor);
                }
            }
        }
        else
        {
            Renderer renderer = go.GetComponent<Renderer>();
            if (renderer)
            {
                _CurCacheMatrials.Clear();
                for (int i = 0; i < renderer.materials.Length; ++i)
                {
                    Material mat = new Material(renderer.materials[i]);
                    _CurCacheMatrials.Add(mat);
                    renderer.materials[i].SetColor("_Color", _CurHighColor);
                }
            }
        }
    }

    /// <summary>
    /// Mirrors OnSelectObject: the same three checks decide whether there is anything to restore.
    /// Restoring assigns the cached copies back and empties the cache.
    /// </summary>
    void OnUnselectObject(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        if (IsLucency(go))
        {
            return;
        }

        if (IsHide(go))
        {
            return;
        }

        Regex reg = new Regex("(_DZ$)");
        if (reg.IsMatch(go.name))
        {
            GameObject tp_go = GetTP(go.name);
            if (tp_go)
            {
                // The _TP partner is hidden again, matching the state Reset leaves it in.
                tp_go.SetActive(false);
                Renderer tp_renderer = tp_go.GetComponent<Renderer>();
                if (tp_renderer)
                {
                    tp_renderer.materials = _CurTPCacheMatrials.ToArray();
                    _CurTPCacheMatrials.Clear();
                }
            }

            Renderer renderer = go.GetComponent<Renderer>();
            if (renderer)
            {
                renderer.materials = _CurCacheMatrials.ToArray();
                _CurCacheMatrials.Clear();
            }
        }
        else
        {
            Renderer renderer = go.GetComponent<Renderer>();
            if (renderer)
            {
                renderer.materials = _CurCacheMatrials.ToArray();
                _CurCacheMatrials.Clear();
            }
        }
    }
    #endregion


    #region 透明操作
    /// <summary>
    /// Records the part's original materials in an undo entry, swaps every slot for the shared
    /// transparent material, and disables the MeshCollider. Disabling the collider both stops the
    /// part from being clicked and is what IsLucency tests.
    /// </summary>
    void SetLucency(GameObject go, bool auto_index = true)
    {
        if (go == null)
        {
            return;
        }

        // Unselect first, so the highlight tint is removed and the original materials, not the
        // tinted ones, are saved below.
        if (go == _CurObject)
        {
            OnUnselectObject(go);
        }

        RollbackEntry entry = new RollbackEntry();
        entry._Index = _CurRollbackIndex;
        entry._Type = 0;
        entry._Object = go;

        Renderer renderer = go.GetComponent<Renderer>();
        if (renderer)
        {
            List< Material> merges = new List<Material>();
            for (int i = 0; i < renderer.materials.Length; ++i)
            {
                Material mat = new Material(renderer.materials[i]);
                // Each saved copy gets a unique name.
                mat.name = Guid.NewGuid().ToString();
                entry._SelfMaterials.Add(mat);
                // One transparent slot per original slot keeps the slot count, so Rollback can put
                // the copies back one for one.
                merges.Add(_Lucency);
            }

            renderer.materials = merges.ToArray();
        }

        MeshCollider collider = go.GetComponent<MeshCollider>();
        if (collider)
        {
            collider.enabled = false;
        }

        _RollbackObjects.Push(entry);

        // The _TP partner is made transparent with auto_index false, so its entry shares this
        // action's index and is undone together with it.
        if (IsDZ(go))
        {
            GameObject tp = GetTP(go);
            if (tp)
            {
                SetLucency(tp, false);
            }
        }

        if (auto_index)
        {
            _CurRollbackIndex++;
        }
    }

    /// <summary>
    /// Falls back to the current selection, and skips parts that are already transparent or hidden
    /// so they get no second undo entry.
    /// </summary>
    public void Luency(GameObject go = null, bool auto_index = true)
    {
        if (go == null)
        {
            go = _CurObject;
        }
        if(go == null)
        {
            return;
        }

        if (IsLucency(go))
        {
            return;
        }

        if (IsHide(go))
        {
            return;
        }

        SetLucency(go, auto_index);
    }

    /// <summary>
    /// Makes every visible, non-transparent part under every model transparent, except the target
    /// and its _TP partner. Parts are compared by name, so a same-named part in another model is
    /// also spared.
    /// </summary>
    public void LuencyOther(GameObject go = null)
    {
        if (go == null)
        {
            go = _CurObject;
        }
        if (go == null)
        {
            return;
        }

        GameObject tp_go = GetTP(go);

        bool successed = false;
        for (int i = 0; i < _ModelRoot.transform.childCount; ++i)
        {
            Transform model = _ModelRoot.transform.GetChild(i);
            Transform model_root = GetModelRoot(model);
            for (int j = 0; j < model_root.childCount; ++j)
            {
                GameObject ogo = model_root.GetChild(j).gameObject;
                if (go.name.Equals(ogo.name))
                {
                    continue;
                }

                if (tp_go && tp_go.name.Equals(ogo.name))
                {
                    continue;
                }

                if (IsLucency(ogo))
                {
                    continue;
                }

                if (IsHide(ogo))
                {
                    continue;
                }

                // auto_index false keeps all these entries on one index. The index is raised once
                // below, and only if something changed, so an empty pass leaves no empty undo
                // step.
                Luency(ogo, false);
                successed = true;
            }
        }
        if (successed)
        {
            _CurRollbackIndex++;
        }
    }
    #endregion


    #region 隐藏操作
    /// <summary>
    /// Hides the part and records an undo entry of type 1; a hidden _DZ part takes its _TP partner
    /// with it under the same index.
    /// </summary>
    void SetHide(GameObject go, bool auto_index = true)
    {
        if (go == null)
        {
            return;
        }

        if (go == _CurObject)
        {
            OnUnselectObject(go);
        }

        RollbackEntry entry = new RollbackEntry();
        entry._Index = _CurRollbackIndex;
        entry._Type = 1;
        entry._Object = go;

        go.SetActive(false);

        _RollbackObjects.Push(entry);

        if (IsDZ(go))
        {
            GameObject tp = GetTP(go);
            if (tp)
            {
                SetHide(tp, false);
            }
        }

        if (auto_index)
        {
            _CurRollbackIndex++;
        }
    }

    /// <summary>
    /// Transparent parts can still be hidden; only parts that are already hidden are skipped.
    /// </summary>
    public void Hide(GameObject go = null, bool auto_index = true)
    {
        if (go == null)
        {
            go = _CurObject;
        }
        if (go == null)
        {
            return;
        }

        if (IsHide(go))
        {
            return;
        }

        SetHide(go, auto_index);
    }

    /// <summary>
    /// Works like LuencyOther but hides instead, and it also hides parts that are already
    /// transparent.
    /// </summary>
    public void HideOther(GameObject go = null)
    {
        if (go == null)
        {
            go = _CurObject;
        }

        if (go == null)
        {
            return;
        }

        GameObject tp_go = GetTP(go);

        bool success = false;
        for (int i = 0; i < _ModelRoot.transform.childCount; ++i)
        {
            Transform model = _ModelRoot.transform.GetChild(i);
            Transform model_root = GetModelRoot(model);
            for (int j = 0; j < model_root.childCount; ++j)
            {
                GameObject ogo = model_root.GetChild(j).gameObject;
                if (go.name.Equals(ogo.name))
                {
                    continue;
                }

                if (tp_go && tp_go.name.Equals(ogo.name))
                {
                    continue;
                }

                if (IsHide(ogo))
                {
                    continue;
                }

                Hide(ogo, false);
                success = true;
            }
        }
        if (success)
        {
            _CurRollbackIndex++;
        }
    }
    #endregion


    #region 回滚
    /// <summary>
    /// Undoes the latest action by lowering the index, then popping every entry on top of the stack
    /// whose _Index equals it. Example: Hide(A) pushes index 0 and raises the index to 1;
    /// HideOther(A) pushes its entries with index 1 and raises it to 2. One Rollback then sets the
    /// index to 1 and pops those entries, and the next sets it to 0 and shows A.
    /// </summary>
    public void Rollback()
    {
        if (_RollbackObjects.Count <= 0)
        {
            return;
        }
        if (_CurRollbackIndex <= 0)
        {
            return;
        }

        _CurRollbackIndex--;
        RollbackEntry entry = _RollbackObjects.Peek();
        while (entry._Index == _CurRollbackIndex)
        {
            GameObject go = entry._Object;
            if (entry._Type == 0)
            {
                // Type 0 is transparency: the saved copies go back and the collider is enabled
                // again, so the part is clickable and no longer counts as transparent.
                Renderer renderer = go.GetComponent<Renderer>();
                renderer.materials = entry._SelfMaterials.ToArray();
                MeshCollider collider = go.GetComponent<MeshCollider>();
                if (collider)
                {
                    collider.enabled = true;
                }
            }
            else if (entry._Type == 1)
            {
                // A hidden _TP part is shown again only when it is the partner of the current
                // selection; otherwise it stays hidden, as Reset leaves _TP parts, though its
                // entry is still popped.
                if (IsTP(go))
                {
                    GameObject tp = GetTP(_CurObject);
                    if (tp && tp == go)
                    {
                        go.SetActive(true);
                    }
                }
                else
                {
                    go.SetActive(true);
                }
            }

            // The restored part is the selection, so the highlight is applied again over the
            // restored materials.
            if (go == _CurObject)
            {
                OnSelectObject(_CurObject);
            }
            
            _RollbackObjects.Pop();
            // Stops when the stack empties, since Peek on an empty Stack throws.
            if (_RollbackObjects.Count <= 0)
            {
                break;
            }
            entry = _RollbackObjects.Peek();
        }
        return;
    }

    /// <summary>
    /// Calls Rollback once per action until the stack is empty, then sets the index back to zero.
    /// </summary>
    public void RollbackAll()
    {
        if (_RollbackObjects.Count <= 0)
        {
            _CurRollbackIndex = 0;
            return;
        }

        Rollback();
        RollbackAll();
        return;
    }
    #endregion


    //显示名称，去除部分特征字符串
    public static string GetShowName(string name)
    {
        // Strips the known prefixes and suffixes in one pass. For example, F_Heart_DZ becomes
        // Heart and M_Valve[3] becomes Valve, but Valve_L[2] becomes Valve_L, because _L is not at
        // the end of the original name.
        Regex reg = new Regex("(^F_|^M_|^N_|_C$|^Z_|_DZ$|_TP$|_L$|_R$|(\\[\\d+?\\]$))");
        return reg.Replace(name, "");
    }

    GameObject GetTP(GameObject go)
    {
        if (go == null)
        {
            return null;
        }
        return GetTP(go.name);
    }

    /// <summary>
    /// Looks for the display name plus _TP as a direct child of each model's part root, first model
    /// first; for example, F_Heart_DZ looks for Heart_TP.
    /// </summary>
    GameObject GetTP(string name)
    {
        string tp_name = GetShowName(name) + "_TP";
        for (int i = 0; i < _ModelRoot.childCount; ++i)
        {
            Transform model = _ModelRoot.GetChild(i);
            Transform model_root = GetModelRoot(model);
            Transform tp = model_root.Find(tp_name);
            if (tp)
            {
                return tp.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Puts a model back into its start state: every _TP part hidden and every other part shown.
    /// Models without an Animation also tween each part back to its local origin over one second,
    /// after killing any running tween so that two moves don't fight.
    /// </summary>
    public void Reset(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        _Go = go;
        var hasAnim = HasAnim(_Go);
        Transform model_root = GetModelRoot(_Go.transform);
        //将所有模型摆放正确
        for (int i = 0; i < model_root.childCount; ++i)
        {
            GameObject mesh = model_root.GetChild(i).gameObject;
            Regex reg = new Regex("(_TP$)");
            if (reg.IsMatch(mesh.name))
            {
                if(!hasAnim)
                {
                    mesh.transform.DOKill();
                    mesh.transform.DOLocalMove(Vector3.zero, 1f);
                }
                mesh.SetActive(false);
            }
            else
            {
                if (!hasAnim)
                {
                    mesh.transform.DOKill();
                    mesh.transform.DOLocalMove(Vector3.zero, 1f);
                }
                mesh.SetActive(true);
            }
        }
        
        // Colliders are rebuilt from the current skinned pose.
        UpdateAnimCollider(_Go);
    }

    /// <summary>
    /// Does the same layout reset for the current model, without rebuilding colliders.
    /// </summary>
    public void ResetCurGo()
    {
        if(_Go == null)
        {
            return;
        }
        var hasAnim = HasAnim(_Go);
        Transform model_root = GetModelRoot(_Go.transform);
        //将所有模型摆放正确
        for (int i = 0; i < model_root.childCount; ++i)
        {
            GameObject mesh = model_root.GetChild(i).gameObject;
            Regex reg = new Regex("(_TP$)");
            if (reg.IsMatch(mesh.name))
            {
                if (!hasAnim)
                {
                    mesh.transform.DOKill();
                    mesh.transform.DOLocalMove(Vector3.zero, 1f);
                }
                mesh.SetActive(false);
            }
            else
            {
                if (!hasAnim)
                {
                    mesh.transform.DOKill();
                    mesh.transform.DOLocalMove(Vector3.zero, 1f);
                }
                mesh.SetActive(true);
            }
        }
    }

    public void ClearGO()
    {
        _Go = null;
    }

    /// <summary>
    /// Resets the current model; the overload that takes a GameObject also makes it current and
    /// rebuilds colliders.
    /// </summary>
    public void Reset()
    {
        ResetCurGo();
    }

    // The pins (*_DZ parts) of the shown models that are not hidden, and the marks of the shown 3D courseware page (MarkObj):
    // PageDZAndMark numbers them on screen
    public List<GameObject> GetDZList()
    {
        List<GameObject> list = new List<GameObject>();
        for (int i = 0; i < _ModelRoot.childCount; ++i)
        {
            Transform model_root = GetModelRoot(_ModelRoot.GetChild(i));
            for (int j = 0; j < model_root.childCount; ++j)
            {
                GameObject mesh = model_root.GetChild(j).gameObject;
                // Inactive _DZ parts are left out.
                if (IsDZ(mesh) && !IsHide(mesh))
                {
                    list.Add(mesh);
                }
            }
        }
        return list;
    }

    public List<GameObject> GetMarkList()
    {
        List<GameObject> list = new List<GameObject>();
        // Finds MarkObj components at any depth under the root; by default,
        // GetComponentsInChildren skips inactive objects.
        foreach (MarkObj mark in _ModelRoot.GetComponentsInChildren<MarkObj>())
        {
            list.Add(mark.gameObject);
        }
        return list;
    }

    /// <summary>
    /// A part counts as transparent when it is null, has no MeshCollider, or has its collider
    /// disabled, so parts without a collider are never tinted or made transparent.
    /// </summary>
    bool IsLucency(GameObject go)
    {
        if (go == null)
        {
            return true;
        }
        MeshCollider collider = go.GetComponent<MeshCollider>();
        if (collider == null)
        {
            return true;
        }
        if (collider && !collider.enabled)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses activeSelf, so a part whose parent is inactive still counts as shown.
    /// </summary>
    bool IsHide(GameObject go)
    {
        if (go == null)
        {
            return true;
        }
        if (!go.activeSelf)
        {
            return true;
        }
        return false;
    }

    bool IsDZ(GameObject go)
    {
        if (go == null)
        {
            return false;
        }
        Regex reg = new Regex("(_DZ$)");
        if (reg.IsMatch(go.name))
        {
            return true;
        }
        return false;
    }

    bool IsTP(GameObject go)
    {
        if (go == null)
        {
            return false;
        }
        Regex reg = new Regex("(_TP$)");
        if (reg.IsMatch(go.name))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Knowledge parts are those whose name starts with Z_.
    /// </summary>
    bool IsKnowledge(GameObject go)
    {
        if (go == null)
        {
            return false;
        }
        Regex reg = new Regex("(^Z_)");
        if (reg.IsMatch(go.name))
        {
            return true;
        }
        return false;
    }

    #region 整块模型
    //双击时让模型朝向到至中
    public void ModelRootDClick(Vector3 pos, TweenCallback cb)
    {
        // The target is a world position, so the clicked point pos ends up at the world origin:
        // with the root at (0,0,0) and pos at (1,2,0), the root moves to (-1,-2,0). cb runs when
        // the tween completes.
        var move = _ModelRoot.position - pos;
        _ModelRoot.DOMove(move, 1f).onComplete = cb;
    }

    public void ModelRootMove(Vector3 offset)
    {
        // The offset is added in the parent's space.
        _ModelRoot.localPosition += offset;
    }

    public void ModelRootRotate(Vector3 offset, Vector3 right_axis)
    {
        // Horizontal drag spins about the root's own up axis and vertical drag about the given
        // axis, both in world space.
        _ModelRoot.Rotate(_ModelRoot.up, -offset.x, Space.World);
        _ModelRoot.Rotate(right_axis, offset.y, Space.World);
    }

    public void ModelRootScale(bool bScale)
    {
        if(bScale)
        {
            // The bound is checked before the 0.05 step, so the scale can end one step past it:
            // 9.98 grows to 10.03, and a value just over 0.2 shrinks to just over 0.15. Only x is
            // checked, and all three axes change together.
            if (_ModelRoot.localScale.x < 10)
            {
                _ModelRoot.localScale += new Vector3(0.05f, 0.05f, 0.05f);
            }
        }
        else
        {
            if (_ModelRoot.localScale.x > 0.2f)
            {
                _ModelRoot.localScale -= new Vector3(0.05f, 0.05f, 0.05f);
            }
        }
        
    }

    /// <summary>
    /// DOKill first stops running root tweens, such as a double-click move. All three tweens last
    /// one second, and only the scale tween carries the callback.
    /// </summary>
    public void ModelRootReset(TweenCallback cb)
    {
        _ModelRoot.DOKill();
        _ModelRoot.DOLocalMove(new Vector3(0, 0, 0), 1f);
        _ModelRoot.DOLocalRotate(new Vector3(0, 0, 0), 1f);
        _ModelRoot.DOScale(new Vector3(1, 1, 1), 1f).onComplete = cb;
    }
    #endregion

    #region 模型动画
    /// <summary>
    /// Animated models keep their parts under a Mod_Grp child; otherwise the object itself holds
    /// them, so the part loops work for both layouts.
    /// </summary>
    public Transform GetModelRoot(Transform go)
    {
        if (go == null)
        {
            return null;
        }
        if (go.GetComponent<Animation>())
        {
            Transform root = go.transform.Find("Mod_Grp");
            if (root)
            {
                return root;
            }
        }
        return go;
    }
    /// <summary>
    /// Does nothing while a clip is already playing.
    /// </summary>
    public void PlayAnim()
    {
        if (_Go == null)
        {
            return;
        }
        var anim = _Go.GetComponent<Animation>();
        if (anim.isPlaying)
        {
            return;
        }
        anim.Play();
    }

    /// <summary>
    /// async void, so callers cannot await it; control returns to them at the first await while the
    /// cache file downloads.
    /// </summary>
    public async void PlayFluid()
    {
        if (_Go == null)
        {
            return;
        }
        var megaObj = _Go.transform.Find("MegaObj");
        if (megaObj)
        {
            var mc = megaObj.GetComponent<MegaCacheOBJ>();
            if (mc)
            {
                mc.cachefile = "";
                // The local cache path is built from the lowercased current model key. When the
                // file is missing, it is downloaded from the user's server under the app version's
                // Android folder, and a negative result stops here.
                var remote_file = "/AutoGen/Res" + HelloTUnitySingleton<HelloState>.Ins.CurModelKey.ToLower() + ".mgc";
                var local_file = HelloTUnitySingleton<HelloCommon>.Ins.GetRemoteFile(remote_file);
                if (!File.Exists(local_file))
                {
                    var path = "/" + Application.version;
                    var url = HelloTUnitySingleton<HelloState>.Ins.UserInfo.ip + "/Student" + path + "/Android/AutoGen/Res" + HelloTUnitySingleton<HelloState>.Ins.CurModelKey.ToLower() + ".mgc";
                    var ret = await HelloTUnitySingleton<HelloCommon>.Ins.DownloadFileAsync(url, local_file, null);
                    if (ret < 0)
                    {
                        return;
                    }
                }
                // Loads the cache from the local file and starts playback.
                mc.ChangeSource(MegaCacheData.File);
                mc.OpenCache(local_file);
                mc.CreateImageFromCacheFile();
                mc.animate = true;

            }
        }
    }

    /// <summary>
    /// Pauses in place. Stop rewinds clips, so the playing clip's time is saved first and put back
    /// afterwards, and then colliders are rebuilt from the held pose.
    /// </summary>
    public void StopAnim()
    {
        if (_Go == null)
        {
            return;
        }
        Animation anim = _Go.GetComponent<Animation>();
        if (anim == null)
        {
            return;
        }
        if(!anim.isPlaying)
        {
            return;
        }
        foreach (AnimationState state in anim)
        {
            if (anim.IsPlaying(state.name))
            {
                float curTime = anim[state.name].time;
                anim.Stop();
                anim[state.name].time = curTime;
            }
        }
        UpdateAnimCollider(_Go);
    }

    /// <summary>
    /// Only halts playback; the loaded cache stays.
    /// </summary>
    public void StopFluid()
    {
        if (_Go == null)
        {
            return;
        }
        var megaObj = _Go.transform.Find("MegaObj");
        if (megaObj)
        {
            var mc = megaObj.GetComponent<MegaCacheOBJ>();
            if (mc)
            {
                mc.animate = false;
            }
        }
    }

    /// <summary>
    /// For each part that has both a SkinnedMeshRenderer and a MeshCollider, bakes the current pose
    /// into a new Mesh and makes it the collider's mesh, so clicks hit the part where it is drawn.
    /// </summary>
    void UpdateAnimCollider(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        Transform model_root = GetModelRoot(go.transform);
        for (int i = 0; i < model_root.childCount; ++i)
        {
            GameObject mesh = model_root.GetChild(i).gameObject;
            var renderer = mesh.GetComponent<SkinnedMeshRenderer>();
            var collider = mesh.GetComponent<MeshCollider>();
            if (renderer && collider)
            {
                var bakedMesh = new Mesh();
                renderer.BakeMesh(bakedMesh);
                collider.sharedMesh = bakedMesh;
            }
        }
    }

    public bool HasAnim(GameObject go)
    {
        if (go == null)
        {
            return false;
        }
        if (go.GetComponent<Animation>())
        {
            return true;
        }
        return false;
    }

    public bool HasFluid(GameObject go)
    {
        if (go == null)
        {
            return false;
        }
        if(go.transform.Find("MegaObj"))
        {
            return true;
        }
        return false;
    }
    #endregion

    #region 知识点
    /// <summary>
    /// Maps the display names of Z_ parts to the parts themselves; null gives an empty map. TryAdd
    /// keeps the first part when two share a name, so Z_Aorta_L and Z_Aorta_R both map to Aorta and
    /// only the first is kept.
    /// </summary>
    public Dictionary<string,GameObject> GetKnowledgeList(GameObject go)
    {
        Dictionary<string,GameObject> klist = new Dictionary<string, GameObject>();
        if (go)
        {
            Transform model_root = GetModelRoot(go.transform);
            for (int i = 0; i < model_root.childCount; ++i)
            {
                GameObject mesh = model_root.GetChild(i).gameObject;
                if (IsKnowledge(mesh))
                {
                    string name = GetShowName(mesh.name);
                    klist.TryAdd(name, mesh);
                }
            }
        }
        return klist;
    }

    public void LoadKnowledge(GameObject go)
    {
        EventShowKnowledgeBar ek = new EventShowKnowledgeBar();
        ek.go = go;
        HelloEventSystem.Broadcast(ek);
    }
    #endregion

    #region 动画
    /// <summary>
    /// Broadcasts only when there is something to play; nothing here disables the button.
    /// </summary>
    public void LoadAnim(GameObject go)
    {
        var has_anim = HasAnim(go);
        var has_fluid = HasFluid(go);
        if (has_anim || has_fluid)
        {
            HelloEventSystem.Broadcast(new EventEnableAnimBtn());
        }
    }
    #endregion

    #region 分层颜色显示
    GameObject _SplitObject = null;
    /// <summary>
    /// Stops a second Open from copying already tinted materials over the saved originals.
    /// </summary>
    bool _IsOpenSplitObjectColor = false;
    public Color _SplitObjectColor = new Color(0.1f, 1, 1, 1);
    /// <summary>
    /// Saved copies for CloseSplitObjectColor, using the same scheme as the selection cache.
    /// </summary>
    List<Material> _SplitObjectMatrials = new List<Material>();
    public void SetSplitObject(GameObject go)
    {
        _SplitObject = go;
    }

    public void SetSplitObjectPosition(Vector3 pos)
    {
        if(_SplitObject == null)
        {
            return;
        }
        _SplitObject.transform.position = pos;
    }

    public void OpenSplitObjectColor()
    {
        if (_SplitObject == null)
        {
            return;
        }
        if(_IsOpenSplitObjectColor)
        {
            return;
        }
        _IsOpenSplitObjectColor = true;
        Renderer renderer = _SplitObject.GetComponent<Renderer>();
        if (renderer)
        {
            _SplitObjectMatrials.Clear();
            for (int i = 0; i < renderer.materials.Length; ++i)
            {
                Material mat = new Material(renderer.materials[i]);
                _SplitObjectMatrials.Add(mat);
                renderer.materials[i].SetColor("_Color", _SplitObjectColor);
            }
        }
    }

    public void CloseSplitObjectColor()
    {
        if (_SplitObject == null)
        {
            return;
        }
        if(!_IsOpenSplitObjectColor)
        {
            return;
        }
        _IsOpenSplitObjectColor = false;
        Renderer renderer = _SplitObject.GetComponent<Renderer>();
        if (renderer)
        {
            renderer.materials = _SplitObjectMatrials.ToArray();
            _SplitObjectMatrials.Clear();
        }
    }
    #endregion

    /// <summary>
    /// Hides each part whose name is not a key in state; parts that are already hidden stay hidden,
    /// and none are shown.
    /// </summary>
    public void InitModel(GameObject go,Dictionary<string,ModelChild> state)
    {
        Transform model_root = GetModelRoot(go.transform);
        for (int i = 0; i < model_root.childCount; ++i)
        {
            Transform mesh = model_root.GetChild(i);
            if (!state.ContainsKey(mesh.name))
            {
                mesh.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hands the model's Camera_Grp/Camera_Jn joint to the camera singleton; HasLook checks the
    /// same path.
    /// </summary>
    public void AttachAnimCamera()
    {
        if (_Go == null)
        {
            return;
        }
        Transform cam = _Go.transform.Find("Camera_Grp/Camera_Jn");
        HelloTUnitySingleton<HelloCamera>.Ins.AttachAnimCamera(cam);
    }

    public void DettachAnimCamera()
    {
        if (_Go == null)
        {
            return;
        }
        HelloTUnitySingleton<HelloCamera>.Ins.DettachAnimCamera();
    }
    
    public bool HasLook(GameObject go)
    {
        var cameraJoint = go.transform.Find("Camera_Grp/Camera_Jn");
        if (cameraJoint)
        {
            return true;
        }
        return false;
    }
}
