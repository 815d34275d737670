using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.DTO;

namespace Ufida.T.SM.Service
{
    /// <summary>
    /// 看板（plainest form）: boards (SM_Board), their reports (SM_BoardReport), the users they are authorised to (SM_BoardAuth)
    /// and the screens of the big-screen page (SM_BoardScreen), in the current account. The display settings and the board
    /// users answer as the registry's stand-in does.
    /// </summary>
    public class BoardService : IBoardService
    {
        private readonly IBoardService standIn = (IBoardService)Ufida.T.Stubs.ServiceStandIn.Create(typeof(IBoardService));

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
                .Select(dr => new BoardScreen { ID = Convert.ToInt32(dr["id"]), ScreenName = Convert.ToString(dr["screenName"]), IdBoard = Convert.ToInt32(dr["idboard"]), Location = Convert.ToString(dr["location"]) }).ToList();
        }

        public void DeleteBoardScreen(List<int> screenIds)
        {
            foreach (int id in screenIds)
            {
                getDBSession().executeNonQuery("delete from SM_BoardScreen where id=@id", new SqlParameter("@id", id));
            }
        }

        public dynamic GetBoardAuthByUserId(params object[] args) { return standIn.GetBoardAuthByUserId(args); }
        public dynamic UpdateBoardAuth(params object[] args) { return standIn.UpdateBoardAuth(args); }
        public dynamic GetBoardsByUserId(params object[] args) { return standIn.GetBoardsByUserId(args); }
        public dynamic GetBoardUsers(params object[] args) { return standIn.GetBoardUsers(args); }
        public dynamic GetStayTimeList(params object[] args) { return standIn.GetStayTimeList(args); }
        public dynamic GetBackGroundColor(params object[] args) { return standIn.GetBackGroundColor(args); }
        public dynamic GetFontSize(params object[] args) { return standIn.GetFontSize(args); }
        public dynamic GetLineHigh(params object[] args) { return standIn.GetLineHigh(args); }
        public dynamic GetBoardUsersByBoardId(params object[] args) { return standIn.GetBoardUsersByBoardId(args); }
        public dynamic RefreshBoardStatus(params object[] args) { return standIn.RefreshBoardStatus(args); }
        public dynamic GetFontSizeByScreenName(params object[] args) { return standIn.GetFontSizeByScreenName(args); }
        public dynamic GetLineHighByScreenName(params object[] args) { return standIn.GetLineHighByScreenName(args); }
    }
}
