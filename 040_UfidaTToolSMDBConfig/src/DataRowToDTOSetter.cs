/*
 * Builds at run time a delegate that creates a new object of the given DTO's runtime type. The
 * delegate then fills each public property that has a setter from the DataRow column of the same
 * name. The dto argument only supplies the type, and the generated method reads its values from
 * its DataRow argument. Nothing is cached here, so each call emits new IL; reusing the returned
 * delegate for many rows avoids that cost.
 */
using System;
using System.Data;
using System.Reflection.Emit;
using System.Reflection;
using Ufida.T.EAP.Domains;


namespace Ufida.T.Tool.SM.DBConfig
{
    /// <summary>
    /// 支持将DataRow转换为DTO的工具类
    /// 特点：高性能
    /// </summary>
    public class DataRowToDTOSetter
    {
        /// <summary>
        /// 将DataRow中的值设置到DTO对应的属性上
        /// </summary>
        /// <typeparam name="T">设置到DTO中的类型</typeparam>
        /// <param name="dto">要设置的DTO T必须是继承于T</param>
        /// <param name="dc">DataRow中的DataColumnCollection</param>
        /// <param name="dr">要设置的DataRow</param>
        /// <returns></returns>
        public delegate T FillDto<T>(DTO dto, DataColumnCollection dc, DataRow row);
        /// <summary>
        /// T must be constructible and must be compatible with dto's runtime type. CreateDelegate
        /// binds a method returning that runtime type to FillDto&lt;T&gt;.
        /// </summary>
        public static FillDto<T> GetFillMethod<T>(DTO dto, DataColumnCollection dc, DataRow dr) where T : new()
        {
            Type t = dto.GetType();
            //生成方法:方法名，参数类型， 关联类型
            DynamicMethod dm = new DynamicMethod(string.Empty, t, new Type[] { typeof(DTO), typeof(DataColumnCollection), typeof(DataRow) }, t);
            ILGenerator il = dm.GetILGenerator();
            ConstructorInfo ci = t.GetConstructor(new Type[] { });
            // This is the getter of DataRow's string indexer, which looks up a column by name and
            // returns the cell as object.
            MethodInfo DataRowIndexGetFunc = typeof(DataRow).GetMethod("get_Item", new Type[] { typeof(string) });

            // Local 0 holds the new DTO built with t's public parameterless constructor; it is
            // used as the target of every setter and then returned.
            il.DeclareLocal(t);
            il.Emit(OpCodes.Newobj, ci);
            il.Emit(OpCodes.Stloc_0);

            //对类型的每个属性和DataRow中的字段做匹配。
            //当可以匹配的时候，赋值。
            foreach (PropertyInfo pi in t.GetProperties())
            {
                string propertyName = pi.Name;
                PropertyInfo dpi = t.GetProperty(propertyName);
                if (dpi != null)
                {
                    MethodInfo dmi = dpi.GetSetMethod();
                    // Properties without a public setter get no IL and keep whatever the
                    // constructor set.
                    if (dmi != null)
                    {
                        il.Emit(OpCodes.Ldloc_0);
                        il.Emit(OpCodes.Ldarg_2);
                        il.Emit(OpCodes.Ldstr, propertyName);
                        // Loads the cell row[propertyName] from argument 2. Every settable
                        // property therefore needs a column of that exact name; otherwise the
                        // DataRow indexer throws when the delegate runs.
                        il.Emit(OpCodes.Callvirt, DataRowIndexGetFunc);
                        // For reference types, Isinst yields null when the cell does not match the
                        // property type, for example DBNull.
                        if (dpi.PropertyType.IsValueType)
                            il.Emit(OpCodes.Unbox_Any, dpi.PropertyType);
                        else
                            il.Emit(OpCodes.Isinst, dpi.PropertyType);
                        // For a value-type property, a DBNull or a differently typed cell makes
                        // Unbox_Any fail at run time, before the setter is reached.
                        il.Emit(OpCodes.Callvirt, dmi);
                    }
                }
            }
            // Returns the filled object as the delegate's result.
            il.Emit(OpCodes.Ldloc_0);
            il.Emit(OpCodes.Ret);

            //使用匿名委托强制转换为一个代理类型
            return (FillDto<T>)dm.CreateDelegate(typeof(FillDto<T>));
        }
    }
}
