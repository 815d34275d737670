using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.DTO;

namespace Ufida.T.SM.Service
{
    /// <summary>
    /// 看板（plainest form）: boards (SM_Board), their reports (SM_BoardReport), the users they are authorised to (SM_BoardAuth)
    /// and the screens of the big-screen page (SM_BoardScreen), in the current account. The users are the account's (eap_user,
    /// ActorType 0), each with his group (EAP_UserGroupRelation: the group's eap_user row). The display settings are the rows of
    /// SM_BoardSetting by type: staytime (the values), bgcolor, fontsize and linehigh (name → value; a screen's by its name).
    /// </summary>
    public class BoardService : IBoardService
    {
        private static DBSession getDBSession() { return DBSessionFactory.getDBSession(); }

        /// <summary>A board without an id is added, else updated.</summary>
        public void SaveBoard(BoardDTO board)
        {
            SqlParameter[] paras = { new SqlParameter("@id", board.ID ?? DBNull.Value), new SqlParameter("@name", (object)board.name ?? ""), new SqlParameter("@remark", (object)board.remark ?? ""),
                new SqlParameter("@timer", (object)board.timer ?? 0), new SqlParameter("@bgcolor", (object)board.bgcolor ?? "") };
            getDBSession().executeNonQuery(board.ID == null ? "insert into SM_Board(name,remark,timer,bgcolor) values(@name,@remark,@timer,@bgcolor)"
                : "update SM_Board set name=@name,remark=@remark,timer=@timer,bgcolor=@bgcolor where id=@id", paras);
        }

        /// <summary>All boards, each with the names of its reports (reportNames) and the number of its users (authUserNum).</summary>
        public IList<BoardDTO> GetAllBoards()
        {
            return FindBoards(string.Empty);
        }

        public BoardDTO GetBoardById(string id)
        {
            return FindBoards(" where id=@id", new SqlParameter("@id", id)).FirstOrDefault();
        }

        private static IList<BoardDTO> FindBoards(string where, params SqlParameter[] paras)
        {
            DBSession session = getDBSession();
            List<BoardDTO> boards = new List<BoardDTO>();
            foreach (DataRow dr in session.findDataTable("select * from SM_Board" + where + " order by id", paras).Rows)
            {
                BoardDTO board = new BoardDTO { ID = Convert.ToInt32(dr["id"]), name = Convert.ToString(dr["name"]), remark = Convert.ToString(dr["remark"]), timer = Convert.ToInt32(dr["timer"]), bgcolor = Convert.ToString(dr["bgcolor"]) };
                board.SetDynamicFieldValue("reportNames", string.Join(",", session.findDataTable("select reportName from SM_BoardReport where idboard=@id", new SqlParameter("@id", board.ID)).Rows.Cast<DataRow>().Select(r => r[0])));
                board.SetDynamicFieldValue("authUserNum", session.executeScalar("select count(*) from SM_BoardAuth where idboard=@id", new SqlParameter("@id", board.ID)));
                boards.Add(board);
            }
            return boards;
        }

        public void DelBoard(string boardId)
        {
            DBSession session = getDBSession();
            foreach (string table in new[] { "SM_BoardReport", "SM_BoardAuth", "SM_BoardScreen" })
            {
                session.executeNonQuery("delete from " + table + " where idboard=@id", new SqlParameter("@id", boardId));
            }
            session.executeNonQuery("delete from SM_Board where id=@id", new SqlParameter("@id", boardId));
        }

        /// <summary>The board's reports become the ones given.</summary>
        public void SaveBoardReports(BoardReportItem boardItems)
        {
            DBSession session = getDBSession();
            session.executeNonQuery("delete from SM_BoardReport where idboard=@id", new SqlParameter("@id", boardItems.IdBoard));
            foreach (BoardReport report in boardItems.Reports ?? new List<BoardReport>())
            {
                session.executeNonQuery("insert into SM_BoardReport(idboard,reportName) values(@id,@name)", new SqlParameter("@id", boardItems.IdBoard), new SqlParameter("@name", report.ReportName ?? ""));
            }
        }

        public IList<BoardReport> GetAllBoardReports(string idboard)
        {
            return getDBSession().findDataTable("select idboard,reportName from SM_BoardReport where idboard=@id", new SqlParameter("@id", idboard)).Rows.Cast<DataRow>()
                .Select(dr => new BoardReport { IdBoard = Convert.ToInt32(dr["idboard"]), ReportName = Convert.ToString(dr["reportName"]) }).ToList();
        }

