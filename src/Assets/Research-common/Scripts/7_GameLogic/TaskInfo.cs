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
    public string[] curAnswer = new string[5];
}
