/*
 * Account-option operators for the PR module. Most classes here do one thing in their constructor:
 * they store the list that UaUtil.SMUtil returns for their own full type name and this instance.
 * PRSAAccountAccountOperator is the only class here that reads that list. Its Operate runs the
 * base logic, then passes the same account info and status to each listed item.
 * PRIsMultiMarketingOperator reads two APP metadata properties, builds one SQL batch that changes
 * menu authorizations and menu categories, and then clears the privilege cache. PRClearOperator
 * adds nothing to AccountClearBaseOperator.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.SM;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRBarCodeManageOperator : AbstractOperator
    {
        /// <summary>
        /// Holds whatever UaUtil.SMUtil returns for this type; it is filled once, in the
        /// constructor, and is not read again in this class.
        /// </summary>
        private IList<object> list;
        public PRBarCodeManageOperator()
        {
            list = UaUtil.SMUtil(GetType().FullName, this);
        }
    }

    /// <summary>
    /// Only chains to the AccountClearBaseOperator constructor; every behaviour comes from the base
    /// class.
    /// </summary>
    public class PRClearOperator : AccountClearBaseOperator
    {
        public PRClearOperator()
            : base()
        {
        }
    }

    public class PRCurrencyOperator : AbstractOperator
    {
        private IList<object> list;
        public PRCurrencyOperator()
        {
            list = UaUtil.SMUtil(GetType().FullName, this);
        }
    }

    public class PRExchangRateOperator : AbstractOperator
    {
        private IList<object> list;
        public PRExchangRateOperator()
        {
            list = UaUtil.SMUtil(GetType().FullName, this);
        }
    }

    public class PRExpiryDateOperator : AbstractOperator
    {
        private IList<object> list;
        public PRExpiryDateOperator()
        {
            list = UaUtil.SMUtil(GetType().FullName, this);
        }
    }

    public class PRInventoryClassOperator : AbstractOperator
    {
        private IList<object> list;
        public PRInventoryClassOperator()
        {
            list = UaUtil.SMUtil(GetType().FullName, this);
        }
    }

    public class PRIsMultiMarketingOperator : AbstractOperator
    {
        private IList<object> list;

        public PRIsMultiMarketingOperator()
        {
            // The list is filled before SetOperate runs, and the SQL is handed over before the
            // privilege cache is cleared.
            this.list = UaUtil.SMUtil(this.GetType().FullName, this);

            this.SetOperate();

            Ufida.T.EAP.DataStruct.Context.IUser user = TPContext.Current.User;
            // With no current user, the constructor stops here: the SQL is already set, but no
            // cache is cleared.
            if (user == null)
            {
                return;
            }
            else
            {
                // Clears the privilege cache only for the current user's DataSource, after
                // SetOperate has passed the authorization SQL on.
                ServiceFactory.getService<IPrivilegeCacheService>().ClearPrivilegeCache(user.DataSource);
            }
        }

        /// <summary>
        /// Builds one SQL batch from the APP properties IsMultiMarketing and APP_Lanmeria_Franchise;
        /// only the exact string "1" counts as on, so null or any other value takes the other
        /// branch.
        /// </summary>
        private void SetOperate()
        {
            // 设置整套菜单按钮权限
            string isMulti = BAP.BusinessApplication.SM.AlterMetaData.MetaDataProcessor.GetProperty("APP", "IsMultiMarketing");
            // All statements go into one builder so that a single SetOptionOperatorSql call
            // receives the whole batch.
            StringBuilder sqlbuilder = new StringBuilder();
            // For example, with IsMultiMarketing "1" and APP_Lanmeria_Franchise null, the batch
            // deletes grants for PR0501–PR0508, then for PR0509–PR0511, then updates those three
            // menus. With IsMultiMarketing "0", it only deletes the PR0509–PR0511 grants.
            if ("1".Equals(isMulti))
            {
                // 可编辑
                string isFranchise = BAP.BusinessApplication.SM.AlterMetaData.MetaDataProcessor.GetProperty("APP", "APP_Lanmeria_Franchise");
                // Only when the franchise property is not exactly "1" are the grants for
                // PR0501–PR0508 of the user named 机构组 removed.
                if (!"1".Equals(isFranchise)) 
                {
                    // 经销版可编辑（非经销版默认的机构组的权限中已经删除，删除已授权数据）
                    sqlbuilder.AppendLine(" DELETE FROM EAP_HOLDFUNCTIONAUTH ");
                    sqlbuilder.AppendLine("       WHERE MENUCODE IN ('PR0501','PR0502','PR0503','PR0504','PR0505','PR0506','PR0507','PR0508') ");
                    sqlbuilder.AppendLine("         AND idactor IN ( (select id from EAP_User where name='机构组') )");
                }
                
                // This delete for PR0509–PR0511 runs in both branches; only the multi-marketing
                // branch follows it with the Category update.
                sqlbuilder.AppendLine(" DELETE FROM EAP_HOLDFUNCTIONAUTH ");
                sqlbuilder.AppendLine("       WHERE MENUCODE IN ('PR0509','PR0510','PR0511') ");
                sqlbuilder.AppendLine("         AND idactor IN ( (select id from EAP_User where name='机构组') )");

                // Sets Category to '1' for PR0509, PR0510 and PR0511, whoever holds them; the else
                // branch leaves Category unchanged.
                sqlbuilder.AppendLine(" update Eap_MenuTreeRelation ");
                sqlbuilder.AppendLine("       set Category='1' ");
                sqlbuilder.AppendLine("         where MenuCode in ('PR0509','PR0510','PR0511') ");
            }
            else
            {
                sqlbuilder.AppendLine(" DELETE FROM EAP_HOLDFUNCTIONAUTH ");
                sqlbuilder.AppendLine("       WHERE MENUCODE IN ('PR0509','PR0510','PR0511') ");
                sqlbuilder.AppendLine("         AND idactor IN ( (select id from EAP_User where name='机构组') )");
            }

            // The string is never empty: every path appends at least one DELETE statement.
            this.SetOptionOperatorSql(sqlbuilder.ToString());
        }
    }

    public class PRMultiUnitOperator : AbstractOperator
    {
        private IList<object> list;
        public PRMultiUnitOperator()
        {
            list = UaUtil.SMUtil(GetType().FullName, this);
        }
    }

    public class PRPriceIntegerationOperator : AbstractOperator
    {
        private IList<object> list;
        public PRPriceIntegerationOperator()
        {
            list = UaUtil.SMUtil(GetType().FullName, this);
        }
    }

    public class PRPricePrecisionOperator : AbstractOperator
    {
        private IList<object> list;
        public PRPricePrecisionOperator()
        {
            list = UaUtil.SMUtil(GetType().FullName, this);
        }
    }

    public class PRQuantityPrecisionOperator : AbstractOperator
    {
        private IList<object> list;
        public PRQuantityPrecisionOperator()
        {
            list = UaUtil.SMUtil(GetType().FullName, this);
        }
    }

    public class PRSAAccountAccountOperator : AbstractOperator
    {
        private IList<object> list;
        public PRSAAccountAccountOperator()
        {
            list = UaUtil.SMUtil(GetType().FullName, this);
        }

        /// <summary>
        /// Base logic runs first; then each list item, in list order, receives the same DTO and
        /// status. An item that is not an AbstractOperator makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);
            foreach (var item in list)
            {
                ((AbstractOperator)item).Operate(accountInfoDTO, dataStatus);
            }
        }
    }

    public class PRUnitExchangeRateOperator : AbstractOperator
    {
        /// <summary>
        /// Unlike the other operators here, this list is a public field, so code outside the class
        /// can read or replace it.
        /// </summary>
        public IList<object> list;
        public PRUnitExchangeRateOperator()
            : base()
        {
            list = UaUtil.SMUtil(GetType().FullName, this);
        }
    }
}
