using System.Collections.Generic;
using UnityEngine;

// One undoable change to a model part: _Type 0 = its materials were replaced (x-ray), 1 = it was hidden; _Index groups the changes of one step.
public class RollbackEntry
{
    public int _Index;
    public int _Type;
    public GameObject _Object;
    /// <summary>
    /// Materials to put back on undo; the list starts empty.
    /// </summary>
    public List<Material> _SelfMaterials = new List<Material>();
}
