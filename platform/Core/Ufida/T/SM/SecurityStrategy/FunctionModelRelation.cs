using System;
using System.Collections.Generic;
using System.Linq;

namespace Ufida.T.SM.SecurityStrategy
{
    /// <summary>
    /// 按站点数授权的模块
    /// </summary>
    public enum ModelTypeEnum
    {
        GL,
        ARAP
    }

    /// <summary>
    /// 功能与模块的关系（plainest form）: a function belongs to the module its code starts with,
    /// e.g. GL9201 to GL; a code with no such module belongs to none.
    /// </summary>
    public static class FunctionModelRelation
    {
        public static IList<ModelTypeEnum> GetModelTypesByFunction(string funcCode)
        {
            ModelTypeEnum model;
            List<ModelTypeEnum> list = new List<ModelTypeEnum>();
            if (Enum.TryParse(new string(funcCode.TakeWhile(char.IsLetter).ToArray()), true, out model))
            {
                list.Add(model);
            }
            return list;
        }

        public static IList<ModelTypeEnum> GetModelClassTypesByFuncCode(string funcCode)
        {
            return GetModelTypesByFunction(funcCode);
        }

        /// <summary>
        /// 应用（AppKey）的模块：没有
        /// </summary>
        public static IList<string> GetModelClassTypesByFuncCode2App(string funcCode)
        {
            return new List<string>();
        }
    }
}
