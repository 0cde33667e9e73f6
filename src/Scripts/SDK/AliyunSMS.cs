using UnityEngine;

// Stand-in for the Aliyun SMS service: the message goes to standard output, the phone the user reads.
public class AliyunSMS : HelloTUnitySingleton<AliyunSMS>
{
    public void Init()
    {
    }

    public void SendSMS(string tel, string code)
    {
        System.Console.WriteLine("SMS to " + tel + ": 您的验证码为" + code + "，5分钟内有效。");
    }
}
