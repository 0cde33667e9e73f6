// Stand-in for the VoidAR SDK (global classes VoidAR, VoidARBehaviour, VideoRecordBehaviour): the AR SDK can't be had, so nothing is tracked or recorded; the calls keep their state.
using UnityEngine;

public class VoidAR
{
    static VoidAR _Instance;
    public static VoidAR GetInstance() => _Instance ?? (_Instance = new VoidAR());
    public bool IsMarkerlessTracking { get; private set; }
    public void startMarkerlessTracking() => IsMarkerlessTracking = true;
}

public class VoidARBehaviour : MonoBehaviour { }

public class VideoRecordBehaviour : MonoBehaviour
{
    public bool isRecording { get; set; }
    public void StartRecording() => isRecording = true;
    public void StopRecording() => isRecording = false;
}
