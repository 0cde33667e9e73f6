// Second names for events of the pages and bars (MainBar, ObjBar, the loading page): one event, two names.
global using EventDisableBtns = EventResetMainBar;
global using EventEnableBtnSplit = EventEnableSplitBtn;
global using EventEnableBtnAnim = EventEnableAnimBtn;
global using EventEnableBtnTest = EventEnableExerciseBtn;
global using EventOnShowObjBar = EventShowZoneBar;
global using EventOnHideObjBar = EventHideZoneBar;
global using EventCloseLoading = EventHideLoading;

// Events of the pages and their bars (on HelloEventSystem).

public enum ColorE
{
    White,
    Gray,
}

public class EventShowLoading
{
    public int _Pos;
    public ColorE _C;
}

public class EventRefreshExercise
{
    public string model;
}

// A toast of the message page: a warning, or a success.
public class EventShowWarning
{
    public string _Title;
    public string _Tips;
}

public class EventShowSuccess
{
    public string _Title;
    public string _Tips;
}

// A radio group of HelloBtnRace buttons: Default sets the chosen one of a group, Click is the user choosing it.
public class EventDefaultBtnRace
{
    public string group;
    public int no;
}

public class EventClickBtnRace
{
    public string group;
    public int no;
}

// MainBar's buttons that every model has (EventEnableCommonBtn); a 3D courseware page enables them when loaded.
public class EventEnableBtnReset
{
}

public class EventEnableBtnAR
{
}

public class EventEnableBtnRecord
{
}

public class EventEnableBtnCN
{
}

public class EventPlayAnim
{
}

// The bars of the 3D pages (PageMain, PagePPT3D): the part bar is closed by its page, the record bar follows MainBar's button,
// the mark bar shows the mark a Mark label stands for.
public class EventOnCloseObjBar
{
}

public class EventOnShowRecordBar
{
}

public class EventOnHideRecordBar
{
}

public class EventOnShowMarkBar
{
    public MarkInfo mark_info;
}

public class EventOnHideMarkBar
{
}

public class EventOnCloseMarkBar
{
}
