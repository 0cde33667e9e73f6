// Stand-in for Hello's backend server: the in-memory store, seeded from seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace HelloServer
{
    public class User
    {
        public string Id, Username, Password, Nickname = "", HeadImgUrl = "", School = "", WorkerId = "",
            Professional = "", StudentId = "", ServiceDeadline = "";
        public int Sex;
        public HashSet<string> Classes = new HashSet<string>();   // joined class ids
        public HashSet<string> Books = new HashSet<string>();     // purchased book ids
    }

    public class Order
    {
        public string OrderId, UserId, BookId, CreateTime;
        public double Price;
        public bool Paid;
    }

    public class AnswerRecord
    {
        public string QuestionId, Answer;
        public bool Right;
    }

    // One hand-in of a task (70001/80000) or of an exercise group (90001/11000).
    public class Submission
    {
        public string UserId, TaskId, Kind, Time;   // Kind: "task" or "group"
        public List<AnswerRecord> Answers = new List<AnswerRecord>();
        public int RightCount => Answers.Count(a => a.Right);
    }

    public class Topic { public string Name, Res; }
    public class Chapter { public string Name; public List<Topic> Topics = new List<Topic>(); }

    public class Book
    {
        public string Id, Name, Icon, Publish, Version, Author, Major, Timestamp;
        public double Price, OriginalPrice;
        public int Buyers;
        public List<Chapter> Chapters = new List<Chapter>();
    }

    public class ClassRoom { public string Id, Name, Creator, Image, Notice, CreateTime; }

    public class Question
    {
        public string Id, Title, Answer, Parsing = "";
        public List<string> Options = new List<string>();
    }

    public class TaskDef
    {
        public string Id, ClassId, Kind, Name, EndTime;   // Kind: preview (70000), homework (70003), exam (70004)
        public List<Question> Questions = new List<Question>();
    }

    public class ExerciseGroup
    {
        public string Id, ClassId, TaskName, CoursewareId, Type, BeginTime, EndTime;   // Type "1" preview, "2" test
        public List<Question> Questions = new List<Question>();
    }

    public class SlideText { public string Content, Color = "RGBA(0.000, 0.000, 0.000, 1.000)"; public int Size = 48, Align = 257; public float X, Y, W = 0.8f, H = 0.15f; }
    public class SlidePic { public string Url; public float X, Y, W = 0.3f, H = 0.3f; }
    public class SlideMark { public string Name, Content; }
    // One 3D page of a slide (the model with these parts shown, and the teacher's marks); Pages: the slide's further 3D pages.
    public class SlideModel { public string ModelId; public List<string> Parts = new List<string>(); public List<SlideMark> Marks = new List<SlideMark>(); public List<SlideModel> Pages = new List<SlideModel>(); }
    public class Slide
    {
        public string Bg;
        public List<SlideText> Texts = new List<SlideText>();
        public List<SlidePic> Pics = new List<SlidePic>();
        public List<SlidePic> Videos = new List<SlidePic>();
        public SlideModel Model;
    }

    public class Course
    {
        public string Id, ClassId, Name, CreateTime, TeacherName, Image;
        public int WindowState;
        public List<Slide> Slides = new List<Slide>();
    }

    public class Part { public string ChName, ChDescribe, EnName, EnDescribe; }

    public class ModelExercise
    {
        public string Id, ModelId, Title, Answer;
        public List<string> Options = new List<string>();
    }

    public class Store
    {
        // Seeded content
        public List<Book> Books = new List<Book>();
        public List<ClassRoom> Classes = new List<ClassRoom>();
        public List<TaskDef> Tasks = new List<TaskDef>();
        public List<ExerciseGroup> Groups = new List<ExerciseGroup>();
        public List<Course> Courses = new List<Course>();
        public List<Part> Parts = new List<Part>();
        public List<ModelExercise> ModelExercises = new List<ModelExercise>();
        // State made by the clients
        public List<User> Users = new List<User>();
        public List<Order> Orders = new List<Order>();
        public List<Submission> Submissions = new List<Submission>();

        public static readonly JsonSerializerOptions SeedOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            IncludeFields = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
        };

        // seedFile null: the seed.json built into the assembly.
        public static Store Load(string seedFile = null)
        {
            if (seedFile != null) return JsonSerializer.Deserialize<Store>(File.ReadAllText(seedFile), SeedOptions);
            using (var s = Assembly.GetExecutingAssembly().GetManifestResourceStream("seed.json"))
                return JsonSerializer.Deserialize<Store>(s, SeedOptions);
        }

        public User FindUserById(string id) => Users.FirstOrDefault(u => u.Id == id);
        public User FindUserByName(string name) => Users.FirstOrDefault(u => u.Username == name);
        public Book FindBook(string id) => Books.FirstOrDefault(b => b.Id == id);
        public ClassRoom FindClass(string id) => Classes.FirstOrDefault(c => c.Id == id);
        public TaskDef FindTask(string id) => Tasks.FirstOrDefault(t => t.Id == id);
        public ExerciseGroup FindGroup(string id) => Groups.FirstOrDefault(g => g.Id == id);
        public Course FindCourse(string id) => Courses.FirstOrDefault(c => c.Id == id);
        public Order FindOrder(string id) => Orders.FirstOrDefault(o => o.OrderId == id);
        public Submission FindSubmission(string userId, string taskId, string kind) =>
            Submissions.FirstOrDefault(s => s.UserId == userId && s.TaskId == taskId && s.Kind == kind);
        public int SubmittedCount(string taskId, string kind) => Submissions.Count(s => s.TaskId == taskId && s.Kind == kind);
        public int BuyerCount(string bookId) => Users.Count(u => u.Books.Contains(bookId));

        // Letters A-E only, upper case, sorted, once each: "ca" -> "AC", "[\"A\",\"C\"]" -> "AC".
        public static string NormalizeAnswer(string a) =>
            new string((a ?? "").ToUpperInvariant().Where(ch => ch >= 'A' && ch <= 'E').Distinct().OrderBy(ch => ch).ToArray());
    }
}
