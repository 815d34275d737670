/*
 * Loads the rows of one side of a reconciliation statement and attaches each row's check, produce
 * and confirm state. The factory sets the Tc/Opp flag and the caller sets the scheme config.
 * GetVoucherDtos then takes that side's where SQL, DTO name and voucher name from the config and
 * queries the source DTOs with their details. It flattens them into statement rows through
 * CopyValueFromDtosToNewDtos, then fills per-row results from IRHelper, keyed by scheme ID, header
 * ID, detail ID and flag. Only the Opp side also gets producer and confirmer fields.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.SM.DTO.VoucherSetting;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.IR.DTO;
using Ufida.T.IR.BE;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Privilege.DTO;

namespace Ufida.T.IR.BP
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>
    /// 往来对账获取对账单子表Dto的BP
    /// </summary>
    public class IRInteReconciliationForGetDtosBP
    {
        //往来对账的标记Opp
        private const string Opp = "Opp";
        //往来对账的标记Tc
        private const string Tc = "Tc";
        //对账方案的配置实体
        private IRInteReconciliationConfig checkConfig;
        /// <summary>
        /// Stays empty unless SetTcOppVoucherFlag is called. With a value other than "Opp" or "Tc",
        /// GetVoucherDtos skips both branches and builds its query from empty names.
        /// </summary>
        private string tcOppVoucherFlag = string.Empty;
        /// <summary>
        /// 设置对账方案的配置实体
        /// </summary>
        /// <param name="config"></param>
        public void SetConfigObj(IRInteReconciliationConfig config)
        {
            // Must run before GetVoucherDtos, which dereferences checkConfig on every path.
            this.checkConfig = config;
        }
        /// <summary>
        /// 往来对账的标记tc和Opp
        /// </summary>
        /// <param name="flag"></param>
        public void SetTcOppVoucherFlag(string flag)
        {
            this.tcOppVoucherFlag = flag;
        }
        /// <summary>
        /// 根据对账方案配置获取对账单子表的DTO集合return List<Ufida.T.EAP.Domains.DTO>
        /// </summary>
        /// <returns></returns>
        public List<DTO> GetVoucherDtos()
        {
            List<DTO> resultListDtos = new List<DTO>();
            DBSession session = DBSessionFactory.getDBSession();
            DTO tempDto = new DTO();
            string sWhereSubSql = string.Empty;
            string sOrderSql = string.Empty;
            string vchToDtoName = string.Empty;  //业务单据对应DtoName
            string vchFromDtoName = string.Empty;  //基础单据对应DtoName
            string vchName = string.Empty;

            #region 查询对账单的数据（首先取得对账单的子表属性为主表的DTO属性）
            // 获取对账指定的基础单据Dto名称：现金银行日记账取Opp 业务单据取Tc（vchFromDtoName）
            if (tcOppVoucherFlag == Opp)
            {
                // This text is appended directly after the table alias when whereSQL is built, so
                // it has to begin with its own whitespace and keyword.
                sWhereSubSql = checkConfig.OppWhereSubSql;

                // The special clause is joined with " and " only when it is non-empty; it must not
                // be null because Length is read. Example: " where A=1" plus "B=2" gives " where
                // A=1 and B=2".
                if (checkConfig.OppSpcialWhereSubSql.Length > 0)
                {
                    sWhereSubSql = sWhereSubSql + " and " + checkConfig.OppSpcialWhereSubSql;
                }

                sOrderSql = checkConfig.OppOrderSql;
                vchFromDtoName = checkConfig.OppDtoName;
                // This is not a DTO name. It is the field name that IRHelper reads to find the
                // statement DTO for the Opp side.
                vchToDtoName = "OppVoucherDtoName";
                vchName = checkConfig.OppVoucher;
            }
            else if (tcOppVoucherFlag == Tc)
            {
                sWhereSubSql = checkConfig.TCWhereSubSql;
                if (checkConfig.TCSpcialWhereSubSql.Length > 0)
                {
                    sWhereSubSql = sWhereSubSql + " and " + checkConfig.TCSpcialWhereSubSql;
                }

                sOrderSql = checkConfig.TCOrderSql;
                vchFromDtoName = checkConfig.TCDtoName;
                // Tc counterpart of the field name above, used in the same lookup.
                vchToDtoName = "TcVoucherDtoName";
                vchName = checkConfig.TCVoucher;
            }

            // 获取被对账单据对应的Dto对象的名称
            string sDetailTableName = IRHelper.GetFieldValueOfOppTcVoucherContrastViewSetCode(checkConfig.OppVoucher, checkConfig.TCVoucher, vchToDtoName);
            //通过被对账单据名称转为被对账单据对应的ye_zl表表名
            string tableName = IRHelper.GetTableNameByVoucherName(vchName);
            // Example: DTO name V, table T and sub SQL " where X=1" give "V.id in(select id from T
            // as V where X=1)".
            string whereSQL = vchFromDtoName + ".id in(select id from " + tableName + " as " + vchFromDtoName + sWhereSubSql + ")";

            //获取视图的where语句
            OqlCommand oqlCommand = new OqlCommand();
            oqlCommand.WhereOql = whereSQL;
            oqlCommand.StandardLevel = 3;
            // Association and detail data are loaded so that CopyValueFromDtosToNewDtos can find
            // the DTOArray detail collection on each header.
            oqlCommand.IncludeAssociation = true;
            oqlCommand.IncludeDetail = true;
            oqlCommand.WithDetailData = true;

            DTO viewDTO = DTOObjectPool.getDTOByName(vchFromDtoName);
            // Reading starts with a page of 1000 rows; while a page comes back full, it is read
            // again from the start with a doubled page size, so that every row is returned.
            int totalSize = 0, totalCount = 0, start = 0, limit = 1000;
            IList objlist = new NewDTOPersister().SearchPage(out totalSize, out totalCount, start, limit, viewDTO, oqlCommand);
            while (objlist != null && objlist.Count >= limit)
            {
                // Example: a full page of 1000 rows triggers a re-read of up to 2000 rows from
                // start 0. If 1500 come back, the loop stops and those 1500 are used.
                limit = limit * 2;
                objlist = new NewDTOPersister().SearchPage(out totalSize, out totalCount, start, limit, viewDTO, oqlCommand);
            }

            // A null result leaves resultListDtos empty, and the enrichment loop below then does
            // nothing.
            if (objlist != null)
            {
                resultListDtos = CopyValueFromDtosToNewDtos(vchName, sDetailTableName, objlist);
            }
            #endregion

            IUserService objUserService = ServiceFactory.getService<IUserService>();
            string checkerDate = string.Empty;
            //增加对账批号，对账状态，创建人，创建时间，修改人，修改时间 
            for (int i = 0; i < resultListDtos.Count; i++)
            {
                // A row without a DetailID is looked up with an empty detail ID.
                string voucherDetailId = (resultListDtos[i].GetFieldValue("DetailID") != null) ? resultListDtos[i].GetFieldValue("DetailID").ToString() : string.Empty;

                //获取对账批号
                string checkNumber = IRHelper.GetOppAndTcVoucherCheckResultFieldByID(checkConfig.schemeID, resultListDtos[i].GetDynamicFieldValue("Voucher_ID").ToString(), voucherDetailId, tcOppVoucherFlag, "CheckAccountBatchNum");
                // Voucher_ID is the dynamic field that CopyValueFromDtosToNewDtos sets from the
                // header ID. ToString is called on it, so it must not be null.
                resultListDtos[i].SetFieldValue("CheckAccountBatchNum", checkNumber);
                resultListDtos[i].SetDynamicFieldValue("CheckState", IRHelper.GetOppAndTcVoucherTickStateByID(checkConfig.schemeID, resultListDtos[i].GetDynamicFieldValue("Voucher_ID").ToString(), voucherDetailId, tcOppVoucherFlag));
                resultListDtos[i].SetFieldValue("CheckerId", IRHelper.GetOppAndTcVoucherCheckResultFieldByID(checkConfig.schemeID, resultListDtos[i].GetDynamicFieldValue("Voucher_ID").ToString(), voucherDetailId, tcOppVoucherFlag, "CheckerId"));
                // The checker's name is filled through the user service only when a checker ID was
                // found. An unknown user leaves Checker unset.
                if (resultListDtos[i].GetFieldValue("CheckerId").ToString().Length > 0)
                {
                    UserDTO user = objUserService.FindById(resultListDtos[i].GetFieldValue("CheckerId"));
                    if (user != null)
                        resultListDtos[i].SetFieldValue("Checker", user.PersonName);
                }
                checkerDate = IRHelper.GetOppAndTcVoucherCheckResultFieldByID(checkConfig.schemeID, resultListDtos[i].GetDynamicFieldValue("Voucher_ID").ToString(), voucherDetailId, tcOppVoucherFlag, "CheckTime");
                // An empty time string is stored as null, which clears the field rather than
                // writing an empty text.
                resultListDtos[i].SetFieldValue("CheckTime", checkerDate.Length > 0 ? checkerDate : null);

                // Produce state, producer and produce time are read only for the Opp side; Tc rows
                // leave them unset.
                if (tcOppVoucherFlag == IRInteReconciliationForGetDtosBP.Opp)
                {
                    //获取制单状态
                    resultListDtos[i].SetDynamicFieldValue("produceState", IRHelper.GetOppAndTcVoucherProduceStateByID(checkConfig.schemeID, resultListDtos[i].GetDynamicFieldValue("Voucher_ID").ToString(), voucherDetailId, tcOppVoucherFlag));
                    resultListDtos[i].SetFieldValue("ProducerId", IRHelper.GetOppAndTcVoucherCreateResultFieldByID(checkConfig.schemeID, resultListDtos[i].GetDynamicFieldValue("Voucher_ID").ToString(), voucherDetailId, tcOppVoucherFlag, "ProducerId"));
                    resultListDtos[i].SetFieldValue("Producer", IRHelper.GetOppAndTcVoucherCreateResultFieldByID(checkConfig.schemeID, resultListDtos[i].GetDynamicFieldValue("Voucher_ID").ToString(), voucherDetailId, tcOppVoucherFlag, "Producer"));
                    //解决业务日记账中的确认人员名称为空
                    if ((resultListDtos[i].GetFieldValue("ProducerId").ToString().Length > 0) && (resultListDtos[i].GetFieldValue("Producer").ToString().Length == 0))
                    {
                        UserDTO user = objUserService.FindById(resultListDtos[i].GetFieldValue("ProducerId"));
                        if (user != null)
                            resultListDtos[i].SetFieldValue("Producer", user.PersonName);
                    }

                    // checkerDate is reused here for the produce time, and again below for the
                    // confirm time.
                    checkerDate = IRHelper.GetOppAndTcVoucherCreateResultFieldByID(checkConfig.schemeID, resultListDtos[i].GetDynamicFieldValue("Voucher_ID").ToString(), voucherDetailId, tcOppVoucherFlag, "produceTime");
                    resultListDtos[i].SetFieldValue("ProduceTime", checkerDate.Length > 0 ? checkerDate : null);
                }

                if (tcOppVoucherFlag == IRInteReconciliationForGetDtosBP.Opp)
                {
                    //获取确认状态
                    resultListDtos[i].SetDynamicFieldValue("ConfirmStatus", IRHelper.GetOppAndTcVoucherConfirmStateByID(checkConfig.schemeID, resultListDtos[i].GetDynamicFieldValue("Voucher_ID").ToString(), voucherDetailId, tcOppVoucherFlag));
                    resultListDtos[i].SetFieldValue("ConfirmerId", IRHelper.GetOppAndTcVoucherCreateResultFieldByID(checkConfig.schemeID, resultListDtos[i].GetDynamicFieldValue("Voucher_ID").ToString(), voucherDetailId, tcOppVoucherFlag, "ConfirmerId"));
                    resultListDtos[i].SetFieldValue("Confirmer", IRHelper.GetOppAndTcVoucherCreateResultFieldByID(checkConfig.schemeID, resultListDtos[i].GetDynamicFieldValue("Voucher_ID").ToString(), voucherDetailId, tcOppVoucherFlag, "Confirmer"));
                    //解决业务日记账中的确认人员名称为空
                    if ((resultListDtos[i].GetFieldValue("ConfirmerId").ToString().Length > 0) && (resultListDtos[i].GetFieldValue("Confirmer").ToString().Length == 0))
                    {
                        UserDTO user = objUserService.FindById(resultListDtos[i].GetFieldValue("ConfirmerId"));
                        if (user != null)
                            resultListDtos[i].SetFieldValue("Confirmer", user.PersonName);
                    }

                    checkerDate = IRHelper.GetOppAndTcVoucherCreateResultFieldByID(checkConfig.schemeID, resultListDtos[i].GetDynamicFieldValue("Voucher_ID").ToString(), voucherDetailId, tcOppVoucherFlag, "ConfirmTime");
                    // An empty confirm time string becomes null, as with the other times.
                    resultListDtos[i].SetFieldValue("ConfirmTime", checkerDate.Length > 0 ? checkerDate : null);
                }
            }

            return resultListDtos;
        }
        /// <summary>
        /// 根据业务单据的明细集合构建现金银行日记账的DTO集合
        /// </summary>
        /// <param name="voucherName">单据名称</param>
        /// <param name="toDtoName">要构建的单据的DTO名称</param>
        /// <param name="fromDtos">要构建的单据的DTO集合</param>
        /// <returns></returns>
        public static List<DTO> CopyValueFromDtosToNewDtos(string voucherName, string toDtoName, IList fromDtos)
        {
            //要返回的的DTO对象的集合是List<Ufida.T.EAP.Domains.DTO>
            List<DTO> voucherResultDtos = new List<DTO>();

            //要复制到的Dto的结构的属性集合
            IList<DTOPropertyInfo> toDTOPropertyInfos = IRHelper.GetDTOInfoByName(toDtoName).Properties;
            // Source properties come from the DTO registered for this voucher name. They are used
            // only to find which property holds the detail collection.
            IList<DTOPropertyInfo> fromDTOPropertyInfos = IRHelper.GetDTOInfoByName(IRHelper.GetVoucherInfoByName(voucherName).DtoName).Properties;
            DBSession session = DBSessionFactory.getDBSession();
            string tempDtoName = string.Empty;
            string safeVoucherName = (voucherName ?? string.Empty).Replace("'", "''");
            // Finds the DTO name of the voucher's table-type child whose parent field matches the
            // reconciliation default detail for the same voucher. TOP 1 means only one child
            // collection is used, even when the voucher has several.
            UFTable dt = session.findTable(@"
                SELECT TOP 1 DtoName 
                FROM dbo.eap_VoucherTable A INNER JOIN IR_Reconciliation_DefaultDetail B ON A.ParentFieldName = B.DetailsName 
                WHERE A.VoucherID = (SELECT id FROM dbo.eap_Voucher WHERE Name = '" + safeVoucherName + "') AND TableType = 'Table' AND B.VoucherName = '" + safeVoucherName + "'");
            // With no row, tempDtoName stays empty, and each header then yields exactly one
            // statement row.
            if (dt.DataTable.Rows.Count > 0)
            {
                tempDtoName = dt.DataTable.Rows[0]["DtoName"].ToString();
            }
            //根据基础单据生成任意表头行（银行账）
            foreach (DTO fromDto in fromDtos)
            {

                IList tempDetailDtos = null;
                //修改被对账的单据有两个子表获取日记账的表头问题 
                if (tempDtoName.Length > 0)
                {
                    foreach (var item in fromDTOPropertyInfos)
                    {
                        // A property qualifies if it is a DTOArray, its value is non-null, and its
                        // runtime type's full name contains tempDtoName after the first character.
                        // If several qualify, the last one checked wins.
                        if (item.Type == FieldType.DTOArray && fromDto.GetFieldValue(item.Name) != null && fromDto.GetFieldValue(item.Name).GetType().FullName.IndexOf(tempDtoName) > 0)
                        {
                            tempDetailDtos = (IList)fromDto.GetFieldValue(item.Name);
                        }
                    }
                }

                // 添加代码 首先判断是否存在子表
                if (tempDetailDtos != null && tempDetailDtos.Count > 0)
                {
                    foreach (DTO dtlToBalance in tempDetailDtos)
                    {
                        DTO writeOffDto = new DTO();
                        //循环目标的属性，设置值
                        foreach (DTOPropertyInfo dstProperty in toDTOPropertyInfos)
                        {
                            if (dstProperty.Name == "ID")
                            {
                                // Voucher_ID takes the header ID while ID takes the detail line's
                                // ID. This pair is what GetVoucherDtos uses to look up results.
                                writeOffDto.SetDynamicFieldValue("Voucher_ID", fromDto.GetFieldValue(dstProperty.Name));
                                writeOffDto.SetFieldValue(dstProperty.Name, dtlToBalance.GetFieldValue(dstProperty.Name));
                            }
                            else if (dstProperty.Name == "Code" || dstProperty.Name == "Name" || dstProperty.Name == "Ts")
                            {
                                // Code, Name and Ts always come from the header, even for rows
                                // built from detail lines.
                                writeOffDto.SetFieldValue(dstProperty.Name, fromDto.GetFieldValue(dstProperty.Name));
                            }
                            else if (dstProperty.Name.IndexOf("Detail") == 0)
                            {
                                if (dstProperty.Type == EAP.Domains.FieldType.Decimal)
                                {
                                    // A null decimal is stored as the string "0", not as null.
                                    writeOffDto.SetDynamicFieldValue(dstProperty.Name, dtlToBalance.GetFieldValue(dstProperty.Name.Replace("Detail", "")) == null ? "0" : dtlToBalance.GetFieldValue(dstProperty.Name.Replace("Detail", "")));
                                }
                                else
                                {
                                    writeOffDto.SetDynamicFieldValue(dstProperty.Name, dtlToBalance.GetFieldValue(dstProperty.Name.Replace("Detail", "")));
                                }
                            }
                            else
                            {
                                if (dstProperty.Type == EAP.Domains.FieldType.Decimal)
                                {
                                    // Other properties are read from the header. For decimals the
                                    // name still has "Detail" removed wherever it appears, so
                                    // AmountDetail reads Amount, while non-decimals are read under
                                    // the unchanged name.
                                    writeOffDto.SetDynamicFieldValue(dstProperty.Name, fromDto.GetFieldValue(dstProperty.Name.Replace("Detail", "")) == null ? "0" : fromDto.GetFieldValue(dstProperty.Name.Replace("Detail", "")));
                                }
                                else
                                {

                                    writeOffDto.SetDynamicFieldValue(dstProperty.Name, fromDto.GetFieldValue(dstProperty.Name));
                                }
                            }
                        }
                        voucherResultDtos.Add(writeOffDto);
                    }

                }
                else
                {
                    // Header-only path: a single row in which both ID and Voucher_ID are the
                    // header ID.
                    DTO writeOffDto = new DTO();
                    //循环目标的属性，设置值
                    foreach (DTOPropertyInfo dstProperty in toDTOPropertyInfos)
                    {
                        if (dstProperty.Name == "ID")
                        {
                            writeOffDto.SetDynamicFieldValue("Voucher_ID", fromDto.GetFieldValue(dstProperty.Name));
                            writeOffDto.SetFieldValue(dstProperty.Name, fromDto.GetFieldValue(dstProperty.Name));
                        }
                        else if (dstProperty.Name == "ID" || dstProperty.Name == "Code" || dstProperty.Name == "Name" || dstProperty.Name == "Ts")
                        {
                            writeOffDto.SetFieldValue(dstProperty.Name, fromDto.GetFieldValue(dstProperty.Name));
                        }
                        else
                        {
                            if (dstProperty.Type == EAP.Domains.FieldType.Decimal)
                            {
                                // Same null-to-"0" rule for decimals, read from the header;
                                // "Detail" is removed from the name before the lookup.
                                writeOffDto.SetDynamicFieldValue(dstProperty.Name, fromDto.GetFieldValue(dstProperty.Name.Replace("Detail", "")) == null ? "0" : fromDto.GetFieldValue(dstProperty.Name.Replace("Detail", "")));
                            }
                            else
                            {
                                writeOffDto.SetDynamicFieldValue(dstProperty.Name, fromDto.GetFieldValue(dstProperty.Name));
                            }
                        }
                    }
                    voucherResultDtos.Add(writeOffDto);
                }
            }
            return voucherResultDtos;
        }


    }
}
