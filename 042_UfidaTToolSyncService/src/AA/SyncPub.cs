/*
 * Registers the auxiliary-accounting download as a sync task and hands back the downloaded result
 * as a list. The constructor that takes a manager adds this instance to the manager's sync list.
 * It then queues a remote call to GetAuxiliaryAccounts with no arguments. GetSourceList later
 * reads that call's result back by interface type and method name, and it ignores its filter
 * argument.
 */
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.DTO;
using Ufida.T.Tool.Sync.DTO;
using Ufida.T.Tool.Sync.Interface;
using System.Collections.Generic;
using System.Collections;

namespace Ufida.T.Tool.Sync.Service.AA
{
    public class SyncPub : SyncBase
    {

        public SyncPub()
        {
            ModelName = "公共数据";
        }
        /// <summary>
        /// 同步处理启用辅助项
        /// </summary>
        /// <param name="manager"></param>
        public SyncPub(SyncManager manager)
        {

            manager.syncList.Add(this);//set到同步管理器中
            ModelName = "公共数据";
            StructRemoteServicePara pars = new StructRemoteServicePara();
            pars.Key = "IAuxiliaryAcconting";
            pars.typeOfInterface = typeof(Ufida.T.SM.AuxAccounting.Interface.IAuxiliaryAcconting);
            pars.methodName = "GetAuxiliaryAccounts";
            pars.Caption = "公共数据";
            pars.methodArgs = new object[0];
            this.syncManager = manager;
            AddTasksPara(pars);//set到任务列表


        }
        /// <summary>
        /// 获取源数据表启用辅助项
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public IList GetSourceList(string strWhere)
        {
            // Yields null when the downloaded object is not an IList, because the as cast returns
            // null instead of throwing.
            return GetDownLoadData<Ufida.T.SM.AuxAccounting.Interface.IAuxiliaryAcconting>("GetAuxiliaryAccounts") as IList;
        }
    }
}
