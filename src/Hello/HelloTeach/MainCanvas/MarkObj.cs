using UnityEngine;

// A mark of a 3D courseware page, placed on the model where it points (HelloDirector.LoadModelPage_*); its Mark label shows it.
public class MarkObj : MonoBehaviour
{
    public MarkInfo _MarkInfo;
}
