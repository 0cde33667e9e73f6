/*
 * Plain data holder for one exercise task: its ids, type, string-valued counts and flag, and begin
 * and end times.
 */
using System;
using UnityEngine;

public class ExerciseGroup
{
    public string _ID;
    public string _TaskName;
    public string _CoursewareId;
    public string _Type;
    public string _Total;
    public string _Completed;
    public string _Flag;
    public DateTime _BeginTime;
    public DateTime _EndTime;
}
