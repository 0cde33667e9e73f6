/*
 * Drives the running app through Session commands to check the class features end to end: the
 * joined classes, searching and joining, leaving by code, the class task board, and answering and
 * reviewing tasks. Each test opens its own Session and puts the signed-in user into classes, or
 * adds tasks and submissions, directly in the server's store. It then clicks and types by scene
 * path and waits for the rendered screen text. Every store access here holds a lock on the store,
 * both before the UI reads it and when the test checks what the UI wrote back. The helpers build
 * on each other: ClassTab signs in, Board201 needs the Class tab, and StartTask needs the board.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// My classes, finding and joining a class, leaving one, the class task board, and answering and reviewing a task.
public class ClassTests
{
    /// <summary>
    /// Rows of the classes the user is in, on ClassPage; Found below is the search list on
    /// ClassesPage, a different page despite the similar path.
    /// </summary>
    const string Classes = "Canvas/ClassPage/List/Viewport/Content";
    const string Found = "Canvas/ClassesPage/List/Viewport/Content";
    const string Board = "Canvas/MyClassPage";
    /// <summary>
    /// The question dialog of an open task; its text carries the question counter, such as 1/2.
    /// </summary>
    const string Task = "Canvas/TaskPage/TestDialog";
    /// <summary>
    /// The first preview row on the board; the second one is addressed by appending #2.
    /// </summary>
    const string Preview = "PreviewList/Viewport/Content/PreviewClone";

    // A signed-in student in the given classes, on the main page's Class tab.
    static HelloServer.User ClassTab(Session s, params string[] classes)
    {
        // Classes are added after sign-in but before the tab is clicked, so the tab's first load
        // sees them; UnionWith ignores repeats, and passing no classes leaves the user in none.
        var user = s.SignIn();
        lock (s.Server.Store) user.Classes.UnionWith(classes);
        s.Do("click Canvas/MainPage/BG/ClassBtn");
        return user;
    }

    // The class's task board, from its row on the Class tab.
    static void Board201(Session s)
    {
        // Waiting for the class name makes sure the row exists before its View button is clicked;
        // the unsuffixed ClassClone is the first row.
        s.WaitShow("临床医学一班", Classes);
        s.Do("click " + Classes + "/ClassClone/ViewBtn");
        // The preview task's name shows once the board has loaded its tasks.
        s.WaitShow("心脏解剖预习", Board + "/PreviewList");
    }

    // Start on a task's row and Start in the board's tips; returns the task page's own start dialog, then OK: the first question.
    static string StartTask(Session s, string list)
    {
        // Two steps: the row's Start only opens the board's Tips, and the Tips' own Start opens
        // the task page.
        s.Do("click " + Board + "/" + list + "/BG/StartBtn", "click " + Board + "/Tips/BG/StartBtn");
        // The dialog text is captured here, before OK hides it, so callers can check its title and
        // question count.
        string dialog = s.WaitShow("OK [button]", "Canvas/TaskPage/StartDialog");
        s.Do("click Canvas/TaskPage/StartDialog/OK");
        // The counter 1/2 means the first of the seed task's two questions is shown.
        s.WaitShow("1/2", Task);
        return dialog;
    }

    /// <summary>
    /// Waits until the message page shows a Content text, that is, the toast of the last action,
    /// and returns it.
    /// </summary>
    static string Toast(Session s) => s.WaitShow("Content \"", "Canvas/MessagePage");

    [Fact]
    public void MyClassesListTheClassesIAmIn()
    {
        using var s = new Session();
        lock (s.Server.Store) s.Server.Store.FindClass("203").Image = null; // a class with no picture is listed too
        ClassTab(s, "201", "203");
        // Waiting for class 203's name, the class without a picture, ensures the list has rendered
        // before the asserts read it.
        string list = s.WaitShow("口腔医学三班", Classes);
        Assert.Contains("Name \"临床医学一班\"", list);
        Assert.Contains("Notice \"周五前完成心脏解剖预习\"", list);
        Assert.Contains("Teacher \"老师：王老师\"", list);
        Assert.Contains("CreateTime \"创建时间：2024-02-26 09:00:00\"", list);
        // Class 202 exists in the store, but the user is not in it.
        Assert.DoesNotContain("护理学二班", list);
        // Once classes are listed, the empty placeholder must be gone.
        Assert.DoesNotContain("Empty", s.Show("Canvas/ClassPage"));
    }

    [Fact]
    public void FindAndJoinAClass()
    {
        using var s = new Session();
        var user = ClassTab(s);
        lock (s.Server.Store) s.Server.Store.FindClass("203").Image = null; // a class with no picture is listed too
        // A user in no class sees the Empty placeholder.
        s.WaitShow("Empty", "Canvas/ClassPage");
        s.Do("click Canvas/ClassPage/Add");
        s.WaitShow("口腔医学三班", Found);
        s.Do("type Canvas/ClassesPage/Search 护理");
        // The search filters as text is typed; waiting until class 201's row is gone tells the
        // filtered result apart from the full list.
        s.WaitFor(() => !HelloStart.Show(Found).Contains("临床医学一班"), "the search result");
        Assert.Contains("Tip \"搜索结果\"", s.Show("Canvas/ClassesPage"));
        Assert.Contains("TeacherName \"老师：李老师\"", s.Show(Found));
        // The first row of the filtered result is class 202; its Add opens the join panel, which
        // names that class.
        s.Do("click " + Found + "/SearchClassItem(Clone)/Add");
        Assert.Contains("ClassName \"护理学二班\"", s.Show("Canvas/ClassesPage/JoinClassPanel"));
        s.Do("click Canvas/ClassesPage/JoinClassPanel/Add");
        Assert.Contains("加入班级成功", Toast(s));
        // The joined class now shows on the Class tab, and the search page closes.
        s.WaitShow("护理学二班", Classes);
        s.WaitShow("ClassesPage (hidden)");
        // The server recorded exactly the one joined class.
        lock (s.Server.Store) Assert.Equal(new[] { "202" }, user.Classes.ToArray());
    }

    [Fact]
    public void JoiningAClassTwiceIsRefused()
    {
        using var s = new Session();
        var user = ClassTab(s);
        s.Do("click Canvas/ClassPage/Add");
        s.WaitShow("临床医学一班", Found);
        string row = "click " + Found + "/SearchClassItem(Clone)/Add", join = "click Canvas/ClassesPage/JoinClassPanel/Add";
        // The same row and join are sent twice; the second join, for a class already joined, is
        // refused.
        s.Do(row, join, row, join);
        s.WaitShow("加入班级失败", "Canvas/MessagePage");
        // The refused join left the classes just as the first join made them.
        lock (s.Server.Store) Assert.Equal(new[] { "201" }, user.Classes.ToArray());
    }

    [Fact]
    public void LeaveAClassByRetypingTheShownCode()
    {
        using var s = new Session();
        var user = ClassTab(s, "201");
        s.WaitShow("临床医学一班", Classes);
        s.Do("click " + Classes + "/ClassClone/ExitBtn");
        string sheet = s.WaitShow("Title \"临床医学一班\"", "Canvas/LeaveClassPage");
        // The sheet shows the code to retype in a five-digit CodeNum field; the regex takes those
        // digits from the screen text.
        string code = Regex.Match(sheet, @"CodeNum \[input: (\d{5})\]").Groups[1].Value;
        // Types five digits other than the shown code: 12345, or 54321 when the code is 12345, so
        // this first try never matches.
        s.Do("type Canvas/LeaveClassPage/BG/SubBG/Code " + (code == "12345" ? "54321" : "12345"), "click Canvas/LeaveClassPage/BG/SubBG/LeaveBtn");
        Assert.Contains("验证码错误", Toast(s));
        // A wrong code leaves the membership unchanged.
        lock (s.Server.Store) Assert.Contains("201", user.Classes);
        s.Do("type Canvas/LeaveClassPage/BG/SubBG/Code " + code, "click Canvas/LeaveClassPage/BG/SubBG/LeaveBtn");
        s.WaitShow("退出班级成功", "Canvas/MessagePage");
        // Leaving the only class empties the tab again and closes the sheet.
        s.WaitShow("Empty", "Canvas/ClassPage");
        s.WaitShow("LeaveClassPage (hidden)");
        lock (s.Server.Store) Assert.Empty(user.Classes);
    }

    [Fact]
    public void TheClassTaskBoardListsTasksAndCourseware()
    {
        using var s = new Session();
        ClassTab(s, "201");
        Board201(s);
        string row = s.Show(Board + "/PreviewList");
        // The count is wrapped in rich-text bold and size tags, as the label renders it.
        Assert.Contains("Total \"共<b><size=36>2</size></b>道题\"", row);
        Assert.Contains("EndTime \"截止时间:2099-12-31 23:59\"", row);
        // A task not yet answered offers Start; after hand-in its row offers View instead.
        Assert.Contains("StartBtn [button]", row);
        // Each tab button swaps the board to its own list: work, test, and 3D courseware.
        s.Do("click " + Board + "/Tabs/BG/WorkBtn");
        s.WaitShow("心脏结构作业", Board + "/WorkList");
        s.Do("click " + Board + "/Tabs/BG/TestBtn");
        s.WaitShow("脉管系统测验", Board + "/TestList");
        s.Do("click " + Board + "/Tabs/BG/3DBtn");
        s.WaitShow("Text \"王老师\"", Board + "/3DList");
        // Clicking a courseware row opens its slides in PPT2DPage.
        s.Do("click " + Board + "/3DList/Viewport/Content/3DClone/BG");
        s.WaitShow("Title \"心脏的解剖\"", "Canvas/PPT2DPage");
    }

    [Fact]
    public void StartingATaskAsksFirst()
    {
        using var s = new Session();
        ClassTab(s, "201");
        // a task with no questions left says so and goes back to the board
        lock (s.Server.Store) s.Server.Store.Tasks.Add(new HelloServer.TaskDef { Id = "399", ClassId = "201", Kind = "preview", Name = "空预习", EndTime = "2099-12-31 23:59" });
        Board201(s);
        // The added task is the second preview row; both its Start and the Tips' Start are needed
        // to reach its start dialog.
        s.Do("click " + Board + "/" + Preview + "#2/BG/StartBtn", "click " + Board + "/Tips/BG/StartBtn");
        s.WaitShow("Title \"空预习\"", "Canvas/TaskPage/StartDialog");
        s.Do("click Canvas/TaskPage/StartDialog/OK");
        // OK on a task without questions shows this message instead of a first question and closes
        // the task page.
        s.WaitShow("该任务没有可作答的题目", "Canvas/MessagePage");
        s.WaitShow("TaskPage (hidden)");
        s.Do("click " + Board + "/" + Preview + "/BG/StartBtn");
        // The row's Start alone only opens the Tips, with the question count.
        Assert.Contains("Tip \"共包含2道题\"", s.Show(Board + "/Tips"));
        s.Do("click " + Board + "/Tips/BG/CancelBtn");
        // Cancel removes the Tips from the board rather than hiding them.
        Assert.DoesNotContain("Tips", s.Show(Board));
        string dialog = StartTask(s, Preview);
        Assert.Contains("Title \"心脏解剖预习\"", dialog);
        Assert.Contains("Tips \"共包含<size=50><b>2</b></size>道题\"", dialog);
        // After OK the start dialog stays in the scene, hidden.
        Assert.Contains("StartDialog (hidden)", s.Show("Canvas/TaskPage"));
    }

    [Fact]
    public void AnswerAndHandInATask()
    {
        using var s = new Session();
        var user = ClassTab(s, "201");
        Board201(s);
        StartTask(s, Preview);
        Assert.Contains("Title \"心脏位于胸腔的哪一部分？\"", s.Show(Task));
        // Picks B on the single-choice question and moves on.
        s.Do("click " + Task + "/B", "click " + Task + "/Bottom/Content/Next");
        s.WaitShow("多选题", Task);
        // The multiple-choice answer is built from several clicks; Confirm on the last question
        // opens the end dialog rather than handing in at once.
        s.Do("click " + Task + "/A", "click " + Task + "/B", "click " + Task + "/D", "click " + Task + "/Bottom/Content/Confirm");
        string end = s.Show("Canvas/TaskPage/EndDialog");
        Assert.Contains("Title \"已全部作答，是否现在交卷？\"", end);
        // Both questions answered gives 100%.
        Assert.Contains("Num \"100%\"", end);
        s.Do("click Canvas/TaskPage/EndDialog/OK");
        // The row turns from Start to View once the board refreshes after the hand-in.
        s.WaitShow("ViewBtn", Board + "/PreviewList");
        Assert.Contains("Completed \"1人做已作答\"", s.Show(Board + "/PreviewList"));
        Assert.Contains("TaskPage (hidden)", s.Show());
        lock (s.Server.Store)
        {
            var sub = s.Server.Store.FindSubmission(user.Id, "301", "task");
            // Answers are stored one per question, in order; the multiple-choice answer is the
            // chosen letters joined (here ABD), and both answers count as right.
            Assert.Equal(new[] { "B", "ABD" }, sub.Answers.Select(a => a.Answer));
            Assert.Equal(2, sub.RightCount);
        }
    }

    [Fact]
    public void HandingInWithAQuestionUnansweredWarnsAndRefreshesTheTabsList()
    {
        using var s = new Session();
        var user = ClassTab(s, "201");
        Board201(s);
        s.Do("click " + Board + "/Tabs/BG/WorkBtn");
        s.WaitShow("心脏结构作业", Board + "/WorkList");
        StartTask(s, "WorkList/Viewport/Content/WorkClone");
        Assert.Contains("二尖瓣位于？", s.Show(Task));
        // Next and then Confirm, with nothing chosen on the second question, leave it unanswered.
        s.Do("click " + Task + "/A", "click " + Task + "/Bottom/Content/Next", "click " + Task + "/Bottom/Content/Confirm");
        string end = s.Show("Canvas/TaskPage/EndDialog");
        Assert.Contains("Title \"您还有未作答的题，确认交卷？\"", end);
        // The end dialog counts the one unanswered question.
        Assert.Contains("Tips \"-未答题1道-\"", end);
        s.Do("click Canvas/TaskPage/EndDialog/OK");
        // The refreshed list is the work list, the one the task was started from.
        s.WaitShow("ViewBtn", Board + "/WorkList");
        // An unanswered question is stored as an empty answer, which keeps one entry per question.
        lock (s.Server.Store) Assert.Equal(new[] { "A", "" }, s.Server.Store.FindSubmission(user.Id, "302", "task").Answers.Select(a => a.Answer));
    }

    [Fact]
    public void ReviewAFinishedTaskWithAWrongAndAMissingAnswer()
    {
        using var s = new Session();
        var user = ClassTab(s, "201");
        // A finished submission is stored before the board loads: A for the first question and
        // nothing for the second.
        lock (s.Server.Store)
            s.Server.Store.Submissions.Add(new HelloServer.Submission { UserId = user.Id, TaskId = "301", Kind = "task", Answers =
                { new HelloServer.AnswerRecord { QuestionId = "3011", Answer = "A" }, new HelloServer.AnswerRecord { QuestionId = "3012", Answer = "" } } });
        Board201(s);
        // Because of the submission the row offers View, which opens the task in review mode.
        s.Do("click " + Board + "/" + Preview + "/BG/ViewBtn");
        string q1 = s.WaitShow("1/2", Task);
        // Review marks the chosen wrong option and the right one, each under its button.
        Assert.Contains("A [button]\n    Wrong", q1);
        Assert.Contains("B [button]\n    Right", q1);
        Assert.Contains("MyAns \"我的答案：A\"", q1);
        Assert.Contains("RightAns \"答案：B\"", q1);
        Assert.Contains("Notes \"解析：心脏位于中纵隔内。\"", q1);
        s.Do("click " + Task + "/Bottom/Content/Next");
        string q2 = s.WaitShow("2/2", Task);
        Assert.Contains("MyAns \"我的答案：\"", q2);
        // Nothing was chosen on question two, so no option is marked Wrong.
        Assert.DoesNotContain("Wrong", q2);
        // Three nodes there carry the Right mark: the correct options.
        Assert.Equal(3, Regex.Matches(q2, "Right\n").Count);
        // Confirm on the last reviewed question closes the task page.
        s.Do("click " + Task + "/Bottom/Content/Confirm");
        s.WaitShow("TaskPage (hidden)");
    }
}
