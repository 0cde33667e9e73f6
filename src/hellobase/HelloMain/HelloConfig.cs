/*
 * Holds shared path fragments and file names, each starting with "/" so it can be appended
 * directly to a base directory or URL, as HelloCommon does with ResFilePath in GetResVersionKey.
 */
using System.Collections.Generic;
using System;
using HelloExtension;

public class HelloConfig
{
    /// <summary>
    /// The only mutable member: a static list of version-file paths that any code can change at
    /// runtime, unlike the compile-time constants below.
    /// </summary>
    public static List<string> ResVersions = new List<string> {
    "/systemanatomy/systemanatomy.Version",
    "/systemanatomy_ani/systemanatomy_ani.Version"
    };
    public const string FLAG = "/Student";
    public const string PLATFORM = "/Android";

    public const string UICtrlTemplatePath = "/Hello/Ctrl";
    public const string UICtrlTemplateName = "/HelloUICtrlTemplate";

    public const string UICtrlCodePath = "/AutoGen/Ctrl";
    public const string UICtrlCodeSuffix = "_UICtrl";
    public const string ModelCodePath = "/AutoGen/Model";

    public const string UIFilePath = "/AutoGen/UI";
    public const string DBFilePath = "/AutoGen/DB";
    public const string ResFilePath = "/AutoGen/Res";

    public const string UIVersion = "/UI.Version";
    public const string DBVersion = "/DB.Version";
    public const string APPVersion = "/Android.Version";

    public const string APK = "/Student.apk";
    public const string LOCKER = "/app.lock";

    public const string HeadPath = "/UserInfo/Avatar";
    public const string HeadUrl = "/upload/UserInfo/Avatar";
}
