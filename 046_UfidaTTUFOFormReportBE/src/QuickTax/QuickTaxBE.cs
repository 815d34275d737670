/*
 * Builds tax filing data from the report module's stored reports and keeps per-company tax
 * settings and report states in step with it. A string dictionary, currentTaxDataBase, is filled
 * step by step and read by almost every method: getCompanyInfo loads taxpayer and account fields,
 * createBaseData adds the filing period one month before the given date, and getTaxSetting adds
 * area settings and the allowed period types. Public entry points first call initConfigure and
 * createBaseData, and usually getTaxSetting, then run string-built SQL against the report tables
 * and the tax area mapping view. CreateLastMonthTaxData then builds one XML document per period
 * type in curTaxDataXml and serializes them to JSON. Other methods check preconditions, import or
 * restore templates, and update filing states inside transactions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.EAP;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.Interface;
using Ufida.T.SM.Login.Interface;
using Ufida.T.TUFO.FormReport.DTO;
using Ufida.T.TUFO.FormReport.DTO.QuickTax;



namespace Ufida.T.TUFO.FormReport.BE.QuickTax
{
    /// <summary>
    /// Business entity for tax filing. Its state persists across calls on the same instance: keys
    /// already in currentTaxDataBase are mostly kept and not reloaded, and configureDTO is rebuilt
    /// only by initConfigure.
    /// </summary>
    public class QuickTaxBE :BusinessVoucherTemplate<TaxTemplateMapDTO>
    {
        /// <summary>
        /// Shared cache of taxpayer, period and setting values, keyed by names such as nsrmc,
        /// nsrsbh, CompanyTaxCatelog, TaxAreaCode, KeyYear, KeyMonth, PeriodString and ratifyType.
        /// Many methods index it directly, so callers must run getCompanyInfo or createBaseData
        /// first.
        /// </summary>
        private Dictionary<string, string> currentTaxDataBase;

        /// <summary>
        /// Holds the XML for the period type currently being built. It is replaced at the start of
        /// each period type and read back after createXmlEnd.
        /// </summary>
        private StringBuilder curTaxDataXml;

        /// <summary>
        /// Maps a numeric industry type id to the tag placed in asTag; it is copied from
        /// configureDTO in initConfigure.
        /// </summary>
        private Dictionary<int, string> industryTypeAsFlag;

        private TaxConfigureDTO configureDTO;

        private QuickTaxConfigure taxConfigure;

        

        public QuickTaxBE()
        {
        }

        /// <summary>
        /// Converts the industry type id string to an int and looks it up in industryTypeAsFlag. A
        /// non-numeric string (including empty) or an unknown id gives an empty string rather than
        /// an exception.
        /// </summary>
        private string getAsFlag(string k)
        {
            int i;
            if (!int.TryParse(k, out i))
            {
                return string.Empty;
            }
            
            if (this.industryTypeAsFlag.ContainsKey(i))
            {
                return this.industryTypeAsFlag[i];
            }
            return string.Empty;
        }

        /// <summary>
        /// Always builds a new configuration for calcDate, so every later reading of quarterly or
        /// annual dates, keys and flags comes from this date. It must run before industryTypeAsFlag
        /// or configureDTO are used.
        /// </summary>
        private void initConfigure(DateTime calcDate)
        {
            this.taxConfigure = new QuickTaxConfigure(calcDate);
            this.configureDTO = taxConfigure.GetConfigureDTO();
            this.industryTypeAsFlag = this.configureDTO.IndustryTypeAsFlag;
        }

        /// <summary>
        /// Convenience overload: it uses the current time and an empty period type list, so the
        /// default period types are worked out from company settings.
        /// </summary>
        public TaxSubmitInfo CreateLastMonthTaxData()
        {
             return CreateLastMonthTaxData(DateTime.Now, string.Empty);
        }

        /// <summary>
        /// Returns the precondition result together with a table of every template the company must
        /// file for the current period. Each row has its report state and an operation resource
        /// key, either create or view.
        /// </summary>
        public TaxCheckInfo GetRemainTaxReportList(DateTime calcDate)
        {
            
            // Configuration and base data must exist before getTaxSetting and CheckBeforeTax,
            // because both read configureDTO and the period keys.
            this.initConfigure(calcDate);
            this.createBaseData(calcDate);
            SM.IndustryType.DTO.IndustryTypeDTO industryType = this.GetIndustryTypeDTOByCode();
            this.getTaxSetting();
            // CheckBeforeTax may import tax templates as a side effect, and it fills taxArea,
            // idIndustryType, entName, taxYear and taxPeriod, which the query below uses.
            TaxCheckInfo tcinfo = this.CheckBeforeTax(calcDate, this.getDefaultPeriodTypes(industryType == null ? string.Empty : industryType.AutoID.ToString()));
            // tmp1 gathers the company's reports for this area that fall in the matching period:
            // monthly reports by KeyYear/KeyMonth, quarterly by the configured quarter year and
            // month, annual by the configured year only. Only the highest reportId per template is
            // kept. Templates with no report get a period text built from the fallback values and
            // a "none" status. The period type list comes from the two-argument
            // getCanTaxPeriodTypes, which is given "1" as its code list.
            UFTable datas = ReportBusinessEntity.GetData(string.Format(@"
                    with tmp1 as (
                        select e.name as taxState,b.id as reportId,b.TemplateId,ttm.periodType,d.KeyYear,d.KeyMonth from TUFO_ReportBasic  b 
                        left join  v_TUFO_ReportKeyWordsData_ByRow  d  on b.id=d.reportid
	                    left join eap_EnumItem e on isnull(b.taxState,0)=e.id
						left join v_tufo_taxAreaMap ttm on ttm.TemplateId=b.TemplateId
	                    where ttm.TaxArea='{0}' and d.KeyDeptName='{3}' 
						and (
							(ttm.periodType=N'{6}' and d.KeyYear='{4}' and d.KeyMonth='{5}')
						    or
						    (ttm.periodType=N'{7}' and d.KeyYear='{9}' and d.KeyMonth='{10}')
						    or
						    (ttm.periodType=N'{8}' and d.KeyYear='{11}'  )
						)
                    )
                     select a.[name] as reportName,a.periodType,a.TemplateId ,f.taxState,f.reportId
                    ,taxPeriod=case when a.periodType=N'{6}' then isnull(f.KeyYear,'{4}')+'年'+isnull(f.KeyMonth,'{5}')+'月' 
                    when a.periodType=N'{7}' then isnull(f.KeyYear,'{9}')+'年'+isnull(f.KeyMonth,'{10}') 
                    when a.periodType=N'{8}' then isnull(f.KeyYear,'{11}')+'年' else '' end
                    ,reportStatus= case when f.reportId is null then 'Tax_ReportStatus_None' else 'Tax_ReportStatus_Exits'  end
                    ,createReport=case when f.reportId is null then   cast('Tax_Operater_create' as varchar(60)) else cast('Tax_Operater_view' as varchar(60)) end
                    from v_tufo_taxAreaMap   a
                    left join (
                         select * from tmp1 where reportId in (select  max(reportId) from  tmp1 group by TemplateId)
	                ) f  on a.TemplateId=f.TemplateId
                    where a.TaxArea='{0}'  and a.IDIndustryType='{1}' and a.periodType in ({2}  ) and (a.TaxCatelog='{12}' or a.TaxCatelog='-1') and abs(a.TaxCatelog)!=2 order by showIndex", tcinfo.taxArea, tcinfo.idIndustryType, getCanTaxPeriodTypes("1", tcinfo.idIndustryType),
                    this.escapeSqlValue(tcinfo.entName), tcinfo.taxYear, tcinfo.taxPeriod, "月报", "季报", "年报",this.configureDTO.TufoQuartlyYear,this.configureDTO.TufoQuartlyMonth,this.configureDTO.TufoAnnualYear,this.currentTaxDataBase["CompanyTaxCatelog"]));
            // Without data the result still returns, with reportList left unset.
            if (datas != null)
            {
                tcinfo.reportList = datas.DataTable;
            }
            return tcinfo;
        }

        /// <summary>
        /// Lists the distinct filing periods whose reports have a state, along with that state and
        /// the taxpayer number. Rows whose state enum code is '20' are left out. It returns null
        /// when no tax area can be resolved or no taxpayer number is cached.
        /// </summary>
        public UFTable GetUpdateStautsPeriods()
        {
            if (string.IsNullOrEmpty(this.GetTaxArea()))
            {
                return null;
            }
           
            this.getCompanyInfo();
            if (this.currentTaxDataBase == null || !this.currentTaxDataBase.ContainsKey("nsrsbh"))
            {
                return null;
            }
            ServiceFactory.getService<IEnumService>().getEnumValue("TufoTaxState", "20");

            return ReportBusinessEntity.GetData(string.Format(@"select distinct taxPeriod,'{0}' as  taxNo, taxState from TUFO_ReportBasic a
                        left  join eap_EnumItem b on a.taxState=b.id 
                        where isnull(a.taxPeriod,'')!='' and  b.code!='20'", this.currentTaxDataBase["nsrsbh"]));
        }

        /// <summary>
        /// Finds the newest report (highest id) for one template in the current period.
        /// CheckBeforeTax with all three period codes is called first to set up configuration and
        /// period keys, so it can also trigger a template import.
        /// </summary>
        public ReportBasicDTO GetReportIDByTemplateID(DateTime calcDate, string templateid)
        {
            TaxCheckInfo tcinfo = this.CheckBeforeTax(calcDate, "1,2,3");
            UFTable datas = ReportBusinessEntity.GetData(string.Format(@"select top 1 a.id,a.SubSysId,a.ReportCode,a.ReportName from TUFO_ReportBasic a
            left join v_TUFO_ReportKeyWordsData_ByRow  b on a.id=b.reportid
			left join v_tufo_taxAreaMap ttm on ttm.TemplateId=a.TemplateId
            where  a.TemplateId='{0}' and b.KeyDeptName='{3}' and (
				(ttm.periodType=N'{4}' and b.KeyYear='{1}' and b.KeyMonth='{2}' )
				or 
				(ttm.periodType=N'{5}' and b.KeyYear='{7}' and b.KeyMonth='{8}' )
				or 
				(ttm.periodType=N'{6}' and b.KeyYear='{9}'  )
			)
            order by a.id desc", this.escapeSqlValue(templateid), tcinfo.taxYear, tcinfo.taxPeriod, tcinfo.entName, "月报", "季报", "年报",
            this.configureDTO.TufoQuartlyYear,this.configureDTO.TufoQuartlyMonth,this.configureDTO.TufoAnnualYear));
            // The four selected columns are read by position: id, subsystem id, code and name.
            if (datas != null && datas.DataTable !=null && datas.DataTable.Rows.Count > 0)
            {
                return new ReportBasicDTO()
                {
                    ReportID = Convert.ToString(datas.DataTable.Rows[0][0]),
                    SubSysId = Convert.ToString(datas.DataTable.Rows[0][1]),
                    ReportCode = Convert.ToString(datas.DataTable.Rows[0][2]),
                    ReportName = Convert.ToString(datas.DataTable.Rows[0][3]),
                };
            }
            return null;
        }

        /// <summary>
        /// Builds a quoted SQL IN list from the cached ratifyType and the configure flags instead
        /// of from a list of codes. The monthly label is added when ratifyType is monthly. The
        /// quarterly label is added when ratifyType is quarterly and quarterly filing is allowed.
        /// The annual label is added whenever annual filing is allowed.
        /// </summary>
        private string getCanTaxPeriodTypes(string idIndustryType)
        {

            string companyTaxCatelog = this.currentTaxDataBase["CompanyTaxCatelog"];

            StringBuilder periodTypeInSql = new StringBuilder();

            if (this.currentTaxDataBase["ratifyType"] == "月报")
            {
                periodTypeInSql.Append("'");
                periodTypeInSql.Append("月报");
                periodTypeInSql.Append("'");
            }
            if (this.configureDTO.CanQuartly && this.currentTaxDataBase["ratifyType"] == "季报")
            {
                if (periodTypeInSql.Length > 0)
                {
                    periodTypeInSql.Append(",");
                }
                periodTypeInSql.Append("'");
                periodTypeInSql.Append("季报");
                periodTypeInSql.Append("'");
            }
            if (this.configureDTO.CanAnnual)
            {
                if (periodTypeInSql.Length > 0)
                {
                    periodTypeInSql.Append(",");
                }
                periodTypeInSql.Append("'");
                periodTypeInSql.Append("年报");
                periodTypeInSql.Append("'");
            }
            return periodTypeInSql.ToString();
        }

       

        /// <summary>
        /// Returns the comma-separated period types to file. A non-empty periodTypeNums cached by
        /// getTaxSetting wins. Otherwise codes are derived: for example CompanyTaxCatelog "1" with
        /// quarterly and annual allowed gives "2,3", while "0" gives "1,3". Industry type id "1"
        /// always adds both "1" and "2".
        /// </summary>
        private string getDefaultPeriodTypes(string idIndustryType)
        {
            if (this.currentTaxDataBase.ContainsKey("periodTypeNums") && !string.IsNullOrEmpty(this.currentTaxDataBase["periodTypeNums"]))
            {
                return this.currentTaxDataBase["periodTypeNums"];
            }
            string companyTaxCatelog = this.currentTaxDataBase["CompanyTaxCatelog"];
            StringBuilder periodTypes = new StringBuilder();
            if ((companyTaxCatelog == "0") || (idIndustryType == "1"))
            {
                periodTypes.Append("1");
            }
            // Quarterly code 2 is added only when quarterly filing is allowed for a
            // CompanyTaxCatelog "1" company, or always for industry type id "1".
            if ((this.configureDTO.CanQuartly && companyTaxCatelog == "1") || (idIndustryType == "1"))
            {
                if (periodTypes.Length > 0)
                {
                    periodTypes.Append(",");
                }
                periodTypes.Append("2");
            }
            if ((this.configureDTO.CanAnnual))
            {
                if (periodTypes.Length > 0)
                {
                    periodTypes.Append(",");
                }
                periodTypes.Append("3");
            }
            return periodTypes.ToString();
        }

        /// <summary>
        /// Maps period codes 1, 2 and 3 to the monthly, quarterly and annual labels stored in
        /// periodType columns. Any other code gives an empty string.
        /// </summary>
        private string getPeriodTypeByCode(string code)
        {
            if (code == "1")
            {
                return "月报";
            }
            else if (code == "2")
            {
                return "季报";
            }
            else if (code == "3")
            {
                return "年报";
            }
            return string.Empty;
        }

        /// <summary>
        /// Same codes as getPeriodTypeByCode, but gives the English words used in the dateType list
        /// of the check URL parameters.
        /// </summary>
        private string getPeriodENTypeByCode(string code)
        {
            if (code == "1")
            {
                return "month";
            }
            else if (code == "2")
            {
                return "quarter";
            }
            else if (code == "3")
            {
                return "year";
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads the identifier string from the IDogWrapper service; it is sent in the extra data
        /// and stored under the dog key.
        /// </summary>
        public string getDogNumber()
        {
            IDogWrapper dogService = ServiceFactory.getService<IDogWrapper>();
            return dogService.GetMyDogIDString();
        }
        public string getVersion()
        {
            return ServiceFactory.getService<IBuildInfo>().GetProductBuildInfo().ProductVersion;
        }

        /// <summary>
        /// Builds the extra metadata block sent with the filing. It indexes taxArea directly, so
        /// createBaseData must have run, and optional keys fall back to empty strings. commitTime
        /// is the moment of the call.
        /// </summary>
        private Extra createExtraData()
        {
            Extra ed = new Extra()
            {
                dog = this.getDogNumber(),
                product = "TPLUS",
                version = this.getVersion(),
                region = this.currentTaxDataBase["taxArea"],
                bookId = this.currentTaxDataBase.ContainsKey("bookId") ? this.currentTaxDataBase["bookId"] : string.Empty,
                bookName = this.currentTaxDataBase.ContainsKey("bookName") ? this.currentTaxDataBase["bookName"] : string.Empty,
                taxPayer = this.currentTaxDataBase.ContainsKey("taxPayer") ? this.currentTaxDataBase["taxPayer"] : string.Empty,
                asTag = this.currentTaxDataBase.ContainsKey("asTag") ? this.currentTaxDataBase["asTag"] : string.Empty, 
                commitTime = TPDateTime.ToString(DateTime.Now, TPDateTime.ToStringStyle.S5),
            };

            return ed;
        }

        /// <summary>
        /// Main filing builder. For each period code in periodTypes it builds a complete XML
        /// document from the company's newest report for each mapped template and stores it as
        /// monthData, quarterData or yearData. Any failure sets result.result to false, and the
        /// last error code seen is the one kept. The ids of the reports used accumulate in
        /// TaxReportIDS.
        /// </summary>
        public TaxSubmitInfo CreateLastMonthTaxData(DateTime calcDate,string periodTypes)
        {
            ///calcDate mean 当前业务发生日期
            TaxSubmitInfo result = new TaxSubmitInfo();
            result.TaxReportIDS = new List<int>();
            //创建基础数据
            this.initConfigure(calcDate);
            string[] periodTypeArray;

            this.createBaseData(calcDate);


            // An empty list falls back to getDefaultPeriodTypes, which uses the industry type and
            // company tax category.
            if (string.IsNullOrEmpty(periodTypes))
            {
                SM.IndustryType.DTO.IndustryTypeDTO industryType = this.GetIndustryTypeDTOByCode();
                periodTypes = this.getDefaultPeriodTypes(industryType == null ? string.Empty : industryType.AutoID.ToString());
            }

            periodTypeArray = periodTypes.Split(',');

            result.result = true;
            result.errorCode = string.Empty;
            RequestTaxData rtd = new RequestTaxData();
            rtd.monthExtra = new MonthExtra();
            rtd.quarterExtra = new MonthExtra();
            rtd.yearExtra = new MonthExtra();

            // Base data is refreshed again before the extra block and tax settings are read from
            // the cache.
            this.createBaseData(calcDate);

            Extra ed = this.createExtraData();

            // getTaxSetting must run before the loop; it supplies robotCheckType and the period
            // settings used later.
            this.getTaxSetting();

            StringBuilder sb = new StringBuilder();
            StringBuilder setPeriodSB = new StringBuilder();
            try
            {
                foreach (string ptype in periodTypeArray)
                {
                    string perictypename = this.getPeriodTypeByCode(ptype);

                    // setPeriodSB collects English period names, for example codes "1,3" give
                    // "month,year". These are sent as dateType in the check URL parameters.
                    if (setPeriodSB.Length > 0)
                    {
                        setPeriodSB.Append(",");
                    }
                    setPeriodSB.Append(this.getPeriodENTypeByCode(ptype));

                    // Each period type starts a fresh builder, so a period that fails template
                    // checks still stores an empty string for its slot.
                    this.curTaxDataXml = new StringBuilder();
                    string errorcode = this.CheckNoExitsTaxTufoTemplate(this.currentTaxDataBase["taxArea"],
                        this.currentTaxDataBase["idIndustryType"], this.currentTaxDataBase["CompanyTaxCatelog"]);
                    if (string.IsNullOrEmpty(errorcode))
                    {
                        this.initXmlData();
                        // Template maps are looked up by period label. A code that maps to no
                        // label yields an empty label and so no maps.
                        IList<TaxTemplateMapDTO> ttmdtos = this.GetTemplateMaps(this.currentTaxDataBase["taxArea"],
                            this.currentTaxDataBase["idIndustryType"], perictypename,
                            this.currentTaxDataBase["CompanyTaxCatelog"]);
                        if (ttmdtos.Count > 0)
                        {
                            // Element order inside each template map is fixed: creXmlBaseInfo
                            // opens the VO element, creXmlReportData writes the grid, and
                            // creXmlBodyEnd closes the VO element. The VO element is closed even
                            // when report data is missing, so the XML stays nested.
                            foreach (TaxTemplateMapDTO ttmdto in ttmdtos)
                            {
                                this.creXmlBaseInfo(ttmdto, ptype);
                                errorcode = this.creXmlReportData(ttmdto, result);
                                if (!string.IsNullOrEmpty(errorcode))
                                {
                                    result.result = false;
                                    result.errorCode = errorcode;
                                }
                                this.creXmlBodyEnd(ttmdto);
                                // Comma-separated list of template name followed directly by its
                                // period type. It becomes the content field of the extra block.
                                sb.Append(sb.Length > 0 ? "," : string.Empty);
                                sb.Append(ttmdto.Name);
                                sb.Append(ttmdto.PeriodType);
                            }
                           
                        }
                        else
                        {
                            result.result = false;
                            result.errorCode = "Tax_Exchange_NoRelation";
                        }
                        this.createXmlEnd();
                    }
                    else
                    {
                        result.result = false;
                        result.errorCode = errorcode;
                    }
                    // The finished document goes to the slot for its period code. Codes other than
                    // 1, 2 and 3 build XML that is not stored.
                    if (ptype == "1")
                    {
                        rtd.monthData = this.curTaxDataXml.ToString();
                    }
                    if (ptype == "2")
                    {
                        rtd.quarterData = this.curTaxDataXml.ToString();
                    }
                    if (ptype == "3")
                    {
                        rtd.yearData = this.curTaxDataXml.ToString();
                    }
                }

                // Taxpayer identity is attached only when the loop completes; after an exception
                // entData stays unset and the generic creation error code is returned.
                EntData entData = new EntData();
                entData.entName = this.currentTaxDataBase["nsrmc"];
                entData.taxNo = this.currentTaxDataBase["nsrsbh"];
                entData.asTag = this.currentTaxDataBase["asTag"];
                rtd.entData = entData;
            }
            catch
            {
                result.result = false;
                result.errorCode = "Tax_CreateTaxData_Error";
            }

            ed.content = sb.ToString();

            // Both payloads are JSON strings inside the result, so the receiver gets nested JSON.
            System.Web.Script.Serialization.JavaScriptSerializer json = new System.Web.Script.Serialization.JavaScriptSerializer();
            result.taxNo = currentTaxDataBase["nsrsbh"];
            result.source = "TPLUS";
            result.period = this.currentTaxDataBase["PeriodString"];
            result.data = json.Serialize(rtd);
            result.extra = json.Serialize(ed);
            // Only when the area's robotCheckType equals this exact value are the check URL and
            // its query string filled in. The key parameter is the taxpayer number RSA-encrypted
            // with the embedded public key. The parameters themselves are not URL-encoded.
            if (this.currentTaxDataBase.ContainsKey("robotCheckType") && this.currentTaxDataBase["robotCheckType"] == "110000")
            {
                //已经确定为客户端模式
                result.checkUrl = "http://127.0.0.1:9998";
                string asFlag;
                if (ed == null)
                {
                   asFlag= string.Empty;
                }
                else
                {
                   asFlag= ed.asTag;
                }
                result.checkUrlPara = string.Format("taxNo={0}&period={1}&key={2}&orgName={3}&dateType={4}&clientid={5}&asTag={6}",
                    this.currentTaxDataBase["nsrsbh"],
                    this.currentTaxDataBase["PeriodString"],
                    RSAHelper.RSAEncrypt(this.currentTaxDataBase["nsrsbh"],
                    @"<RSAKeyValue><Modulus>mvx4ehEV0nv8vrBQunV0GI+7Q0JBWJrwE4fHJMX+yrq8BIxqoE1+ylHiQYIHe/O6HSzqG28wxAEYbbBAm3hWcgcz5jIAkLVTIKECltDLfikT67+HbLiBWm10ZavJY+L1vtBSzphEYATGV75lIm6WVtDt7iethUCYftX4mP69OqM=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>"),
                     ed == null ? string.Empty : ed.taxPayer, setPeriodSB.ToString(), "TPLUS",asFlag);
            }
            return result;
        }

        /// <summary>
        /// Sets the filing state, period and current timestamp on the given report ids in one
        /// transaction. An unknown status code falls back to enum code "00". The ids are joined
        /// into a quoted IN list, for example [3, 7] gives ('3','7'); an empty list gives ('').
        /// </summary>
        public void UpdateTaxInfo(List<int> rptids, string statusCode,string period)
        {
            IEnumService iEnumService = ServiceFactory.getService<IEnumService>();
            EnumItem eitem = iEnumService.getEnumValue("TufoTaxState", statusCode);
            if (eitem == null || string.IsNullOrEmpty(eitem.Code))
            {
                eitem = iEnumService.getEnumValue("TufoTaxState", "00");
            }
            string ids = string.Join("','", rptids.ToArray());
            DBSession dbSession = DBSessionFactory.getDBSession();
            try
            {
                dbSession.beginTransaction();
                // The enum item's Id, not its Code, is stored in taxState; the period is
                // quote-escaped.
                string sql = string.Format(@"update TUFO_ReportBasic set taxState='{1}',taxPeriod='{2}',taxDateTime={3}  where id in ('{0}')", ids, eitem.Id,this.escapeSqlValue(period),TPDateTime.ToSQL(DateTime.Now,TPDateTime.ToSQLStyle.S3));
                dbSession.executeNonQuery(sql);
                dbSession.commit();
                dbSession.Command.Parameters.Clear();
            }
            catch
            {
                // On failure the update is rolled back and the exception rethrown; the session is
                // closed in every case.
                dbSession.rollback();
                dbSession.Command.Parameters.Clear();
                throw;
            }
            finally
            {
                dbSession.close();
            }
        }

        /// <summary>
        /// Sets the filing state on every report whose taxPeriod equals period, with the same "00"
        /// fallback and transaction handling as UpdateTaxInfo.
        /// </summary>
        public void UpdateTaxStatus(string period, string statusCode)
        {
            IEnumService iEnumService = ServiceFactory.getService<IEnumService>();
            EnumItem eitem = iEnumService.getEnumValue("TufoTaxState", statusCode);
            if (eitem == null || string.IsNullOrEmpty(eitem.Code))
            {
                eitem = iEnumService.getEnumValue("TufoTaxState", "00");
            }
            DBSession dbSession = DBSessionFactory.getDBSession();
            try
            {
                dbSession.beginTransaction();
                string sql = string.Format(@"update TUFO_ReportBasic set taxState='{1}'   where taxPeriod ='{0}'", this.escapeSqlValue(period), eitem.Id);
                dbSession.executeNonQuery(sql);
                dbSession.commit();
                dbSession.Command.Parameters.Clear();
            }
            catch
            {
                dbSession.rollback();
                dbSession.Command.Parameters.Clear();
                throw;
            }
            finally
            {
                dbSession.close();
            }
        }

        /// <summary>
        /// Writes the grid element for one template. Returns "Tax_CreateTaxData_NoTaxData" without
        /// writing anything when the company has no report data for this template and period;
        /// otherwise returns empty.
        /// </summary>
        private string creXmlReportData(TaxTemplateMapDTO ttmdtos, TaxSubmitInfo tsinfo)
        {
            Dictionary<string, string> reportData = this.readReportDataToDict(ttmdtos.TemplateId.ToString(), currentTaxDataBase["nsrmc"],
              currentTaxDataBase["KeyYear"], currentTaxDataBase["KeyMonth"], tsinfo);
            if (reportData.Count == 0)
            {
                return "Tax_CreateTaxData_NoTaxData";
            }
            List<TaxTemplateCellMapDTO> cellMaps = ttmdtos.CellMaps.ToList<TaxTemplateCellMapDTO>();
            // Sorting by Rownum and then Hxmxh groups each output row together and puts the first
            // item group before the second.
            cellMaps = cellMaps.OrderBy(d1 => d1.Rownum).ThenBy(d1 => d1.Hxmxh).ToList();
            // Starts at -1 so the first cell always opens a row and no close tag is written before
            // it.
            int rownum = -1;
            this.appendXmlAttrH(ttmdtos.GridAttr, 2);
            string curValue;
            bool hasData = false;
            foreach (TaxTemplateCellMapDTO ttcmdto in cellMaps)
            {
                // On a change of Rownum the previous row is closed (if there was one), a new row
                // is opened, and its row index element is written.
                if (rownum != ttcmdto.Rownum)
                {
                    if (rownum > -1)
                    {
                        this.appendXmlAttrE(ttmdtos.RowAttr, 3);
                    }
                    rownum = ttcmdto.Rownum;
                    this.appendXmlAttrH(ttmdtos.RowAttr, 3);
                    this.appendXmlAttrHTE(ttmdtos.RowIndexAttr, rownum.ToString(), 4);
                    hasData = false;
                }
                // Each output row carries two item groups side by side. Hxmxh 1 fills the name
                // with Je1 and Je2, and Hxmxh 2 fills the second name with Je3 and Je4. Each value
                // is read from the report cell given by its row/column pair, and a pair with zero
                // or negative parts is skipped.
                if (ttcmdto.Hxmxh == 1)
                {
                    if (ttcmdto.Xmrow > 0 && ttcmdto.Xmcol > 0)
                    {
                        curValue = this.getValueInDict(reportData, ttcmdto.Xmrow, ttcmdto.Xmcol);
                        if (!string.IsNullOrEmpty(curValue))
                        {
                            // Only item names are trimmed; amounts are written as stored in the
                            // report cell.
                            curValue = curValue.Trim();
                        }
                        this.appendXmlAttrHTE(ttmdtos.Xmmc1Attr, curValue, 4);
                    }
                    if (ttcmdto.Je1row > 0 && ttcmdto.Je1col > 0)
                    {
                        curValue = this.getValueInDict(reportData, ttcmdto.Je1row, ttcmdto.Je1col);
                        this.appendXmlAttrHTE(ttmdtos.Je1Attr, curValue, 4);
                    }
                    if (ttcmdto.Je2row > 0 && ttcmdto.Je2col > 0)
                    {
                        curValue = this.getValueInDict(reportData, ttcmdto.Je2row, ttcmdto.Je2col);
                        this.appendXmlAttrHTE(ttmdtos.Je2Attr, curValue, 4);
                    }
                    hasData = true;
                }
                if (ttcmdto.Hxmxh == 2)
                {
                    if (ttcmdto.Xmrow > 0 && ttcmdto.Xmcol > 0)
                    {
                        curValue = this.getValueInDict(reportData, ttcmdto.Xmrow, ttcmdto.Xmcol);
                        if (!string.IsNullOrEmpty(curValue))
                        {
                            curValue = curValue.Trim();
                        }
                        this.appendXmlAttrHTE(ttmdtos.Xmmc2Attr, curValue, 4);
                    }
                    if (ttcmdto.Je1row > 0 && ttcmdto.Je1col > 0)
                    {
                        curValue = this.getValueInDict(reportData, ttcmdto.Je1row, ttcmdto.Je1col);
                        this.appendXmlAttrHTE(ttmdtos.Je3Attr, curValue, 4);
                    }
                    if (ttcmdto.Je2row > 0 && ttcmdto.Je2col > 0)
                    {
                        curValue = this.getValueInDict(reportData, ttcmdto.Je2row, ttcmdto.Je2col);
                        this.appendXmlAttrHTE(ttmdtos.Je4Attr, curValue, 4);
                    }
                    hasData = true;
                }
            }
            // The last open row is closed only if at least one cell in it had Hxmxh 1 or 2.
            if (hasData)
            {
                this.appendXmlAttrE(ttmdtos.RowAttr, 3);
            }
            this.appendXmlAttrE(ttmdtos.GridAttr, 2);
            return string.Empty;
        }

        private void appendTabs(int len)
        {
            for (int i = 0; i < len; i++)
            {
            }
        }

        /// <summary>
        /// Report cells are keyed "row_col", so row 5 column 2 reads key "5_2"; a missing cell
        /// gives an empty string.
        /// </summary>
        private string getValueInDict(Dictionary<string, string> dict, int r, int c)
        {
            string key = string.Format("{0}_{1}", r, c);
            if (dict.ContainsKey(key))
            {
                return dict[key];
            }
            return string.Empty;
        }

        private void creXmlBodyEnd(TaxTemplateMapDTO ttmdtos)
        {
            this.appendXmlAttrE(ttmdtos.YbqyzcfzbVO, 1);
        }

        /// <summary>
        /// Writes the opening VO element and the taxpayer info form. The filing period bounds
        /// default to the previous calendar month from createBaseData. Quarterly uses the
        /// configured begin and end dates of the current quarter key, and annual uses the
        /// configured year range.
        /// </summary>
        private void creXmlBaseInfo(TaxTemplateMapDTO ttmdtos, string periodType)
        {
            string skssqq = currentTaxDataBase["skssqq"];
            string skssqz = currentTaxDataBase["skssqz"];
            if (periodType == "2")
            {
                skssqq = TPDateTime.ToString(configureDTO.QuartlyReportBeginDate[configureDTO.QuartlyKey], TPDateTime.ToStringStyle.S0);
                skssqz = TPDateTime.ToString(configureDTO.QuartlyReportEndDate[configureDTO.QuartlyKey], TPDateTime.ToStringStyle.S0);
            }
            if (periodType == "3")
            {
                skssqq = TPDateTime.ToString(configureDTO.YearReportBeginDate, TPDateTime.ToStringStyle.S0);
                skssqz = TPDateTime.ToString(configureDTO.YearReportEndDate, TPDateTime.ToStringStyle.S0);
            }
            this.appendXmlAttrH(ttmdtos.YbqyzcfzbVO, 1);
            this.appendXmlAttrH(ttmdtos.NsrxxForm, 2);
            this.appendXmlAttrHTE(ttmdtos.Nsrsbh, this.currentTaxDataBase["nsrsbh"], 3);
            this.appendXmlAttrHTE(ttmdtos.Zcfzbr, this.currentTaxDataBase["zcfzbr"], 3);
            this.appendXmlAttrHTE(ttmdtos.Nsrmc, this.currentTaxDataBase["nsrmc"], 3);
            this.appendXmlAttrHTE(ttmdtos.Skssqq, skssqq, 3);
            this.appendXmlAttrHTE(ttmdtos.Skssqz, skssqz, 3);
            this.appendXmlAttrE(ttmdtos.NsrxxForm, 2);
        }

        /// <summary>
        /// Starts a new document with the XML declaration and the root taxML element; this replaces
        /// any content from an earlier template check.
        /// </summary>
        private void initXmlData()
        {
            this.curTaxDataXml = new StringBuilder();
            this.curTaxDataXml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            this.appendXmlEnter();
            this.curTaxDataXml.Append("<taxML xmlns=\"http://www.chinatax.gov.cn/dataspec/\">");
            this.appendXmlEnter();
        }

        private void createXmlEnd()
        {
            // Closes the root element opened by initXmlData; it must be the last append for a
            // period.
            this.curTaxDataXml.Append(" </taxML>");
        }

        private void appendXmlEnter()
        {
        }

        private void appendXmlAttrH(string attrName, int tablen)
        {

            this.appendTabs(tablen);
            this.curTaxDataXml.Append("<");
            this.curTaxDataXml.Append(attrName);
            this.curTaxDataXml.Append(">");
            this.appendXmlEnter();
        }

        /// <summary>
        /// Writes one complete element. The text is escaped with SecurityElement.Escape, so
        /// characters like &lt; and &amp; in report cells cannot break the XML.
        /// </summary>
        private void appendXmlAttrHTE(string attrName, string txt, int tablen)
        {

            this.appendTabs(tablen);
            this.curTaxDataXml.Append("<");
            this.curTaxDataXml.Append(attrName);
            this.curTaxDataXml.Append(">");
            this.curTaxDataXml.Append(System.Security.SecurityElement.Escape(txt));
            this.curTaxDataXml.Append("</");
            this.curTaxDataXml.Append(attrName);
            this.curTaxDataXml.Append(">");
            this.appendXmlEnter();
        }

        private void appendXmlAttrE(string attrName, int tablen)
        {
            this.appendTabs(tablen);
            this.curTaxDataXml.Append("</");
            this.curTaxDataXml.Append(attrName);
            this.curTaxDataXml.Append(">");
            this.appendXmlEnter();
        }

        /// <summary>
        /// Completes the cache with tax area settings and returns the same dictionary. Nothing
        /// beyond company info is loaded when the company has no TaxAreaCode. Keys that already
        /// exist are left alone, so values read earlier on this instance stay in force.
        /// </summary>
        public Dictionary<string, string> getTaxSetting()
        {
            this.getCompanyInfo();
            if (this.currentTaxDataBase.ContainsKey("TaxAreaCode") && !string.IsNullOrEmpty(this.currentTaxDataBase["TaxAreaCode"]))
            {
                // Columns are read by position: 3 robotDownloadUrl, 4 periodType, 5
                // robotCheckType, 6 ratifyType.
                UFTable datas = ReportBusinessEntity.GetData(string.Format("select code,name,taxArea,[robotDownloadUrl],[periodType],[robotCheckType],ratifyType from tufo_taxSetting where code='{0}'", this.currentTaxDataBase["TaxAreaCode"]));
                if (datas.DataTable != null && datas.DataTable.Rows.Count > 0)
                {
                    if (!this.currentTaxDataBase.ContainsKey("robotDownloadUrl"))
                        this.currentTaxDataBase.Add("robotDownloadUrl", this.getDBValue(datas.DataTable.Rows[0][3]));
                    if (!this.currentTaxDataBase.ContainsKey("periodType"))
                        this.currentTaxDataBase.Add("periodType", this.getDBValue(datas.DataTable.Rows[0][4]));
                    if (!this.currentTaxDataBase.ContainsKey("robotCheckType"))
                        this.currentTaxDataBase.Add("robotCheckType", this.getDBValue(datas.DataTable.Rows[0][5]));
                    if(!this.currentTaxDataBase.ContainsKey("ratifyType"))
                        this.currentTaxDataBase.Add("ratifyType",this.getDBValue(datas.DataTable.Rows[0][6]));
                }
                if (!this.currentTaxDataBase.ContainsKey("idIndustryType"))
                {
                    SM.IndustryType.DTO.IndustryTypeDTO industryType = this.GetIndustryTypeDTOByCode();
                    this.currentTaxDataBaseAdd("idIndustryType", industryType.AutoID.ToString());
                }
                // When the area has no ratifyType yet, a default is chosen from the company tax
                // category and saved. In the same batch, that period type and annual templates in
                // the area map are set to TaxCatelog -1, and all others to -2. That is the same
                // marking UpdateSelected uses for selected and unselected templates.
                if (this.currentTaxDataBase.ContainsKey("ratifyType")&& string.IsNullOrEmpty(this.currentTaxDataBase["ratifyType"])&& this.currentTaxDataBase.ContainsKey("CompanyTaxCatelog"))
                //补充此功能  预定义表激活起初，更新报税类型
                {
                    this.currentTaxDataBase["ratifyType"] = this.getDefaultRatifyType();
                    this.excutesql(string.Format(@"update  tufo_taxSetting set ratifyType='{1}'
                            where code='{0}'
			                update tufo_taxAreaMap set TaxCatelog=case when b.periodType='{1}' or b.periodType='{4}'  then -1 else -2 end  
                            from tufo_taxAreaMap a 
							left join tufo_taxTemplateMap b on a.templateid=b.TemplateId
							where a.TaxArea='{2}'  and b.IDIndustryType='{3}'
                         ", this.currentTaxDataBase["TaxAreaCode"], this.currentTaxDataBase["ratifyType"],this.currentTaxDataBase["TaxAreaName"], this.currentTaxDataBase["idIndustryType"],"年报"));
                }
                // Runs once per instance: it lists the distinct period types mapped for this area
                // and industry, leaving out TaxCatelog 2 and -2. Monthly is always kept; quarterly
                // and annual are kept only when configuration allows them.
                if (this.currentTaxDataBase.ContainsKey("TaxAreaName") && !string.IsNullOrEmpty(this.currentTaxDataBase["TaxAreaName"])&&!this.currentTaxDataBase.ContainsKey("periodTypeNums"))
                //无periodTypeNums  ：‘月报,年报’ 则获取范围内的符合行业类型的模板（不含auxiliarytemplate）的情形（季度，年度，均有则报税类型否则有则没有）；重置报税期间，和sql查询字符串
                {
                    datas = ReportBusinessEntity.GetData(string.Format(@"select distinct periodType from v_tufo_taxAreaMap 
                            where TaxArea='{0}' and IDIndustryType={1} and abs(TaxCatelog)!=2", this.currentTaxDataBase["TaxAreaName"], this.currentTaxDataBase["idIndustryType"]));
                    if (datas != null && datas.DataTable != null)
                    {
                        string periodTypeNums = string.Empty;
                        string periodTypeInSql = string.Empty;
                        string periodType= string.Empty;
                        if (this.configureDTO == null)
                        {
                            this.initConfigure(DateTime.Now);
                        }
                        for (int i = 0; i < datas.DataTable.Rows.Count; i++)
                        {
                            periodType = datas.DataTable.Rows[i][0].ToString();
                            // Unlike getDefaultPeriodTypes, the values stored here are period
                            // labels, not numeric codes. periodTypeInSql holds the same labels
                            // quoted for an IN list.
                            if ((periodType == "季报" && this.configureDTO.CanQuartly) || (periodType == "年报" && this.configureDTO.CanAnnual) || periodType == "月报" )
                            {
                                periodTypeNums = periodTypeNums + (string.IsNullOrEmpty(periodTypeNums) ? string.Empty : ",") + periodType;
                                periodTypeInSql = periodTypeInSql + (string.IsNullOrEmpty(periodTypeInSql) ? string.Empty : ",") + "'" + periodType + "'";
                            }
                        }
                        // Nothing is cached when no period type passes, so a later call queries
                        // again.
                        if (!string.IsNullOrEmpty(periodTypeNums))
                        {
                            this.currentTaxDataBaseAdd("periodTypeNums", periodTypeNums);
                            this.currentTaxDataBaseAdd("periodTypeInSql", periodTypeInSql);
                        }
                    }
                }
                    
            }
            
            return this.currentTaxDataBase;
        }

        /// <summary>
        /// Inverse of getPeriodTypeByCode: it maps the period labels back to codes 1, 2 and 3, and
        /// anything else to an empty string.
        /// </summary>
        private string getPeriodCodeByType(string type)
        {
            if (type == "月报")
            {
                return "1";
            }
            else if (type == "季报")
            {
                return "2";
            }
            else if (type == "年报")
            {
                return "3";
            }
            return string.Empty;
        }

        private string getDefaultRatifyType()
        {
            if (this.currentTaxDataBase["CompanyTaxCatelog"] == "0")//小企业
            {
                return "月报";//小企业
            }
            else
            {
                return "季报";
            }
        }

        /// <summary>
        /// Returns null for a null object. A DBNull cell becomes an empty string through ToString.
        /// </summary>
        private string getDBValue(object val)
        {
            if (val == null)
            {
                return null;
            }
            return val.ToString();
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal, for example a'b
        /// becomes a''b; null stays null.
        /// </summary>
        private string escapeSqlValue(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Creates the cache if needed, then loads the account row for the current data source from
        /// the system database, but only when one of the four core keys is missing. Each key is
        /// added only if absent, so cached values are never overwritten here.
        /// </summary>
        private void getCompanyInfo()
        {
            if (this.currentTaxDataBase == null)
            {
                this.currentTaxDataBase = new Dictionary<string, string>();
            }
            if (this.currentTaxDataBase != null && (!this.currentTaxDataBase.ContainsKey("nsrmc") || !this.currentTaxDataBase.ContainsKey("nsrsbh") || !this.currentTaxDataBase.ContainsKey("CompanyTaxCatelog") || !this.currentTaxDataBase.ContainsKey("TaxAreaCode")))
            {
                UFTable eaccount = ReportBusinessEntity.GetData(string.Format("select CompanyName,CompanyTax,CompanyTaxCatelog,TaxArea,cAcc_Num,cAcc_Name from EAP_Account where DsName='{0}'", (base.UserInfo.DataSource)), "CALVERIXSystem");
                if (eaccount.DataTable != null)
                {
                    if (!this.currentTaxDataBase.ContainsKey("nsrmc"))
                    {
                        // Row 0 is read directly, so the current data source is expected to have
                        // an account row.
                        this.currentTaxDataBase.Add("nsrmc", eaccount.DataTable.Rows[0][0].ToString());
                    }
                    if (!this.currentTaxDataBase.ContainsKey("nsrsbh"))
                    {
                        this.currentTaxDataBase.Add("nsrsbh", eaccount.DataTable.Rows[0][1].ToString().Trim());
                    }
                    // A DBNull tax category or tax area leaves that key absent; GetTaxArea then
                    // returns an empty string.
                    if (!this.currentTaxDataBase.ContainsKey("CompanyTaxCatelog") && eaccount.DataTable.Rows[0][2] != DBNull.Value)
                    {
                        this.currentTaxDataBase.Add("CompanyTaxCatelog", eaccount.DataTable.Rows[0][2].ToString());
                    }
                    if (!this.currentTaxDataBase.ContainsKey("TaxAreaCode") && eaccount.DataTable.Rows[0][3] != DBNull.Value)
                    {

                        this.currentTaxDataBase.Add("TaxAreaCode", eaccount.DataTable.Rows[0][3].ToString());
                        // TaxAreaName is the trimmed name of the TaxArea enum item for the code,
                        // or empty when no item is found. Queries match area map rows by this
                        // name.
                        EnumItem eitem = ServiceFactory.getService<IEnumService>().getEnumValue("TaxArea", this.currentTaxDataBase["TaxAreaCode"]);
                        this.currentTaxDataBase.Add("TaxAreaName", eitem == null?string.Empty:eitem.Name.Trim());
                    }

                    if (!this.currentTaxDataBase.ContainsKey("bookId"))
                    {
                        this.currentTaxDataBase.Add("bookId", eaccount.DataTable.Rows[0][4].ToString());
                    }
                    if (!this.currentTaxDataBase.ContainsKey("bookName"))
                    {
                        this.currentTaxDataBase.Add("bookName", eaccount.DataTable.Rows[0][5].ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Returns midnight on the first day of dt's month.
        /// </summary>
        private DateTime getMonthFirstDate(DateTime dt)
        {
            int year = dt.Year;
            int month = dt.Month;
            return new DateTime(year, month, 1, 0, 0, 0);
        }

        /// <summary>
        /// Adds a month to the first day and steps back one day, so a February in a leap year gives
        /// the 29th and a December gives the 31st.
        /// </summary>
        private DateTime getMonthLastDate(DateTime dt)
        {
            DateTime dtdd = this.getMonthFirstDate(dt);
            return dtdd.AddMonths(1).AddDays(-1);
        }

        /// <summary>
        /// Insert-or-overwrite helper. Unlike the direct Add calls elsewhere, it lets later calls
        /// refresh period and identity values.
        /// </summary>
        private void currentTaxDataBaseAdd(string key, string val)
        {
            if (this.currentTaxDataBase.ContainsKey(key))
            {
                this.currentTaxDataBase[key] = val;
            }
            else
            {
                this.currentTaxDataBase.Add(key, val);
            }
        }

        /// <summary>
        /// Fills period and identity keys for filing the month before curdt. A date in January
        /// gives December of the previous year, because AddMonths rolls the year. PeriodString is
        /// the year plus a two-digit month, for example a March date yields the year followed by
        /// "02". It also loads company info, so the taxPayer entry can read nsrmc.
        /// </summary>
        private void createBaseData(DateTime curdt)
        {
            // Configuration is built only if missing, so an earlier initConfigure date is kept.
            if (this.configureDTO == null)
            {
                this.initConfigure(curdt);
            }
            if (this.currentTaxDataBase == null)
            {
                this.currentTaxDataBase = new Dictionary<string, string>();
            }
            DateTime dt = curdt.AddMonths(-1);
            // zcfzbr is the calculation date itself, while skssqq and skssqz are the first and
            // last day of the previous month.
            this.currentTaxDataBaseAdd("zcfzbr", TPDateTime.ToString(curdt, TPDateTime.ToStringStyle.S0));
            this.currentTaxDataBaseAdd("skssqq", TPDateTime.ToString(this.getMonthFirstDate(dt), TPDateTime.ToStringStyle.S0));
            this.currentTaxDataBaseAdd("skssqz", TPDateTime.ToString(this.getMonthLastDate(dt), TPDateTime.ToStringStyle.S0));
            this.currentTaxDataBaseAdd("KeyYear", dt.Year.ToString());
            this.currentTaxDataBaseAdd("KeyMonth", dt.Month.ToString());
            this.currentTaxDataBaseAdd("PeriodString", string.Format("{0}{1}{2}", dt.Year.ToString(), dt.Month < 10 ? "0" : string.Empty, dt.Month.ToString()));
            this.getCompanyInfo();
            SM.IndustryType.DTO.IndustryTypeDTO industryTypeDTO = this.GetIndustryTypeDTOByCode();
            string idIndustryType = industryTypeDTO == null ? string.Empty : industryTypeDTO.AutoID.ToString();
            string taxArea = this.GetTaxArea();
            this.currentTaxDataBaseAdd("taxArea", taxArea);
            this.currentTaxDataBaseAdd("idIndustryType", idIndustryType);
            this.currentTaxDataBaseAdd("asTag", this.getAsFlag(idIndustryType));
            this.currentTaxDataBaseAdd("dog", this.getDogNumber());
            this.currentTaxDataBaseAdd("product", "TPLUS");
            this.currentTaxDataBaseAdd("version", this.getVersion());
            this.currentTaxDataBaseAdd("region", taxArea);
            this.currentTaxDataBaseAdd("taxPayer", this.currentTaxDataBase["nsrmc"]);
            this.currentTaxDataBaseAdd("asTag", this.getAsFlag(idIndustryType));
        }

        /// <summary>
        /// Loads the newest stored data for one template, company name and period, using the same
        /// period matching rules as the other queries. It records that report's id in
        /// tsinfo.TaxReportIDS and returns the cells keyed "row_col". An empty dictionary means no
        /// report or no parsable data.
        /// </summary>
        private Dictionary<string, string> readReportDataToDict(string templateid, string KeyDeptName,
            string KeyYear, string KeyMonth, TaxSubmitInfo tsinfo)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            UFTable datas = ReportBusinessEntity.GetData(string.Format(@"select top 1 a.ReportData,b.ID from  TUFO_ReportData  a 
                        left join TUFO_ReportBasic b  on a.ReportID=b.id
                        left join v_tufo_taxAreaMap c on a.TemplateId=c.TemplateId
                        left join v_TUFO_ReportKeyWordsData_ByRow  d on   b.id=d.reportid
                        where c.TemplateId ='{3}' and d.KeyDeptName='{0}' and (
						      (c.periodType=N'{4}' and d.KeyYear='{1}' and d.KeyMonth='{2}')
							  or
							  (c.periodType=N'{5}' and d.KeyYear='{7}' and d.KeyMonth='{8}')
							  or
							  (c.periodType=N'{6}' and d.KeyYear='{9}' )
						)
                        order by a.ID desc",
             KeyDeptName, KeyYear, KeyMonth, templateid, "月报", "季报", "年报",
             this.configureDTO.TufoQuartlyYear,this.configureDTO.TufoQuartlyMonth,this.configureDTO.TufoAnnualYear));
            if (datas != null && datas.DataTable != null && datas.DataTable.Rows.Count > 0)
            {
                tsinfo.TaxReportIDS.Add(Convert.ToInt32(datas.DataTable.Rows[0][1]));
                // The serialized ReportData column is converted to a table with row, col and
                // cell_Text columns. A duplicate row/column pair would make Add throw.
                DataTable dtlocal = new ReportData().ConvertToDataTable(datas.DataTable.Rows[0][0].ToString());
                if (dtlocal != null)
                {
                    string r;
                    string c;
                    string txt;
                    
                    foreach (DataRow dr in dtlocal.Rows)
                    {
                        r = dr["row"].ToString();
                        c = dr["col"].ToString();
                        txt = dr["cell_Text"].ToString();
                        dict.Add(string.Format("{0}_{1}", r, c), txt);
                    }
                }
            }
            return dict;
        }

        /// <summary>
        /// Returns the full template map DTOs for one area, industry type, period label and tax
        /// category, in showindex order. Rows with TaxCatelog -1 match any category, and those with
        /// ±2 are excluded. An empty area returns an empty list, and ids FindById cannot resolve
        /// are skipped.
        /// </summary>
        public IList<TaxTemplateMapDTO> GetTemplateMaps(string taxArea, string idIndustryType, string periodType,
            string taxCatelog)
        {
            TaxTemplateMapBE ttmb = new TaxTemplateMapBE();
            IList<TaxTemplateMapDTO> result = new List<TaxTemplateMapDTO>();
            if (!string.IsNullOrEmpty(taxArea))
            {
                UFTable datas = ReportBusinessEntity.GetData(string.Format("select id from v_tufo_taxAreaMap where taxArea='{0}' and idIndustryType='{1}' and periodType='{2}' and (taxCatelog='{3}' or TaxCatelog='-1') and abs(TaxCatelog)!=2 order by showindex", this.escapeSqlValue(taxArea), this.escapeSqlValue(idIndustryType), this.escapeSqlValue(periodType), this.escapeSqlValue(taxCatelog)));
                if (datas != null && datas.DataTable != null)
                {
                    foreach (System.Data.DataRow dr in datas.DataTable.Rows)
                    {
                        TaxTemplateMapDTO ttmdto = ttmb.FindById(dr[0]);
                        if (ttmdto != null)
                        {
                            result.Add(ttmdto);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Fills a missing industry type or area from the account, restores templates flagged for
        /// update, then imports the tax templates for the company's tax category. It returns false
        /// without importing when no industry type can be resolved.
        /// </summary>
        public bool ImportTaxTemplate(string taxArea,string idIndustryType)
        {
            string  taxCatelog=String.Empty;
            if (string.IsNullOrEmpty(idIndustryType))
            {
                SM.IndustryType.DTO.IndustryTypeDTO industryType = this.GetIndustryTypeDTOByCode();
                idIndustryType = industryType == null ? string.Empty : industryType.AutoID.ToString();
            }
            if (string.IsNullOrEmpty(taxArea))
            {
                taxArea = this.GetTaxArea();
            }
            if (string.IsNullOrEmpty(idIndustryType))
            {
                return false;
            }
            this.getCompanyInfo();
            taxCatelog = this.currentTaxDataBase["CompanyTaxCatelog"];
            this.restoreTaxTemplate(idIndustryType, taxArea, taxCatelog);
            
            ReportTemplateEntity rte = new ReportTemplateEntity();
            return rte.ImportReportTemplate(string.Empty, idIndustryType, ReportSubSysDTO.Tax, taxArea, taxCatelog);
        }

        /// <summary>
        /// Restores the flagged templates, given as a semicolon-separated id list. Only when the
        /// restore succeeds are their toUpdate flags cleared, with the separators turned into a
        /// quoted IN list; a failed update is rethrown after the session closes.
        /// </summary>
        public void restoreTaxTemplate(string idIndustryType, string taxArea, string taxCatelog)
        {
            string ids = this.getToUpdateIDS(idIndustryType, taxArea, taxCatelog);

            if (!string.IsNullOrEmpty(ids))
            {
                ReportTemplateEntity re = new ReportTemplateEntity();
                if (re.RestoreTemplate(ids))
                {
                    DBSession dbSession = DBSessionFactory.getDBSession();
                    try
                    {
                        string sql = string.Format("update tufo_taxTemplateMap set toUpdate=0 where TemplateID in ('{0}')", ids.Replace(";", "','"));
                        dbSession.execute(sql);
                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        dbSession.close();
                    }
                }
            }
        }

        /// <summary>
        /// Collects the ids of area map templates flagged toUpdate that already exist as report
        /// templates, joined with semicolons, for example "12;15". The result is empty when there
        /// are none.
        /// </summary>
        private string getToUpdateIDS(string idIndustryType, string taxArea, string taxCatelog)
        {
            UFTable datas = ReportBusinessEntity.GetData(string.Format(@"select a.TemplateID from v_tufo_taxAreaMap a 
						   left join TUFO_ReportTemplateBasic b on a.TemplateId=b.TemplateID  
						   where  isnull(a.toUpdate,0)=1 and b.TemplateID is not null
                           and a.taxArea='{0}' and a.idIndustryType='{1}' and (a.TaxCatelog='{2}' or a.TaxCatelog='-1') and a.TaxCatelog!=2", this.escapeSqlValue(taxArea), this.escapeSqlValue(idIndustryType), this.escapeSqlValue(taxCatelog)));
            StringBuilder ids = new StringBuilder();
            if (datas != null && datas.DataTable != null)
            {
                
                foreach (DataRow dr in datas.DataTable.Rows)
                {
                    if (ids.Length > 0)
                    {
                        ids.Append(";");
                    }
                    ids.Append(dr[0].ToString());
                }
                
            }
            return ids.ToString();
        }

        /// <summary>
        /// Overload that resolves industry type, area and tax category from the current account
        /// before checking.
        /// </summary>
        public bool CheckHasTaxTemplate()
        {
            string idIndustryType = this.GetIndustryTypeDTOByCode().AutoID.ToString();
            string taxArea = this.GetTaxArea();
            this.getCompanyInfo();
            return this.CheckHasTaxTemplate(taxArea, idIndustryType, this.currentTaxDataBase["CompanyTaxCatelog"]);
        }

        /// <summary>
        /// True when at least one mapped template for this industry, area and category (or
        /// TaxCatelog -1) has been imported into the report template table.
        /// </summary>
        public bool CheckHasTaxTemplate(string taxArea, string idIndustryType, string taxCatelog)
        {
            UFTable datas = ReportBusinessEntity.GetData(string.Format(@"select distinct b.TaxArea from TUFO_ReportTemplateBasic a 
            left join v_tufo_taxAreaMap b 
            on a.TemplateID=b.TemplateId 
            where b.TemplateId is not null and b.IDIndustryType='{0}' and b.taxArea='{1}' and (b.taxCatelog='{2}' or b.TaxCatelog='-1') and abs(b.TaxCatelog)!=2"
          , this.escapeSqlValue(idIndustryType), this.escapeSqlValue(taxArea), this.escapeSqlValue(taxCatelog)));
            if (datas != null && datas.DataTable != null && datas.DataTable.Rows.Count > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns an error code when no mapped template for this industry, area and category has
        /// been imported; otherwise returns an empty string. CreateLastMonthTaxData treats any
        /// non-empty result as a failure for that period.
        /// </summary>
        public string CheckNoExitsTaxTufoTemplate(string taxArea, string idIndustryType, string taxCatelog)
        {
            UFTable datas = ReportBusinessEntity.GetData(string.Format(@"select b.name,a.TemplateId from v_tufo_taxAreaMap b  
            left join TUFO_ReportTemplateBasic a 
            on a.TemplateID=b.TemplateId 
            where a.TemplateId is not null and b.IDIndustryType='{0}' and b.taxArea='{1}' and (b.taxCatelog='{2}' or b.TaxCatelog='-1') and abs(b.TaxCatelog)!=2",
              this.escapeSqlValue(idIndustryType), this.escapeSqlValue(taxArea), this.escapeSqlValue(taxCatelog)));
            if (datas != null && datas.DataTable != null && datas.DataTable.Rows.Count > 0)
            {
                foreach (object dr in datas.DataTable.Rows)
                {

                    if (((DataRow)dr)[1] == System.DBNull.Value)
                    {
                        return "Tax_CheckTemplate_NoTufoTaxTemplate";
                    }
                }
            }
            else
            {
                return "Tax_CheckTemplate_NoTaxTemplate";
            }
            return String.Empty;
        }

        /// <summary>
        /// Turns numeric codes into a quoted label list for SQL IN, for example "1,3" gives the
        /// monthly and annual labels each in single quotes. Codes other than 1, 2 and 3 are
        /// ignored. A periodTypeInSql cached by getTaxSetting takes priority over the argument.
        /// </summary>
        private string getCanTaxPeriodTypes(string periodTypes, string idIndustryType)
        {

            if (this.currentTaxDataBase.ContainsKey("periodTypeInSql") && !string.IsNullOrEmpty(this.currentTaxDataBase["periodTypeInSql"]))
            {
                return this.currentTaxDataBase["periodTypeInSql"];
            }

                StringBuilder periodTypeInSql = new StringBuilder();
            string[] pts = periodTypes.Split(',');
            foreach (string pt in pts)
            {
                if (pt == "1")
                {
                    if (periodTypeInSql.Length > 0)
                    {
                        periodTypeInSql.Append(",");
                    }
                    periodTypeInSql.Append("'");
                    periodTypeInSql.Append("月报");
                    periodTypeInSql.Append("'");
                }
                if (pt == "2")
                {
                    if (periodTypeInSql.Length > 0)
                    {
                        periodTypeInSql.Append(",");
                    }
                    periodTypeInSql.Append("'");
                    periodTypeInSql.Append("季报");
                    periodTypeInSql.Append("'");
                }
                if (pt == "3")
                {
                    if (periodTypeInSql.Length > 0)
                    {
                        periodTypeInSql.Append(",");
                    }
                    periodTypeInSql.Append("'");
                    periodTypeInSql.Append("年报");
                    periodTypeInSql.Append("'");
                }
            }
            return periodTypeInSql.ToString();
        }

        /// <summary>
        /// 提报
        /// </summary>
        public TaxCheckInfo CheckBeforeTax(string periodTypes)
        {
            return this.CheckBeforeTax(DateTime.Now, periodTypes);
        }

        /// <summary>
        /// 检查一系列前提条件
        /// 是否导入企业报税模板
        /// 前提1：是否确定月报
        /// 前提2：报表是否都已创建
        /// </summary>
        public TaxCheckInfo CheckBeforeTax(DateTime curdate,string periodTypes)
        {
            // Runs every precondition and returns one result. Each failed check sets result to
            // false and overwrites errorCode, so when several checks fail the last one is
            // reported. Later checks still run, so import and lookup side effects can happen after
            // an earlier failure.
            if (this.configureDTO == null)
            {
                this.initConfigure(curdate);
            }
            TaxCheckInfo result = new TaxCheckInfo();
            result.result = true;
            result.isImported = true;
            result.isMonth = true;
            result.taxArea = this.GetTaxArea();
            result.templates = new string[0];
            result.shouldCreateIDS = new string[0];
            if (string.IsNullOrEmpty(result.taxArea))
            {
                result.result = false;
                result.errorCode = "Tax_NoTaxArea";
            }

            SM.IndustryType.DTO.IndustryTypeDTO industryType = this.GetIndustryTypeDTOByCode();
            string ididStr = industryType == null ? string.Empty : industryType.AutoID.ToString();

            // Refreshes the period keys for curdate; taxYear and taxPeriod below are the previous
            // month's year and month.
            this.createBaseData(curdate);

            if (string.IsNullOrEmpty(periodTypes))
            {
                periodTypes = this.getDefaultPeriodTypes(ididStr);
            }
            
            //根据当前实际的报税类型形成sql
            string periodTypeInSql = this.getCanTaxPeriodTypes(periodTypes, ididStr);
            result.industryType = industryType == null ? string.Empty : industryType.Name;
            result.idIndustryType = ididStr;
           
            result.TaxPayerType = this.currentTaxDataBase["CompanyTaxCatelog"];
            result.taxNo = this.currentTaxDataBase["nsrsbh"];
            result.entName = this.currentTaxDataBase["nsrmc"];

            if (string.IsNullOrEmpty(result.taxNo))
            {
                result.result = false;
                result.errorCode = "Tax_NoTaxNo";

            }
            else
            {
           
                result.taxYear = this.currentTaxDataBase["KeyYear"];
                result.taxPeriod = this.currentTaxDataBase["KeyMonth"];
            }

            // Fails when no area map row exists for the industry type at all, whatever the area or
            // category.
            UFTable datas = ReportBusinessEntity.GetData(string.Format(@"select id from v_tufo_taxAreaMap a where   a.IDIndustryType='{0}'  ",ididStr));
            if (datas == null ||datas.DataTable == null || datas.DataTable.Rows.Count<1)
            {//所选择的企业行业类型没有模板
                result.result = false;
                result.errorCode = "Tax_NotSuport_IndustryType";
            }

            // Lists the system template names the company is expected to file for the chosen
            // period types; an empty list means there is no mapping for them.
            if (result.result && !string.IsNullOrEmpty(periodTypeInSql))
            {
                datas = ReportBusinessEntity.GetData(string.Format(@"select b.TemplateName,a.TemplateId from v_tufo_taxAreaMap a 
                    left join TUFO_SYSReportTemplateBasic b on a.TemplateId=b.TemplateId   
                    where a.periodType in ({2}) and a.IDIndustryType='{0}' and a.taxArea='{1}' and (a.taxCatelog='{3}' or a.TaxCatelog='-1') and abs(a.TaxCatelog)!=2", ididStr, result.taxArea, periodTypeInSql,result.TaxPayerType));
                if (datas != null && datas.DataTable != null)
                {
                    result.templates = new string[datas.DataTable.Rows.Count];
                    int i = 0;
                    foreach (System.Data.DataRow dr in datas.DataTable.Rows)
                    {
                        result.templates[i] = dr[0].ToString();
                        i++;
                    }
                }
                if (result.templates.Length < 1)
                {
                    result.result = false;
                    result.errorCode = "Tax_NoMonthMap";
                }

            }
            // Template import runs whenever area and industry type are known, even if an earlier
            // check failed, and a failed import overrides the error code.
            if (!string.IsNullOrEmpty(result.taxArea) && !string.IsNullOrEmpty(ididStr))
            {
                if (! this.ImportTaxTemplate(result.taxArea, ididStr))
                {
                    result.result = false;
                    result.isImported = false;
                    result.errorCode = "Tax_ImportTemplateError";
                }
            }
            if (result.result)
            {
                if (!string.IsNullOrEmpty(periodTypeInSql))
                {
                    // Anti-join: returns the expected templates that have no report for the
                    // company in the current period, using the same monthly, quarterly and annual
                    // matching rules. Any such template makes the check fail and is listed in
                    // shouldCreateIDS.
                    datas = ReportBusinessEntity.GetData(string.Format(@"select aa.TemplateId from 
						(
						    select c.TemplateId,e.TemplateName from  v_tufo_taxAreaMap c 
						    left join TUFO_SYSReportTemplateBasic e on c.TemplateId=e.TemplateId
                            where c.periodType in ({3}) and c.IDIndustryType='{10}' and c.taxArea='{11}'
                            and (c.taxCatelog='{12}' or c.TaxCatelog='-1') and  abs(c.TaxCatelog)!=2
						) aa left join 
						(
						    select b.TemplateId  from TUFO_ReportBasic b 
                            left join v_TUFO_ReportKeyWordsData_ByRow  d on   b.id=d.reportid
                            left join v_tufo_taxAreaMap ttm on ttm.TemplateId=b.TemplateId
                            where  ttm.TaxArea='{11}' and  d.KeyDeptName='{0}' and (
							    (ttm.periodType=N'{4}' and d.KeyYear='{1}' and d.KeyMonth='{2}')
							    or
							    (ttm.periodType=N'{5}' and d.KeyYear='{7}' and d.KeyMonth='{8}')
							    or
							    (ttm.periodType=N'{6}' and d.KeyYear='{9}' )
						    )
						) bb on aa.TemplateId=bb.TemplateId
						where bb.TemplateId is null", result.entName, result.taxYear, result.taxPeriod, periodTypeInSql, "月报", "季报", "年报",
             this.configureDTO.TufoQuartlyYear,this.configureDTO.TufoQuartlyMonth,this.configureDTO.TufoAnnualYear, ididStr, result.taxArea,result.TaxPayerType));
                    if (datas != null && datas.DataTable != null)
                    {
                        result.shouldCreateIDS = new string[datas.DataTable.Rows.Count];
                        int i = 0;
                        foreach (System.Data.DataRow dr in datas.DataTable.Rows)
                        {
                            result.shouldCreateIDS[i] = dr[0].ToString();
                            i++;
                        }
                        if (i > 0)
                        {
                            result.result = false;
                            result.errorCode = "Tax_SomeReport_NoCreate";
                        }
                    }
                   
                }
                else
                {
                    result.result = false;
                    result.errorCode = "Tax_Should_NoReport";
                }
            }
            return result;
        }

        /// <summary>
        /// Loads company info if needed and returns the cached area name, or empty when none was
        /// resolved.
        /// </summary>
        public string GetTaxArea()
        {
            this.getCompanyInfo();
            if (this.currentTaxDataBase == null || !this.currentTaxDataBase.ContainsKey("TaxAreaName"))
            {
                return string.Empty;
            }
            return this.currentTaxDataBase["TaxAreaName"];
        }

        /// <summary>
        /// Looks up the account's TradeKind option and reads the enabled industry type with that
        /// code from the central database. ID and AutoID both take the code converted to int.
        /// Returns null when no row matches, and the session is closed in every case.
        /// </summary>
        public SM.IndustryType.DTO.IndustryTypeDTO GetIndustryTypeDTOByCode()
        {
            string istCode = ServiceFactory.getService<IAccountOptionService>().GetAccountInfoByName(string.Empty, "TradeKind").Value;
            SM.IndustryType.DTO.IndustryTypeDTO itDTO = null;
            DBSession dbSession = DBSessionFactory.getUserCtrlTranSession("CALVERIXCenter");
            string sql = string.Format("select Convert(int,Code) as ID, Code,Name,StepLength,IndexOrder,[Description] from Eap_IndustryType where [Disabled]=0 and code='{0}' order by IndexOrder", istCode);
            try
            {
                DataTable dataTable = dbSession.findDataTable(sql);
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    DataRow dr = dataTable.Rows[0];
                    itDTO = new SM.IndustryType.DTO.IndustryTypeDTO();
                    itDTO.ID = itDTO.AutoID = Convert.ToInt32(dr["ID"]);
                    itDTO.Code = dr["Code"].ToString();
                    itDTO.Name = dr["Name"].ToString();
                    itDTO.StepLength = dr["StepLength"].ToString();
                    itDTO.IndexOrder = Convert.ToInt32(dr["IndexOrder"]);
                    itDTO.Description = dr["Description"].ToString();
                }
                return itDTO;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dbSession.close();
            }
        }

        /// <summary>
        /// Lists every mapped template for the company's area and industry type. Selected is 1 for
        /// templates whose period type is the ratify type or annual and whose TaxCatelog is not -2.
        /// getTaxSetting must run first so ratifyType is present.
        /// </summary>
        public DataTable GetTaxRptSettingList()
        {
            this.createBaseData(DateTime.Now);
            this.getTaxSetting();
           
            UFTable datas = ReportBusinessEntity.GetData(string.Format(@"select a.[name] as reportName,a.periodType,a.TemplateId  
                        ,Selected=case when   (a.periodType='{2}' or  a.periodType='{3}') and a.TaxCatelog!=-2 then 1 else 0 end
                        from v_tufo_taxAreaMap   a   
                        where a.TaxArea='{0}'  and a.IDIndustryType='{1}' and a.TaxCatelog!=2
                        order by showIndex", this.currentTaxDataBase["taxArea"],
                 this.currentTaxDataBase["idIndustryType"], this.currentTaxDataBase["ratifyType"],"年报"));
            if (datas == null)
            {
                return null;
            }
            return datas.DataTable;
        }
        //更新企业税的 月报 或者季报
        public void UpdateSelected(string templateIds)
        {
            if (string.IsNullOrEmpty(templateIds))
            {
                return;
            }
            this.createBaseData(DateTime.Now);
            DBSession dbSession = DBSessionFactory.getDBSession();
            try
            {
                dbSession.beginTransaction();
                string sql = string.Format(@"update tufo_taxAreaMap    set TaxCatelog=-2
                        where  templateid in (select TemplateId from v_tufo_taxAreaMap where TaxArea='{0}'  and  IDIndustryType='{1}') and  TaxCatelog!=2"
                 , this.currentTaxDataBase["taxArea"], this.currentTaxDataBase["idIndustryType"]);
                dbSession.executeNonQuery(sql);
                sql = string.Format(@"update tufo_taxAreaMap    set TaxCatelog=-1
                        where  templateid in (select TemplateId from v_tufo_taxAreaMap where TaxArea='{0}'  and  IDIndustryType='{1}') and  TaxCatelog!=2 and TemplateId in ({2})"
                 , this.currentTaxDataBase["taxArea"], this.currentTaxDataBase["idIndustryType"], this.toQuotedIdList(templateIds));
                dbSession.executeNonQuery(sql);
                // Takes the period type of any one active non-annual template in the area. If none
                // is active, the subquery yields null and ratifyType is cleared, and getTaxSetting
                // later fills it with a default.
                sql = string.Format(@"update tufo_taxSetting set [ratifyType]=(
						select top 1 periodType from v_tufo_taxAreaMap a where a.TaxArea='{0}'  and a.IDIndustryType='{1}' and abs(a.TaxCatelog)!=2
						and periodType!='{2}')
						where  TaxArea='{0}' ", this.currentTaxDataBase["taxArea"], this.currentTaxDataBase["idIndustryType"], "年报");
                dbSession.executeNonQuery(sql);
                dbSession.commit();
                dbSession.Command.Parameters.Clear();
            }
            catch
            {
                dbSession.rollback();
                dbSession.Command.Parameters.Clear();
                throw;
            }
            finally
            {
                dbSession.close();
            }
        }

        /// <summary>
        /// Normalizes a comma-separated id list into a quoted, escaped SQL list. Surrounding
        /// whitespace and one pair of enclosing quotes are stripped, and empty items are dropped;
        /// for example " 'a', b ,," gives 'a','b'.
        /// </summary>
        private string toQuotedIdList(string ids)
        {
            StringBuilder idList = new StringBuilder();
            foreach (string item in ids.Split(','))
            {
                string id = item.Trim();
                if (id.Length >= 2 && id.StartsWith("'") && id.EndsWith("'"))
                {
                    id = id.Substring(1, id.Length - 2);
                }
                if (id.Length == 0)
                {
                    continue;
                }
                if (idList.Length > 0)
                {
                    idList.Append(",");
                }
                idList.Append("'").Append(this.escapeSqlValue(id)).Append("'");
            }
            return idList.ToString();
        }

        /// <summary>
        /// Runs one SQL batch in a transaction. On failure it rolls back without rethrowing, so the
        /// caller continues as if the update had succeeded.
        /// </summary>
        private void excutesql(string sql)
        {
            DBSession dbSession = DBSessionFactory.getDBSession();
            try
            {
                dbSession.beginTransaction();
                dbSession.executeNonQuery(sql);
                dbSession.commit();
                dbSession.Command.Parameters.Clear();
            }
            catch
            {
                dbSession.rollback();
                dbSession.Command.Parameters.Clear();
            }
            finally
            {
                dbSession.close();
            }
        }
    }
}
