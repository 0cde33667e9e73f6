/*
 * Declares an empty class with no fields or members, so it carries no data.
 */
using UnityEngine;

public class EventFlushData{}
