/*
 * Updates logistics database settings after logistics account options change. The constructor
 * stores the current option values and the changed-option flags, and SpecificExecute then runs a
 * series of SQL steps, each guarded by a flag: separate-flow migration, clearing delivery-tool
 * data when logistics enablement changes, uninstall cleanup, showing or hiding the mark-delivery
 * status, and, when one of the three delivery-source options changed, pruning delivery-tool rows
 * and rewriting search filters and report defaults for the active source. Most steps open and
 * close their own DB session.
 */
using Ufida.T.SCM.Base;
using Ufida.T.SCM.BusinessApplication;
using Ufida.T.UA.LM.BusinessApplication.ProcurementDelivery;

namespace Ufida.T.UA.LM.AccountOptionInner.Voucher
{
    using System.Text;

    /// <summary>
    /// 处理物流选项变更时托运到票的数据
    /// </summary>
    internal class DeliverTool : AbstractBusinessProcessor
    {

        /// <summary>
        /// The fields must be assigned before the two base flags are computed, because BasicIsShow
        /// and BasicNeedSet read optionParam and changeParam.
        /// </summary>
        public DeliverTool(OptionParam optionParam, System.Collections.Generic.List<string> changeParamList)
        {
            this.optionParam = optionParam;
            this.changeParam = new ChangedParam(changeParamList);
            this.businessParam.basicIsShow = this.BasicIsShow();
            this.businessParam.basicNeedSet = this.BasicNeedSet();
        }

        /// <summary>
        /// 基础选项是否显示
        /// </summary>
        /// <returns></returns>
        protected override bool BasicIsShow()
        {
            return optionParam.isLMEnable;
        }

        /// <summary>
        /// 基础选项是否变更
        /// </summary>
        /// <returns></returns>
        protected override bool BasicNeedSet()
        {
            return changeParam.isLMEnable;
        }

