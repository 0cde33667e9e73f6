/*
 * Declares eleven message classes; nine are empty so their type alone is the signal, and two carry
 * data: a GameObject, or a zone type, name and MarkInfo.
 */
using UnityEngine;

public class EventResetMainBar
{

}

public class EventEnableCommonBtn
{

}

public class EventEnableSplitBtn
{

}

public class EventEnableAnimBtn
{

}

public class EventEnableLookBtn
{

}

public class EventShowKnowledgeBar
{
    public GameObject go;
}

public class EventHideKnowledgeBar
{

}

public class EventShowZoneBar
{
    public int type;
    public string name;
    public MarkInfo mark;
}

public class EventHideZoneBar
{

}

public class EventLanguageChange
{

}

public class EventEnableExerciseBtn
{

}
