// CourseInfo: a 3D courseware of a class (40000).
global using CourseInfo = Task3DInfo;
using UnityEngine;

/// <summary>
/// Preview, work and test task records have identical fields but are kept as separate types.
/// </summary>
public class TaskPreviewInfo
{
    public string id;
    public string name;
    public int total;       //总人数
    public int completed;   //已完成
    public int flag;        //是否已经被选中
    public string endTime;
}

public class TaskWorkInfo
{
    public string id;
    public string name;
    public int total;       //总人数
    public int completed;   //已完成
    public int flag;        //是否已经被选中
    public string endTime;
}

public class TaskTestInfo
{
    public string id;
    public string name;
    public int total;       //总人数
    public int completed;   //已完成
    public int flag;        //是否已经被选中
    public string endTime;
}

/// <summary>
/// Projects refer to this type through the CourseInfo alias.
/// </summary>
public class Task3DInfo
{
    //任务id
    public string id;
    //3d作品名字
    public string name;
    //创建时间
    public string createTime;
    //创建教师
    public string teacher;
    //3d作品图片
    public string image;
    /// <summary>
    /// teacherName is an alias, so reading or writing it uses the teacher field.
    /// </summary>
    public string teacherName { get { return teacher; } set { teacher = value; } }
}
