using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.FormReport.BE
{
    /// <summary>
    /// 元数据注册需要该扩展，报表开发中心
    /// 查看数据后利用菜单设置哪些内容不可以修改
    /// </summary>
    public interface IExtendService
    {
        /// <summary>
        /// 需要根据模板编号进行过滤的时候实现
        /// 会返回布尔值是否发生了过滤，如否，那么说明不启用不可修改
        /// </summary>
        /// <returns></returns>
        List<String> GetTemplateId(ref bool isHasFilter);
        /// <summary>
        /// 需要根据报表编号进行过滤的时候实现
        /// 会返回布尔值是否发生了过滤
        /// 如否，那么说明不启用不可修改
        /// </summary>
        /// <returns></returns>
        List<string> GetReportId(ref bool isHasFilter);
    }
}
