/*
 * Applies the face-recognition account option. On Add it enables face recognition through the
 * IPriritro service and adds a note label to the Store voucher layout; on Remove it disables it
 * and deletes that label. Both paths also move TabFoot1_Label4 (to top 93 when the note exists, 60
 * when it doesn't) and reset the WebControlInfo DTO cache so the changed layout is read again. Any
 * other status skips this work. base.Operate runs last for every status, and any exception is
 * rewrapped as a UADR0005 business exception.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.VCache;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.AA.DR.Interface;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.UA.AA.DR.SM.AccountOption
{
    public class AADRFaceRecognitionOperator : AbstractOperator
    {
        /// <summary>
        /// Resolved from ServiceFactory when the operator is constructed.
        /// </summary>
        readonly IPriritro priritro = ServiceFactory.getService<IPriritro>();
        /// <summary>
        /// The service call comes before the SQL, so a failure there leaves the layout untouched
        /// and base.Operate is not reached.
        /// </summary>
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            try
            {
                if (dataStatus == DataStatus.Add)
                {
                    priritro.EnableFaceRecognition(null);
                    AddStoreMemo();
                }

                if (dataStatus == DataStatus.Remove)
                {
                    priritro.DisableFaceRecognition(null);
                    DeleteStoreMemo();
                }
                base.Operate(accountInfoDTO, dataStatus);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as UADR0005. The inner message comes from
                // OperatingValue, or from a resource looked up by the error code prefix before
                // "_", or from the exception's Message otherwise.
                BusinessException newEx = new BusinessException("UADR0005");

                if (ex is BusinessException)
                {
                    BusinessException businessException = ex as BusinessException;
                    if (!string.IsNullOrEmpty(businessException.OperatingValue))
                    {
                        newEx.OperatingValue = businessException.OperatingValue;
                    }
                    else if (businessException.ErrorCode.Contains("_"))
                    {
                        // For an error code such as "AB_12", the lookup gets "AB" and the whole
                        // code.
                        newEx.OperatingValue = ResourceHelper.GetResourceValue(businessException.ErrorCode.Split('_')[0], businessException.ErrorCode);
                    }
                    else
                    {
                        newEx.OperatingValue = businessException.Message;
                    }
                }
                else
                {
                    newEx.OperatingValue = ex.Message;
                }
                throw (newEx);
            }
        }

        private void DeleteStoreMemo()
        {
            // Two statements in one batch: drop the note label, then move TabFoot1_Label4 back
            // from 93 to 60.
            string sql = "DELETE FROM dbo.eap_VoucherWebControls WHERE Name = 'TabFoot1_Label3' AND VoucherID = (SELECT id FROM dbo.eap_Voucher WHERE name ='Store')\r\n" +
                            "UPDATE eap_VoucherWebControls SET [TOP]  = 60 WHERE Name ='TabFoot1_Label4' AND VoucherID = (SELECT id FROM dbo.eap_Voucher WHERE name ='Store')\r\n";
            DBSessionFactory.getDBSession().execute(sql);
            // Without this reset, cached WebControlInfo DTOs would still describe the removed
            // label.
            DTOCacheManager.ResetCache(DBSessionFactory.getDBSession().DsName, "WebControlInfo", true, true);
        }

        private void AddStoreMemo()
        {
            // IF NOT EXISTS keeps the insert from adding a second label when the option is enabled
            // again. The note copies TabFoot1_Label2's position, size and type, 34 units lower, so
            // Label2 at top 50 gives the note top 84. If Label2 is absent nothing is inserted, but
            // the Label4 update still runs.
            string sql = @"IF NOT EXISTS(SELECT 1 FROM dbo.eap_VoucherWebControls WHERE Name= 'TabFoot1_Label3' AND VoucherID = (SELECT id FROM dbo.eap_Voucher WHERE name ='Store'))
                    BEGIN
                          INSERT INTO dbo.eap_VoucherWebControls
                                 (Name,Text,[Left],[Top],Width,Height,ControlType,Parent,DynPropertyString,VoucherID)
                          SELECT N'TabFoot1_Label3',N'说明：如果使用到店会员功能，请指定“人脸识别设备”页签中的设备编码',
                          [Left],[Top]+34,Width,Height,ControlType,Parent,DynPropertyString,VoucherID
                          FROM dbo.eap_VoucherWebControls 
                          WHERE Name= 'TabFoot1_Label2' AND VoucherID = (SELECT id FROM dbo.eap_Voucher WHERE name ='Store')
                    END
                    UPDATE eap_VoucherWebControls SET [TOP]  = 93 WHERE Name ='TabFoot1_Label4' AND VoucherID = (SELECT id FROM dbo.eap_Voucher WHERE name ='Store')";
            DBSessionFactory.getDBSession().execute(sql);

            DTOCacheManager.ResetCache(DBSessionFactory.getDBSession().DsName, "WebControlInfo", true, true);
        }
    }
}
