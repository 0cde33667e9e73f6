using System.Collections.Generic;
using UnityEngine;

// Events of the resource manager (ResMgr): update checks, downloads and the model shown.

// A model is shown: its knowledge points by name, and whether it has an animation.
public class EventOnModelShow
{
    public Knowledge _Knowledge;
    public Dictionary<string, GameObject> _KnowledgeDic;
    public bool _HasAnimation;
}

public class EventOnModelHide
{
}

// The "no" file is read: _Update says whether a newer app is out.
public class EventOnCompareNoFile
{
    public bool _Update;
}

public class EventOnDownloadAPK
{
    public float _Per;
}

public class EventOnDownloadRes
{
    public float _Per;
}

public class EventOnLoadUIRes
{
    public float _Per;
}

public class EventOnModelVersionFileDownloading
{
    public float _Per;
}

public class EventOnModelVersionFileLoadFinish
{
}

public class EventOnNoUpdate
{
}
