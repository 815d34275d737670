/*
 * Declares one call that takes Cell2000Net templates keyed by string.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Print.DTO;

namespace Ufida.T.SR.SmartReport.Interface
{
    /// <summary>智能报表的模板服务。</summary>
    public interface ITemplateService
    {
        void OldTemplateToNewTemplate(Dictionary<string, Cell2000Net> templates);
    }
}
