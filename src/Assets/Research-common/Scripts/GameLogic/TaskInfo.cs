using UnityEngine;

public class TaskInfo
{
    public string id;
    public string title;
    public string content;
    public int type;
    public string answer = "";
    public string parsing = "";
    public string myAnswer = "";
    /// <summary>
    /// There are always five slots, each null until an answer is written into it.
    /// </summary>
    public string[] curAnswer = new string[5];
    // a task of a class's lists (70000, 70003, 70004)
    public string name;
    public int total;       //题数
    public int completed;   //已作答人数
    public int flag;        //0 未作答
    public string endTime;
}

// The list of a class a task is in: previews (70000), homework (70003), exams (70004).
public enum TaskType
{
    PublicClass,
    PersonalClass,
    Visit,
}
