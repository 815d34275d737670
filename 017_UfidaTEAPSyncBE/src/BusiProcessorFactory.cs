/*
 * Loads processor classes by reflection from assemblies under the server folder and keeps one
 * instance per table name, so callers can later look up the processor for a table.
 * AddUpdateProcessor records each lower-cased class name once and hands it to RegisterActivator,
 * which loads the type, creates it and indexes it by the TableName of its QueryAttributeAttribute.
 * CreateProcessorProxy then returns that shared instance. Both dictionaries are static, so
 * registrations last for the whole process.
 */
using System;
using System.Collections.Generic;

using Ufida.T.EAP.Logging;

namespace Ufida.T.EAP.Sync.BE
{
    internal static class BusiProcessorFactory 
    {
        private static ILog log = LogManager.GetLogger("BusiProcessorFactory");

		/// <summary>
		/// Maps a lower-cased class name to its lower-cased assembly path and stops the same class
		/// from being registered twice.
		/// </summary>
		private static Dictionary<string, string> updateProcessor = new Dictionary<string, string>();
		/// <summary>
		/// 业务处理列表
		/// </summary>
		private static Dictionary<string, GeneralProcessor> updateObjList = new Dictionary<string, GeneralProcessor>(StringComparer.OrdinalIgnoreCase);
		public static void AddUpdateProcessor(string implateClassName, string dllPath)
		{
			// Lower-casing the class name still works for the lookup below, because GetType is
			// called with ignoreCase set to true.
			implateClassName = implateClassName.ToLower();
			dllPath = dllPath.ToLower();
			if (!BusiProcessorFactory.updateProcessor.ContainsKey(implateClassName))
			{
				BusiProcessorFactory.updateProcessor.Add(implateClassName, dllPath);
				BusiProcessorFactory.RegisterActivator(implateClassName, dllPath);
			}
		}

        internal static void RegisterActivator(string implateClassName, string dllPath)
        {
            try
            {
                // The relative dllPath is appended to the absolute server folder path.
                dllPath = Aop.Util.Constants.getAbsolutePath("/server/") + dllPath;

                // With throwOnError false a missing class gives null, and CreateInstance then
                // throws into the catch below.
                Type t = System.Reflection.Assembly.LoadFrom(dllPath).GetType(implateClassName, false, true);

                object processor = Activator.CreateInstance(t);
                // Only types that carry QueryAttributeAttribute are indexed; an instance of any
                // other type is created and then dropped.
                QueryAttributeAttribute attr = FindAttribute<QueryAttributeAttribute>(t.GetCustomAttributes(false));
                if (attr != null)
                {
                    string tableName = attr.TableName;
                    // The first processor registered for a table keeps it, and table lookups
                    // ignore case.
                    if (!updateObjList.ContainsKey(tableName))
                    {
                        // The cast throws if the class does not derive from GeneralProcessor, and
                        // the catch then logs and unregisters it.
                        updateObjList.Add(tableName, (GeneralProcessor)processor);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(implateClassName + ": " + ex.ToString());
                // Removing the name lets a later AddUpdateProcessor call try the same class again.
                BusiProcessorFactory.updateProcessor.Remove(implateClassName);
            }
        }

		/// <summary>
		/// Returns the shared registered instance, or null for a null or unknown table name.
		/// </summary>
		public static ProcessorBase CreateProcessorProxy(string tableName)
		{
			if (tableName == null)
			{
				return null;
			}
            string tableName1 = tableName;
            if (BusiProcessorFactory.updateObjList.ContainsKey(tableName1))
            {
                return BusiProcessorFactory.updateObjList[tableName1];
            }
            return null;
		}

		internal static T FindAttribute<T>(object[] attributes) where T : Attribute
		{
			foreach (Attribute a in attributes)
			{
				// Exact type match, so an attribute derived from T is not found.
				if (a.GetType() == typeof(T))
				{
					return a as T;
				}
			}
			return null;
		}
    }
}
