/*
 * Provides the base for a sync module: ExecuteSync runs the OnSyncing, Sync and Synced hooks in
 * that order for subclasses to override. It also manages a static list of remote-call task
 * descriptions shared by every instance. Tasks are registered, merged when they call the same
 * interface method with equal arguments, looked up by key or by interface and method, and have
 * their data read back from a cache or from serialized block files. Problems are reported as
 * message tasks through SyncRunningTask, and CheckAndLogin makes sure the configured target
 * account is logged in.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.Tool.Sync.DTO;
using Ufida.T.Tool.Sync.Interface;
using Ufida.T.Tool.Sync.Common;
using System.Data.SqlClient;

namespace Ufida.T.Tool.Sync.Service
{
    public class SyncBase : ISyncBase
    {
        public string ModelName { get; set; }
        public SyncManager syncManager { get; set; }
        public SyncConfigInfo syncConfigInfo { get; set; }

        /// <summary>
        /// Static, so all subclasses and instances add to and read from the same list; it stays
        /// null until the first add, which is why readers check for null.
        /// </summary>
        public static List<StructRemoteServicePara> downLoadTasksPara = null;
        /// <summary>
        /// Per-instance tallies, unlike the shared task list; they start empty and at zero.
        /// </summary>
        public StringBuilder syncNoSucess_Codes = new StringBuilder();
        public int syncSucessCount = 0;
        public int syncFailCount = 0;
        /// <summary>
        /// Copies syncConfigInfo from the manager at construction, so later reassigning the
        /// manager's property is not reflected here.
        /// </summary>
        public SyncBase(SyncManager syncManager)
        {
            this.syncManager = syncManager;
            this.syncConfigInfo = syncManager.syncConfigInfo;
        }

        /// <summary>
        /// Leaves syncManager and syncConfigInfo null until they are set through the properties;
        /// CheckAndLogin needs syncConfigInfo.
        /// </summary>
        public SyncBase()
        { }

        /// <summary>
        /// Nothing is caught, so an exception in one hook stops the hooks after it.
        /// </summary>
        public virtual void ExecuteSync()
        {
            this.OnSyncing();
            this.Sync();
            this.Synced();
        }

        /// <summary>
        /// add para
        /// </summary>
        /// <param name="para"></param>
        public void AddTasksPara(StructRemoteServicePara para)
        {
            // Key must be non-blank, and typeOfInterface and methodName must be given; either
            // failure throws before the list is touched.
            if (para == null || para.Key.Trim() == string.Empty)
            {
                throw (new Exception("StructRemoteServicePara No Key!"));
            }
            if (para == null || para.typeOfInterface == null || para.methodName.Trim() == string.Empty)
            {
                throw (new Exception("StructRemoteServicePara typeOfInterface or methodName No Value !"));
            }
            if (para.typeOfInterface != null)
            {
                // Stores the type's ToString text, which GetTasksPara(interfaceName, methodName)
                // and the generic GetDownLoadData compare against.
                para.InterfaceTypeName = para.typeOfInterface.ToString();
            }

            if (downLoadTasksPara == null)
            {
                downLoadTasksPara = new List<StructRemoteServicePara>();
            }

            // A key already used as an entry's primary Key makes the call a silent no-op; keys
            // held only in OtherKeys are not checked here.
            if (CheckParaKeyExits(para))
            {
                return;
            }

            // When an equal task exists, this key becomes an alias in its OtherKeys, so one
            // download serves both keys through GetTasksPara(name).
            StructRemoteServicePara s = GetSameTask(para);
            if (s == null)
            {
                downLoadTasksPara.Add(para);
            }
            else
            {
                s.OtherKeys.Add(para.Key);
            }
        }

        /// <summary>
        /// 添加传入task参数
        /// </summary>
        /// <param name="para"></param>
        public static void stAddTasksPara(StructRemoteServicePara para)
        {
            // Lighter checks than AddTasksPara: typeOfInterface is not required, InterfaceTypeName
            // is not filled, and the entry is appended without the key or same-task checks, so the
            // same key can be added twice.
            if (para == null || para.Key.Trim() == string.Empty)
            {
                throw (new Exception("StructRemoteServicePara No Key!"));
            }
            if (para == null || para.methodName.Trim() == string.Empty)
            {
                throw (new Exception("StructRemoteServicePara typeOfInterface or methodName No Value !"));
            }


            if (downLoadTasksPara == null)
            {
                downLoadTasksPara = new List<StructRemoteServicePara>();
            }

            downLoadTasksPara.Add(para);
        }

        /// <summary>
        /// removeTask
        /// </summary>
        /// <param name="para"></param>
        public bool RemoveTasksPara(StructRemoteServicePara para)
        {
            // Matches only on interface type text and a case-insensitive method name, ignoring key
            // and arguments, and removes only the first match; returns false when nothing matched
            // or the list was never created.
            if (para == null || para.typeOfInterface == null || para.methodName.Trim() == string.Empty)
            {
                return false;
            }

            if (downLoadTasksPara == null)
            {
                return false;
            }

            for (int i = 0; i < downLoadTasksPara.Count; i++)
            {
                if ((downLoadTasksPara[i].typeOfInterface.ToString() == para.typeOfInterface.ToString())
                    && (downLoadTasksPara[i].methodName.ToLower() == para.methodName.ToLower()))
                {
                    downLoadTasksPara.Remove(downLoadTasksPara[i]);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 检测key是否存在
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        private static bool CheckParaKeyExits(StructRemoteServicePara para)
        {
            // Expects the list to exist, which AddTasksPara ensures before calling; keys compare
            // case-insensitively, so "Goods" and "GOODS" are the same.
            if (downLoadTasksPara.Count < 1)
            {
                return false;
            }

            for (int i = 0; i < downLoadTasksPara.Count; i++)
            {
                if (downLoadTasksPara[i].Key.ToLower() == para.Key.ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 相同提任务
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        private static StructRemoteServicePara GetSameTask(StructRemoteServicePara para)
        {
            // Two tasks are the same when their interface type text and method name (ignoring
            // case) match and both argument arrays exist, have equal length and match item by
            // item; a null array on either side never matches.
            if (downLoadTasksPara.Count < 1)
            {
                return null;
            }

            for (int i = 0; i < downLoadTasksPara.Count; i++)
            {
                bool isSame = true;
                if ((downLoadTasksPara[i].typeOfInterface.ToString() == para.typeOfInterface.ToString())
                    && (downLoadTasksPara[i].methodName.ToLower() == para.methodName.ToLower()))
                {

                    if ((para.methodArgs != null) && (downLoadTasksPara[i].methodArgs != null) && (para.methodArgs.Length == downLoadTasksPara[i].methodArgs.Length))
                    {
                        for (int j = 0; j < para.methodArgs.Length; j++)
                        {
                            // If either item is null or their runtime types differ, the items
                            // match only as the same reference, so two nulls match while a boxed 1
                            // and a boxed 1L do not.
                            if (para.methodArgs[j] == null || downLoadTasksPara[i].methodArgs[j] == null
                                || para.methodArgs[j].GetType().ToString() != downLoadTasksPara[i].methodArgs[j].GetType().ToString())
                            {
                                if (para.methodArgs[j] != downLoadTasksPara[i].methodArgs[j])
                                {
                                    isSame = false;
                                    break;
                                }
                            }
                            else
                            {
                                // Items of the same type compare with Equals, so two boxed ints of
                                // 5 match; an exception thrown by Equals counts as a mismatch.
                                try
                                {
                                    if (!para.methodArgs[j].Equals(downLoadTasksPara[i].methodArgs[j]))
                                    {
                                        isSame = false;
                                        break;
                                    }
                                }
                                catch
                                {
                                    isSame = false;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        isSame = false;
                    }
                }
                else
                {
                    isSame = false;
                }

                // The first entry that matches is returned.
                if (isSame)
                {
                    return downLoadTasksPara[i];
                }
            }
            return null;

        }

        /// <summary>
        /// 根据名字获取对应的参数
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public StructRemoteServicePara GetTasksPara(string name)
        {
            // Checks each entry's Key and then its OtherKeys, ignoring case, and returns the first
            // entry where either matches, so an alias merged by AddTasksPara resolves to the
            // shared task.
            if (name.Trim() == string.Empty || downLoadTasksPara == null || (downLoadTasksPara.Count < 1))
            {
                return null;
            }

            for (int i = 0; i < downLoadTasksPara.Count; i++)
            {
                if (downLoadTasksPara[i].Key.ToLower() == name.ToLower())
                {
                    return downLoadTasksPara[i];
                }
                if (downLoadTasksPara[i].OtherKeys != null)
                {
                    for (int j = 0; j < downLoadTasksPara[i].OtherKeys.Count; j++)
                    {
                        if (downLoadTasksPara[i].OtherKeys[j].ToLower() == name.ToLower())
                        {
                            return downLoadTasksPara[i];
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 根据名接口获取对应的参数
        /// </summary>
        /// <param name="interfaceName"></param>
        /// <param name="methodName"></param>
        /// <returns></returns>
        public StructRemoteServicePara GetTasksPara(string interfaceName, string methodName)
        {
            if (interfaceName.Trim() == string.Empty || methodName.Trim() == string.Empty || downLoadTasksPara == null || (downLoadTasksPara.Count < 1))
            {
                return null;
            }

            for (int i = 0; i < downLoadTasksPara.Count; i++)
            {
                // Compares against InterfaceTypeName, which AddTasksPara sets from
                // typeOfInterface; interface and method name both ignore case.
                if (downLoadTasksPara[i].InterfaceTypeName.ToLower() == interfaceName.ToLower() && downLoadTasksPara[i].methodName.ToLower() == methodName.ToLower())
                {
                    return downLoadTasksPara[i];
                }
           
            }
            return null;
        }

        /// <summary>
        /// 清除数据
        /// </summary>
        public void DisposeData(string keys)
        {
            // Drops the cached data reference and then forces a garbage collection; the collection
            // runs even when no task matches the key.
            StructRemoteServicePara p = GetTasksPara(keys);
            if (p == null)
            {
                System.GC.Collect();
                return;
            }
            p.data = null;
            System.GC.Collect();
        }

        /// <summary>
        /// 直接获取数据
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        public object GetDownLoadData(string keys)
        {
            // Placeholder returned when objectName is empty or the file read fails, so callers can
            // tell these non-null results from an unknown key, which gives null.
            object data = new object();

            StructRemoteServicePara p = GetTasksPara(keys);
            if (p == null)
            {
                return null;
            }

            if (p.objectName == string.Empty)
            {
                return data;
            } 

            // Cached data is used if present; otherwise the data is read from "UpLoadBlockFiles"
            // under the task key, with the divCount overload when divCount is not zero. The file
            // result is not stored back in p.data, so each call rereads it.
            if (p.data == null)
            {
                try
                {
                    if (p.divCount == 0)
                    {
                        data = CommonHelper.UnSerializeFileToObject("UpLoadBlockFiles", p.Key);
                    }
                    else
                    {
                        data = CommonHelper.UnSerializeFileToObject("UpLoadBlockFiles", p.Key, p.divCount);
                    }
                }
                catch
                {
                    // A read failure is reported to listeners with the module name and the task
                    // caption instead of being thrown.
                    this.AddMessageToListener(string.Format("{0}同步中取数未发现{1}!",ModelName, p.Caption));
                }

            }
            else
            {
                data = p.data;
            }

            return data;
        }

        public object GetDownLoadData<TInterface>(string methodName)
        {

            // The lookup uses typeof(TInterface).ToString(), the same text AddTasksPara stores in
            // InterfaceTypeName, so a task registered with that interface type is found here.
            Type type = typeof(TInterface);
            StructRemoteServicePara p = GetTasksPara(type.ToString(), methodName);
            if (p != null)
            {
                return GetDownLoadData(p.Key);
            }

            this.AddMessageToListener(string.Format("{0}同步中取数未发现 {1} 接口 {2}方法的数据!", ModelName,type.ToString(), methodName));
            return null;
        }


        public void AddMessageToListener(string caption)
        {
            // Messages travel as TaskParameter objects of type Message through SyncRunningTask.
            TaskParameter m = new TaskParameter() { Name = caption, TaskType = TaskParameterType.Message };
            SyncRunningTask.AddTaskPara(m);
        }

        public virtual void OnSyncing()
        {
        }

        public virtual void Sync()
        {
        }

        public string covertstr(string soustr)
        {
            // Doubles single quotes for SQL literals, for example it's becomes it''s; a null input
            // throws from Replace.
            return soustr.Replace("'","''");
        }

        public virtual void Synced()
        {
        }

        public virtual void AddDownLoadTasks()
        {
        }

        //检测是否登陆
        public void CheckAndLogin()
        {
            // Reads the target account from syncConfigInfo, so the instance must have been built
            // with a SyncManager or had syncConfigInfo set; a login is simulated only when the
            // check reports none.
            if (!LocalPubFun.LocalCheckLogined(syncConfigInfo.AimAcc))
            {
                LocalPubFun.SimulationLogin(syncConfigInfo.AimAcc);
            }
        }

    }
}
