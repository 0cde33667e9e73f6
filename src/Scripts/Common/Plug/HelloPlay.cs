/*
 * Adds a MediaPlayer to this singleton's object in Init and sets it to open absolute paths or
 * URLs, without opening or playing on its own.
 */
using DG.Tweening;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;

public class HelloPlay : HelloTUnitySingleton<HelloPlay>
{
    public MediaPlayer _MediaPlayer;
    public void Init()
    {
        _MediaPlayer = gameObject.AddComponent<MediaPlayer>();
        _MediaPlayer.m_VideoLocation = MediaPlayer.FileLocation.AbsolutePathOrURL;
        _MediaPlayer.m_AutoOpen = false;
        _MediaPlayer.m_AutoStart = false;
    }
}
