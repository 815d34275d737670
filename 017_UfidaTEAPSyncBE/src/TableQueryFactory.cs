/*
 * Keeps a registry of per-table query handlers loaded by reflection and hands one out by table
 * name. AddQueryProcessor records a lowercased class and DLL path, then RegisterActivator loads
 * the type. If the type carries QueryAttributeAttribute, one instance is stored under that
 * attribute's table name. CreateQueryProxy returns that shared instance, or a new GeneralQuery
 * when none is registered.
 */
using Ufida.T.EAP.Aop.Util;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Sync.DTO;
using System;
using System.Collections.Generic;
using System.Reflection;
using Ufida.T.EAP.Logging;
namespace Ufida.T.EAP.Sync.BE
{
    internal static class TableQueryFactory
    {
        private static ILog log = LogManager.GetLogger(typeof(TableQueryFactory));
        /// <summary>
        /// Maps each lowercased class name to its lowercased DLL path relative to the server
        /// folder.
        /// </summary>
        static Dictionary<string, string> queryProcessor = new Dictionary<string, string>();
        /// <summary>
        /// Keys ignore case, so "Orders" and "ORDERS" resolve to the same stored instance.
        /// </summary>
        static Dictionary<string, TableQueryBase> queryObjList = new Dictionary<string, TableQueryBase>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// 应前台服务，添加新的query定义
        /// </summary>
        /// <param name="queryClass"></param>
        /// <param name="dllPath"></param>
        public static void AddQueryProcessor(string queryClass, string dllPath)
        {
            queryClass = queryClass.ToLower();
            dllPath = dllPath.ToLower();
            if (!queryProcessor.ContainsKey(queryClass))
            {
                queryProcessor.Add(queryClass, dllPath);
                // Runs only for a class not seen before, so a later call with the same class never
                // reloads it; a class that failed to load is forgotten and tried again.
                RegisterActivator(queryClass, dllPath);
            }
        }

        internal static void RegisterActivator(string queryClass, string dllPath)
        {
            try
            {
                dllPath = Constants.getAbsolutePath("/server/") + dllPath;
                // The class name was lowercased, so ignoreCase is needed to find the type; a miss
                // yields null, and CreateInstance then throws into the catch below.
                Type qType = Assembly.LoadFrom(dllPath).GetType(queryClass, false, true);
                // The instance is created before the attribute check, so a type without the
                // attribute is built, dropped, and still stays listed in queryProcessor.
                object query = Activator.CreateInstance(qType);
                QueryAttributeAttribute attribute = FindAttribute<QueryAttributeAttribute>(qType.GetCustomAttributes(false));
                if (attribute != null)
                {
                    string tableName = attribute.TableName;
                    // The first class registered for a table keeps it; later classes for the same
                    // table are ignored.
                    if (!queryObjList.ContainsKey(tableName))
                    {
                        // A type that is not a TableQueryBase fails this cast and lands in the
                        // catch.
                        queryObjList.Add(tableName, (TableQueryBase)query);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
                queryProcessor.Remove(queryClass);
            }
        }

        /// <summary>
        /// 根据配置的数据处理程序，创建该程序的实例，用于处理后续同步的获得、释放等方法
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static TableQueryBase CreateQueryProxy(string tableName)
        {
            if (tableName == null)
            {
                return null;
            }
            try
            {
                string queryClass = tableName;
                if (queryObjList.ContainsKey(queryClass))
                {
                    return queryObjList[queryClass];
                }
                // Unregistered tables get a fresh GeneralQuery on every call, never a cached one.
                return new GeneralQuery();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
            }
            return new GeneralQuery();
        }

        #region 反射
        internal static T FindAttribute<T>(object[] attributes) where T : Attribute
        {
            foreach (Attribute attribute in attributes)
            {
                // Exact type match, so a subclass of T is not returned.
                if (attribute.GetType() == typeof(T))
                {
                    return attribute as T;
                }
            }
            return default(T);
        }
        #endregion
    }
}
