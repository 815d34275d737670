/*
 * Reacts to changes in user-defined items. AADRDefineItemOperator passes each change list on to
 * every operator that UaUtil.SMUtil returns for its type name.
 * AADRDefineItemOperatorForMemberBatchAdd copies control settings from one voucher design to
 * another in a single SQL batch.
 */
using System.Collections.Generic;
using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.Base.SMInterface;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Dal;

namespace Ufida.T.UA.AA.DR.SM.DefineItem
{
    /// <summary>
    /// 档案系统的自定义项修改操作函数注册
    /// </summary>
    class AADRDefineItemOperator : IAfterUDIModifyingOperator
    {
        private IList<object> listT;
        #region IAfterUDIModifyingOperator 成员

        public AADRDefineItemOperator()
        {
            // Resolved once here, so every Operate call reuses the same operator list.
            listT = UaUtil.SMUtil(this.GetType().FullName, null);
        }

        public void Operate(IList<UserDefineItemInfo> list)
        {
            // Every entry must implement IAfterUDIModifyingOperator; for any other type the as
            // cast yields null and the call throws.
            foreach (object operateInfo in listT)
            {
                (operateInfo as IAfterUDIModifyingOperator).Operate(list);
            }
        }
        #endregion

    }
    /// <summary>
    /// 会员批量新增页面处理自定义项表格显示
    /// </summary>
    class AADRDefineItemOperatorForMemberBatchAdd : IAfterUDIModifyingOperator
    {
        public AADRDefineItemOperatorForMemberBatchAdd()
        {
        }
        #region IAfterUDIModifyingOperator 成员

        public void Operate(IList<UserDefineItemInfo> list)
        {
            DBSession dbSession = DBSessionFactory.getDBSession();
            System.Text.StringBuilder sbsql = new System.Text.StringBuilder();
            // The voucher '227' control with this FieldName takes the settings of the voucher
            // '173' control with the same FieldName and is made visible. It also gains a
            // labelWidth of 180: an empty DynPropertyString becomes a new Root holding just that
            // entry, and otherwise the entry is inserted before the closing Root tag.
            foreach (UserDefineItemInfo item in list)
            {
                sbsql.Append(@"update eap_VoucherControls 
                            set Title=b.Title,AddReadOnly=b.AddReadOnly,EditReadOnly=b.EditReadOnly,ControlType=b.ControlType,DefaultValue=b.DefaultValue,
                                Format=b.Format,Expression=b.Expression,MaxLength=b.MaxLength,Precision=b.Precision,EnumName=b.EnumName,FieldType=b.FieldType,
                                RefPage=b.RefPage,RefDTOName=b.RefDTOName,RefShowField=b.RefShowField,RefLinkField=b.RefLinkField,
                                UserCheck=b.UserCheck,UserPrompt=b.UserPrompt,RefDataSource=b.RefDataSource,ShowSysField=b.ShowSysField,Visible=1,
                                AutoReDeploy=b.AutoReDeploy,ExpressionTips=b.ExpressionTips,
                                DynPropertyString=CASE b.DynPropertyString When '' Then  '<Root><DynProp><Key>labelWidth</Key><Value>180</Value></DynProp></Root>' Else REPLACE(b.DynPropertyString,'</Root>','<DynProp><Key>labelWidth</Key><Value>180</Value></DynProp></Root>') End
                            from (select * from eap_VoucherControls with(nolock) where voucherid='173') b 
                            where eap_VoucherControls.FieldName=b.FieldName and eap_VoucherControls.Voucherid='227'
                        and eap_VoucherControls.FieldName='" + (item.FieldName ?? string.Empty).Replace("'", "''") + @"';");
            }
            // All updates run in one execute call; an empty list still calls it with an empty
            // string.
            dbSession.execute(sbsql.ToString());
        }
        #endregion
    }
}