        /// <summary>
        /// 个性化处理
        /// </summary>
        protected override void SpecificExecute()
        {
            // Runs only when the separate-flow flag is among the changes and its current value is
            // false.
            if (this.changeParam.isSASeparateFlow
                && !this.optionParam.isSASeparateFlow)
            {
                // If the dispatch source is on, the batch moves it to the deliver source. With
                // deliver then on, it turns LMDeliverAutoGenSaleDispatch off and sets issystem to
                // 0 for SelectSaleDelivery and to 1 for SelectSaleDispatch and
                // LMDeliverFromSaleOrder under LM1001.
                string sql = " if exists(select value from EAP_AccInformation where name  ='LMDeliverFromSaleDispatch' and value =1)\r\n" +
                                "                                    begin\r\n" +
                                "\t                                    update [dbo].[EAP_AccInformation] set value =1 WHERE SysID='LM' and Name ='LMDeliverFromSaleDeliver'\r\n" +
                                "\t                                    update [dbo].[EAP_AccInformation] set value =0 WHERE SysID='LM' and Name ='LMDeliverFromSaleDispatch'\r\n" +
                                "                                    end  \r\n" +
                                "                                    if exists(select value from EAP_AccInformation where name  ='LMDeliverFromSaleDeliver' and value =1)\r\n" +
                                "                                    begin\r\n" +
                                "\t                                    update [dbo].[EAP_AccInformation] set value =0 WHERE SysID='LM' and Name ='LMDeliverAutoGenSaleDispatch'\r\n" +
                                "                                        update EAP_BusOperation set issystem =0 where code ='LM1001' and [OperationName]='SelectSaleDelivery'\r\n" +
                                "\t                                    update EAP_BusOperation set issystem =1 where code ='LM1001' and [OperationName]='SelectSaleDispatch'\r\n" +
                                "\t                                    update EAP_BusOperation set issystem =1 where code ='LM1001' and [OperationName]='LMDeliverFromSaleOrder'\r\n" +
                                "                                    end  ";
                this.dbsession = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
                this.dbsession.executeNonQuery(sql);

               // Rewrites the LM_DeliveryExecuteRpt plan item for SourceVoucherType_Id whose
               // BeginText matches the LIKE pattern, setting BeginValue 104 and the literal text.
               sql =
                    " UPDATE EAP_SearchPlanItem_Ext SET BeginValue = 104, BeginText = '销货单' \r\n" +
                     "\t\t                     WHERE SearchItemId IN ( SELECT  id FROM EAP_SearchItem_Ext WHERE ColumnName = 'SourceVoucherType_Id' AND SearchId IN ( SELECT  ID FROM    EAP_SearchInfo_Ext WHERE   Name = 'LM_DeliveryExecuteRpt') )\r\n" +
                     "                                   AND BeginText LIKE '%销售出库单'";
                this.dbsession.executeNonQuery(sql);
                // Closed here, and each later step gets a fresh session from the factory.
                this.dbsession.close();
            }

            // Guarded by the change flag for logistics enablement, not by its current value.
            if (this.changeParam.isLMEnable)
            {
                //删除托运到票
                var sql = " delete from LM_DeliverTool_b \r\n" + "                                                      delete from LM_DeliverTool ";
                this.dbsession = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
                this.dbsession.executeNonQuery(sql);

                //检查迁移U821以上版本的兼容性问题
                sql = " \r\n" +
"                                declare @LMDeliverFromSaleDeliver bit\r\n" +
"                                declare @IsDeliveryOrderAutoStockOrder bit\r\n" +
"                                set @LMDeliverFromSaleDeliver=0\r\n" +
"                                set @IsDeliveryOrderAutoStockOrder=0\r\n" +
"                                select @IsDeliveryOrderAutoStockOrder=value from EAP_AccInformation where name  ='IsDeliveryOrderAutoStockOrder'\r\n" +
"                                select @LMDeliverFromSaleDeliver=value from EAP_AccInformation where name  ='LMDeliverFromSaleDeliver'\r\n" +
"                                if(@IsDeliveryOrderAutoStockOrder=1 and @LMDeliverFromSaleDeliver=1)\r\n" +
"                                begin\r\n" +
"                                    update EAP_AccInformation set value=0 where name  ='LMDeliverFromSaleDeliver'\r\n" +
"                                    update EAP_AccInformation set value=1 where name  ='LMDeliverFromSaleDispatch'\r\n" +
"                                end  \r\n" +
"                                if(exists(select value from EAP_AccInformation where name  ='LMDeliverFromSaleDispatch' and value =1))\r\n" +
"                                begin\r\n" +
"\t                                update EAP_BusOperation set issystem =0 where code ='LM1001' and [OperationName]='SelectSaleDispatch'\r\n" +
"\t                                update EAP_BusOperation set issystem =1 where code ='LM1001' and [OperationName]='SelectSaleDelivery'\r\n" +
"\t                                update EAP_BusOperation set issystem =1 where code ='LM1001' and [OperationName]='LMDeliverFromSaleOrder'\r\n" +
"                                end\r\n" +
"                                ";
                this.dbsession.executeNonQuery(sql);
                this.dbsession.close();
            }
            //删除精细化下数据库的脏数据
            if (this.changeParam.LMUnInstall)
            {
                this.dbsession = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
                this.dbsession.executeNonQuery("EXECUTE [dbo].[LM_SP_UnInstallLM] ");
                this.dbsession.close();
            }

            //清除精细化托运单
            if (this.changeParam.IsMarkDeliveryInUse)
            {
                this.dbsession = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
                this.dbsession.executeNonQuery("EXECUTE [dbo].[LM_SP_UnInstallLM] ");
                this.dbsession.close();
            }

            //显示隐藏标记发货
            this.ShowOrHideMarkDelivery();


            //其他操作
            if (!(this.changeParam.lMDeliverFromSaleOrder
               || this.changeParam.lMDeliverFromSaleDeliver
               || this.changeParam.lMDeliverFromSaleDispatch))
            {
                return;
            }
            StringBuilder sqlbu = new StringBuilder();
            // Suffix for the two delete statements. It stays empty if no source option is on, and
            // then every delivery-tool row is deleted.
            string idsourceVoucherDel = string.Empty; //筛除单据类型的托运单
            // {0} is replaced by a whole SQL string literal, quotes included. The three templates
            // target the IdSourceVoucherType, sourceVoucherCode and DeliveryDTO.Code filter items
            // of the DeliverToolSearch search.
            string sqlDeliverTool = "update eap_searchitemctrlinfo_ext set RefWhere = {0},DropDownWhere ={0} where ItemId in(select id from EAP_SearchItem_Ext\r\n" +
                                      "                                            where SearchId in (select id from EAP_SearchInfo_Ext where name = 'DeliverToolSearch' and code = 'LM1001') and FieldName = 'DeliveryDetailDTO.IdSourceVoucherType')";
            // {1} supplies the quoted DTO name written to both DtoName and RefDataSource.
            string sqlDeliverInfo = "update eap_searchitemctrlinfo_ext set RefWhere = {0},DropDownWhere ={0},DtoName={1},RefDataSource={1} where ItemId in(select id from EAP_SearchItem_Ext\r\n" +
                                      "                                            where SearchId in (select id from EAP_SearchInfo_Ext where name = 'DeliverToolSearch' and code = 'LM1001') and FieldName = 'DeliveryDetailDTO.sourceVoucherCode')";
            //编辑
            string sqlSource = "update eap_searchitemctrlinfo_ext set RefWhere = {0},DropDownWhere ={0} where ItemId in(select id from EAP_SearchItem_Ext\r\n" +
                "                                            where SearchId in (select id from EAP_SearchInfo_Ext where name = 'DeliverToolSearch' and code = 'LM1001') and FieldName = 'DeliveryDTO.Code')";
            //条件时的筛选类型
            string whereTypeCode = string.Empty; string whereDeliverToolInfo = string.Empty;
            string whereSourceCode = string.Empty; string deliverToolInfoRefData = string.Empty;

            //选择销售订单章节下
            this.dbsession = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            // These are separate ifs, so a later true flag overwrites the values set by an earlier
            // one. With several flags on, the dispatch values win over deliver, and deliver wins
            // over order.
            if (this.optionParam.LMDeliverFromSaleOrder)
            {
                idsourceVoucherDel = " and IdSourceVoucherType !=43";
                // The inner quotes are doubled so the value is a valid literal, and the stored
                // text is VoucherTypeDTO.Code in('SA03').
                whereTypeCode = " 'VoucherTypeDTO.Code in(''SA03'')'";
                whereDeliverToolInfo = " ' id in (select sourceVoucherId from LM_Delivery_b where IdSourceVoucherType in (43))'";
                whereSourceCode = " ' IdSourceVoucherType in (43)'";
                deliverToolInfoRefData = "'SaleOrderDTO'";
            }
            if (this.optionParam.LMDeliverFromSaleDeliver)
            {
                idsourceVoucherDel = " and IdSourceVoucherType not in (104,6)";
                whereTypeCode = " 'VoucherTypeDTO.Code in(''SA04'',''SYS0921'')'";
                whereDeliverToolInfo = " ' id in (select sourceVoucherId from LM_Delivery_b where IdSourceVoucherType in (6,104))'";
                whereSourceCode = " ' IdSourceVoucherType in (6,104)'";
                deliverToolInfoRefData = "'SaleDeliveryDTO'";
            }
            if (this.optionParam.LMDeliverFromSaleDispatch)
            {
                idsourceVoucherDel = " and IdSourceVoucherType not in (19,65)";
                whereTypeCode = " 'VoucherTypeDTO.Code in(''ST1021'',''SYS0932'')'";
                whereDeliverToolInfo = " ' id in (select sourceVoucherId from LM_Delivery_b where IdSourceVoucherType in (19,65))'";
                whereSourceCode = " ' IdSourceVoucherType in (19,65)'";
                deliverToolInfoRefData = "'RDRecordDTO'";
            }
            // With the order source, this yields RefWhere = 'VoucherTypeDTO.Code in(''SA03'')',
            // and DropDownWhere gets the same literal.
            sqlDeliverTool = string.Format(sqlDeliverTool, whereTypeCode);
            sqlDeliverInfo = string.Format(sqlDeliverInfo, whereDeliverToolInfo, deliverToolInfoRefData);
            sqlSource = string.Format(sqlSource, whereSourceCode);
            // The 1=1 lets the suffix begin with "and". With the deliver source, this deletes rows
            // whose IdSourceVoucherType is anything but 104 or 6.
            sqlbu.AppendLine(" delete from LM_DeliverTool_b where 1=1  " + idsourceVoucherDel);
            sqlbu.AppendLine("delete from LM_DeliverTool where 1=1 " + idsourceVoucherDel);

            sqlbu.AppendLine(sqlDeliverTool);

            sqlbu.AppendLine(sqlDeliverInfo);

            sqlbu.AppendLine(sqlSource);
            // All five statements go to the server as one batch through the session opened above.
            this.dbsession.executeNonQuery(sqlbu.ToString());

            //重置托运执行统计报表的条件
            this.ResetReportSearchValues(this.dbsession, this.optionParam);

            this.dbsession.close();
        }