        /// <summary>Authorises each user to the board named with him (once).</summary>
        public void SaveBoardAuth(IList<BoardAuth> boardauths)
        {
            DBSession session = getDBSession();
            foreach (BoardAuth auth in boardauths)
            {
                SqlParameter[] paras = { new SqlParameter("@board", auth.IdBoard), new SqlParameter("@user", auth.IdUser ?? "") };
                if (Convert.ToInt32(session.executeScalar("select count(*) from SM_BoardAuth where idboard=@board and iduser=@user", paras)) == 0)
                {
                    session.executeNonQuery("insert into SM_BoardAuth(idboard,iduser) values(@board,@user)", paras);
                }
            }
        }

        /// <summary>The authorisations that the caller's condition (SQL on SM_BoardAuth) picks.</summary>
        public IList<BoardAuth> GetBoardAuth(string where)
        {
            return getDBSession().findDataTable("select idboard,iduser from SM_BoardAuth where " + where).Rows.Cast<DataRow>()
                .Select(dr => new BoardAuth { IdBoard = Convert.ToInt32(dr["idboard"]), IdUser = Convert.ToString(dr["iduser"]) }).ToList();
        }

        /// <summary>A screen without an id is added, else moved.</summary>
        public void SaveScreenLocation(IList<ScreenLocation> screenLocations)
        {
            DBSession session = getDBSession();
            foreach (ScreenLocation screen in screenLocations)
            {
                SqlParameter[] paras = { new SqlParameter("@id", screen.ID), new SqlParameter("@name", screen.ScreenName ?? ""), new SqlParameter("@board", screen.IdBoard), new SqlParameter("@location", screen.Location ?? "") };
                session.executeNonQuery(screen.ID == 0 ? "insert into SM_BoardScreen(screenName,idboard,location) values(@name,@board,@location)"
                    : "update SM_BoardScreen set screenName=@name,idboard=@board,location=@location where id=@id", paras);
            }
        }

        public IList<BoardScreen> GetAllBoardScreen()
        {
            return getDBSession().findDataTable("select * from SM_BoardScreen order by id").Rows.Cast<DataRow>()
                .Select(dr => new BoardScreen { ID = Convert.ToInt32(dr["id"]), ScreenName = Convert.ToString(dr["screenName"]), IdBoard = Convert.ToInt32(dr["idboard"]), Location = Convert.ToString(dr["location"]), RefreshTime = Convert.ToString(dr["refreshTime"]) }).ToList();
        }

        public void DeleteBoardScreen(List<int> screenIds)
        {
            foreach (int id in screenIds)
            {
                getDBSession().executeNonQuery("delete from SM_BoardScreen where id=@id", new SqlParameter("@id", id));
            }
        }

        /// <summary>The boards the user is authorised to, as GetAllBoards lists them.</summary>
        public IList<ReturnBoard> GetBoardAuthByUserId(string userId)
        {
            return FindBoards(" where id in (select idboard from SM_BoardAuth where iduser=@id)", new SqlParameter("@id", userId ?? "")).Select(b => new ReturnBoard
                { id = b.ID.ToString(), name = b.name, itemName = b.GetDynamicFieldValue("reportNames").ToString(), authUserNum = Convert.ToInt32(b.GetDynamicFieldValue("authUserNum")) }).ToList();
        }

