/*
 * Makes shallow copies of reference-type objects. For each runtime type it emits, once, a dynamic
 * method that calls the type's public parameterless constructor. That method then copies every
 * public instance property that can be read and written and has no index parameters from the
 * source to the new object. The generated delegates are cached in a shared hashtable under a lock,
 * so later clones of the same type reuse them. Value types and null are returned unchanged.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using Ufida.T.EAP.Domains;

namespace  Ufida.T.Tool.SM.DBConfig
{
    /// <summary>
    /// 使用动态生成的代码，实现对象拷贝。
    /// 特点：高性能
    /// </summary>
    public static class DataCloner
    {
        /// <summary>
        /// Clone methods are cached by type, so each type's IL is generated only once.
        /// </summary>
        private delegate object ObjectCloneMethod(object obj);
        /// <summary>
        /// Cache from Type to its generated ObjectCloneMethod. It is read and written only inside
        /// the lock on its SyncRoot in GetColoneMethod.
        /// </summary>
        private static readonly System.Collections.Hashtable MethodList = new System.Collections.Hashtable();

        /// <summary>
        /// 泛型拷贝方法，用性能换来编译时的类型安全
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="obj">需要拷贝的对象</param>
        /// <returns>拷贝后的对象</returns>
        public static T GenericClone<T>(T obj)
        {
            // The check runs on the runtime object, so a boxed value passed as object also comes
            // back as the same instance, not a copy.
            if ((obj is ValueType) || (obj == null))
                return obj;
            // The clone method is chosen by obj.GetType(), not by T. A derived instance passed as
            // its base type therefore comes back as the derived type and is then cast to T.
            return (T)GetColoneMethod(obj.GetType()).Invoke(obj);
        }

        /// <summary>
        /// 对象拷贝方法
        /// </summary>
        /// <param name="obj">需要拷贝的对象</param>
        /// <returns>拷贝后的对象</returns>
        public static object Clone(object obj)
        {
            if ((obj is ValueType) || (obj == null))
                return obj;
            return GetColoneMethod(obj.GetType()).Invoke(obj);
        }

        /// <summary>
        /// 取动态生成的对象拷贝方法
        /// </summary>
        /// <param name="cloneType">类型</param>
        /// <returns>对象拷贝方法</returns>
        private static ObjectCloneMethod GetColoneMethod(Type cloneType)
        {
            // Lookup, generation and insertion all sit in one lock. Two threads cloning a new type
            // at once cannot both reach Hashtable.Add, which throws on a duplicate key.
            lock (MethodList.SyncRoot)
            {
                if (MethodList.ContainsKey(cloneType))
                    return (ObjectCloneMethod)MethodList[cloneType];
                // The method returns object and takes one object argument, the source. Owning it
                // by cloneType gives the emitted code that type's access to its own members.
                DynamicMethod dm = new DynamicMethod(string.Empty, typeof(object), new Type[] { typeof(object) }, cloneType);
                ILGenerator il = dm.GetILGenerator();
                // Only a public constructor with no parameters is looked up, so a cloned type must
                // have one.
                ConstructorInfo ci = cloneType.GetConstructor(new Type[] { });
                //Local 变量0：要返回的Dto
                il.DeclareLocal(cloneType);

                // The new instance is kept in local 0, so it can be loaded again for each property
                // setter and for the return.
                il.Emit(OpCodes.Newobj, ci);//Dto
                il.Emit(OpCodes.Stloc_0);
                foreach (PropertyInfo pi in cloneType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    // Indexers and properties lacking either accessor are skipped. The getter's
                    // result goes straight to the setter, so reference-typed property values are
                    // shared with the source and not copied.
                    if (pi.CanWrite && pi.CanRead && pi.GetIndexParameters().Length == 0)
                    {
                        // The stack order is target, then source, then the getter call on the
                        // source, then the setter call on the target, which consumes both.
                        il.Emit(OpCodes.Ldloc_0);//Dto
                        il.Emit(OpCodes.Ldarg_0); //origin
                        il.Emit(OpCodes.Callvirt, pi.GetGetMethod());
                        il.Emit(OpCodes.Callvirt, pi.GetSetMethod());
                    }
                }
                // Returns the filled object from local 0 as the delegate's object result.
                il.Emit(OpCodes.Ldloc_0);
                il.Emit(OpCodes.Ret);

                ObjectCloneMethod om = null;
                try
                {
                    om = (ObjectCloneMethod)dm.CreateDelegate(typeof(ObjectCloneMethod));
                }
                catch (Exception e)
                {
                    throw e;
                }
                // The delegate is cached only after CreateDelegate succeeds, so a failed type is
                // generated again on the next call.
                MethodList.Add(cloneType, om);
                return om;
            }
        }
    }
}
