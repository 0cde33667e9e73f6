using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// 开始下载内部cdn更新包
/// </summary>
class EventBeginAPKDownload { }
/// <summary>
/// 下载 ==> 下载内部cdn更新包
/// </summary>
class EventDownloadingAPKFile
{
    /// <summary>
    /// These event classes are told apart by type alone. The empty ones carry no payload, and this
    /// field is the only data on the APK download progress event.
    /// </summary>
    public float per;
}
/// <summary>
/// 结束下载内部cdn更新包
/// </summary> 
class EventEndAPKDownload { }



/// <summary>
/// 开始整个下载过程
/// </summary>
class EventBeginDownload { }
/// <summary>
/// 开始下载
/// </summary>
class EventBeginDownloadFile
{
    /// <summary>
    /// Name of the item now starting. The check and unzip start events carry the same field, and
    /// each stage's progress event carries a float.
    /// </summary>
    public string name;
}
/// <summary>
/// 下载 ==> 下载中
/// </summary>
class EventDownloadingFile
{
    public float per;
}
/// <summary>
/// 下载完成
/// </summary>
class EventEndDownload { }



/// <summary>
/// 开始整个检查过程
/// </summary>
class EventBeginCheck { }
/// <summary>
/// 开始检查
/// </summary>
class EventBeginCheckFile
{
    public string name;
}
/// <summary>
/// 检查 ==> 检查中
/// </summary>
class EventCheckingFile
{
    public float per;
}
/// <summary>
/// 检查完成
/// </summary>
class EventEndCheck { }



/// <summary>
/// 开始整个解压过程
/// </summary>
class EventBeginUnzip { }
/// <summary>
/// 开始解压
/// </summary>
class EventBeginUnzipFile
{
    public string name;
}
/// <summary>
/// 解压 ==> 解压文件
/// </summary>
class EventUnzipingFile
{
    public float per;
}
/// <summary>
/// 解压完成
/// </summary>
class EventEndUnzip { }



/// <summary>
/// 解析 /resource/version 文件
/// </summary>
class EventParseVersionFileFinish { }



/// <summary>
/// 所有的名词加载完成
/// </summary>
class EventNounLoadFinish { }
