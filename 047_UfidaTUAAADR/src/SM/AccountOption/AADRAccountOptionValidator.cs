/*
 * Account-option validators and one option middleware for the retail archive module. Each Validate
 * receives the option DTO and a DataStatus phase, then either returns true or throws a
 * BusinessException carrying a resource code; none of them returns false. Several act in only one
 * phase (BeforeModify or AfterConn) and let every other phase pass. Some hand the work to the
 * objects UaUtil.SMUtil returns for their own type's full name, while others query the current
 * database session for rows that would conflict with the option change.
 * AADRMemberSaleInventoryCard instead controls whether the option can be edited in its view model.
 */
using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.AccountOption;
using Ufida.T.BAP.Base.SM.Interface;
using System;
using System.Data;
using System.Linq;
using Ufida.T.AA.DR.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.AA.DR.DocService;
using Ufida.T.DR.Base;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.AA.DR.SM.AccountOption
{
    /// <summary>
    /// 币种 账套选项校验器
    /// </summary>
    public class AADRCurrencyValidator : IOptionValidator
    {
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            // Each returned object is cast to IOptionValidator and run with the same arguments.
            // Their return values are ignored, so only an exception from one of them stops
            // validation.
            foreach (var i in UaUtil.SMUtil(this.GetType().FullName))
            {
                (i as IOptionValidator).Validate(accInformationDto, dataStatus);
            }
            return true;
        }
    }

    /// <summary>
    /// 人脸摄像头数量校验器
    /// </summary>
    public class AADRFaceRecognitionValidator : IOptionValidator
    {
        /// <summary>
        /// 向服务器端购买了摄像头数量信息，用于启用及修改时
        /// </summary>
        /// <param name="accInformationDto"></param>
        /// <param name="dataStatus"></param>
        /// <returns></returns>
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
       {
            LogContext.MemberLog.Warn($@" AADRFaceRecognitionValidator Validate dataStatus= {dataStatus}");
            // The purchase info is fetched only before a modification; every other phase passes
            // without any check.
            if (DataStatus.BeforeModify == dataStatus)
            {
                try
                {
                    CloudApplicationHelper.HandlePriritroBuyInfo();
                }
                catch (Exception exc)
                {
                    // Every failure is rethrown as UADR0005. OperatingValue comes from the inner
                    // BusinessException's OperatingValue; if that is empty, from the resource
                    // found by the error-code prefix (for "AB_12" this is GetResourceValue("AB",
                    // "AB_12")); for other exceptions, from the message. A BusinessException with
                    // neither value leaves OperatingValue unset.
                    BusinessException exp = new BusinessException("UADR0005");
                    if (exc is BusinessException)
                    {
                        BusinessException bExc = exc as BusinessException;
                        if (!string.IsNullOrEmpty(bExc.OperatingValue))
                        {
                            exp.OperatingValue = bExc.OperatingValue;
                        }
                        else if (bExc.ErrorCode.Contains("_"))
                        {
                            exp.OperatingValue = ResourceHelper.GetResourceValue(bExc.ErrorCode.Split('_')[0], bExc.ErrorCode);
                        }
                    }
                    else
                    {
                        exp.OperatingValue = exc.Message;
                    }

                    throw exp;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// IC卡密码属性选项校验器
    /// </summary>
    public class AADRICCardPasswordValidator : IOptionValidator
    {
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            foreach (var i in UaUtil.SMUtil(this.GetType().FullName))
            {
                (i as IOptionValidator).Validate(accInformationDto, dataStatus);
            }
            return true;
        }
    }

    /// <summary>
    /// IC卡服务器名属性选项校验器
    /// </summary>
    public class AADRICCardServerValidator : IOptionValidator
    {
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            foreach (var i in UaUtil.SMUtil(this.GetType().FullName))
            {
                (i as IOptionValidator).Validate(accInformationDto, dataStatus);
            }
            return true;
        }
    }


    /// <summary>
    /// 会员档案中使用写卡功能后，禁止修改手机号的唯一性 CK-200044	票据增加validator判断
    /// </summary>
    public class AADRMemberUniquePhone : IOptionValidator
    {
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            if (DataStatus.BeforeModify == dataStatus)
            {
                #region SQL
                // Lists each non-empty mobile number that is shared by more than one member whose
                // state item code is '0002'. Each such number becomes one row.
                string sql = $@" select [MemberDTO].mobilephone as mobilephone,COUNT([MemberDTO].mobilephone) as countMobile  from AA_DR_Member [MemberDTO]
 LEFT OUTER JOIN [eap_enumitem] [MemberState] on [MemberDTO].MemberState=[MemberState].id
  where [MemberState].Code='0002' and ([MemberDTO].mobilephone is not null and [MemberDTO].mobilephone !='' ) group by [MemberDTO].mobilephone having COUNT([MemberDTO].mobilephone)>1 ";
                #endregion
                DataTable dt = DBSessionFactory.getDBSession().findDataTable(sql);//当查出的总数大于0时 就报错
                int count = dt.Rows.Count;
                if (count > 0)
                {
                    // Only the first duplicate number is shown. For example, three duplicated
                    // numbers give count 3 and a list of "first-number,...".
                    string dataList = dt.Rows[0]["mobilephone"].ToString();
                    if (count > 1)
                    {
                        dataList += ",...";
                    }
                    // The resource text receives the duplicate count as argument 0 and the number
                    // list as argument 1.
                    var msg = string.Format(ResourceHelper.GetResourceValue("UA", "UADR0004"), count, dataList);
                    throw new BusinessException("UADR0005", msg);
                }
            }

            return true;
        }
    }


    /// <summary>
    /// 会员档案- 个人账户选项 人脸识别添加验证
    /// </summary>
    public class AADRUMemberValidator : IOptionValidator
    {
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            // After connection, a BusinessException from the purchase check is read as "nothing
            // bought", and the method returns true without checking the option. Any other
            // exception type propagates to the caller.
            if (DataStatus.AfterConn == dataStatus)
            {
                bool result = false;
                var BaseService = ServiceFactory.getService<Ufida.T.AA.DR.Interface.IMember>();
                try
                {
                    BaseService.HandleWeChatMarketingBuyInfoNew();
                }
                catch (Ufida.T.EAP.ErrorInfo.BusinessException)
                {
                    result = true; //如果没有购买任何模块忽略掉该异常
                }

                if (result)
                {
                    return true;
                }

                // Counts option rows named IsOpenWeChatMarketing whose value is 1. Any match means
                // the option is enabled, and this phase rejects it with UADR0007.
                int count = DBSessionFactory.getDBSession().getCount("EAP_AccInformation", "Name='IsOpenWeChatMarketing' AND Value=1"); //获取选项
                if (count > 0) //启用
                {
                    throw new Ufida.T.EAP.ErrorInfo.BusinessException("UADR0007");
                }
            }
            // Before modification, the enabled option blocks with UADR0008. After that, the check
            // rejects with UADR0009 only when both metadata properties equal the exact string "1".
            if (DataStatus.BeforeModify == dataStatus)
            {
                int count = DBSessionFactory.getDBSession().getCount("EAP_AccInformation", "Name='IsOpenWeChatMarketing' AND Value=1"); //获取选项
                if (count > 0) //启用
                {
                    throw new Ufida.T.EAP.ErrorInfo.BusinessException("UADR0008");
                }

                //和序列号管理互斥
                var serialNumberState = MetaDataProcessor.GetProperty("UA", "IsSerialNumberManage");
                var newRetailState = MetaDataProcessor.GetProperty("SM", "NewRetail");
                if ((serialNumberState == "1") && (newRetailState == "1"))
                {
                    throw new Ufida.T.EAP.ErrorInfo.BusinessException("UADR0009");
                }
            }

            return true;
        }
    }

    /// <summary>
    /// 会员销售物品卡  选项控制器
    /// </summary>
    public class AADRMemberSaleInventoryCard : IGetAccMiddleware
    {
        public void Invork(GetAccMiddlewareContext ctx)
        {
            // This runs only when the option's current value is "1". It can switch IsEnable off
            // but never turns it on; otherwise the existing value stays.
            if (ctx.ViewModel.Value == "1")
            {
                ctx.ViewModel.IsEnable = CanModified() == false ? false : ctx.ViewModel.IsEnable;
            }
        }

        /// <summary>
        /// 在 会员档案-->个人-->物品销卡启用中 出现，物品销卡可修改状态的判定：
        /// 1、增加对“服务项目”中是否存在销售类的即IsSale=1的 物品 的判断，如果存在则不能修改；
        /// </summary>
        /// <returns></returns>
        private bool CanModified()
        {
            DBSession session = DBSessionFactory.getDBSession();
            // Finds service projects linked to inventory marked sellable (IsSale = 1). A single
            // such row is enough to lock the option.
            string strSql = @"SELECT sp.Name FROM AA_ServiceProject sp
                                          JOIN AA_Inventory ven ON sp.IdInventory = ven.id AND ven.IsSale = 1";
            DataTable dt = session.findDataTable(strSql);
            if (dt.Rows.Count > 0)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// 写卡账户选项配置时生效 禁止会员主体账户密码的唯一性
    /// </summary>
    public class AADRICCardPasswordValidatorForMember : IOptionValidator
    {
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            if (DataStatus.AfterConn == dataStatus)
            {
                // On AfterConn, any member with iswritedcard = 1 blocks the change with UADR0002.
                string sql = "iswritedcard =1";//先查出会员档案中 已经发卡启用的数据
                int count = DBSessionFactory.getDBSession().getCount("AA_DR_Member", sql);//查询出会员档案中已经发卡的数据
                if (count >= 1)//当查出的总数大于0时 就报错
                {
                    throw new BusinessException("UADR0002");
                }
            }
         
            return true;
        }
    }

    /// <summary>
    /// 写卡账户选项配置时生效 从账户中指定会员主体账户 该账户无数据
    /// </summary>
    public class AADRICCardServerValidatorForMember : IOptionValidator
    {
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            // Because && short-circuits, the member service is called only in the AfterConn phase.
            if ((DataStatus.AfterConn == dataStatus) && ServiceFactory.getService<IMember>().IsHaveMemberOfICCard())
            {
                throw new BusinessException("UADR0001");
            }
            return true;
        }
    }

    /// <summary>
    /// 币种  账套选项校验器
    /// </summary>
    public class AADRCurrencyValidatorForStore : IOptionValidator
    {
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            // Accepts every phase and input without any check.
            return true;
        }
    }

    /// <summary>
    /// 收银机启用校验的是 账套选项的时候 当机构是共享级的时候 不可启用
    /// </summary>
    public class AADRCashierCheckAccountValidatorForStore : IOptionValidator
    {
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            IStore storeService = ServiceFactory.getService<IStore>();
            // The check runs regardless of dataStatus, so this validator can reject the option in
            // any phase.
            if (storeService.IsUsedPOSCode())
            {
                throw new BusinessException("UADR0003");
            }
            return true;
        }
    }
}
