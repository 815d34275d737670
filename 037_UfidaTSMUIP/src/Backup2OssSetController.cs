/*
 * Web API endpoints for backing up accounts to OSS storage. Save merges a per-account timer list
 * into the posted settings before storing them, VerifyUrl passes connection details to the service
 * for checking, GetBackup2OssSetInfo joins the stored settings with backup records into one row
 * per account, and SetBackup2OssResult stores a posted backup record. All work goes through the
 * one IBackup2OssSet service held in a field. Three actions return ResultBase and turn any
 * exception into a FAIL result carrying the exception message. SetBackup2OssResult instead returns
 * a JSON object whose errorCode is "0" on success or "1" on failure.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.DTO;
using Ufida.T.SM.Interface;
using System.Web.Http;
using Newtonsoft.Json;
using System.Web.Http.Results;
using Ufida.T.SM.MessageCenter.DTO;
using Lanmeria.TP.Web.Http;
using Newtonsoft.Json.Linq;

namespace Ufida.T.SM.UIP
{
    class Backup2OssSetController : TApiControllerBase
    {
        /// <summary>
        /// Resolved once when the controller instance is created and shared by every action on that
        /// instance.
        /// </summary>
        private IBackup2OssSet backup2OssService = ServiceFactory.getService<IBackup2OssSet>();

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ResultBase Save([FromBody] string jsonstr)
        {
            ResultBase result = new ResultBase();
            try
            {
                // The body arrives as one JSON string holding two members, acc2ossSet and
                // accInfoList; if either is missing, jo[...] yields null, the ToString call
                // throws, and the catch below reports it as FAIL.
                JObject jo = (JObject)JsonConvert.DeserializeObject(jsonstr);

                Backup2OssSetInfo info = JsonConvert.DeserializeObject<Backup2OssSetInfo>(jo["acc2ossSet"].ToString());
                List<Backup2OssAccInfo> list = JsonConvert.DeserializeObject<List<Backup2OssAccInfo>>(jo["accInfoList"].ToString());

                // Copies each account's BackupTimer onto the detail setting whose CAcc_DispName
                // equals the account's DspName; only the first match counts, and a setting with no
                // match keeps the Timer it was posted with. Example: settings for A and B with a
                // list holding only B leave A's Timer unchanged.
                foreach (Backup2OssAccDetaiSet detailSet in info.AccDetailSetList)
                {
                    foreach (Backup2OssAccInfo accInfo in list)
                    {
                        if (detailSet.CAcc_DispName == accInfo.DspName)
                        {
                            detailSet.Timer = accInfo.BackupTimer;
                            break;
                        }
                    }
                }

                backup2OssService.Save(info);
            }
            catch (Exception ex)
            {
                // The exception message is passed back to the client as the error text, and
                // nothing has been saved if the failure came before the service call.
                result.SetCodeType(ResultCode.FAIL, MsgType.ERROR, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 验证OSS连接信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ResultBase VerifyUrl(string url, string accessKeyID, string accessKeyScret, string bucketID)
        {
            ResultBase result = new ResultBase();
            try
            {
                result.Data = backup2OssService.VerifyUrl(url, accessKeyID, accessKeyScret, bucketID);
            }
            catch (Exception ex)
            {
                result.SetCodeType(ResultCode.FAIL, MsgType.ERROR, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 获取Oss设置信息和备份结果记录
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ResultBase GetBackup2OssSetInfo()
        {
            ResultBase result = new ResultBase();
            try
            {
                Backup2OssSetInfo info = backup2OssService.GetBackup2OssSetInfo();
                List<Backup2OssRecord> records = backup2OssService.GetBackup2OssRecord();

                List<Backup2OssAccInfo> list = new List<Backup2OssAccInfo>();
                // Row ids start at 1 and follow the order of AccDetailSetList, so three settings
                // get ids 1, 2 and 3.
                int id = 1;
                foreach (Backup2OssAccDetaiSet detailset in info.AccDetailSetList)
                {
                    string lastBackupTime = string.Empty;
                    string osspath = string.Empty;
                    string backupState = string.Empty;
                    // Takes the first record whose DsName equals the setting's DsName; with no
                    // such record the time, path and state stay empty strings.
                    foreach (Backup2OssRecord record in records)
                    {
                        if (detailset.DsName == record.DsName)
                        {
                            lastBackupTime = record.BackupTime;
                            osspath = record.BackupPath;
                            backupState = record.BackupMsg;
                            break;
                        }
                    }
                    Backup2OssAccInfo accInfo = new Backup2OssAccInfo
                    {
                        Id = id++,
                        DspName = detailset.CAcc_DispName,
                        BackupTimer = detailset.Timer,
                        LastBackupTime = lastBackupTime,
                        OssPath = osspath,
                        BackupState = backupState
                    };
                    list.Add(accInfo);
                }

                // The client receives the raw settings, the full record list and the per-account
                // rows together, under the names oss, records and accinfo.
                result.Data = new
                {
                    oss = info,
                    records = records,
                    accinfo = list
                };
            }
            catch (Exception ex)
            {
                result.SetCodeType(ResultCode.FAIL, MsgType.ERROR, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 设置备份到OSS结果
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public IHttpActionResult SetBackup2OssResult([FromBody] Backup2OssRecord result)
        {
            try
            {
                backup2OssService.SetBackup2OssRecord(result);
            }
            catch (Exception ex)
            {
                // Any exception from the service is reported in the JSON body with errorCode "1"
                // and its message, so the HTTP response itself still succeeds.
                return Json(new
                {
                    errorCode = "1",
                    errorMsgCode = "参数错误",
                    errorMsg = ex.Message
                });
            }
            return Json(new
            {
                errorCode = "0",
                errorMsgCode = "成功"
            });
        }
    }
}
