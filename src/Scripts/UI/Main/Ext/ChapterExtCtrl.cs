/*
 * Declares a select event that carries a name and an empty unselect event.
 */
using UnityEngine;

public class EventSelect
{
    public string name;
}

public class EventUnSelect
{
}
