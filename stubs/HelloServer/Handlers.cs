// Stand-in for Hello's backend server: one reply per WebSocket message code, computed from the store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace HelloServer
{
    public class Handlers
    {
        const int Fail = 1, NotLoggedIn = 2;
        readonly Server _Server;
        Store Store => _Server.Store;
        static string Now => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

        public Handlers(Server server) { _Server = server; }

        public static JsonObject Reply(int code, int respCode, string msg, JsonNode datas) =>
            new JsonObject { ["code"] = code, ["resp_code"] = respCode, ["resp_msg"] = msg, ["datas"] = datas };
        static JsonObject Ok(int code, JsonNode datas, string msg = "成功") => Reply(code, 0, msg, datas);
        static JsonObject Err(int code, string msg) => Reply(code, Fail, msg, "");

        // A string, number or bool field as text; null when absent or null.
        static string Str(JsonNode n)
        {
            if (n is JsonValue v) return v.TryGetValue(out string s) ? s : v.ToJsonString();
            return null;
        }
        static int Int(JsonNode n, int dflt) => int.TryParse(Str(n), out var i) ? i : dflt;
        static bool Empty(string s) => string.IsNullOrWhiteSpace(s);

        // Returns the reply to conn, or null for a request without a usable code. Pushes to other connections go into pushes.
        public JsonObject Handle(Connection conn, JsonObject req, List<(Connection, JsonObject)> pushes)
        {
            if (!int.TryParse(Str(req["code"]), out int code)) return null;
            var d = req["data"] as JsonObject ?? new JsonObject();
            var u = conn.User;
            switch (code)
            {
                case 20000: return Login(conn, d, pushes);
                case 20003: return ResetPassword(d);
                case 20004: return Register(d);
                case 30001: return BookDetail(d, u);
                case 40000 when d.ContainsKey("chName"): return PartInfo(d);
                case 70000 when d.ContainsKey("modelId"): return ModelExercises(d);
            }
            if (u == null) return Reply(code, NotLoggedIn, "请先登录", "");
            switch (code)
            {
                case 20001: return ChangeTel(u, d);
                case 20002:
                    if (Empty(Str(d["headImgUrl"]))) return Err(code, "头像地址不能为空");
                    u.HeadImgUrl = Str(d["headImgUrl"]);
                    return Ok(code, UserJson(u), "修改头像成功");
                case 20010: return Authenticate(u, d);
                case 20011:
                    if (Str(d["oldPassword"]) != u.Password) return Err(code, "原密码错误");
                    if (Empty(Str(d["newPassword"]))) return Err(code, "新密码不能为空");
                    u.Password = Str(d["newPassword"]);
                    return Ok(code, "", "修改密码成功");
                case 30000: return Ok(code, new JsonArray(Store.Books.Where(b => u.Books.Contains(b.Id)).Select(b => (JsonNode)BookJson(b, u)).ToArray()));
                case 30002: return StorePage(d, u);
                case 40000: return InClass(code, Str(d["id"]), u, c => Ok(code, new JsonArray(Store.Courses.Where(x => x.ClassId == c.Id).Select(x => (JsonNode)new JsonObject
                    { ["id"] = x.Id, ["name"] = x.Name, ["createTime"] = x.CreateTime, ["teacherName"] = x.TeacherName, ["image"] = x.Image }).ToArray())));
                case 40001:
                    var course = Store.FindCourse(Str(d["id"]));
                    if (course == null) return Err(code, "课件不存在");
                    return InClass(code, course.ClassId, u, c => Ok(code, new JsonObject
                        { ["id"] = course.Id, ["name"] = course.Name, ["content"] = CourseContent(course).ToJsonString(Server.JsonOut) }));
                case 50000: return Ok(code, new JsonArray(Store.Classes.Where(c => u.Classes.Contains(c.Id)).Select(c => (JsonNode)ClassJson(c)).ToArray()));
                case 50002:
                    var search = Str(d["search"]);
                    return Ok(code, new JsonArray(Store.Classes.Where(c => !u.Classes.Contains(c.Id) && (Empty(search) || Has(search, c.Name, c.Creator, c.Id)))
                        .Select(c => (JsonNode)ClassJson(c)).ToArray()));
                case 50003:
                    var cls = Store.FindClass(Str(d["id"]));
                    if (cls == null) return Err(code, "班级不存在");
                    if (!u.Classes.Add(cls.Id)) return Err(code, "您已加入该班级");
                    return Ok(code, ClassJson(cls), "加入班级成功");
                case 50004:
                    if (!u.Classes.Remove(Str(d["id"]) ?? "")) return Err(code, "您未加入该班级");
                    return Ok(code, "", "退出班级成功");
                case 60000: return CreateOrder(u, d);
                case 60001:
                case 60004: return Pay(code, u, d);
                case 70000: return TaskList(code, u, d, "preview");
                case 70003: return TaskList(code, u, d, "homework");
                case 70004: return TaskList(code, u, d, "exam");
                case 70001: return TaskQuestions(u, d);
                case 80000: return SubmitTask(u, d);
                case 90000: return GroupList(u, d);
                case 90001: return GroupQuestions(u, d);
                case 11000: return SubmitGroup(u, d);
            }
            return Err(code, "未知的消息");
        }

        static bool Has(string search, params string[] fields) =>
            fields.Any(f => f != null && f.IndexOf(search.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);

        JsonObject InClass(int code, string classId, User u, Func<ClassRoom, JsonObject> then)
        {
            var c = Store.FindClass(classId);
            if (c == null) return Err(code, "班级不存在");
            if (!u.Classes.Contains(c.Id)) return Err(code, "您未加入该班级");
            return then(c);
        }

        // ---------------------------------------------------------------- account

        JsonObject UserJson(User u) => new JsonObject
        {
            ["id"] = u.Id, ["username"] = u.Username, ["nickname"] = u.Nickname, ["headImgUrl"] = u.HeadImgUrl,
            ["school"] = u.School, ["workerId"] = u.WorkerId, ["professional"] = u.Professional,
            ["serviceDeadline"] = u.ServiceDeadline, ["isLate"] = 0, ["sex"] = u.Sex, ["studentId"] = u.StudentId, ["ip"] = _Server.BaseUrl,
        };

        JsonObject Login(Connection conn, JsonObject d, List<(Connection, JsonObject)> pushes)
        {
            var u = Store.FindUserByName(Str(d["username"]) ?? "");
            if (u == null) return Err(20000, "该账号不存在，请先注册");
            if (Str(d["password"]) != u.Password) return Err(20000, "密码错误");
            var old = _Server.SetOnline(conn, u);
            if (old != null) pushes.Add((old, Reply(20012, 1, "该账号在其他设备登录", "")));
            return Ok(20000, UserJson(u), "登录成功");
        }

        JsonObject Register(JsonObject d)
        {
            string tel = Str(d["username"])?.Trim(), pwd = Str(d["password"]);
            if (Empty(tel)) return Err(20004, "手机号不能为空");
            if (Empty(pwd)) return Err(20004, "密码不能为空");
            if (Store.FindUserByName(tel) != null) return Err(20004, "该手机号已注册");
            int id = Store.Users.Select(x => int.TryParse(x.Id, out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
            Store.Users.Add(new User
            {
                Id = id.ToString(), Username = tel, Password = pwd, School = Str(d["school"]) ?? "", WorkerId = Str(d["workerId"]) ?? "",
                StudentId = Str(d["workerId"]) ?? "", Nickname = Str(d["nickname"]) ?? "",
                ServiceDeadline = DateTime.Now.AddYears(1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            });
            return Ok(20004, "", "注册成功");
        }

        JsonObject ResetPassword(JsonObject d)
        {
            var u = Store.FindUserByName(Str(d["username"]) ?? "");
            if (u == null) return Err(20003, "该手机号未注册");
            if (Empty(Str(d["password"]))) return Err(20003, "密码不能为空");
            u.Password = Str(d["password"]);
            return Ok(20003, "", "密码重置成功");
        }

        JsonObject ChangeTel(User u, JsonObject d)
        {
            var tel = Str(d["username"])?.Trim();
            if (Str(d["password"]) != u.Password) return Err(20001, "密码错误");
            if (Empty(tel)) return Err(20001, "手机号不能为空");
            if (tel == u.Username) return Err(20001, "新手机号不能与旧手机号相同");
            if (Store.FindUserByName(tel) != null) return Err(20001, "该手机号已被注册");
            u.Username = tel;
            return Ok(20001, UserJson(u), "修改手机成功");
        }

        JsonObject Authenticate(User u, JsonObject d)
        {
            string school = Str(d["school"]), no = Str(d["workerId"]), name = Str(d["nickname"]);
            if (Empty(school)) return Err(20010, "学校不能为空");
            if (Empty(name)) return Err(20010, "姓名不能为空");
            if (Empty(no)) return Err(20010, "学号不能为空");
            u.School = school.Trim(); u.WorkerId = u.StudentId = no.Trim(); u.Nickname = name.Trim();
            var major = Str(d["professional"]) ?? Str(d["major"]);
            if (!Empty(major)) u.Professional = major.Trim();
            return Ok(20010, UserJson(u), "认证成功");
        }

        // ---------------------------------------------------------------- books and orders

        JsonObject BookJson(Book b, User u) => new JsonObject
        {
            ["id"] = b.Id, ["name"] = b.Name, ["icon"] = b.Icon, ["image"] = b.Icon, ["publish"] = b.Publish, ["version"] = b.Version,
            ["author"] = b.Author, ["major"] = b.Major, ["timestamp"] = b.Timestamp, ["price"] = b.Price, ["originalPrice"] = b.OriginalPrice,
            ["buyers"] = b.Buyers + Store.BuyerCount(b.Id), ["flag"] = u != null && u.Books.Contains(b.Id) ? 1 : 0, ["isLate"] = 0,
        };

        JsonObject BookDetail(JsonObject d, User u)
        {
            var b = Store.FindBook(Str(d["id"]));
            if (b == null) return Err(30001, "书籍不存在");
            var j = BookJson(b, u);
            j["chapters"] = new JsonArray(b.Chapters.Select(c => (JsonNode)new JsonObject
            {
                ["name"] = c.Name,
                ["topics"] = new JsonArray(c.Topics.Select(t => (JsonNode)new JsonObject { ["name"] = t.Name, ["res"] = t.Res }).ToArray()),
            }).ToArray());
            j["bookChapter"] = new JsonArray(b.Chapters.Select(c => (JsonNode)new JsonObject
            {
                ["name"] = c.Name,
                ["bookImg"] = new JsonArray(c.Topics.Select(t => (JsonNode)new JsonObject { ["name"] = t.Name, ["modelName"] = t.Res }).ToArray()),
            }).ToArray());
            return Ok(30001, j);
        }

        JsonObject StorePage(JsonObject d, User u)
        {
            int page = Math.Max(1, Int(d["pageNumber"], 1)), size = Int(d["pageSize"], 20);
            if (size <= 0) size = 20;
            var search = Str(d["search"]);
            var list = Store.Books.Where(b => Empty(search) || Has(search, b.Name, b.Author, b.Publish, b.Major)).Skip((page - 1) * size).Take(size);
            return Ok(30002, new JsonArray(list.Select(b => (JsonNode)BookJson(b, u)).ToArray()));
        }

        JsonObject CreateOrder(User u, JsonObject d)
        {
            var b = Store.FindBook(Str(d["bookId"]));
            if (b == null) return Err(60000, "书籍不存在");
            if (u.Books.Contains(b.Id)) return Err(60000, "您已购买该书籍");
            var o = new Order
            {
                OrderId = "HO" + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + (Store.Orders.Count + 1).ToString("D4"),
                UserId = u.Id, BookId = b.Id, Price = b.Price, CreateTime = Now,
            };
            Store.Orders.Add(o);
            return Ok(60000, new JsonObject { ["orderId"] = o.OrderId, ["createTime"] = o.CreateTime, ["bookId"] = b.Id, ["price"] = o.Price });
        }

        // 60001 Alipay: datas is the order string; 60004 WeChat: datas is the parameter object. Neither pays.
        JsonObject Pay(int code, User u, JsonObject d)
        {
            var o = Store.FindOrder(Str(d["orderId"]) ?? "");
            if (o == null || o.UserId != u.Id) return Err(code, "订单不存在");
            if (o.Paid) return Err(code, "订单已支付");
            var book = Store.FindBook(o.BookId);
            if (code == 60001)
            {
                var biz = $"{{\"out_trade_no\":\"{o.OrderId}\",\"total_amount\":\"{o.Price.ToString("0.00", CultureInfo.InvariantCulture)}\",\"subject\":\"{book?.Name}\"}}";
                return Ok(code, $"app_id=2021000000000000&method=alipay.trade.app.pay&charset=utf-8&biz_content={Uri.EscapeDataString(biz)}&sign_type=RSA2&sign=STUB");
            }
            return Ok(code, new JsonObject
            {
                ["appid"] = "wx0000000000000000", ["partnerid"] = "1900000000", ["prepayid"] = "wx" + o.OrderId, ["package"] = "Sign=WXPay",
                ["noncestr"] = o.OrderId.GetHashCode().ToString("x8"), ["timestamp"] = DateTimeOffset.Now.ToUnixTimeSeconds().ToString(), ["sign"] = "STUB",
            });
        }

        // ---------------------------------------------------------------- classes, tasks, exercises

        static JsonObject ClassJson(ClassRoom c) => new JsonObject
        {
            ["id"] = c.Id, ["name"] = c.Name, ["creator"] = c.Creator, ["image"] = c.Image, ["notice"] = c.Notice, ["createTime"] = c.CreateTime,
        };

        // {"A":..,"E":..}, every key present.
        static string OptionsJson(List<string> opts)
        {
            var o = new JsonObject();
            for (int i = 0; i < 5; i++) o[((char)('A' + i)).ToString()] = i < opts.Count ? opts[i] : "";
            return o.ToJsonString(Server.JsonOut);
        }

        // Task rows also carry the model-exercise keys, and the other way round: 70000 has several listeners.
        JsonObject TaskJson(TaskDef t, User u) => new JsonObject
        {
            ["id"] = t.Id, ["name"] = t.Name, ["total"] = t.Questions.Count, ["completed"] = Store.SubmittedCount(t.Id, "task"),
            ["flag"] = Store.FindSubmission(u.Id, t.Id, "task") != null ? 1 : 0, ["endTime"] = t.EndTime,
            ["modelId"] = "", ["title"] = t.Name, ["answer"] = "", ["content"] = OptionsJson(new List<string>()),
        };

        JsonObject ModelExercises(JsonObject d)
        {
            var key = (Str(d["modelId"]) ?? "").Split('/').Last();
            var list = Store.ModelExercises.Where(e => string.Equals(e.ModelId.Split('/').Last(), key, StringComparison.OrdinalIgnoreCase));
            return Ok(70000, new JsonArray(list.Select(e => (JsonNode)new JsonObject
            {
                ["id"] = e.Id, ["modelId"] = e.ModelId, ["title"] = e.Title, ["answer"] = Store.NormalizeAnswer(e.Answer), ["content"] = OptionsJson(e.Options),
                ["name"] = e.Title, ["total"] = 1, ["completed"] = 0, ["flag"] = 0, ["endTime"] = "",
            }).ToArray()));
        }

        JsonObject TaskList(int code, User u, JsonObject d, string kind) =>
            InClass(code, Str(d["classId"]), u, c => Ok(code, new JsonArray(Store.Tasks.Where(t => t.ClassId == c.Id && t.Kind == kind)
                .Select(t => (JsonNode)TaskJson(t, u)).ToArray())));

        JsonObject ExerciseInfo(string parent, Question q, string kind)
        {
            var answers = Store.Submissions.Where(s => s.TaskId == parent && s.Kind == kind).SelectMany(s => s.Answers).Where(a => a.QuestionId == q.Id).ToList();
            var right = Store.NormalizeAnswer(q.Answer);
            return new JsonObject
            {
                ["_ParentID"] = parent, ["_ID"] = q.Id, ["_Title"] = q.Title, ["_Content"] = new JsonArray(q.Options.Select(o => (JsonNode)o).ToArray()),
                ["_Answer"] = right, ["_Parsing"] = q.Parsing ?? "", ["_Type"] = right.Length > 1 ? 3 : 1, ["_HowEasy"] = 1,
                ["_ErrorCount"] = answers.Count(a => !a.Right), ["_Rate"] = answers.Count == 0 ? 0 : answers.Count(a => a.Right) * 100 / answers.Count,
            };
        }

        JsonObject TaskQuestions(User u, JsonObject d)
        {
            var t = Store.FindTask(Str(d["id"]));
            if (t == null) return Err(70001, "任务不存在");
            return InClass(70001, t.ClassId, u, c =>
            {
                var sub = Store.FindSubmission(u.Id, t.Id, "task");
                return Ok(70001, new JsonArray(t.Questions.Select(q =>
                {
                    var j = new JsonObject { ["id"] = q.Id, ["content"] = ExerciseInfo(t.Id, q, "task").ToJsonString(Server.JsonOut) };
                    var a = sub?.Answers.FirstOrDefault(x => x.QuestionId == q.Id);
                    if (a != null) j["myAnswer"] = a.Answer;
                    return (JsonNode)j;
                }).ToArray()));
            });
        }

        // Marks each answer of `result` against the questions; unanswered questions count as wrong.
        Submission Mark(User u, string id, string kind, List<Question> questions, JsonArray result)
        {
            var given = new Dictionary<string, string>();
            foreach (var r in result ?? new JsonArray())
                if (r is JsonObject ro && Str(ro["id"]) is string qid) given[qid] = Store.NormalizeAnswer(Str(ro["answer"]));
            var s = new Submission { UserId = u.Id, TaskId = id, Kind = kind, Time = Now };
            foreach (var q in questions)
            {
                given.TryGetValue(q.Id, out var a);
                s.Answers.Add(new AnswerRecord { QuestionId = q.Id, Answer = a ?? "", Right = !Empty(a) && a == Store.NormalizeAnswer(q.Answer) });
            }
            Store.Submissions.Add(s);
            return s;
        }

        static bool Past(string time) => DateTime.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.None, out var t) && t < DateTime.Now;

        JsonObject SubmitTask(User u, JsonObject d)
        {
            var t = Store.FindTask(Str(d["taskId"]));
            if (t == null) return Err(80000, "任务不存在");
            return InClass(80000, t.ClassId, u, c =>
            {
                if (Store.FindSubmission(u.Id, t.Id, "task") != null) return Err(80000, "该任务已提交");
                if (Past(t.EndTime)) return Err(80000, "已过截止时间");
                var s = Mark(u, t.Id, "task", t.Questions, d["result"] as JsonArray);
                return Ok(80000, new JsonObject { ["taskId"] = t.Id, ["total"] = t.Questions.Count, ["right"] = s.RightCount }, "提交成功");
            });
        }

        string GroupFlag(ExerciseGroup g, User u) =>
            Store.FindSubmission(u.Id, g.Id, "group") != null ? "1" : !Past(g.BeginTime) ? "2" : "0";

        // Both types whatever `type` asks: ExercisePage clears both lists on every reply and sorts the rows by their type.
        JsonObject GroupList(User u, JsonObject d) =>
            InClass(90000, Str(d["classId"]), u, c => Ok(90000, new JsonArray(Store.Groups.Where(g => g.ClassId == c.Id)
                .Select(g => (JsonNode)new JsonObject
                {
                    ["id"] = g.Id, ["taskName"] = g.TaskName, ["coursewareId"] = g.CoursewareId, ["type"] = g.Type, ["total"] = g.Questions.Count,
                    ["completed"] = Store.SubmittedCount(g.Id, "group"), ["flag"] = GroupFlag(g, u), ["beginTime"] = g.BeginTime, ["endTime"] = g.EndTime,
                }).ToArray())));

        JsonObject GroupQuestions(User u, JsonObject d)
        {
            var g = Store.FindGroup(Str(d["id"]));
            if (g == null) return Err(90001, "练习不存在");
            return InClass(90001, g.ClassId, u, c =>
            {
                var sub = Store.FindSubmission(u.Id, g.Id, "group");
                return Ok(90001, new JsonArray(g.Questions.Select(q =>
                {
                    var j = new JsonObject
                    {
                        ["id"] = q.Id, ["title"] = q.Title, ["type"] = Store.NormalizeAnswer(q.Answer).Length > 1 ? "多选题" : "单选题", ["content"] = OptionsJson(q.Options),
                    };
                    var a = sub?.Answers.FirstOrDefault(x => x.QuestionId == q.Id);
                    if (a != null) j["myAnswer"] = a.Answer;
                    return (JsonNode)j;
                }).ToArray()));
            });
        }

        JsonObject SubmitGroup(User u, JsonObject d)
        {
            var g = Store.FindGroup(Str(d["exerciseClassId"]));
            if (g == null) return Err(11000, "练习不存在");
            return InClass(11000, g.ClassId, u, c =>
            {
                if (GroupFlag(g, u) == "1") return Err(11000, "该练习已提交");
                if (GroupFlag(g, u) == "2") return Err(11000, "未到答题时间");
                if (Past(g.EndTime)) return Err(11000, "已过截止时间");
                var s = Mark(u, g.Id, "group", g.Questions, d["result"] as JsonArray);
                return Ok(11000, new JsonObject { ["id"] = g.Id, ["total"] = g.Questions.Count, ["right"] = s.RightCount }, "提交成功");
            });
        }

        JsonObject PartInfo(JsonObject d)
        {
            var name = Str(d["chName"]) ?? "";
            var p = Store.Parts.FirstOrDefault(x => x.ChName == name || string.Equals(x.EnName, name, StringComparison.OrdinalIgnoreCase));
            if (p == null) return Err(40000, "暂无该结构的介绍");
            return Ok(40000, new JsonObject { ["chName"] = name, ["chDescribe"] = p.ChDescribe, ["enName"] = p.EnName, ["enDescribe"] = p.EnDescribe });
        }

        // ---------------------------------------------------------------- courseware (40001 content, a CourseClass)

        static double R(double v) => Math.Round(v, 2);

        static JsonObject Layout(JsonObject o, float x, float y, float w, float h, double pageHeight)
        {
            o["_PosX"] = R(x * 750); o["_PosY"] = R(y * pageHeight); o["_Width"] = R(w * 750); o["_Height"] = R(h * pageHeight);
            o["_PosXpro"] = x; o["_PosYpro"] = y; o["_Widthpro"] = w; o["_Heightpro"] = h;
            return o;
        }

        static JsonObject Pic(string url, float x, float y, float w, float h, double pageHeight) =>
            Layout(new JsonObject { ["_UpLoadState"] = 1, ["_Url"] = url, ["_Path"] = "" }, x, y, w, h, pageHeight);

        static JsonObject Xyz(float x = 0, float y = 0, float z = 0) => new JsonObject { ["x"] = x, ["y"] = y, ["z"] = z };

        static JsonObject ModelInfo(SlideModel m) => new JsonObject
        {
            ["_ModelPagelist"] = new JsonArray(new[] { m }.Concat(m.Pages).Select((p, i) => (JsonNode)ModelPage(p, p.ModelId ?? m.ModelId, i)).ToArray()),
            ["_AllBodyModellist"] = new JsonArray((JsonNode)m.ModelId), ["_AYModellist"] = new JsonArray(),
        };

        static JsonObject ModelPage(SlideModel m, string modelId, int nub)
        {
            var name = modelId.Split('/').Last();
            var state = new JsonObject();
            foreach (var p in m.Parts) state[p] = new JsonObject { ["_Name"] = p, ["_Pos"] = Xyz() };
            var marks = m.Marks.Select((k, i) => (JsonNode)new JsonObject
            {
                ["isShow"] = true, ["_Name"] = k.Name, ["_Content"] = k.Content, ["_PosX"] = 0, ["_PosY"] = i * 0.1, ["_PosZ"] = 0,
                ["_DirX"] = 0, ["_DirY"] = 0, ["_DirZ"] = 1, ["_CameraposX"] = 0, ["_CameraposY"] = 0, ["_CameraposZ"] = -3,
                ["CameradirX"] = 0, ["_CameradirY"] = 0, ["_CameradirZ"] = 1, ["_ViedoList"] = new JsonArray(), ["_PicList"] = new JsonArray(),
            }).ToArray();
            var level = new JsonObject
            {
                ["_Rootname"] = name, ["_Parent"] = null, ["_Selected"] = true, ["_Name"] = name, ["_Level"] = 0, ["_Modelid"] = modelId,
                ["_List"] = new JsonArray(), ["_AllChildmodelState"] = state,
            };
            return new JsonObject
            {
                ["_Nub"] = nub, ["_BookType"] = 1, ["_BookID"] = "", ["_LookposX"] = 0, ["_LookposY"] = 0, ["_LookposZ"] = 0,
                ["_PosX"] = 0, ["_PosY"] = 0, ["_PosZ"] = 0, ["_V3ros"] = new JsonObject { ["x"] = 0, ["y"] = 0, ["z"] = 0, ["w"] = 1 },
                ["_V3scale"] = Xyz(1, 1, 1), ["_MarkInfolist"] = new JsonArray(marks), ["_HasChose_LevelList"] = new JsonArray(level),
            };
        }

        static JsonObject CourseContent(Course c)
        {
            double pageHeight = c.WindowState == 0 ? 422 : 563;
            var pages = c.Slides.Select((s, i) => (JsonNode)new JsonObject
            {
                ["_Nub"] = i,
                ["_CurrentPic"] = s.Bg == null ? null : Pic(s.Bg, 0, 0, 1, 1, pageHeight),
                ["_ModelInfo"] = s.Model == null ? null : ModelInfo(s.Model),
                ["_TextInfolist"] = new JsonArray(s.Texts.Select(t => (JsonNode)Layout(new JsonObject
                {
                    ["_Content"] = t.Content, ["_FontSize"] = t.Size, ["_FontColor"] = t.Color, ["_FontStyle"] = 0, ["_Alignment"] = t.Align,
                }, t.X, t.Y, t.W, t.H, pageHeight)).ToArray()),
                ["_ViedoInfolist"] = new JsonArray(s.Videos.Select(p => (JsonNode)Pic(p.Url, p.X, p.Y, p.W, p.H, pageHeight)).ToArray()),
                ["_PictureInfolist"] = new JsonArray(s.Pics.Select(p => (JsonNode)Pic(p.Url, p.X, p.Y, p.W, p.H, pageHeight)).ToArray()),
            }).ToArray();
            return new JsonObject
            {
                ["_Filepath"] = "", ["_Courseid"] = c.Id, ["_Coursename"] = c.Name, ["_WindowState"] = c.WindowState, ["_Savename"] = c.Name,
                ["_CourseCreattime"] = c.CreateTime, ["_CourseMaxpage"] = c.Slides.Count, ["_Courseshare"] = 0, ["_CourseShareperson"] = "",
                ["_CourseSharetime"] = "", ["_KnowledgeCount"] = c.Slides.Count(s => s.Model != null), ["_Pagelist"] = new JsonArray(pages),
                ["_ViedoList"] = new JsonArray(), ["_PicList"] = new JsonArray(),
            };
        }
    }
}
