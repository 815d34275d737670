// Stand-in (037): platform types of Ufida.T.BAP.Web.Util that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.BAP.Web.Util
{
    public class GridHelper
    {
        public dynamic GetUFTable(params object[] args) { return null; }
        public dynamic GetDtoList<T0>(params object[] args) { return null; }
        public dynamic TableInfo { get; set; }
        public dynamic LoadTableInfo(params object[] args) { return null; }
        public dynamic SetDtoList(params object[] args) { return null; }
        public GridHelper() { }
        public GridHelper(params object[] args) { }
    }

    public interface IMessageReceivers
    {
        dynamic FindList(params object[] args);
    }

    public static class JsonHelper
    {
        public static object AjaxProDeSerialize(string json, Type type) { return Newtonsoft.Json.JsonConvert.DeserializeObject(json, type); }
    }

    public class RefLoader
    {
        public dynamic LoadGridRef(params object[] args) { return null; }
    }
}