        /// <summary>
        /// 按照标记发货选项显示或隐藏物流状态中的标记发货
        /// </summary>
        private void ShowOrHideMarkDelivery()
        {
            // {0} becomes 0 or 1 for IsDeleted of item code 04 in the LogisticsStatus enum. The
            // WHERE on e.Name limits the update to that enum's items despite the LEFT JOIN.
            var sqlTemplate = @"UPDATE i
                              SET 
                                  i.IsDeleted = {0}
                            FROM eap_EnumItem i
                                 LEFT JOIN eap_enum e ON e.id = i.idEnum
                            WHERE e.Name = 'LogisticsStatus'
                                  AND i.Code = '04';";
            // The item is shown (0) when mark delivery is in use and hidden (1) otherwise. The
            // value is read from SCMOption, not from the changed-option list.
            var isDeleted = Ufida.T.SCM.Base.SCMOption.IsMarkDeliveryInUse ? 0 : 1;
            var sql = string.Format(sqlTemplate,isDeleted);
            var session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.executeNonQuery(sql);
            session.close();
        }

        /// <summary>
        /// 重置托运执行统计报表的条件
        /// </summary>
        /// <param name="dbsession"></param>
        /// <param name="optionParam"></param>
        private void ResetReportSearchValues(Ufida.T.EAP.Dal.DBSession dbsession, OptionParam optionParam)
        {
            // Both placeholders sit inside quotes, so the name needs its quotes doubled. The
            // update targets the SourceVoucherType.Id item of the LM_DeliveryExecuteRpt search
            // plans.
            var sqlTemplate = @"UPDATE pi
                              SET 
                                  pi.BeginText = '{0}', 
                                  pi.BeginValue = '{1}'
                            FROM EAP_SearchPlanItem_Ext AS pi
                                 LEFT JOIN EAP_SearchItem_Ext AS si ON si.id = pi.SearchItemId
                                 LEFT JOIN EAP_SearchInfo_Ext AS s ON s.ID = si.SearchId
                            WHERE s.Name = 'LM_DeliveryExecuteRpt'
                                  AND si.FieldName = 'SourceVoucherType.Id';";
            // The else-if chain lets the first true flag win, order before deliver before
            // dispatch, mapping them to voucher type codes SA03, SA04 or ST1021.
            Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO type = null;
            if (optionParam.LMDeliverFromSaleOrder)
            {
                type = SCMVoucherType.GetVoucherType("SA03");
            }
            else if (optionParam.LMDeliverFromSaleDeliver)
            {
                type = SCMVoucherType.GetVoucherType("SA04");
            }
            else if (optionParam.LMDeliverFromSaleDispatch)
            {
                type = SCMVoucherType.GetVoucherType("ST1021");
            }
            // A name containing a' becomes a'' inside the literal, and a null name formats as
            // empty text.
            var typeName = type.Name == null ? null : type.Name.Replace("'", "''");
            var sql = string.Format(sqlTemplate, typeName, type.ID);
            dbsession.executeNonQuery(sql);
        }
    }
}
