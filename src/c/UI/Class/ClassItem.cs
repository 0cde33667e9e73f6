// A class of the student's in ClassPage is the program's own row of a class (View -> MyClassPage, Exit -> LeaveClassPage),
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
