// A book of the student's in BookPage: a bookshelf row (CourseClone_Ctrl: Enter -> its chapters),
// named as its paths are and set up before it is filled.
public class BookItem : CourseClone_Ctrl
{
    public void SetInfo(Book book)
    {
        name = "BookClone";
        Init();
        HelloState.Ins.Books.TryAdd(book.id, book); // Enter makes it the book in use
        _ = base.SetInfo(book);
    }

    public void OnClick()
    {
        OnClickEnter();
    }
}
