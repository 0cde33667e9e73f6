// The record bar of the 3D pages: a Record_Ctrl in the page's view, which sets itself up.
public class RecordBar : Record_Ctrl
{
    void Awake()
    {
        Init();
    }

    public void StartRecord()
    {
        TurnOn();
    }

    public void StopRecord()
    {
        TurnOff();
    }
}
