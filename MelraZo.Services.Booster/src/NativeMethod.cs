/*
 * Shared interop types for the native modules: boost state flags, the crash callback signature,
 * the int result codes that calls can be mapped onto, and callback delegates for XML state,
 * percentage progress and diagnose items.
 */
using System;
using System.Runtime.InteropServices;

namespace MelraZo.Services.Booster
{
    /// <summary>
    /// Values are powers of two, so a state read from native code can combine bits; 0 means no bit
    /// is set.
    /// </summary>
    [Flags]
    public enum NativeBoostState
    {
        Invalid = 0,
        Normal = 1,
        Boosted = 2,
        Stoped = 4
    }

    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public delegate void NativeDllCrashedCallback(string minidumpFilePath);

    /// <summary>
    /// Members without an explicit value take the previous value plus one, so FileNotExist = 10
    /// makes InvalidLink 11 and InvalidDir 12; inserting a member shifts later codes up to the next
    /// explicit value, out of line with the native numbers.
    /// </summary>
    public enum NativeOperateResult
    {
        // 成功
        Success = 0,

        // 异常
        Exception = 1,

        // 未知
        Unknown,

        // 繁忙
        Busy,

        // 未被初始化
        IsNotinitialized,

        // 状态
        True,
        False,  // 5/6

        // 文件不存在
        FileNotExist = 10,

        // 无效链接
        InvalidLink,

        // 无效文件夹
        InvalidDir,    // 11/12

        // 是否为卸载程序
        IsUninstallApp,//13

        // 无效字段
        InvalidField,

        // 无效参数
        InvalidParams,//14/15

        // 无效编码
        InvalidCode,//16

        // 无效文件格式
        ErrorInvalidFileFormat,//17

        // 缓冲区太小
        BufferTooSmall = 20,

        // 无效XML
        InvalidXml, //20/21

        // 30
        // 游戏已经Add过了
        GameAlreadyAdded = 30,

        DownloadFailed = 41, // 41

        // 程序更新
        EmptyUpdateerIni = 90, // empty updater.ini

        CrypteNotFind,//91
    }

    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public delegate void ProcessStateChangedCallback(string xmlString);

    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public delegate void ProgressChangedCallback(int progressPercentage);

    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public delegate void ReportDiagnoseItemCallback(string langCode, string value, string itemId, string parentId);
}
