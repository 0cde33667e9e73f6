/// <summary>
/// 关闭录音
/// </summary>
public class EventRecordClose
{
}

/// <summary>
/// 停止录音
/// </summary>
public class EventStopRecord
{
}
