/*
 * Shared Json.NET settings that write and read .NET type names for objects, so a value read back
 * gets the type it was written with.
 */
using global::Newtonsoft.Json;

namespace Ufida.T.EAP.Utils.Newtonsoft.Json
{
    /// <summary>共用的 Json 读写设置：写出对象的类型名，读回时还原为原类型</summary>
    public static class NewtonsoftJsonExt
    {
        public static readonly JsonSerializerSettings WriteSetting = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects };

        public static readonly JsonSerializerSettings ReadSetting = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects };
    }
}
