// A knowledge point of a chapter (a model to open) and a class: Topic and ClassInfo, their fields also reached as _Name, _ID, ...
public class Knowledge : Topic
{
    public string icon;
    public string _Name { get { return name; } set { name = value; } }
    /// <summary>
    /// _Model is res under another name: setting either changes the other.
    /// </summary>
    public string _Model { get { return res; } set { res = value; } }
}

public class Class : ClassInfo
{
    public string _ID { get { return id; } set { id = value; } }
    public string _Name { get { return name; } set { name = value; } }
    public string _Notice { get { return notice; } set { notice = value; } }
    public string _Creator { get { return creator; } set { creator = value; } }
    public string _CreateTime { get { return createTime; } set { createTime = value; } }
    /// <summary>
    /// _Icon reads and writes image; the others share the field of the same name.
    /// </summary>
    public string _Icon { get { return image; } set { image = value; } }
}
