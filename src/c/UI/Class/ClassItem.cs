// A class of the student's in ClassPage: a class row (View -> MyClassPage, Exit -> LeaveClassPage),
// named as its paths are and set up before it is filled.
public class ClassItem : ClassClone_Ctrl
{
    public void SetInfo(Class c)
    {
        name = "ClassClone";
        Init();
        base.SetInfo(c);
    }
}
