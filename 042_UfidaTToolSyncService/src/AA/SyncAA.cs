using System.Collections;
using System.Collections.Generic;
using System.Text;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;
using Ufida.T.Tool.Sync.Interface;
using Ufida.T.AA.FI.DTO;
using System;
using Ufida.T.EAP.Aop;
using Ufida.T.AA.FI.Interface;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DTO.Interface;

namespace Ufida.T.Tool.Sync.Service.AA
{
    #region 费用
    public class SyncExpenseItem : SyncBase
    {
        private IList sourcealllist;
        IExpenseItemService service = ServiceFactory.getService<IExpenseItemService>();
        public SyncExpenseItem()
        {
            this.ModelName = "费用";
        }

        public IList GetSourceList(string strWhere)
        {
            var remoteObject = GetDownLoadData<IExpenseItemService>("FindList");
            return remoteObject as IList;
        }

        #region 实现参照的同步
        public Dictionary<string, ExpenseItemDTO> SyncReferDto(List<ExpenseItemDTO> list)
        {
            Dictionary<string, ExpenseItemDTO> result = new Dictionary<string, ExpenseItemDTO>();
            foreach (var item in list)
            {
                //判断存在的费用
                result.Add((item.ID).ToString(), SyncReferDto(item));
            }
            return result;
        }

        public ExpenseItemDTO SyncReferDto(ExpenseItemDTO dto)
        {
            if (sourcealllist == null)
            {
                sourcealllist = GetSourceList("1=1");
            }
            foreach (ExpenseItemDTO item in sourcealllist)
            {
                if (dto.ID.ToString().ToUpper() == item.ID.ToString().ToUpper())
                {
                    dto = item.Clone() as ExpenseItemDTO;
                    break;
                }
            }
            ExpenseItemDTO sourceDto = SetDTO(dto);
            if (sourceDto.Status == DTOStatus.New)
            {
                //同步
                this.Sync(sourceDto);
            }
            sourceDto.Status = DTOStatus.Unchanged;
            return sourceDto;
        }
        #endregion

        #region 初始化时实例化插入服务器任务SERVER
        public SyncExpenseItem(SyncManager manager)
        {
            //同步的时候加入进同步队列
            manager.syncList.Add(this);
            this.ModelName = "费用";
            StructRemoteServicePara t = new DTO.StructRemoteServicePara();
            t.Key = "IExpenseItemService";
            t.Caption = "费用";
            t.typeOfInterface = typeof(IExpenseItemService);
            t.methodName = "FindList";
            t.methodArgs = new object[] { string.Empty, "1=1" };
            this.AddTasksPara(t);
        }
        #endregion

        #region 供队列直接调用同步
        public void Sync(IList<ExpenseItemDTO> list)
        {
            foreach (ExpenseItemDTO item in list)
            {
                this.Sync(item);
            }
        }

        public void Sync(ExpenseItemDTO dto)
        {
            try
            {
                //插入本地服务器
                service.Create(dto);
                syncSucessCount++;
            }
            catch (Exception e)
            {
                syncFailCount++;
                StringBuilder log = new StringBuilder();
                log.Append("费用" + "；编号：" + dto.Code
                   + "；名称：" + dto.Name).AppendLine(Environment.NewLine
                   + "错误原因：" + Logs.HandleException(e));

                if (string.IsNullOrEmpty(this.syncNoSucess_Codes.ToString()))
                {
                    this.syncNoSucess_Codes.Append(dto.Code);
                }
                else
                {
                    this.syncNoSucess_Codes.Append("," + dto.Code);
                }
                Logs.WriteLog(log.ToString());
            }
        }
        #endregion
        #region 参照列表同步
        public  Dictionary<string, ExpenseItemDTO> SyncReferDtoList(List<ExpenseItemDTO> list)
        {
            Dictionary<string, ExpenseItemDTO> result = new Dictionary<string, ExpenseItemDTO>();
            foreach (var item in list)
            {
                //判断存在的费用
                result.Add((item.ID).ToString(), SyncReferDto(item));
            }
            return result;
        }
        #endregion

