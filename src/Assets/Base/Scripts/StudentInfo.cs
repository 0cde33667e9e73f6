using System.Collections;
using System.Collections.Generic;

// The student's state: what HelloState holds as well (the user, the books, the current book, the classes) is kept there,
// so that both see one state; the rest is kept here.
public class StudentInfo : TSingleton<StudentInfo>
{
    public int _Sex;
    public string _CurExerciseGroupID = "";
    // search results of the store
    public Dictionary<string, Book> _FuzzyAllARBooks = new Dictionary<string, Book>();
    public Dictionary<string, Question> Questions = new Dictionary<string, Question>();

    private Book _Book;
    private Class _Class;

    /// <summary>
    /// Every read goes to HelloState.Ins, so values written through HelloState are seen here at
    /// once, with no copy to keep in step.
    /// </summary>
    private static HelloState State
    {
        get { return HelloState.Ins; }
    }

    // the logged-in user, made when the first field is written
    private static UserInfo User(bool create)
    {
        // Reads pass false, so they never create a user and give null until one exists. Writes
        // pass true, so the first field written creates the UserInfo.
        if (State.UserInfo == null && create)
            State.UserInfo = new UserInfo();
        return State.UserInfo;
    }

    /// <summary>
    /// Each getter gives null while no user exists. Each setter creates the user on first use.
    /// </summary>
    public string _Id { get { return User(false)?.id; } set { User(true).id = value; } }
    public string _Name { get { return User(false)?.nickname; } set { User(true).nickname = value; } }
    public string _Tel { get { return User(false)?.username; } set { User(true).username = value; } }
    public string _Head { get { return User(false)?.avatar; } set { User(true).avatar = value; } }
    public string _School { get { return User(false)?.school; } set { User(true).school = value; } }
    public string _Major { get { return User(false)?.major; } set { User(true).major = value; } }
    public string _No { get { return User(false)?.no; } set { User(true).no = value; } }

    // the store's books
    public Dictionary<string, Book> _AllARBooks
    {
        get { return State.Books; }
    }

    public string _CurBookID
    {
        get { return State.CurBookID; }
        set { State.CurBookID = value; }
    }

    // the book in use; it stays current when the store list is cleared
    public Book _CurBook
    {
        get
        {
            // The cached _Book is used only while its id matches CurBookID. Once another id is set
            // through _CurBookID, the book comes from the store list, or is null if that id is
            // missing. CurBookID must not be null here, because a Dictionary lookup throws on a
            // null key.
            if (_Book != null && _Book._ID == State.CurBookID)
                return _Book;
            Book book;
            State.Books.TryGetValue(State.CurBookID, out book);
            return book;
        }
        set
        {
            // value must not be null. A book already listed under the same id is left in Books,
            // but this getter returns the new instance while the ids match.
            _Book = value;
            State.CurBookID = value._ID;
            if (!State.Books.ContainsKey(value._ID))
                State.Books.Add(value._ID, value);
        }
    }

    // the user's classes
    public ClassTable _Classes
    {
        // A new wrapper is made on every read, but it wraps the same dictionary. Add and Clear on
        // it change HelloState directly.
        get { return new ClassTable(State.MyClassInfos); }
    }

    // the classes found by a search
    public ClassTable _AllClasses
    {
        get { return new ClassTable(State.OtherClassInfos); }
    }

    public string _CurClassID
    {
        get { return State.CurMyClassID; }
        set { State.CurMyClassID = value; }
    }

    public Class _CurClass
    {
        get
        {
            // This uses the same caching as _CurBook. Unlike _CurBook, the setter does not add the
            // class to MyClassInfos, so a class set here is lost from this getter once the cache
            // stops matching.
            if (_Class != null && _Class._ID == State.CurMyClassID)
                return _Class;
            ClassInfo ci;
            State.MyClassInfos.TryGetValue(State.CurMyClassID, out ci);
            return ClassTable.ToClass(ci);
        }
        set
        {
            _Class = value;
            State.CurMyClassID = value._ID;
        }
    }
}

// HelloState's classes by id (ClassInfo) seen as a Dictionary<string, Class>.
public class ClassTable : IEnumerable<KeyValuePair<string, Class>>
{
    private Dictionary<string, ClassInfo> _Infos;

    public ClassTable(Dictionary<string, ClassInfo> infos)
    {
        _Infos = infos;
    }

    public int Count
    {
        get { return _Infos.Count; }
    }

    public IEnumerable<Class> Values
    {
        get
        {
            // Each pass makes fresh copies of entries that are plain ClassInfo, so edits to them
            // never reach the stored info.
            foreach (ClassInfo ci in _Infos.Values)
                yield return ToClass(ci);
        }
    }

    public void Add(string id, Class c)
    {
        // The Class is stored as its ClassInfo base. Dictionary.Add throws if the id is already
        // present.
        _Infos.Add(id, c);
    }

    public bool ContainsKey(string id)
    {
        return _Infos.ContainsKey(id);
    }

    public void Clear()
    {
        _Infos.Clear();
    }

    public IEnumerator<KeyValuePair<string, Class>> GetEnumerator()
    {
        foreach (KeyValuePair<string, ClassInfo> kv in _Infos)
            yield return new KeyValuePair<string, Class>(kv.Key, ToClass(kv.Value));
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    // a class added as a plain ClassInfo is copied into a Class
    public static Class ToClass(ClassInfo ci)
    {
        // A Class is returned as the same instance, and null stays null.
        if (ci == null || ci is Class)
            return ci as Class;
        // Only these six fields are copied.
        return new Class { id = ci.id, name = ci.name, notice = ci.notice, createTime = ci.createTime, creator = ci.creator, image = ci.image };
    }
}
