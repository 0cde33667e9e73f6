/*
 * Groups debug actions under the "Hello." Quantum Console prefix. Each action either broadcasts an
 * EventOnMessage with a content string and level, or passes a transparency or rollback request
 * straight to ModelMgr.
 */
using QFSW.QC;
using UnityEngine;

[CommandPrefix("Hello.")]
public class CheatMgr : TSubUnitySingleton<CheatMgr>
{
    // Use this for initialization
    void Start()
    {

    }

    public void AddMessage(string content, int level)
    {
        HelloX.EventSystemType.Broadcast<EventOnMessage>(new EventOnMessage { _Content = content, _Level = level });
    }

    public void Lucency()
    {
        TSubUnitySingleton<ModelMgr>.Ins.Luency();
    }

    public void Rollback()
    {
        TSubUnitySingleton<ModelMgr>.Ins.Rollback();
    }

    public void RollbackAll()
    {
        TSubUnitySingleton<ModelMgr>.Ins.RollbackAll();
    }
}