        #region 直接批量数据全量同步
        public override void Sync()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.Default)
            {
                return;
            }
            sourcealllist = GetSourceList("1=1");
            if (sourcealllist != null && sourcealllist.Count > 0)
            {
                foreach (ExpenseItemDTO item in sourcealllist)
                {
                    ExpenseItemDTO sourceDto = SetDTO(item as ExpenseItemDTO);
                    if (sourceDto.Status == DTOStatus.New)
                    {
                        //同步
                        this.Sync(sourceDto);
                    }
                }
            }
        }
        #endregion

        #region 同步后提示
        public override void Synced()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.Part)
            {
                StringBuilder log = new StringBuilder();
                log.Append(" 同步费用成功，总共" + (this.syncSucessCount + this.syncFailCount) + "条费用").Append("， 同步成功" + this.syncSucessCount.ToString() + "条费用");
                if (this.syncNoSucess_Codes.Length > 0)
                {
                    log.Append("，没有成功的费用编号分别为： " + this.syncNoSucess_Codes.ToString());
                }
                Logs.WriteLog(log.ToString(), LogLevel.Info);
            }
        }
        #endregion

        #region "供其他模块调用的方法"
        public string GetLogString()
        {
            StringBuilder log = new StringBuilder();
            log.Append(" 同步费用成功，总共" + (this.syncSucessCount + this.syncFailCount) + "条费用").Append("， 同步成功" + this.syncSucessCount.ToString() + "条费用");
            if (this.syncNoSucess_Codes.Length > 0)
            {
                log.Append("，没有成功的费用编号分别为： " + this.syncNoSucess_Codes.ToString());
            }
            return log.ToString();
        }
        #endregion
        #region 判断数据判断时候保存
        public ExpenseItemDTO SetDTO(ExpenseItemDTO exDto)
        {
            ExpenseItemDTO resultArData = exDto.Clone() as ExpenseItemDTO;
            bool isSameCode = DBNewOperate.IsTableHasData("select top 1 1 from AA_ExpenseItem where code ='" + covertstr((exDto).Code) + "'");

            bool canadd = true;

            string oldcode = resultArData.Code;
            string oldname = resultArData.Name;

            if (isSameCode)
            {
                canadd = false;
            }
            if (canadd)
            {
                resultArData.Code = oldcode;
                resultArData.Name = oldname;
                //先获取父级节点
                if (resultArData.Parent != null)
                {
                    ExpenseItemDTO persent = SyncReferDto(resultArData.Parent);
                    resultArData.Parent = persent;
                    if (resultArData.Parent != null)
                    {
                        resultArData.Idparent = (persent.ID);
                    }
                }
                resultArData.Status = DTOStatus.New;
                resultArData.Disabled = false;
            }
            else
            {
                IList localresult = null;
                if (isSameCode)
                {
                    localresult = service.FindList("*", "Code ='" + covertstr((exDto).Code) + "'");
                }
                foreach (var item in localresult)
                {
                    resultArData = ((ExpenseItemDTO)item).Clone() as ExpenseItemDTO;
                }
            }
            return resultArData;
        }

        #endregion
    }
    #endregion

    #region 收入
    public class SyncIncome : SyncBase
    {
        private IList sourcealllist;
        IIncomeService service = ServiceFactory.getService<IIncomeService>();
        public SyncIncome()
        {
            this.ModelName = "收入";
        }

        public IList GetSourceList(string strWhere)
        {
            var remoteObject = GetDownLoadData<IIncomeService>("FindList");
            return remoteObject as IList;
        }

        #region 实现参照的同步
        public Dictionary<string, IncomeDTO> SyncReferDto(List<IncomeDTO> list)
        {
            Dictionary<string, IncomeDTO> result = new Dictionary<string, IncomeDTO>();
            foreach (var item in list)
            {
                //判断存在的收入
                result.Add((item.ID).ToString(), SyncReferDto(item));
            }
            return result;
        }

        public IncomeDTO SyncReferDto(IncomeDTO dto)
        {
            if (sourcealllist == null)
            {
                sourcealllist = GetSourceList("1=1");
            }
            foreach (IncomeDTO item in sourcealllist)
            {
                if (dto.ID.ToString().ToUpper() == item.ID.ToString().ToUpper())
                {
                    dto = item.Clone() as IncomeDTO;
                    break;
                }
            }
            IncomeDTO sourceDto = SetDTO(dto);
            if (sourceDto.Status == DTOStatus.New)
            {
                //同步
                this.Sync(sourceDto);
            }
            sourceDto.Status = DTOStatus.Unchanged;
            return sourceDto;
        }
        #endregion

        #region 初始化时实例化插入服务器任务SERVER
        public SyncIncome(SyncManager manager)
        {
            //同步的时候加入进同步队列
            manager.syncList.Add(this);
            this.ModelName = "收入";
            StructRemoteServicePara t = new DTO.StructRemoteServicePara();
            t.Key = "IIncomeService";
            t.Caption = "收入";
            t.typeOfInterface = typeof(IIncomeService);
            t.methodName = "FindList";
            t.methodArgs = new object[] { string.Empty, "1=1" };
            this.AddTasksPara(t);
        }
        #endregion

        #region 供队列直接调用同步
        public void Sync(IList<IncomeDTO> list)
        {
            foreach (IncomeDTO item in list)
            {
                this.Sync(item);
            }
        }

        public void Sync(IncomeDTO dto)
        {
            try
            {
                //插入本地服务器
                service.Create(dto);
                syncSucessCount++;
            }
            catch (Exception e)
            {
                syncFailCount++;
                StringBuilder log = new StringBuilder();
                log.Append("收入" + "；编号：" + dto.Code
                   + "；名称：" + dto.Name).AppendLine(Environment.NewLine
                   + "错误原因：" + Logs.HandleException(e));

                if (string.IsNullOrEmpty(this.syncNoSucess_Codes.ToString()))
                {
                    this.syncNoSucess_Codes.Append(dto.Code);
                }
                else
                {
                    this.syncNoSucess_Codes.Append("," + dto.Code);
                }
                Logs.WriteLog(log.ToString());
            }
        }
        #endregion
        #region 参照列表同步
        public  Dictionary<string, IncomeDTO> SyncReferDtoList(List<IncomeDTO> list)
        {
            Dictionary<string, IncomeDTO> result = new Dictionary<string, IncomeDTO>();
            foreach (var item in list)
            {
                //判断存在的收入
                result.Add((item.ID).ToString(), SyncReferDto(item));
            }
            return result;
        }
        #endregion

        #region 直接批量数据全量同步
        public override void Sync()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.Default)
            {
                return;
            }
            sourcealllist = GetSourceList("1=1");
            if (sourcealllist != null && sourcealllist.Count > 0)
            {
                foreach (IncomeDTO item in sourcealllist)
                {
                    IncomeDTO sourceDto = SetDTO(item as IncomeDTO);
                    if (sourceDto.Status == DTOStatus.New)
                    {
                        //同步
                        this.Sync(sourceDto);
                    }
                }
            }
        }
        #endregion

        #region 同步后提示
        public override void Synced()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.Part)
            {
                StringBuilder log = new StringBuilder();
                log.Append(" 同步收入成功，总共" + (this.syncSucessCount + this.syncFailCount) + "条收入").Append("， 同步成功" + this.syncSucessCount.ToString() + "条收入");
                if (this.syncNoSucess_Codes.Length > 0)
                {
                    log.Append("，没有成功的收入编号分别为： " + this.syncNoSucess_Codes.ToString());
                }
                Logs.WriteLog(log.ToString(), LogLevel.Info);
            }
        }
        #endregion

        #region "供其他模块调用的方法"
        public string GetLogString()
        {
            StringBuilder log = new StringBuilder();
            log.Append(" 同步收入成功，总共" + (this.syncSucessCount + this.syncFailCount) + "条收入").Append("， 同步成功" + this.syncSucessCount.ToString() + "条收入");
            if (this.syncNoSucess_Codes.Length > 0)
            {
                log.Append("，没有成功的收入编号分别为： " + this.syncNoSucess_Codes.ToString());
            }
            return log.ToString();
        }
        #endregion
        #region 判断数据判断时候保存
        public IncomeDTO SetDTO(IncomeDTO inDto)
        {
            IncomeDTO resultArData = inDto.Clone() as IncomeDTO;
            bool isSameCode = DBNewOperate.IsTableHasData("select top 1 1 from AA_Income where code ='" + covertstr((inDto).Code) + "'");

            bool canadd = true;

            string oldcode = resultArData.Code;
            string oldname = resultArData.Name;

            if (isSameCode)
            {
                canadd = false;
            }
            if (canadd)
            {
                resultArData.Code = oldcode;
                resultArData.Name = oldname;
                //先获取父级节点
                if (resultArData.Parent != null)
                {
                    IncomeDTO persent = SyncReferDto(resultArData.Parent);
                    resultArData.Parent = persent;
                    if (resultArData.Parent != null)
                    {
                        resultArData.Idparent = (persent.ID);
                    }
                }
                resultArData.Status = DTOStatus.New;
                resultArData.Disabled = false;
            }
            else
            {
                IList localresult = null;
                if (isSameCode)
                {
                    localresult = service.FindList("*", "Code ='" + covertstr((inDto).Code) + "'");
                }
                foreach (var item in localresult)
                {
                    resultArData = ((IncomeDTO)item).Clone() as IncomeDTO;
                }
            }
            return resultArData;
        }

        #endregion
    }

    #endregion
}
