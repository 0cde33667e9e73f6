// A book of the student's in BookPage is the program's own bookshelf row (CourseClone_Ctrl: Enter -> its chapters),
// named as its paths are and set up before it is filled.
public class BookItem : CourseClone_Ctrl
{
    public void SetInfo(Book book)
    {
        name = "BookClone";
        Init();
        _ = base.SetInfo(book);
    }

    public void OnClick()
    {
        OnClickEnter();
    }
}
