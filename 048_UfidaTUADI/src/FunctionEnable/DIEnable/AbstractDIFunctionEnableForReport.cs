/*
 * Base class for report function-enable handlers: every IDIFunctionEnable hook is a virtual method
 * with an empty body. A report subclass overrides only the hooks it needs and inherits no-ops for
 * the rest, so a subclass that overrides nothing changes nothing on any call.
 */
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.SCM.Base;
using Ufida.T.EAP.Portal.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.VoucherDesign.Interface;

namespace Ufida.T.UA.DI.FunctionEnable.DIEnable
{
    public class AbstractDIFunctionEnableForReport:IDIFunctionEnable
    {
             public virtual void ToolBarOperator(Ufida.T.BAP.BusinessApplication.AccountOption.AbstractOperator o)
        {
        }

        public virtual void ColumnOperator(Ufida.T.BAP.BusinessApplication.AccountOption.AbstractOperator o)
        {
        }

        public virtual void MenuOperator(Ufida.T.BAP.BusinessApplication.AccountOption.AbstractOperator o)
        {
        }

        public virtual void VoucherOperator(Ufida.T.BAP.BusinessApplication.AccountOption.AbstractOperator o)
        {
        }

        public virtual void VoucherDetailsOperator(Ufida.T.BAP.BusinessApplication.AccountOption.AbstractOperator o)
        {
        }

        public virtual void VoucherDesignerOperator(Ufida.T.BAP.BusinessApplication.AccountOption.AbstractOperator o)
        {
        }

        public virtual void SearchOperator(Ufida.T.BAP.BusinessApplication.AccountOption.AbstractOperator o)
        {
        }

        public virtual void PRTOperator(Ufida.T.BAP.BusinessApplication.AccountOption.AbstractOperator o)
        {
        }

        /// <summary>
        /// Several report overrides of Operate return early when dataStatus is UnSetAble; this base
        /// version ignores both arguments.
        /// </summary>
        public virtual void Operate(Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
        }


    }
}
