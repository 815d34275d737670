/*
 * Supplies the default per-voucher-type behaviour that DI function-enable classes inherit.
 * Subclasses give a voucher type code and name, and the operator hooks add that code or name to
 * collections on the BaseOperator they are handed. Operate pushes the account option's value into
 * voucher metadata and then refreshes partner field visibility through PartnerHelp. The code
 * DI0510 is kept out of privilege, designer and audit visibility.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.FunctionEnable;

namespace Ufida.T.UA.DI.FunctionEnable
{
	public abstract class AbstractDIFunctionEnable : IDIFunctionEnable
	{
		public abstract string VoucherTypeCode { get; }

		public abstract string VoucherName { get; }

		public virtual void ToolBarOperator(AbstractOperator o)
		{
			//空实现
		}

		public virtual void ColumnOperator(AbstractOperator o)
		{
			//空实现
		}

		/// <summary>
		/// Requires o to be a BaseOperator; with any other type the as-cast gives null and the Add
		/// call throws.
		/// </summary>
		public virtual void MenuOperator(AbstractOperator o)
		{
			(o as BaseOperator).MenuCode.Add(VoucherTypeCode);
		}

		public virtual void VoucherOperator(AbstractOperator o)
		{
			if (VoucherTypeCode != "DI0510")
			{
				(o as BaseOperator).PrivilegeVisibilityByCode.Add(VoucherTypeCode);
			}
		}

		public virtual void VoucherDetailsOperator(AbstractOperator o)
		{
			//空实现
		}

		public virtual void VoucherDesignerOperator(AbstractOperator o)
		{
			if (VoucherTypeCode != "DI0510")
			{
				(o as BaseOperator).VoucherTypeVisibility.Add(VoucherTypeCode);
				(o as BaseOperator).VoucherNamesInVoucherDesignPage.Add(VoucherName);
			}
		}

		public virtual void SearchOperator(AbstractOperator o)
		{
			//空实现
		}

		public virtual void PRTOperator(AbstractOperator o)
		{
			//空实现
		}

		public virtual void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
		{
            var para1 = new SetVoucherTypeEnableByCodePara();
            para1.SetEnumItems(new string[] { VoucherTypeCode });
			// Only a value of exactly "0" counts as enabled. For example, "1" makes enable false,
			// so the audit, print-setting and DI coding calls below receive true.
			bool enable = accountInfoDTO.Value == "0";
            var para2 = new SetVoucherAudingVisibleByCodePara();
            para2.SetCodes(new string[] { VoucherTypeCode });
            MetaDataProcessor.SetVoucherTypeEnableByCode(para1, enable);
			if (VoucherTypeCode != "DI0510")
            {
                MetaDataProcessor.SetVoucherAudingVisibleByCode(para2, !enable);
            }
            var para3 = new PrintSettingVisibilityByNamePara();
            para3.setNames(new string[] { VoucherName });
            MetaDataProcessor.SetPrintSettingVisibilityByName(para3, !enable);

            MetaDataProcessor.SetVoucherCodingVisibleByCode("DI", !enable);

            //设置合作伙伴元数据信息显隐性
            PartnerHelp.SetPartnerPriuserdefVisibility();
        }

	}
}
