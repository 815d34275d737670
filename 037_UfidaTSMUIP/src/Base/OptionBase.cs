/*
 * Default IUIPAccount implementation for option pages, declared partial. Its virtual members
 * return empty strings or do nothing, so a subclass must override them to supply page HTML, item
 * JSON, script registration and mutex handling. Save and IsStepUseFull are not virtual and return
 * true for any input.
 */
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.SM.AccountInfo.Bll;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.DI.UIP;

namespace Ufida.T.SM.UIP.Base
{
    public partial class OptionBase : IUIPAccount
    {
        #region IUIPAccount 成员

        /// <summary>
        /// 生成页面Html
        /// </summary>
        /// <param name="optionType">注册类型</param>
        /// <returns>Html</returns>
        public virtual string StructHtml(string optionType)
        {
            return string.Empty;
        }
        /// <summary>
        /// 注册并发互斥
        /// </summary>
        /// <param name="code">账套号</param>
        public virtual void RegMutex(string code)
        {
        }
        /// <summary>
        /// 释放互斥
        /// </summary>
        public virtual void UnRegMutex(string code)
        {
        }

        /// <summary>
        /// 生成专属参数设置项目
        /// </summary>
        /// <param name="optionType">专属参数设置项目类型</param>
        /// <returns></returns>
        public virtual string StructItemJson(string optionType)
        {
            return string.Empty;
        }

        /// <summary>
        /// 加载JS脚本
        /// </summary>
        /// <param name="optionType">注册类型</param>
        public virtual void RegJsScript(string optionType)
        {
        }

        /// <summary>
        /// 保存设置数据
        /// </summary>
        public bool Save(AccountStruct account, object Data)
        {
            // Both arguments are ignored and success is reported, so every save looks done to the
            // caller.
            return true;
        }

        public bool IsStepUseFull(string stepKey)
        {
            return true;
        }
        #endregion
    }
}
