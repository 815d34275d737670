// Stand-in: the sync tool's transfer types, written from their callers in 041 and 042 (only the members they use).
using System;
using System.Collections.Generic;

namespace Ufida.T.Tool.Sync.DTO
{
    /// <summary>一次同步的配置：源账套、目的账套、凭证与档案规则、功能过滤</summary>
    [Serializable]
    public class SyncConfigInfo
    {
        /// <summary>
        /// Both accounts, Doc and AA start as new instances, so a caller can set their fields
        /// straight away without a null check.
        /// </summary>
        public AccInfo SourceAcc = new AccInfo();
        public AccInfo AimAcc = new AccInfo();
        public DocRegular Doc = new DocRegular();
        public ArchivesRegular AA = new ArchivesRegular();
        public List<string> FunctionSelection;
        public string SyncTaskID;
        public bool OfflinePackage;
    }

    /// <summary>账套登录信息；ServerIP为应用服务器地址(主机:端口)</summary>
    [Serializable]
    public class AccInfo
    {
        public string ServerIP;
        public string Acc;
        public string AccID;
        public string UserName;
        public string UserPwd;
        /// <summary>登录日期 yyyy-MM-dd</summary>
        public string LoginTime;
        public string SyncTaskID;
    }

    /// <summary>
    /// AimAccountCodeRegular has the same value, 1, as New, so a comparison or switch on one also
    /// matches the other. Which of the two names ToString gives for 1 is not fixed.
    /// </summary>
    public enum DocNewCodeRegular { Origin = 0, New = 1, AimAccountCodeRegular = New }

    /// <summary>档案同步范围：工具只选前两项，其余名字为服务端各类所比较的值，工具从不设置</summary>
    public enum AARange { OnlyRelatedToVouch = 0, AllRelatedToVouch = 1, AgainSync = 2, AllEntry, AllRelatedToVouchEx, DOWNING, Default, EachTableSync, NONE, NoSync, Null,
        /// <summary>
        /// After AgainSync = 2 the implicit values count on by one: AllEntry is 3, OnlyBasAccount
        /// on this line is 11 and 所有 is 21. Inserting a name before the end renumbers every name
        /// after it.
        /// </summary>
        OnlyBasAccount, Part, SELFSETTING, SdSameAsTarget, Self, UPING, Used, UsedHaveLog, VoucherWithOutBasAccount, 仅基础档案, 所有 }

    /// <summary>
    /// Marked serializable because SyncConfigInfo holds a DocRegular, and binary serialization
    /// needs every nested field type to be serializable.
    /// </summary>
    [Serializable]
    public class DocRegular
    {
        public bool IsSyncDoc;
        public bool IsHaveOtherItem;
        public DocNewCodeRegular DocNewCode;
        public string SDPeriod;
        /// <summary>
        /// Nullable, so an unset date stays distinguishable from a real date value.
        /// </summary>
        public DateTime? SDStartTime;
        public DateTime? SDEndTime;
        public string SDDocType;
        public string SDDocCode;
    }

    [Serializable]
    public class ArchivesRegular
    {
        public bool IsSyncAA;
        /// <summary>
        /// Defaults to AllRelatedToVouch (1) rather than the enum's zero value, OnlyRelatedToVouch.
        /// </summary>
        public AARange AASyncRange = AARange.AllRelatedToVouch;
        public bool IsHaveSameIndustry;
        /// <summary>凭证类别对照 "源ID|目的ID,..."</summary>
        public string AADocType;
    }

    /// <summary>工具保存的上次选项("1"/"0")</summary>
    [Serializable]
    public class SyncConfig
    {
        public string IsSyncDoc, DocOtherRegular, DocCodeRegular, IsSyncAA, AASyncRange;
    }

    /// <summary>
    /// The implicit values are Message 0, Caption 1 and DwonLoadTask 2.
    /// </summary>
    public enum TaskParameterType { Message, Caption, DwonLoadTask }

    /// <summary>服务端发给工具的消息或下载任务</summary>
    [Serializable]
    public class TaskParameter
    {
        public string Name;
        public TaskParameterType TaskType;
        public byte[] Parameters;
    }

    /// <summary>按接口方法取一类源数据的参数</summary>
    [Serializable]
    public class StructRemoteServicePara
    {
        /// <summary>
        /// The string fields start as empty strings, not null, and OtherKeys starts as an empty
        /// list.
        /// </summary>
        public string Key = string.Empty;
        public string Caption = string.Empty;
        /// <summary>
        /// Not serialized, so typeOfInterface is null after deserialization, and so is data below.
        /// InterfaceTypeName is the part that survives the trip.
        /// </summary>
        [NonSerialized] public Type typeOfInterface;
        public string InterfaceTypeName;
        public string methodName = string.Empty;
        public object[] methodArgs;
        public int divRangeLenth;
        public string objectName = string.Empty;
        public int divCount;
        public List<string> OtherKeys = new List<string>();
        [NonSerialized] public object data;
    }

    /// <summary>一类数据的块文件：objectName_0..divCount-1(divCount为0时一块名为objectName)</summary>
    [Serializable]
    public class SendObjectFileInfomation
    {
        /// <summary>
        /// Block names follow divCount: with 3 the blocks are objectName_0, objectName_1 and
        /// objectName_2.
        /// </summary>
        public string objectName;
        public int divCount;
        public string mergeFileName;
        public string Caption;
        public StructRemoteServicePara ServicePara;
    }

    /// <summary>
    /// Unlike the other types here, KeyValueInfo is not marked serializable. Its ToString returns
    /// Value, so a control that shows items by ToString displays the value, not the key.
    /// </summary>
    public class KeyValueInfo
    {
        public KeyValueInfo(string key, string value) { Key = key; Value = value; }
        public string Key { get; set; }
        public string Value { get; set; }
        public override string ToString() { return Value; }
    }
}
