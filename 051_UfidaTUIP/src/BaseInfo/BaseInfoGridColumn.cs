/*
 * Empty type registered under the AjaxPro namespace BaseInfoGridColumn.
 */
using AjaxPro;

namespace Ufida.T.UIP.BaseInfo
{
    [AjaxNamespace("BaseInfoGridColumn")]
    public class BaseInfoGridColumn
    {
    }
}
