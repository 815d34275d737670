/*
 * Exposes three AjaxPro methods so client script can read a print solution type by ID, rename it,
 * or copy it under a new name. Each method resolves IPrintSolutionType from ServiceFactory on
 * every call. The rename and copy methods return an empty string on success and the error code of
 * a caught PlatformException on failure.
 */
using AjaxPro;

using Ufida.T.SM.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.Aop;

using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.SM.UIP.Base
{
    /// <summary>
    /// Client script calls these methods under the PrintTypeEdit namespace.
    /// </summary>
    [AjaxNamespace("PrintTypeEdit")]
    public class PrintSolutionTypeEdit : BasePage
    {
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            // Registers this page type with AjaxPro on each load, so the AjaxMethod members can be
            // called from the browser.
            AjaxPro.Utility.RegisterTypeForAjaxNonDefaultScript(typeof(PrintSolutionTypeEdit));
        }
        [AjaxMethod]
        public PrintSolutionTypeDTO GetPrintSolutionObjectById(string id)
        {
            IPrintSolutionType printSolutionType = ServiceFactory.getService<IPrintSolutionType>();
            PrintSolutionTypeDTO printSolutionTypeDTO = printSolutionType.GetPrintSolutionTypeById(id);
            return printSolutionTypeDTO;
        }
        [AjaxMethod]
        public string UpdatePrintSolutionTypeDTO(string id, string newName)
        {
            IPrintSolutionType printSolutionType = ServiceFactory.getService<IPrintSolutionType>();
            // The lookup runs outside the try block, so its exceptions are not turned into error
            // codes.
            PrintSolutionTypeDTO printSolutionTypeDTO = printSolutionType.GetPrintSolutionTypeById(id);
            printSolutionTypeDTO.Name = newName;
            try
            {
                printSolutionType.Update(printSolutionTypeDTO);
            }
            catch (PlatformException exception)
            {
                return exception.ErrorCode;
            }
            return string.Empty;
        }
        [AjaxMethod]
        public string CopySolutionType(string id, string newTypeName)
        {
            IPrintSolutionType printSolutionType = ServiceFactory.getService<IPrintSolutionType>();
            try
            {
                printSolutionType.CopySolutionType(id, newTypeName);
            }
            catch (PlatformException exception)
            {
                return exception.ErrorCode;
            }
            return string.Empty;
        }
    }
}
