/*
 * Names the selectable animation effects, with None as the default.
 */
using System;

[Serializable]
public enum AnimationEffects
{
    None,
    Left,
    Right,
    Top,
    Bottom,
    VibrateBt,
    FadeBt,
    ScaleBt,
    StrikeBt,
    JumpBt,
}
