/*
 * Sorts objects of type T by one public instance property, which is named as a string and read by
 * reflection at compare time. ReverserInfo holds the property name and the sort direction. A
 * Sorter can be built from a Type, an assembly-qualified or loadable type name, or a sample
 * instance; each constructor stores the type and the ReverserInfo. Compare reads the property from
 * both objects, swaps the two values for descending order, and lets CaseInsensitiveComparer order
 * them. Because Compare is an explicit interface member, it is reached through IComparer<T>, for
 * example by List<T>.Sort.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using AjaxPro;

using Ufida.T.SM.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.Aop;
using System.Collections;
namespace Ufida.T.SM.UIP.Base
{
    #region CLASS: ReverserInfo ------------------------------------
    /// <summary>
    /// 排序信息：属性名与排序方向
    /// </summary>
    public struct ReverserInfo
    {

        /// <summary>
        /// Positive is value 0 and Negative is value 1; Compare treats any nonzero direction as
        /// descending.
        /// </summary>
        public enum Direction
        {
            Positive, //表示正序
            Negative //表示倒序
        }
        public string name;
        public Direction direction;
    }
    #endregion

    /// <summary>
    /// 排序器基类
    /// </summary>
    /// <typeparam name="T">排序类型</typeparam>
    public class Sorter<T> : IComparer<T>
    {
        #region VARIABLE DECLARATION ------------------------------------

        /// <summary>
        /// Type on which the named property is looked up; it must declare or inherit that property.
        /// </summary>
        private Type type;
        private ReverserInfo info;

        #endregion

        #region CONSTRUCTOR(S) ------------------------------------

        //传类型进来进行排序
        public Sorter(Type type, string name, ReverserInfo.Direction direction)
        {
            this.type = type;
            this.info.name = name;
            //direction = 0表示升序
            if (direction != 0)
            {
                this.info.direction = direction;
            }
        }

        //传类名进来排序
        public Sorter(string className, string name, ReverserInfo.Direction direction)
        {
            //可能会抛出TypeLoadException异常
            //"true" to throw an exception if the type  is not found, to ignore when type is not found.
            try
            {
                // Passing true makes GetType throw when the name cannot be resolved; the catch
                // rethrows it as a plain Exception carrying only the message.
                type = Type.GetType(className, true);
                this.info.name = name;
                this.info.direction = direction;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        //传实例进来排序
        public Sorter(T t, string name, ReverserInfo.Direction direction)
        {
            type = t.GetType();
            this.info.name = name;
            this.info.direction = direction;
        }

        #endregion

        #region IComparer<T> MEMBER(S) ------------------------------------

        /// <summary>
        /// Example with Negative direction: t1 has "a" and t2 has "B". After the swap, "B" is
        /// compared with "a", which gives a positive result, so t1 sorts after t2 and the order is
        /// descending.
        /// </summary>
        int IComparer<T>.Compare(T t1, T t2)
        {
           // 通过反射调用t1，t2的某属性的get方法得到该属性的值
            object value1 = type.InvokeMember(info.name, BindingFlags.GetProperty |
                                       BindingFlags.Instance |
                                       BindingFlags.Public, null, t1, null);
            object value2 = type.InvokeMember(info.name, BindingFlags.GetProperty |
                                       BindingFlags.Instance |
                                       BindingFlags.Public, null, t2, null);
            //如果是倒序，交换值
            if (info.direction != 0)
            {
                Swap(ref value1, ref value2);
            }
            // CaseInsensitiveComparer ignores letter case for strings and uses IComparable for
            // other values; a null value sorts before any non-null value.
            return (new CaseInsensitiveComparer().Compare(value1, value2));



        }
        private void Swap(ref object x,
                            ref object y)
        {
            object temp = null;
            temp = x;
            x = y;
            y = temp;
        }

        #endregion
    }
}
