/*
 * Manages the model under the "ModelRoot" object. It selects and highlights parts, makes them
 * transparent or hidden with undo, and moves, rotates, scales and animates the model. Part roles
 * come from names: a "_DZ" part has a "_TP" carrier with the same display name, which is shown,
 * highlighted, hidden or made transparent along with it, and "Z_" parts form the knowledge list.
 * Transparency and hiding push RollbackEntry records tagged with _CurRollbackIndex, so Rollback
 * undoes one whole user action at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DG.Tweening;
using GallaRio;
using LitJson;
using UnityEngine;

public class ModelMgr : TSubUnitySingleton<ModelMgr>
{
    /// <summary>
    /// Copies of the selected part's original materials, swapped back in by OnUnselectObject.
    /// </summary>
    private List<Material> _CurCacheMatrials = new List<Material>();
    /// <summary>
    /// Same as _CurCacheMatrials, but for the "_TP" carrier of a selected "_DZ" part.
    /// </summary>
    private List<Material> _CurTPCacheMatrials = new List<Material>();
    private Transform _ModelRoot;

    //X 动画物件
    private GameObject _Go;
    public Transform ModelRoot { get { return _ModelRoot; } }

    //当前选择物体
    private GameObject _CurObject;

    //常见材质
    public Material _Lucency;
    //选择颜色
    public Color _CurHighColor = new Color(0.32f, 0.72f, 0.72f, 0.52f);

    //回退堆栈
    private Stack<RollbackEntry> _RollbackObjects = new Stack<RollbackEntry>();
    //当前回退索引
    private int _CurRollbackIndex = 0;

    /// <summary>
    /// Duration in seconds of every root tween (double-click move and reset).
    /// </summary>
    const float BASE_TIME = 1.0f;

    //单例
    public override void Awake()
    {
        base.Awake();
        // Throws if the scene has no object named "ModelRoot", since .transform is read on a null
        // result.
        _ModelRoot = GameObject.Find("ModelRoot").transform;
    }

    //点击物体
    public void ClickObject(GameObject go)
    {
        if (go == null)
            return;
        //X 上一次高亮取消
        OnUnselectObject(_CurObject);
        // Clicking the already selected part only clears the selection, which makes clicks toggle.
        if (go == _CurObject)
        {
            _CurObject = null;
            return;
        }
        _CurObject = go;
        OnSelectObject(_CurObject);
        // Both broadcasts carry the display name, e.g. "Z_Heart_DZ" is sent as "Heart".
        SendClickEvent();
        EventSystemType.Broadcast(new EventKnowledgeListItemClick { _Name = GetShowName(go.name) });
    }

    //高亮物体
    private void OnSelectObject(GameObject go)
    {
        // Parts that are transparent (no enabled MeshCollider) or inactive are not highlighted.
        if (go == null)
        {
            return;
        }
        if (IsLucency(go))
            return;
        if (IsHide(go))
            return;
        if (new Regex("(_DZ$)").IsMatch(go.name))
        {
            // For "_DZ" parts the carrier is activated and tinted too; it stays active only while
            // selected.
            GameObject tp = GetTP(go.name);
            if (tp)
            {
                tp.SetActive(true);

                MeshRenderer mr1 = tp.GetComponent<MeshRenderer>();
                if (mr1)
                {
                    _CurTPCacheMatrials.Clear();
                    for (int i = 0; i < mr1.materials.Length; i ++)
                    {
                        // A copy of each material is kept before tinting, so unselecting can put
                        // the untinted copies back; each renderer branch clears the cache first,
                        // so it holds the last renderer processed.
                        Material material = new Material(mr1.materials[i]);
                        _CurTPCacheMatrials.Add(material);
                        mr1.materials[i].SetColor("_TextColor", _CurHighColor);
                    }
                }
                SkinnedMeshRenderer smr1 = tp.GetComponent<SkinnedMeshRenderer>();
                if (smr1)
                {
                    _CurTPCacheMatrials.Clear();
                    for (int i = 0; i < smr1.materials.Length; i ++)
                    {
                        Material material = new Material(smr1.materials[i]);
                        _CurTPCacheMatrials.Add(material);
                        smr1.materials[i].SetColor("_TextColor", _CurHighColor);
                    }
                }
            }
            MeshRenderer mr = go.GetComponent<MeshRenderer>();
            if (mr)
            {
                _CurCacheMatrials.Clear();
                for (int i = 0; i < mr.materials.Length; i++)
                {
                    Material material = new Material(mr.materials[i]);
                    _CurCacheMatrials.Add(material);
                    mr.materials[i].SetColor("_TextColor", _CurHighColor);
                }
            }
            SkinnedMeshRenderer smr = go.GetComponent<SkinnedMeshRenderer>();
            if (smr)
            {
                _CurCacheMatrials.Clear();
                for (int i = 0; i < smr.materials.Length; i++)
                {
                    Material material = new Material(smr.materials[i]);
                    _CurCacheMatrials.Add(material);
                    // The skinned renderer of a "_DZ" part is tinted through "_Color"; every other
                    // branch sets "_TextColor".
                    smr.materials[i].SetColor("_Color", _CurHighColor);
                }
            }
        }
        else
        {
            MeshRenderer mr = go.GetComponent<MeshRenderer>();
            if (mr)
            {
                _CurCacheMatrials.Clear();
                for (int i = 0; i < mr.materials.Length; i ++)
                {
                    Material material = new Material(mr.materials[i]);
                    _CurCacheMatrials.Add(material);
                    mr.materials[i].SetColor("_TextColor", _CurHighColor);
                }
            }
            SkinnedMeshRenderer smr = go.GetComponent<SkinnedMeshRenderer>();
            if (smr)
            {
                _CurCacheMatrials.Clear();
                for (int i = 0; i < smr.materials.Length; i ++)
                {
                    Material material = new Material(smr.materials[i]);
                    _CurCacheMatrials.Add(material);
                    smr.materials[i].SetColor("_TextColor", _CurHighColor);
                }
            }
        }
    }

    //不高亮物体
    private void OnUnselectObject(GameObject go)
    {
        // The early returns match OnSelectObject, so a part that was never highlighted is not
        // given cached materials.
        if (go == null)
        {
            return;
        }
        if (IsLucency(go))
            return;
        if (IsHide(go))
            return;
        if (new Regex("(_DZ$)").IsMatch(go.name))
        {
            GameObject tp = GetTP(go.name);
            if (tp)
            {
                // The carrier is deactivated again, because it is only shown while its "_DZ" part
                // is selected.
                tp.SetActive(false);
                MeshRenderer mr1 = tp.GetComponent<MeshRenderer>();
                if (mr1)
                {
                    // Restores the carrier from its own cache, then empties the cache so a later
                    // unselect does not reuse stale materials.
                    mr1.materials = _CurTPCacheMatrials.ToArray();
                    _CurTPCacheMatrials.Clear();
                }
                SkinnedMeshRenderer smr1 = tp.GetComponent<SkinnedMeshRenderer>();
                if (smr1)
                {
                    smr1.materials = _CurTPCacheMatrials.ToArray();
                    _CurTPCacheMatrials.Clear();
                }
            }
            MeshRenderer mr = go.GetComponent<MeshRenderer>();
            if (mr)
            {
                mr.materials = _CurCacheMatrials.ToArray();
                _CurCacheMatrials.Clear();
            }
            SkinnedMeshRenderer smr = go.GetComponent<SkinnedMeshRenderer>();
            if (smr)
            {
                smr.materials = _CurCacheMatrials.ToArray();
                _CurCacheMatrials.Clear();
            }
        }
        else
        {
            MeshRenderer mr = go.GetComponent<MeshRenderer>();
            if (mr)
            {
                mr.materials = _CurCacheMatrials.ToArray();
                _CurCacheMatrials.Clear();
            }
            SkinnedMeshRenderer smr = go.GetComponent<SkinnedMeshRenderer>();
            if (smr)
            {
                smr.materials = _CurCacheMatrials.ToArray();
                _CurCacheMatrials.Clear();
            }
        }
    }

    private void SetLucency(GameObject go, bool auto_index = true)
    {
        if (go == null)
            return;

        // Unselecting first makes the saved copies the untinted originals rather than the
        // highlight colour.
        if (go == _CurObject)
        {
            OnUnselectObject(go);
        }
        // Type 0 marks a transparency entry; Rollback restores _SelfMaterials and re-enables the
        // collider for it.
        RollbackEntry e = new RollbackEntry();
        e._Index = _CurRollbackIndex;
        e._Type = 0;
        e._Object = go;
        MeshRenderer mr = go.GetComponent<MeshRenderer>();
        if (mr)
        {
            List<Material> materials = new List<Material>();
            for (int i = 0; i < mr.materials.Length; i++)
            {
                Material material = new Material(mr.materials[i]);
                material.name = System.Guid.NewGuid().ToString();
                e._SelfMaterials.Add(material);
                // Every material slot gets the shared _Lucency material, so slot count is
                // preserved for rollback.
                materials.Add(_Lucency);
            }
            mr.materials = materials.ToArray();
        }
        MeshCollider mc = go.GetComponent<MeshCollider>();
        if (mc)
        {
            // The disabled MeshCollider is what IsLucency reads, so this is the flag that marks
            // the part as transparent.
            mc.enabled = false;
        }
        _RollbackObjects.Push(e);
        // The carrier is recorded with auto_index false, so it shares this action's rollback index
        // and is undone together with the part.
        if (IsDZ(go))
        {
            GameObject tp = GetTP(go);
            if (tp)
            {
                SetLucency(tp, false);
            }
        }
        // Callers that batch many parts pass false and advance the index once themselves.
        if (auto_index)
            _CurRollbackIndex++;
    }
    // 增透
    public void Luency(GameObject go = null, bool auto_index = true)
    {
        // With no argument, the current selection is used; nothing happens when there is none.
        if (go == null)
        {
            go = _CurObject;
        }
        if (go == null)
            return;
        if (IsLucency(go))
            return;
        if (IsHide(go))
            return;
        SetLucency(go, auto_index);
    }
    // 只打通其他
    public void LuencyOther(GameObject go = null)
    {
        if (go == null)
        {
            go = _CurObject;
        }
        if (go == null)
            return;
        // parent_tp is skipped in the loop so the selected part's carrier is not made transparent.
        GameObject parent_tp = GetTP(go);     //当前选择物件是打断物体则会得到其本身
        bool dirty = false;
        // Walks every child of each root under ModelRoot, using GetModelRoot to step into
        // "Mod_Grp" for animated models.
        for (int i = 0; i < _ModelRoot.transform.childCount; ++i)
        {
            Transform t = _ModelRoot.transform.GetChild(i);
            Transform root = GetModelRoot(t);
            for (int j = 0; j < root.childCount; ++j)
            {
                GameObject g = root.GetChild(j).gameObject;
                if (go.name.Equals(g.name))
                    continue;
                if (parent_tp && parent_tp.name.Equals(g.name))
                    continue;
                if (IsLucency(g))
                    continue;
                if (IsHide(g))
                    continue;
                // Uses index false, so all parts changed here share one rollback index; e.g. at
                // index 2, every entry gets 2, and the index becomes 3 afterwards.
                Luency(g, false);
                dirty = true;
            }
        }
        // The index only advances if at least one part changed, so an empty action adds no undo
        // step.
        if (dirty)
            ++_CurRollbackIndex;
    }

    private void SetHide(GameObject go, bool auto_index = true)
    {
        if (go == null)
            return;

        if (go == _CurObject)
        {
            OnUnselectObject(go);
        }
        RollbackEntry e = new RollbackEntry();
        e._Index = _CurRollbackIndex;
        // Type 1 marks a hide entry; Rollback reactivates the object for it.
        e._Type = 1;
        e._Object = go;

        go.SetActive(false);
        _RollbackObjects.Push(e);
        // Hiding a "_DZ" part also hides its carrier under the same rollback index.
        if (IsDZ(go))
        {
            GameObject tp = GetTP(go);
            if (tp)
            {
                SetHide(tp, false);
            }
        }
        if (auto_index)
            _CurRollbackIndex++;
    }
    // 隐藏
    public void Hide(GameObject go = null, bool auto_index = true)
    {
        if (go == null)
        {
            go = _CurObject;
        }
        if (go == null)
            return;
        if (IsHide(go))
            return;
        SetHide(go, auto_index);
    }
    // 只显示其他
    public void HideOther(GameObject go = null)
    {
        if (go == null)
        {
            go = _CurObject;
        }
        if (go == null)
            return;
        GameObject parent_tp = GetTP(go);     //当前选择物件是打断物体则会得到其本身
        bool dirty = false;
        for (int i = 0; i < _ModelRoot.transform.childCount; ++i)
        {
            Transform t = _ModelRoot.transform.GetChild(i);
            Transform root = GetModelRoot(t);
            for (int j = 0; j < root.childCount; ++j)
            {
                GameObject g = root.GetChild(j).gameObject;
                if (go.name.Equals(g.name))
                    continue;
                //X 如果物体是设计物体，并且其是打断物体的现实载体，则不隐藏
                if (parent_tp && parent_tp.name.Equals(g.name))
                    continue;
                if (IsHide(g))
                    continue;
                // Hide skips already hidden parts, and the false argument leaves the index for the
                // single increment below.
                Hide(g, false);
                dirty = true;
            }
        }

        if (dirty)
            ++_CurRollbackIndex;
    }
    // 回滚
    public void Rollback()
    {
        if (_RollbackObjects.Count <= 0)
            return;
        // Index 0 means no action is left to undo, even if entries remain.
        if (_CurRollbackIndex <= 0)
            return;
        _CurRollbackIndex--;
        RollbackEntry e = _RollbackObjects.Peek();
        // Pops every entry tagged with the new index, e.g. after HideOther at index 1 it pops all
        // parts hidden there, and stops at an older index or an empty stack.
        while (e._Index == _CurRollbackIndex)
        {
            GameObject go = e._Object;
            if (e._Type == 0)
            {
                MeshRenderer mr1 = go.GetComponent<MeshRenderer>();
                if (mr1)
                {
                    mr1.materials = e._SelfMaterials.ToArray();
                }
                MeshCollider mc1 = go.GetComponent<MeshCollider>();
                if (mc1)
                {
                    mc1.enabled = true;
                }
            }
            else if (e._Type == 1)
            {
                // A hidden carrier is only reshown when it belongs to the current selection,
                // because carriers are otherwise inactive.
                if (IsTP(go))
                {
                    GameObject parentGO = GetTP(_CurObject);
                    if (parentGO && parentGO == go)
                    {
                        go.SetActive(true);
                    }
                }
                else
                {
                    go.SetActive(true);
                }

            }
            // Re-highlights the selection when its materials or visibility were just restored.
            if (go == _CurObject)
            {
                OnSelectObject(_CurObject);
            }
            _RollbackObjects.Pop();
            if (_RollbackObjects.Count <= 0)
                break;
            e = _RollbackObjects.Peek();
        }
    }
    // 完全恢复
    public void RollbackAll()
    {
        // Undoes actions one by one through recursion until the stack is empty, then resets the
        // index.
        if (_RollbackObjects.Count <= 0)
        {
            _CurRollbackIndex = 0;
            return;
        }
        Rollback();
        RollbackAll();
    }

    private string GetShowName(string name)
    {
        // Strips a leading "N_" or "Z_" and a trailing "_C", "_DZ" or "_TP", e.g. "N_Bone_C"
        // becomes "Bone".
        return new System.Text.RegularExpressions.Regex("(^N_|_C$|^Z_|_DZ$|_TP$)").Replace(name, "");
    }

    private GameObject GetTP(GameObject go)
    {
        if (go == null)
            return null;
        return GetTP(go.name);
    }

    //X 目前使用所有的载体根节点，判断是否存在名称相同的物体
    private GameObject GetTP(string name)
    {
        // The carrier is found by display name, so "Z_Heart_DZ" looks for "Heart_TP" under every
        // model root and returns the first match.
        string tpname = GetShowName(name) + "_TP";
        for (int i = 0; i < _ModelRoot.childCount; i++)
        {
            Transform t = _ModelRoot.GetChild(i);
            Transform parent = GetModelRoot(t);
            Transform child_t = parent.Find(tpname);
            if (child_t)
            {
                return child_t.gameObject;
            }
        }
        return null;
    }

    //重置显示
    public void Reset(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        // Remembers the model for PlayAnim and StopAnim until ClearGO.
        _Go = go;
        Transform parent = GetModelRoot(go.transform);
        for (int i = 0; i < parent.childCount; i++)
        {
            GameObject child = parent.GetChild(i).gameObject;
            // Carriers start inactive and every other part starts active, which undoes hiding
            // without touching the rollback stack.
            if (new Regex("(_TP$)").IsMatch(child.name))
            {
                child.SetActive(false);
            }
            else
            {
                child.SetActive(true);
            }
        }
    }

    public void ClearGO()
    {
        _Go = null;
    }

    private void SendClickEvent()
    {
        // Reads _CurObject.name, so it is called only after _CurObject is set.
        EventSystemType.Broadcast(new EventClickObject { _Name = GetShowName(_CurObject.name) });
    }

    private bool IsLucency(GameObject go)
    {
        if (go == null)
            return true;
        // A part without a MeshCollider counts as transparent, so it cannot be highlighted or made
        // transparent.
        MeshCollider mc = go.GetComponent<MeshCollider>();
        if (mc == null)
            return true;
        if (mc && !mc.enabled)
            return true;
        return false;
    }

    private bool IsHide(GameObject go)
    {
        if (go == null)
            return true;
        if (!go.activeSelf)
            return true;
        return false;
    }

    private bool IsDZ(GameObject go)
    {
        if (go == null)
            return false;
        if (new System.Text.RegularExpressions.Regex("(_DZ$)").IsMatch(go.name))
        {
            return true;
        }
        return false;
    }

    private bool IsTP(GameObject go)
    {
        if (go == null)
            return false;
        if (new System.Text.RegularExpressions.Regex("(_TP$)").IsMatch(go.name))
        {
            return true;
        }
        return false;
    }

    private bool IsKnowledge(GameObject go)
    {
        if (go == null)
            return false;
        if (new System.Text.RegularExpressions.Regex("(^Z_)").IsMatch(go.name))
        {
            return true;
        }
        return false;
    }

    public Dictionary<string, GameObject> GetKnowledgeList(GameObject go)
    {
        Dictionary<string, GameObject> list = new Dictionary<string, GameObject>();
        if (go)
        {
            Transform parent = GetModelRoot(go.transform);
            for (int i = 0; i < parent.childCount; i++)
            {
                GameObject child = parent.GetChild(i).gameObject;
                if (IsKnowledge(child))
                {
                    string name = GetShowName(child.name);
                    // Dictionary.Add throws ArgumentException when two knowledge parts share one
                    // display name.
                    list.Add(name, child);
                }
            }
        }
        return list;
    }
    public void GetExercises(string model)
    {
        // Sends {"code":70000,"data":{"modelId":model}} over the websocket; any reply is handled
        // elsewhere.
        JsonData j = new JsonData();
        j["code"] = 70000;
        j["data"] = new JsonData();
        j["data"]["modelId"] = model;
        XWebsocket.Ins.SendMsg(j);
    }

    public void ModelRootDClick(Vector3 pos, TweenCallback cb)
    {
        // The root moves by -pos, so the clicked world point ends at the world origin; e.g. pos
        // (1,2,0) moves a root at the origin to (-1,-2,0).
        Vector3 v = _ModelRoot.position - pos;
        _ModelRoot.DOMove(v, BASE_TIME).onComplete = cb;
    }

    public void ModelRootMove(Vector3 offset)
    {
        //X 移动
        _ModelRoot.localPosition += offset;
    }

    public void ModelRootRotate(Vector3 offset, Vector3 right_axis)
    {
        //X 旋转
        _ModelRoot.Rotate(_ModelRoot.up, -offset.x, Space.World);
        // Rotates about the root's own up axis by -offset.x and about the caller's right axis by
        // offset.y, both in world space.
        _ModelRoot.Rotate(right_axis, offset.y, Space.World);
    }

    public void ModelRootScale(bool bScale)
    {
        //X 缩放
        if (bScale)
        {
            // Steps of 0.05 on all axes, checked on x only; growth stops once x reaches 10 and
            // shrinking once x is 0.2 or less.
            if (_ModelRoot.localScale.x < 10.0f)
                _ModelRoot.localScale = _ModelRoot.localScale + new Vector3(0.05f, 0.05f, 0.05f);
        }
        else
        {
            if (_ModelRoot.localScale.x > 0.2f)
                _ModelRoot.localScale = _ModelRoot.localScale - new Vector3(0.05f, 0.05f, 0.05f);
        }
    }

    public void ModelRootReset(TweenCallback cb)
    {
        // Running tweens on the root are killed so they do not fight the reset tweens.
        _ModelRoot.DOKill();
        //重置操作
        _ModelRoot.DOMove(new Vector3(0.0f, 0.0f, 0.0f), BASE_TIME);
        _ModelRoot.DORotate(new Vector3(0.0f, 0.0f, 0.0f), BASE_TIME);
        // All three tweens last BASE_TIME, so the callback on the scale tween runs when the whole
        // reset ends.
        _ModelRoot.DOScale(new Vector3(1.0f, 1.0f, 1.0f), BASE_TIME).onComplete = cb;
    }

    public void PlayAnim()
    {
        // Uses the model given to Reset; does nothing before Reset or after ClearGO.
        if (_Go == null)
        {
            return;
        }
        Animation a = _Go.GetComponent<Animation>();
        if (a.isPlaying)
        {
            return;
        }
        a.Play();
    }

    public void StopAnim()
    {
        if (_Go == null)
        {
            return;
        }
        Animation a = _Go.GetComponent<Animation>();
        if (!a.isPlaying)
        {
            return;
        }
        a.Stop();
    }

    public bool HasAnim(GameObject go)
    {
        if (go == null)
        {
            return false;
        }
        Animation a = go.GetComponent<Animation>();
        if (a)
        {
            return true;
        }
        return false;
    }

    public Transform GetModelRoot(Transform go)
    {
        if (go == null)
        {
            return null;
        }
        // Animated models keep their parts under a "Mod_Grp" child, which is returned when
        // present; otherwise the transform itself is the parts root.
        Animation a = go.GetComponent<Animation>();
        if (a)
        {
            Transform parent = go.transform.Find("Mod_Grp");
            if (parent)
            {
                return parent;
            }
        }
        return go;
    }
}
