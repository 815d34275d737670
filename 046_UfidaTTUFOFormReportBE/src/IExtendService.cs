/*
 * Declares two lookups returning string lists, each taking an isHasFilter flag by reference.
 */
using System.Collections.Generic;

namespace Ufida.T.TUFO.FormReport.BE
{
    public interface IExtendService
    {
        List<string> GetTemplateId(ref bool isHasFilter);

        List<string> GetReportId(ref bool isHasFilter);
    }
}
