/*
 * Serializable question record holding option texts A to E, the correct and chosen answers, tips
 * and a five-slot answer array.
 */
using UnityEngine;

[System.Serializable]
public class TestInfo
{
    public string id;
    public int type;
    public string title;
    public string content;
    public int select_num;
    public string A;
    public string B;
    public string C;
    public string D;
    public string E;
    public string answer;
    public string tips;
    public string myanswer;

    public string[] curAnswer = new string[5];
}
