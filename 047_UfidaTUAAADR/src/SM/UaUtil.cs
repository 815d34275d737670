/*
 * Builds extension objects by a naming rule. For a given type full name, it looks in this assembly
 * for that name plus For and each of four suffixes, and creates every type that exists. Operators
 * call it from their constructors to collect the companions they later run.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Ufida.T.UA.AA.DR.SM
{
    class UaUtil
    {
        /// <summary>
        /// 按“类型全名 + For + 后缀”的约定创建扩展操作实例
        /// </summary>
        /// <param name="common"></param>
        /// <param name="para"></param>
        /// <returns></returns>
        public static IList<object> SMUtil(string common, object para = null){

            IList<object> list = new List<object>();


            //动态加载
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The order of this array is the order in which companions are created and later run;
            // for AADRMEOperator the lookups are AADRMEOperatorForMember, then
            // AADRMEOperatorForMemberType, AADRMEOperatorForStore and
            // AADRMEOperatorForMemberBatchAdd.
            string[] suffixes = { "Member", "MemberType", "Store" ,"MemberBatchAdd"};
            
            object[] ctorArgs = { para };
            // With no parameter the parameterless constructor is used; with one, a constructor
            // that takes that single argument.
            if (para == null)
            {
                ctorArgs = null;
            }

            foreach (var suffix in suffixes)
            {
                Type type = assembly.GetType(common + "For" + suffix);
                if (type != null)
                {

                    Object instance = null;
                    try
                    {
                        if (ctorArgs == null)
                        {
                            instance = Activator.CreateInstance(type);

                        }
                        else
                        {
                            instance = Activator.CreateInstance(type, ctorArgs);
                        }

                    }
                    catch
                    {

                    }
                    // A type whose construction throws, such as one with no matching constructor,
                    // is skipped without notice because instance stays null.
                    if (instance != null)
                    {
                        list.Add(instance);
                    }
                }


            }
            return list;
        }
    }
}
