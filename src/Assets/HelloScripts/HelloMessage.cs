/*
 * Builds the app's outgoing server requests. Each public method makes a LitJson object whose
 * "code" number picks the request and whose optional "data" object carries its arguments, then
 * hands it to the HelloWebsocket singleton's SendMsg. No method waits for or reads a reply. A few
 * payloads read HelloState.CurBookID instead of taking an argument, so that value must be set
 * before they are called. The class keeps no state of its own, so its methods can be called in any
 * order once the websocket singleton exists.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// HelloDirector.Init creates one instance on its own GameObject, and callers reach it through
/// HelloTUnitySingleton&lt;HelloMessage&gt;.Ins.
/// </summary>
public class HelloMessage : HelloTUnitySingleton<HelloMessage>
{
    public override void Awake()
    {
        base.Awake();
    }

    public void SendMsg20002(string key)
    {
        HelloDebugger.Log("----------------------------------------- SendMsg20002 修改个人信息");
        // Each request with a payload follows this pattern: set code, create "data", mark it as an
        // object, fill its keys, then send.
        JsonData jd = new JsonData();
        jd["code"] = 20002;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        // The caller's string is stored unchanged as headImgUrl, and it is the only field in this
        // request.
        jd["data"]["headImgUrl"] = key;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    /// <summary>
    /// The optional arguments default to "", so school, workerId and nickname are always sent, as
    /// empty strings when they are omitted.
    /// </summary>
    public void SendMsg20004(string tel, string pwd, string school = "", string no = "", string name = "")
    {
        HelloDebugger.Log("----------------------------------------- SendMsg20004 注册");
        JsonData jd = new JsonData();
        jd["code"] = 20004;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        // The phone number goes out as username, the same key used by login (20000) and 20003.
        jd["data"]["username"] = tel;
        jd["data"]["password"] = pwd;
        jd["data"]["school"] = school;
        jd["data"]["workerId"] = no;
        jd["data"]["nickname"] = name;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    public void SendMsg20003(string tel, string pwd)
    {
        HelloDebugger.Log("----------------------------------------- SendMsg20003 忘记密码");
        // The payload shape matches login (username and password), and only the code differs.
        JsonData jd = new JsonData();
        jd["code"] = 20003;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        jd["data"]["username"] = tel;
        jd["data"]["password"] = pwd;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    // type is not sent (callers pass 0): the login request has no field for it
    public void SendMsg20000(string tel, string pwd, int type = 0)
    {
        HelloDebugger.Log("----------------------------------------- SendMsg20000 登录");
        JsonData jd = new JsonData();
        jd["code"] = 20000;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        jd["data"]["username"] = tel;
        jd["data"]["password"] = pwd;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    public void SendMsg20010(string school, string major, string no, string name)
    {
        HelloDebugger.Log("----------------------------------------- SendMsg20010 认证");
        // The keys school, workerId and nickname match those in the registration request 20004.
        JsonData jd = new JsonData();
        jd["code"] = 20010;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        jd["data"]["school"] = school;
        jd["data"]["workerId"] = no;
        jd["data"]["nickname"] = name;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    public void SendMsg30000()
    {
        HelloDebugger.Log("----------------------------------------- SendMsg30000 - 获取书籍列表");
        // There is no "data" field here, so the whole message is {"code":30000}.
        JsonData jd = new JsonData();
        jd["code"] = 30000;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    public void SendMsg30001()
    {
        HelloDebugger.Log("----------------------------------------- SendMsg30001 - 获取书籍详情");
        JsonData jd = new JsonData();
        jd["code"] = 30001;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        // The book id is read from HelloState when the message is sent, so HelloState.CurBookID
        // must be set first.
        jd["data"]["id"] = HelloTUnitySingleton<HelloState>.Ins.CurBookID;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    public void SendMsg30002(int pageNumber, int pageSize, string search)
    {
        HelloDebugger.Log("----------------------------------------- SendMsg30002 - 获取资源中所有书籍列表（分页）");
        JsonData jd = new JsonData();
        jd["code"] = 30002;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        // The paging values and the search text are sent as given, with no range check or
        // trimming.
        jd["data"]["pageNumber"] = pageNumber;
        jd["data"]["pageSize"] = pageSize;
        jd["data"]["search"] = search;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    public void SendMsg60000()
    {
        HelloDebugger.Log("----------------------------------------- SendMsg60000 - 创建订单");
        JsonData jd = new JsonData();
        jd["code"] = 60000;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        // Like 30001, this reads HelloState.CurBookID at send time and sends it under the key
        // bookId.
        jd["data"]["bookId"] = HelloTUnitySingleton<HelloState>.Ins.CurBookID;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    public void SendMsg60001(string orderno)
    {
        HelloDebugger.Log("----------------------------------------- SendMsg60001 - 支付宝支付");
        JsonData jd = new JsonData();
        jd["code"] = 60001;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        // The payload is identical to 60004; the two requests differ only in their code.
        jd["data"]["orderId"] = orderno;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    public void SendMsg60004(string orderno)
    {
        HelloDebugger.Log("----------------------------------------- SendMsg60004 - 微信支付");
        JsonData jd = new JsonData();
        jd["code"] = 60004;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        jd["data"]["orderId"] = orderno;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    public void SendMsg20001(string oldpwd, string newtel)
    {
        HelloDebugger.Log("----------------------------------------- SendMsg20001 - 修改手机号");
        JsonData jd = new JsonData();
        jd["code"] = 20001;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        // The arguments are reversed relative to the keys: the second argument becomes username
        // and the first becomes password.
        jd["data"]["username"] = newtel;
        jd["data"]["password"] = oldpwd;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    public void SendMsg20011(string oldpwd, string newpwd)
    {
        HelloDebugger.Log("----------------------------------------- SendMsg20011 - 修改密码");
        JsonData jd = new JsonData();
        jd["code"] = 20011;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        // These key names differ from the other password requests, which use username and
        // password.
        jd["data"]["oldPassword"] = oldpwd;
        jd["data"]["newPassword"] = newpwd;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }


    public void SendMsg50000()
    {
        HelloDebugger.Log("----------------------------------------- SendMsg50000 - 我的班级");
        JsonData jd = new JsonData();
        // There is no data field, and the same holds for 50002 below.
        jd["code"] = 50000;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    public void SendMsg50002()
    {
        HelloDebugger.Log("----------------------------------------- SendMsg50002 - 未加入的班级");
        JsonData jd = new JsonData();
        jd["code"] = 50002;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    public void SendMsg50003(string id)
    {
        HelloDebugger.Log("----------------------------------------- SendMsg50003 - 加入班级");
        JsonData jd = new JsonData();
        jd["code"] = 50003;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        // The class id is sent under the generic key "id", and 50004 uses the same shape.
        jd["data"]["id"] = id;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    public void SendMsg50004(string id)
    {
        HelloDebugger.Log("----------------------------------------- SendMsg50004 - 退出班级");
        JsonData jd = new JsonData();
        jd["code"] = 50004;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        jd["data"]["id"] = id;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    public void SendMsg70000(string classID)
    {
        HelloDebugger.Log("----------------------------------------- SendMsg70000 - 预习列表");
        JsonData jd = new JsonData();
        jd["code"] = 70000;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        // The list requests 70000, 70003 and 70004 all send one field, classId, and differ only in
        // their code.
        jd["data"]["classId"] = classID;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }
    
    public void SendMsg70003(string classID)
    {
        HelloDebugger.Log("----------------------------------------- SendMsg70003 - 作业列表");
        JsonData jd = new JsonData();
        jd["code"] = 70003;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        jd["data"]["classId"] = classID;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    public void SendMsg70004(string classID)
    {
        HelloDebugger.Log("----------------------------------------- SendMsg70004 - 考试列表");
        JsonData jd = new JsonData();
        jd["code"] = 70004;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        jd["data"]["classId"] = classID;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    public void SendMsg40000(string classID)
    {
        HelloDebugger.Log("----------------------------------------- SendMsg40000 - 课件列表");
        JsonData jd = new JsonData();
        jd["code"] = 40000;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        // Unlike the 7000x list requests, the class id is sent here under "id", not "classId".
        jd["data"]["id"] = classID;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    public void SendMsg40001(string courseID)
    {
        HelloDebugger.Log("----------------------------------------- SendMsg40001 - 课件内容");
        JsonData jd = new JsonData();
        jd["code"] = 40001;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        jd["data"]["id"] = courseID;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    public void SendMsg70001(string id, int flag)
    {
        HelloDebugger.Log("----------------------------------------- SendMsg70001 - 获取任务列表（预习、测试、考试）");
        JsonData jd = new JsonData();
        jd["code"] = 70001;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        jd["data"]["id"] = id;
        // flag is sent as a JSON number alongside the id.
        jd["data"]["flag"] = flag;
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }

    public void SendMsg80000(string taskid, List<TestInfo> tasklist)
    {
        HelloDebugger.Log("----------------------------------------- SendMsg80000 - 学生提交试题");
        JsonData jd = new JsonData();
        jd["code"] = 80000;
        jd["data"] = new JsonData();
        jd["data"].SetJsonType(JsonType.Object);
        jd["data"]["taskId"] = taskid;
        jd["data"]["result"] = new JsonData();
        // The array type is set explicitly, so "result" is still an array when tasklist is empty
        // and Add is never called.
        jd["data"]["result"].SetJsonType(JsonType.Array);
        for (int i = 0; i < tasklist.Count; i++)
        {
            JsonData result = new JsonData();
            result["id"] = tasklist[i].id;
            // Starting from "" lets the loop below build the answer by string concatenation.
            result["answer"] = "";
           
            foreach (var item in tasklist[i].curAnswer)
            {
                // Each element of curAnswer is appended in order with no separator, so a curAnswer
                // holding "A" then "C" is sent as "AC".
                result["answer"] += item;
            }
            // Each entry keeps the order of tasklist and holds only id and answer.
            jd["data"]["result"].Add(result);
        }
        HelloTUnitySingleton<HelloWebsocket>.Ins.SendMsg(jd);
    }
}
