using System;

namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// 输出参数序列化执行接口
    /// </summary>
    public interface IRestSerializer
    {
        /// <summary>
        /// 序列化一个对象
        /// </summary>
        /// <param name="obj">需要序列化的对象</param>
        /// <returns>序列化后的结果</returns>
        string Serialize(object obj);
        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="targetType"></param>
        /// <returns></returns>
        object DeSerialize(string obj, System.Type targetType);
    }
}
