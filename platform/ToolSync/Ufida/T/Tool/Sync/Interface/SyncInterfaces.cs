// Stand-in: the sync tool's service interfaces, written from 042's implementers and 041's calls.
using System;
using System.Collections.Generic;

namespace Ufida.T.Tool.Sync.Interface
{
    /// <summary>
    /// The single method ExecuteSync; ISyncDepartment derives from this interface and adds no
    /// members.
    /// </summary>
    public interface ISyncBase
    {
        void ExecuteSync();
    }

    /// <summary>服务端入口(REST名 lanmeria.Tool.Sync.SyncHelper)：工具经此按类名、方法名调用同步服务</summary>
    public interface ISyncServiceHelper
    {
        /// <summary>
        /// Both the parameters and the result cross the interface as byte arrays, so the caller and
        /// the implementer must agree on their encoding.
        /// </summary>
        byte[] ExcuteMethodOfGLSyncService(string className, string methodName, byte[] methodPara);
    }

    public interface ISimulateLogin
    {
        bool Simulatelogin(string cAcc_Num, string userName, string AdminPwd, DateTime loginDate);
    }
}


namespace Ufida.T.Tool.Sync.Interface.AA
{
    public interface ISyncDepartment : ISyncBase { }
}

namespace Ufida.T.Tool.Sync.Interface.GL
{
    /// <summary>源账套凭证及其分录、辅助项、现金流量</summary>
    public interface ISyncDoc
    {
        /// <summary>
        /// GetDocList returns a List, while the other three return IList. Each takes a field list
        /// and an OQL filter.
        /// </summary>
        List<Ufida.T.EAP.Domains.DTO> GetDocList(string selectedFields, string whereOql);
        IList<Ufida.T.EAP.Domains.DTO> GetEntryList(string selectedFields, string whereOql);
        IList<Ufida.T.EAP.Domains.DTO> GetAuxiliaryInfoList(string selectedFields, string whereOql);
        IList<Ufida.T.EAP.Domains.DTO> GetCashInfoList(string selectedFields, string whereOql);
    }
}
