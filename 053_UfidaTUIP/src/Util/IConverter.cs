/*
 * Internal contract that turns any object into a string.
 */
using System;

namespace Ufida.T.UIP.Util
{
    /// <summary>
    /// 转换器接口
    /// </summary>
    interface IConverter
    {
        string Serialize(Object obj);
    }
}
