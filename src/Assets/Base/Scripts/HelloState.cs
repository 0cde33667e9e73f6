/*
 * Keeps the app's shared session state in one singleton, HelloState, together with the plain data
 * classes it and the UI pass around: resource versions, nouns, exercises, the logged-in user,
 * books with chapters and topics, and two class tables. Tables are filled through Add methods.
 * They are read through Get methods or through current-item properties, which pick an entry by an
 * id string the UI sets first (CurBookID, CurMyClassID, CurOtherClassID). Other public fields
 * carry the current task, course, 3D pages and images from one page to the next. The school-server
 * settings are written to ES3 by Save and read back by Load.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

    /// <summary>
    /// Entry of the ResVersion table: a name, an md5 string and an integer size.
    /// </summary>
    public class VersionEntry
    {
        public string name;
        public string md5;
        public int size;
    }

    /// <summary>
    /// A noun entry with cn_ and en_ name and description pairs; HelloState.AddNoun keys it by
    /// cn_name.
    /// </summary>
    public class NounEntry
    {
        public string cn_name;
        public string en_name;
        public string cn_desc;
        public string en_desc;
    }

    /// <summary>
    /// One exercise: its model, a title, five strings A to E, and answer and select strings.
    /// HelloState groups lists of these by model.
    /// </summary>
    public class ExerciseEntry
    {
        public string model;
        public string title;
        public string A;
        public string B;
        public string C;
        public string D;
        public string E;
        public string answer;
        public string select;
    }

    /// <summary>
    /// The logged-in user's profile. ip is the prefix that GetNetFile and the list items put in
    /// front of server-relative paths to build download URLs.
    /// </summary>
    public class UserInfo
    {
        public string id;
        public string username;
        public string nickname;
        public string avatar;
        public string school;
        public string no;
        public string major;
        public string serviceDeadline;
        public int isLate;
        public string ip;
    }

    /// <summary>
    /// A book in HelloState.Books, keyed by id; the current book's flag can be rewritten through
    /// SetCurBookFlag.
    /// </summary>
    public class Book
    {
        public string id;
        public string icon;
        public string name;
        public string version;
        public string publish;
        public string author;
        public int isLate;
        public double price;
        public double originalPrice;
        public int buyers;
        public int flag;
        public List<Chapter> chapters = new List<Chapter>(); // never null: a book starts with no chapters
        // the fields above under a second set of names
        public string _ID { get { return id; } set { id = value; } }
        public string _BookName { get { return name; } set { name = value; } }
        public string _Pubisher { get { return publish; } set { publish = value; } }
        public string _Version { get { return version; } set { version = value; } }
        public string _Author { get { return author; } set { author = value; } }
        public string _BookIcon { get { return icon; } set { icon = value; } }
        public int _flag { get { return flag; } set { flag = value; } }
        public List<Chapter> _Chapters { get { return chapters; } set { chapters = value; } }
        /// <summary>
        /// Unlike the properties above, these five are separate string fields and are not backed by
        /// any other field.
        /// </summary>
        public string _Major, _TimeStamp, _Price, _PurchNum, _OriginalPrice;
    }

    /// <summary>
    /// A chapter of a Book. _Name is an alias of name, while _Knowledges is a separate list that
    /// starts empty.
    /// </summary>
    public class Chapter
    {
        public string name;
        /// <summary>
        /// Has no initializer, so it stays null until assigned; ClearBooks, ClearChapters and
        /// ChapterClone_Ctrl.SetInfo all read it and need it set.
        /// </summary>
        public List<Topic> topics;
        public string _Name { get { return name; } set { name = value; } }
        public List<Knowledge> _Knowledges = new List<Knowledge>();
    }

    /// <summary>
    /// One topic of a chapter: a name and a res string.
    /// </summary>
    public class Topic
    {
        public string name;
        public string res;
    }

    /// <summary>
    /// One class as stored in the two class tables, keyed there by id. image is a server-relative
    /// path that the list items load as the avatar.
    /// </summary>
    public class ClassInfo
    {
        public string id;
        public string name;
        public string notice;
        public string createTime;
        public string creator;
        public string image;
    }

    /// <summary>
    /// Shared state singleton; the UI reaches it through Ins and reads or sets the members below
    /// between pages.
    /// </summary>
    public class HelloState : HelloTUnitySingleton<HelloState>
    {

        /// <summary>
        /// Version table; the ResVersion setter replaces it as a whole.
        /// </summary>
        private Dictionary<string, VersionEntry> _ResVersion = new Dictionary<string, VersionEntry>();
        public Dictionary<string, VersionEntry> ResVersion
        {
            get
            {
                return _ResVersion;
            }

            set
            {
                _ResVersion = value;
            }
        }

        public Dictionary<string, NounEntry> _Nouns = new Dictionary<string, NounEntry>();
        public Dictionary<string, NounEntry> Noun
        {
            get
            {
                return _Nouns;
            }
        }
        /// <summary>
        /// Keys by cn_name and replaces any entry with the same key, so adding twice keeps the
        /// latest one. A null ne throws on reading cn_name.
        /// </summary>
        public void AddNoun( NounEntry ne )
        {
            if ( false == _Nouns.ContainsKey( ne.cn_name ) )
            {
                _Nouns.Add( ne.cn_name , ne );
            }
            else
            {
                _Nouns[ne.cn_name] = ne;
            }
        }

        public NounEntry GetNoun(string name)
        {
            // Looks up HelloModel.GetShowName(name), not name itself, so a hit needs the converted
            // value to equal some entry's cn_name. Returns null when nothing matches.
            string showName = HelloModel.GetShowName( name );
            if ( false == _Nouns.ContainsKey( showName ) )
            {
                return null;
            }
            return _Nouns[showName];
        }

        public Dictionary<string, List<ExerciseEntry>> _Exercises = new Dictionary<string, List<ExerciseEntry>>();

        public Dictionary<string, List<ExerciseEntry>> Exercises
        {
            get
            {
                return _Exercises;
            }
        }


        /// <summary>
        /// Replaces the whole list for a model rather than appending to it. The list is stored by
        /// reference, so later changes to ees show here.
        /// </summary>
        public void AddExercise(string model , List<ExerciseEntry> ees )
        {
            if (false == _Exercises.ContainsKey(model))
            {
                _Exercises.Add(model, ees);
            }
            else
            {
                _Exercises[model] = ees;
            }
        }

        public List<ExerciseEntry> GetExercise(string model)
        {
            // Returns null, not an empty list, for an unknown model.
            if (false == _Exercises.ContainsKey(model))
            {
                return null;
            }
            return _Exercises[model];
        }

        private UserInfo _UserInfo;
        public UserInfo UserInfo
        {
            get
            {
                return _UserInfo;
            }
            set
            {
                _UserInfo = value;
            }
        }

        /// <summary>
        /// Starts at -1. Banner_Ctrl treats any negative value by loading banner images from local
        /// files only, instead of downloading them.
        /// </summary>
        private int _UserState = -1;
        public int UserState
        {
            get
            {
                return _UserState;
            }
            set
            {
                _UserState = value;
            }
        }

        /// <summary>
        /// Books by id; AddBook fills it and CurBook reads it.
        /// </summary>
        private Dictionary<string, Book> _Books = new Dictionary<string, Book>();
        public Dictionary<string, Book> Books
        {
            get
            {
                return _Books;
            }
        }

        /// <summary>
        /// Empty until set. Until a real id is assigned, CurBook returns null and the methods that
        /// index Books with it throw.
        /// </summary>
        private string _CurBookID = "";
        public string CurBookID
        {
            get { return _CurBookID; }
            set { _CurBookID = value; }
        }

        public Book CurBook
        {
            get {
                // The only current-item getter here that returns null for a missing id; CurMyClass
                // and CurOtherClass throw instead.
                return _Books.ContainsKey(_CurBookID) ? _Books[_CurBookID] : null;
            }
        }

        public void ClearBooks()
        {
            // Empties each chapter's topics and each book's chapter list before dropping the
            // books, so any outside reference to those lists sees them empty too. Every chapter's
            // topics must be non-null here.
            foreach ( KeyValuePair<string,Book> kv in _Books)
            {
                Book book = kv.Value;
                foreach (Chapter chapter in book.chapters)
                {
                    chapter.topics.Clear();
                }
                book.chapters.Clear();
            }
            _Books.Clear();
        }

        public void ClearChapters()
        {
            // Works on the current book only. CurBookID must be a key of Books, or this line
            // throws KeyNotFoundException.
            Book curBook = _Books[_CurBookID];
            foreach (Chapter chapter in CurBook.chapters)
            {
                chapter.topics.Clear();
            }
            curBook.chapters.Clear();
        }

        public void AddBook (Book book)
        {
            // Dictionary.Add throws ArgumentException on a duplicate id, so a reload must call
            // ClearBooks first.
            _Books.Add(book.id, book);
        }

        public void AddChapter(Chapter chapter)
        {
            // Appends to the current book; CurBookID must name a loaded book.
            _Books[_CurBookID].chapters.Add(chapter);
        }

        public void SetCurBookFlag(int flag)
        {
            _Books[_CurBookID].flag = flag;
        }

        /// <summary>
        /// Classes keyed by id; ClassClone_Ctrl sets CurMyClassID to one of them before opening a
        /// page.
        /// </summary>
        private Dictionary<string, ClassInfo> _MyClassInfos = new Dictionary<string, ClassInfo>();
        public Dictionary<string, ClassInfo> MyClassInfos
        {
            get {
                return _MyClassInfos;
            }
        }

        private string _CurMyClassID = "";
        public string CurMyClassID
        {
            get { return _CurMyClassID; }
            set { _CurMyClassID = value; }
        }

        public ClassInfo CurMyClass
        {
            get {
                // Dictionary indexer: throws KeyNotFoundException when CurMyClassID is not a key,
                // including the initial empty id.
                return _MyClassInfos[_CurMyClassID];
            }
        }

        /// <summary>
        /// Second class table, used by Class2Clone_Ctrl, which sets CurOtherClassID before opening
        /// the join page.
        /// </summary>
        private Dictionary<string, ClassInfo> _OtherClassInfos = new Dictionary<string, ClassInfo>();
        public Dictionary<string, ClassInfo> OtherClassInfos
        {
            get 
            {
                return _OtherClassInfos;
            }
        }

        private string _CurOtherClassID = "";
        public string CurOtherClassID
        {
            get { return _CurOtherClassID; }
            set { _CurOtherClassID = value; }
        }

        public ClassInfo CurOtherClass
        {
            get
            {
                // Throws like CurMyClass when the id is missing.
                return _OtherClassInfos[_CurOtherClassID];
            }
        }

        public void ClearMyClass()
        {
            _MyClassInfos.Clear();
        }

        public void AddMyClass(ClassInfo ci)
        {
            // Throws on a duplicate id, so call ClearMyClass before refilling. AddOtherClass
            // follows the same rule.
            _MyClassInfos.Add(ci.id, ci);
        }

        public void ClearOtherClass()
        {
            _OtherClassInfos.Clear();
        }

        public void AddOtherClass(ClassInfo ci)
        {
            _OtherClassInfos.Add(ci.id, ci);
        }

        private bool _CnOrEn;
        public bool CnOrEn
        {
            get { return _CnOrEn; }
            set {
                // Every assignment broadcasts EventLanguageChange, even when the new value equals
                // the old one, so listeners refresh each time.
                _CnOrEn = value;
                HelloEventSystem.Broadcast<EventLanguageChange>(new EventLanguageChange());
            }
        }

        private string _HelpPageKey = "";
        public string HelpPageKey
        {
            get {
                return _HelpPageKey;
            }
            set {
                _HelpPageKey = value;
            }
        }


        public override void Awake()
        {
            base.Awake();
        }
        //协同教学使用
        //  临时存储缓存变量
        public string CurTaskID = "";
        public string CurTaskTitle = "";
        public string CurCourseID = "";
        
        public string CurCourseName = "";



        /// <summary>
        /// CurModelInfo hands out this same list, so edits made through it land here.
        /// </summary>
        public List<ModelPageInfo> Cur3DPages = new List<ModelPageInfo>();

        public List<PictureInfoClass> Images = new List<PictureInfoClass>();
        public string VideoPath = "";
        public string CurModelKey = "";
        public int CurTaskFlag = 0;
        public bool IsLoadingModel = false;///< 是否在加载

        public int ImageIndex = 0;

        // The current class, task, courseware and 3D pages as whole objects, kept in the fields above
        public ClassInfo CurClass
        {
            get { return CurMyClass; }
        }

        public int CurTaskTotal = 0;
        public int CurTaskType = 0; // (int)TaskType: the list of the class the task is in
        public TaskInfo CurTaskInfo
        {
            // Each read builds a new TaskInfo, so changing the returned object does not change
            // this state unless it is assigned back. Assigning null throws.
            get { return new TaskInfo { id = CurTaskID, name = CurTaskTitle, flag = CurTaskFlag, total = CurTaskTotal }; }
            set
            {
                CurTaskID = value.id;
                CurTaskTitle = value.name;
                CurTaskFlag = value.flag;
                CurTaskTotal = value.total;
            }
        }

        private CourseInfo _CurCourseInfo;
        public CourseInfo CurCourseInfo
        {
            get { return _CurCourseInfo; }
            set
            {
                _CurCourseInfo = value;
                // Also copies id and name into CurCourseID and CurCourseName, so value must not be
                // null.
                CurCourseID = value.id;
                CurCourseName = value.name;
            }
        }

        public ModelInfo CurModelInfo
        {
            // A new ModelInfo on each read, whose page list is Cur3DPages itself; its other two
            // lists start empty.
            get { return new ModelInfo { _ModelPagelist = Cur3DPages }; }
        }

        public ModelPageInfo CurModelPageInfo;

        public void SetSplitState(int state)
        {
            // Passes the state to the HelloCamera singleton unchanged.
            HelloTUnitySingleton<HelloCamera>.Ins.SetSplitState(state);
        }

        // A file on the server the user logged in to (the login reply names its base URL)
        public string GetNetFile(string path)
        {
            // Joins ip and path with no separator, so one side must supply the slash between them.
            // UserInfo must already be set.
            return _UserInfo.ip + path;
        }

        // The school's own server the user set (PageServerConfig): kept by Save, read back by Load
        public bool UseSchoolServerConfig = false;
        public string PriIP = "";
        public string PriPort = "";

        public void Load()
        {
            // ES3 returns the given default when a key was never saved: false and two empty
            // strings.
            UseSchoolServerConfig = ES3.Load<bool>("UseSchoolServerConfig", false);
            PriIP = ES3.Load<string>("PriIP", "");
            PriPort = ES3.Load<string>("PriPort", "");
        }

        public void Save()
        {
            // Writes under the same three keys that Load reads.
            ES3.Save<bool>("UseSchoolServerConfig", UseSchoolServerConfig);
            ES3.Save<string>("PriIP", PriIP);
            ES3.Save<string>("PriPort", PriPort);
        }
       
    }
//      课程的数据
    public class CourseClass
    {
        public string _Filepath;//文件路径
        public string _Courseid;//课程ID集合
        public string _Coursename;// 课程名字
        public int _WindowState;//窗口状态
        public string _Savename;//保存名位置
        public string _CourseCreattime;//创建时间
        public int _CourseMaxpage;//最大页数
        public int _Courseshare;//课程分享
        public string _CourseShareperson;//课程看不了的人群
        public string _CourseSharetime;//课程可视时间
        public int _KnowledgeCount;//引用知识点
        public List<PageClass> _Pagelist = new List<PageClass>();//课程页面
        public List<ViedoInfoClass> _ViedoList = new List<ViedoInfoClass>();//课程背景视频
        public List<PictureInfoClass> _PicList = new List<PictureInfoClass>();//课程背景图片
    }
    /// <summary>
    /// One courseware page: its number, a current picture, model info, lists of text, video and
    /// picture items, and the GameObjects placed on it.
    /// </summary>
    public class PageClass
    {
        public int _Nub;//页面序号
        public PictureInfoClass _CurrentPic;
        public ModelInfo _ModelInfo;
        public List<TextInfoClass> _TextInfolist = new List<TextInfoClass>();
        public List<ViedoInfoClass> _ViedoInfolist = new List<ViedoInfoClass>();
        public List<PictureInfoClass> _PictureInfolist = new List<PictureInfoClass>();
        public List<GameObject> _Itemlist = new List<GameObject>();
    }
    /// <summary>
    /// Video item with a position and size, a second set of the same four values with the pro
    /// suffix, an upload state, and a url and a path. PictureInfoClass has the same fields.
    /// </summary>
    public class ViedoInfoClass//视频
    {
        public int _UpLoadState;
        public float _PosX;
        public float _PosY;
        public float _Width;
        public float _Height;
        public string _Url;
        public string _Path;
        public float _PosXpro;
        public float _PosYpro;
        public float _Widthpro;
        public float _Heightpro;
    }
    public class PictureInfoClass//图片
    {
        public int _UpLoadState;
        public float _PosX;
        public float _PosY;
        public float _Width;
        public float _Height;
        public string _Url;
        public string _Path;
        public float _PosXpro;
        public float _PosYpro;
        public float _Widthpro;
        public float _Heightpro;
    }

    /// <summary>
    /// Model state of a page: its 3D pages and two string lists, all starting empty.
    /// </summary>
    public class ModelInfo
    {
        public List<ModelPageInfo> _ModelPagelist=new List<ModelPageInfo>();
        public List<string> _AllBodyModellist=new List<string>();
        public List<string> _AYModellist = new List<string>();
    }
    /// <summary>
    /// One 3D page: _Lookpos and _Pos coordinates as separate floats, a rotation and a scale, its
    /// marks and the chosen model levels.
    /// </summary>
    public class ModelPageInfo
    {
        public int _Nub;//模型容器序号
        public int _BookType;

        public string _BookID;

        public float _LookposX;
        public float _LookposY;
        public float _LookposZ;
        public float _PosX;
        public float _PosY;
        public float _PosZ;
        public Quaternion _V3ros;
        public Vector3 _V3scale;
        public List<MarkInfo> _MarkInfolist = new List<MarkInfo>();
        public List<Model_Level> _HasChose_LevelList = new List<Model_Level>();


    }
    /// <summary>
    /// A mark with a position, a direction, a camera position and a camera direction, each stored
    /// as three floats, plus video and picture lists.
    /// </summary>
    public class MarkInfo
    {
        public bool isShow;
        public string _Name;
        public string _Content;
        public float _PosX;
        public float _PosY;
        public float _PosZ;
        public float _DirX;
        public float _DirY;
        public float _DirZ;
        public float _CameraposX;
        public float _CameraposY;
        public float _CameraposZ;
        public float CameradirX;
        public float _CameradirY;
        public float _CameradirZ;
        public List<ViedoInfoClass> _ViedoList = new List<ViedoInfoClass>();
        public List<PictureInfoClass> _PicList = new List<PictureInfoClass>();
    
    }

    /// <summary>
    /// _Leveldic and _LevelList are separate collections of Model_Level, and each starts empty.
    /// </summary>
    public class BookInfoClass
    {
        public string _Id;
        public string _Name;
        public string _DescribedContent;
        public string _UpdateTime;
        public string _IconUrl;
        public string _Url;
        public string _Version;
        public int _Type;
        public int _HasDown;
        public int _IsBuy;
        public Dictionary<string, Model_Level> _Leveldic = new Dictionary<string, Model_Level>();
        public List<Model_Level> _LevelList = new List<Model_Level>();
    }
    /// <summary>
    /// A node in a tree of model levels: _Parent points up and _List holds the children.
    /// _AllChildmodelState maps a name to a ModelChild.
    /// </summary>
    public class Model_Level
    {
        public string _Rootname;
        public Model_Level _Parent;
        public bool _Selected;
        public string _Name;
        public int _Level;
        public GameObject _Model;
        public string _Modelid;
        public List<Model_Level> _List = new List<Model_Level>();
        public Dictionary<string, ModelChild> _AllChildmodelState = new Dictionary<string, ModelChild>();
        
    }
    /// <summary>
    /// A name and a Vector3 position.
    /// </summary>
    public class ModelChild
    {
        public string _Name;
        public Vector3 _Pos;
    }
    /// <summary>
    /// One exercise record with parent and own ids, content strings, an answer, a parsing text and
    /// integer fields.
    /// </summary>
    public class ExerciseInfo
    {
        public string _ParentID;
        public string _ID;
        public string _Title;
        public List<string> _Content = new List<string>();
        public string _Answer;
        public string _Parsing;
        public int _Type;
        public int _HowEasy;
        public int _ErrorCount;
        public int _Rate;

    }