        /// <summary>Each user named is authorised to the boards given with him, and to no other.</summary>
        public void UpdateBoardAuth(IList<BoardAuthInfo> boardauths)
        {
            DBSession session = getDBSession();
            foreach (BoardAuthInfo auth in boardauths)
            {
                session.executeNonQuery("delete from SM_BoardAuth where iduser=@user", new SqlParameter("@user", auth.userId ?? ""));
                foreach (string board in (auth.userBoards ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Distinct())
                {
                    session.executeNonQuery("insert into SM_BoardAuth(idboard,iduser) values(@board,@user)", new SqlParameter("@board", board.Trim()), new SqlParameter("@user", auth.userId ?? ""));
                }
            }
        }

        /// <summary>The boards of the account numbered accNum (none: the current one) that the user is authorised to.</summary>
        public IList<BoardInfo> GetBoardsByUserId(string userId, string accNum)
        {
            DBSession session = string.IsNullOrEmpty(accNum) ? getDBSession() : DBSessionFactory.getDBSession(new Ufida.T.EAP.CommonInterface.SystemManagement.AccountManage().GetDsName(Convert.ToInt32(accNum)));
            return session.findDataTable("select * from SM_Board where id in (select idboard from SM_BoardAuth where iduser=@user) order by id", new SqlParameter("@user", userId ?? "")).Rows.Cast<DataRow>()
                .Select(dr => new BoardInfo { id = Convert.ToInt32(dr["id"]), name = Convert.ToString(dr["name"]), timer = Convert.ToInt32(dr["timer"]), bgcolor = Convert.ToString(dr["bgcolor"]),
                    reportNames = session.findDataTable("select reportName from SM_BoardReport where idboard=@id", new SqlParameter("@id", dr["id"])).Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToList() }).ToList();
        }

        /// <summary>The users, each with his group (GroupDTO) and the ids of the boards he is authorised to (dynamic field board).</summary>
        public IList<UserDTO> GetBoardUsers()
        {
            return FindUsers(string.Empty);
        }

        private static IList<UserDTO> FindUsers(string where, params SqlParameter[] paras)
        {
            DBSession session = getDBSession();
            List<UserDTO> users = new List<UserDTO>();
            foreach (DataRow dr in session.findDataTable("select u.id, u.code, u.name, u.mobile, u.email, (select isnull(g.name, r.groupid) from EAP_UserGroupRelation r left join eap_user g on g.id=r.groupid where r.userid=u.id) as groupName "
                + "from eap_user u where isnull(u.ActorType,0)=0" + where + " order by u.id", paras).Rows)
            {
                UserDTO user = new UserDTO { ID = Convert.ToString(dr["id"]), Code = Convert.ToString(dr["code"]), Name = Convert.ToString(dr["name"]), Mobile = Convert.ToString(dr["mobile"]), Email = Convert.ToString(dr["email"]) };
                user.GroupDTO = new Ufida.T.EAP.Domains.DTO { Name = dr["groupName"] as string };
                user.SetDynamicFieldValue("board", string.Join(",", session.findDataTable("select idboard from SM_BoardAuth where iduser=@id order by idboard", new SqlParameter("@id", user.ID)).Rows.Cast<DataRow>().Select(r => r[0])));
                users.Add(user);
            }
            return users;
        }

        /// <summary>The users authorised to the board, as GetBoardUsers gives them to the page (login name: code, else mobile, else e-mail).</summary>
        public IList<BoardUser> GetBoardUsersByBoardId(string boardId)
        {
            return FindUsers(" and u.id in (select iduser from SM_BoardAuth where idboard=@board)", new SqlParameter("@board", boardId ?? "")).Select(u => new BoardUser
                { userId = u.ID.ToString(), userName = !string.IsNullOrWhiteSpace(u.Code) ? u.Code : !string.IsNullOrWhiteSpace(u.Mobile) ? u.Mobile : u.Email, name = u.Name, mobile = u.Mobile, email = u.Email,
                    userGroup = u.GroupDTO.Name, userBoards = u.GetDynamicFieldValue("board") }).ToList();
        }

        /// <summary>The settings of a type (SM_BoardSetting), name → value.</summary>
        private static IDictionary<string, string> Settings(string type)
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();
            foreach (DataRow dr in getDBSession().findDataTable("select name,value from SM_BoardSetting where type=@type", new SqlParameter("@type", type)).Rows)
            {
                settings[Convert.ToString(dr["name"])] = Convert.ToString(dr["value"]);
            }
            return settings;
        }

        /// <summary>How long a board stays on the big screen (the staytime settings' values).</summary>
        public IList<int> GetStayTimeList()
        {
            return Settings("staytime").Values.Select(v => Convert.ToInt32(v)).OrderBy(v => v).ToList();
        }

        public IDictionary<string, string> GetBackGroundColor() { return Settings("bgcolor"); }

        public IDictionary<string, string> GetFontSize() { return Settings("fontsize"); }

        public IDictionary<string, string> GetLineHigh() { return Settings("linehigh"); }

        /// <summary>The font size of the screen (its fontsize setting); none: null.</summary>
        public string GetFontSizeByScreenName(string screenname)
        {
            string value;
            return GetFontSize().TryGetValue(screenname ?? "", out value) ? value : null;
        }

        public string GetLineHighByScreenName(string screenname)
        {
            string value;
            return GetLineHigh().TryGetValue(screenname ?? "", out value) ? value : null;
        }

        /// <summary>Asks the screens of that name to refresh: their RefreshTime becomes now.</summary>
        public void RefreshBoardStatus(string screenname)
        {
            getDBSession().executeNonQuery("update SM_BoardScreen set refreshTime=@time where screenName=@name", new SqlParameter("@time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), new SqlParameter("@name", screenname ?? ""));
        }
    }
}
