// The record bar of the other version's 3D pages: the program's Record_Ctrl in the page's view, which sets itself up.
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
