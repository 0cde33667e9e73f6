/*
 * Holds a title string and a tip string as plain data, with no behavior.
 */
using UnityEngine;

public class EventShowTips
{
    public string title;
    public string tip;
}
