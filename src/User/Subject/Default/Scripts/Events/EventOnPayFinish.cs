/*
 * Event payload with one field, _Type, which defaults to 2.
 */
using UnityEngine;
using DG.Tweening;

public class EventOnPayFinish
{
    public int _Type = 2;
}
