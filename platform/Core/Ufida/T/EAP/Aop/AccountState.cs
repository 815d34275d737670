// Stand-in (037): platform types of Ufida.T.EAP.Aop that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Aop
{
    /// <summary>EAP_Account.cState: 1 a normal account (AccountBase: 1正常), 100 a reserve account ready for use (CloudWatch counts them).</summary>
    public enum AccountState
    {
        /// <summary>
        /// The values are explicit because they stand for stored cState numbers; reordering the
        /// members leaves them unchanged, but renumbering would change what each member matches.
        /// </summary>
        NormalUsage = 100, AccountNormal = 1
    }
    /// <summary>
    /// One account's entry in Backup2OssSetInfo.AccDetailSetList: its display name, its backup
    /// Timer and its data source name, all held as strings with no format checked here.
    /// </summary>
    public class Backup2OssAccDetaiSet
    {
        public string CAcc_DispName { get; set; }
        public string Timer { get; set; }
        public string DsName { get; set; }
    }

    /// <summary>
    /// One account's backup to OSS as a row shows it; the times and the state are strings, so
    /// whatever formats them decides what a reader sees.
    /// </summary>
    public class Backup2OssAccInfo
    {
        public int Id { get; set; }
        public string DspName { get; set; }
        public string BackupTimer { get; set; }
        public string LastBackupTime { get; set; }
        public string OssPath { get; set; }
        public string BackupState { get; set; }
    }

    /// <summary>备份到 OSS 的设置：OSS 地址、密钥、存储空间，及各账套的备份时间</summary>
    public class Backup2OssSetInfo
    {
        public string Url { get; set; }
        public string AccessKeyID { get; set; }
        public string AccessKeyScret { get; set; }
        public string BucketID { get; set; }
        /// <summary>
        /// Null until set, so code that walks the per-account settings must allow for that.
        /// </summary>
        public List<Backup2OssAccDetaiSet> AccDetailSetList { get; set; }
    }

    /// <summary>A board; GetAllBoards adds the dynamic fields reportNames and authUserNum.</summary>
    public class BoardDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// The fields are dynamic, so any value can be stored and member use is bound at run time;
        /// a wrong member name fails only when that line runs.
        /// </summary>
        public dynamic name { get; set; }
        public dynamic remark { get; set; }
        public dynamic timer { get; set; }
        public dynamic bgcolor { get; set; }
    }

    /// <summary>A board of the big-screen page: its settings and the names of its reports.</summary>
    public class BoardInfo
    {
        /// <summary>
        /// Unlike BoardDTO, id and timer are ints here, so a value taken from a BoardDTO must hold
        /// a number to be assigned.
        /// </summary>
        public int id { get; set; }
        public string name { get; set; }
        public int timer { get; set; }
        public string bgcolor { get; set; }
        public IList<string> reportNames { get; set; }
    }

    public class BoardReport
    {
        /// <summary>
        /// One row pairs a board's id with one report name, so GetAllBoardReports returns several
        /// rows for a board with several reports.
        /// </summary>
        public int IdBoard { get; set; }
        public string ReportName { get; set; }
    }

    /// <summary>A screen of the big-screen page, as saved by SaveScreenLocation; RefreshTime: when RefreshBoardStatus last asked it to refresh.</summary>
    public class BoardScreen : Ufida.T.SM.DTO.ScreenLocation
    {
        /// <summary>
        /// Kept as a string, so this type enforces no time format.
        /// </summary>
        public string RefreshTime { get; set; }
    }

    public class BoardUser
    {
        public dynamic userId { get; set; }
        public dynamic userName { get; set; }
        public dynamic name { get; set; }
        public dynamic mobile { get; set; }
        public dynamic email { get; set; }
        public dynamic userGroup { get; set; }
        public dynamic userBoards { get; set; }
    }

    public enum ClientType
    {
        /// <summary>
        /// Without explicit values Web is 0 and DALREVIK is 1, so a stored or serialized number
        /// depends on this order.
        /// </summary>
        Web, DALREVIK
    }
    public interface IBoardService
    {
        /// <summary>
        /// Board ids go in as strings here, though BoardInfo.id is an int.
        /// </summary>
        IList<BoardDTO> GetAllBoards();
        IList<ReturnBoard> GetBoardAuthByUserId(string userId);
        IList<BoardReport> GetAllBoardReports(string idboard);
        void SaveBoardReports(Ufida.T.SM.DTO.BoardReportItem boardItems);
        void SaveBoardAuth(IList<Ufida.T.SM.DTO.BoardAuth> boardauths);
        void UpdateBoardAuth(IList<Ufida.T.SM.DTO.BoardAuthInfo> boardauths);
        IList<BoardInfo> GetBoardsByUserId(string userId, string accNum);
        IList<Ufida.T.EAP.Privilege.DTO.UserDTO> GetBoardUsers();
        IList<int> GetStayTimeList();
        IDictionary<string, string> GetBackGroundColor();
        IDictionary<string, string> GetFontSize();
        IDictionary<string, string> GetLineHigh();
        IList<BoardUser> GetBoardUsersByBoardId(string boardId);
        IList<Ufida.T.SM.DTO.BoardAuth> GetBoardAuth(string where);
        void DelBoard(string boardId);
        IList<BoardScreen> GetAllBoardScreen();
        void SaveScreenLocation(IList<Ufida.T.SM.DTO.ScreenLocation> screenLocations);
        void RefreshBoardStatus(string screenname);
        void DeleteBoardScreen(List<int> screenIds);
        string GetFontSizeByScreenName(string screenname);
        string GetLineHighByScreenName(string screenname);
        BoardDTO GetBoardById(string id);
        void SaveBoard(BoardDTO board);
    }

    public interface IPrintSolutionType
    {
        List<Ufida.T.SM.DTO.PrintSolutionTypeDTO> FindList();
        List<Ufida.T.SM.DTO.PrintSolutionTypeDTO> FindSubList(string idParent);
        void Detete(string id);
        Ufida.T.SM.DTO.PrintSolutionTypeDTO GetPrintSolutionTypeById(string id);
        void Update(Ufida.T.SM.DTO.PrintSolutionTypeDTO dto);
        void CopySolutionType(string id, string newTypeName);
    }

    /// <summary>消息模板（短信、发工作圈与内部消息的内容）：消息对象的默认模板，按发送时段区分</summary>
    public interface ISMSTemplate
    {
        void Delete(string id);
        Ufida.T.EAP.VoucherExt.DTO.SMSTemplateDTO FindByID(string id);
        Ufida.T.EAP.VoucherExt.DTO.SMSTemplateDTO FindDtoByObject(string messageObject);
        /// <summary>
        /// The overload with sendTime picks the template for that sending time; the one without it
        /// leaves the time out.
        /// </summary>
        Ufida.T.EAP.VoucherExt.DTO.SMSTemplateDTO FindDtoByObject(string messageObject, string sendTime);
        Ufida.T.EAP.VoucherExt.DTO.SMSTemplateDTO FindDtoByObjectForDalrevik(string messageObject);
        Ufida.T.EAP.VoucherExt.DTO.SMSTemplateDTO FindDtoByObjectForDalrevik(string messageObject, string sendTime);
    }

    public interface ITopAppService
    {
        Dictionary<string, string> AddTopAppByID(string appID);
        Dictionary<string, string> GetAddTopAppResult(string queryId);
        List<Dictionary<string, object>> GetTopAppAuthList();
        void HideTopApp(string appID);
        Dictionary<string, string> GetTopApp(string appKey);
    }

    public enum MsgType
    {
        /// <summary>
        /// The values are implicit: INFO 0, ERROR 1 and ErrorMsg 2, so ERROR and ErrorMsg are
        /// separate members with different numbers.
        /// </summary>
        INFO, ERROR, ErrorMsg
    }
    public enum OpenCloudAppState
    {
        Open
    }
    public enum ResultCode
    {
        /// <summary>
        /// The values are implicit: SUCCESS 0, FAIL 1 and Error 2.
        /// </summary>
        SUCCESS, FAIL, Error
    }
    public class ReturnBoard
    {
        public dynamic id { get; set; }
        public dynamic name { get; set; }
        public dynamic itemName { get; set; }
        public dynamic authUserNum { get; set; }
    }

    public class SMRetailResult
    {
        /// <summary>
        /// The members are dynamic, so code, data and message can carry any shape of value a caller
        /// assigns.
        /// </summary>
        public dynamic code { get; set; }
        public dynamic data { get; set; }
        public dynamic message { get; set; }
    }

    public static class UserOnlineStatusHelp
    {
        /// <summary>
        /// Returns null whatever arguments it gets, so nothing is deleted and callers get no
        /// result.
        /// </summary>
        public static dynamic DeleteUserOnlineInfBySessionId(params object[] args) { return null; }
        /// <summary>The users signed in now (the sign-in service's): their account (AccountName, as the user's Account) and login date (LoginTime).</summary>
        public static System.Data.DataTable GetAllUserOnlineInf()
        {
            // Builds a fresh table on each call, so callers can change it without touching the
            // signed-in list.
            System.Data.DataTable online = new System.Data.DataTable();
            // Columns added without a type hold strings; only LoginTime is typed DateTime, which
            // lets callers compare or sort it as dates.
            online.Columns.Add("UserID");
            online.Columns.Add("UserName");
            online.Columns.Add("AccountName");
            online.Columns.Add("LoginTime", typeof(DateTime));
            // Values are added in column order: Account fills AccountName and LoginDate fills
            // LoginTime. With nobody signed in, the table has its columns and no rows.
            foreach (Ufida.T.EAP.DataStruct.Context.UserInfo user in Ufida.T.SM.Login.Service.LoginService.SignedIn) online.Rows.Add(user.UserID, user.UserName, user.Account, user.LoginDate);
            return online;
        }
        /// <summary>
        /// Returns null whatever arguments it gets.
        /// </summary>
        public static dynamic GetCurrentOnlineUser(params object[] args) { return null; }
    }
}
